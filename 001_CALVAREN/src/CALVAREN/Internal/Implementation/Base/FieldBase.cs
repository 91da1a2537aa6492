/*
 * Turns one raw text cell into a typed field value and records whether it passed validation.
 * SetValue drives the flow: a lone underscore becomes a forced empty value, and the line-break
 * token may be expanded. Non-empty text then goes through ValidateField (range, length and key
 * checks) and ParseValue, and the mandatory and restriction rules run only if no error has been
 * flagged. Each check reports failure by setting HasError and handing the exception to ErrorLogger
 * instead of throwing to the caller, so errors accumulate and nothing here resets HasError.
 * ValidateKeyField may decide the owning master file's Operation, which the later mandatory checks
 * read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction;

namespace CALVAREN.Internal.Implementation.Base
{
    internal abstract partial class FieldBase : IFieldBase
    {
        /// <summary>
        /// Used together with Id and DisplayName to identify the field in every exception raised
        /// below.
        /// </summary>
        public abstract string SheetName { get; }
        public abstract string Id { get; }

        public abstract IField ShallowClone();

        /// <summary>
        /// Gates the key-field operation check and picks which identifier goes into a length error.
        /// </summary>
        public abstract bool IsRelatedIdOrMainIdField();

        protected FieldBase()
        {

        }

        #region IFieldBase

        protected internal virtual string DisplayName { get; set; }

        protected internal virtual int Length { get; set; }

        protected internal virtual IMasterFileBase OwnerMasterFile { get; set; }

        /// <summary>
        /// Explicit interface members forward to the protected internal virtual properties, so
        /// derived fields can override them while interface callers see the same values.
        /// </summary>
        string IFieldBase.DisplayName { get => DisplayName; set => DisplayName = value; }
        int IFieldBase.Length { get => Length; set => Length = value; }
        IMasterFileBase IFieldBase.OwnerMasterFile { get => OwnerMasterFile; set => OwnerMasterFile = value; }

        #endregion

        #region IField

        public Type FieldType { get; set; }

        public MandatoryMode Mandatory { get; set; }

        public virtual string DatabaseName { get; set; }

        public string FieldName { get; set; }

        public string ColumnName { get; set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// Holds the parsed, typed value on success, or the raw string when parsing or SetValue
        /// fails.
        /// </summary>
        public dynamic Value { get; set; }

        public int? Max { get; set; }

        public int? Min { get; set; }

        public bool KeyField { get; set; }

        public bool DisplayAllDecimals { get; set; }

        public bool AcceptDefault { get; set; }

        public bool HasError { get; set; }

        /// <summary>
        /// Set only by SetValue, when the input is a single underscore.
        /// </summary>
        public bool ForceEmpty { get; set; }

        public IRestrictionBase Restriction { get; set; }

        public bool AutoNumberingKeyField { get; set; }

        public virtual void SetValue(string value)
        {
            try
            {
                // A lone underscore marks a deliberately empty cell: it skips parsing but still
                // faces the mandatory check with an empty value.
                if (value == "_")
                {
                    value = string.Empty;
                    ForceEmpty = true;
                }

                // The token is replaced by a newline only when the registry flag is on and this is
                // not the attribute field.
                if (value.Contains("_x000A_") &&
                    AttributeRegistry.TryConvertSpacesBetweenSentences &&
                    FieldName != Auxiliaries.AttributeFieldName)
                {
                    value = value.Replace("_x000A_", System.Environment.NewLine);
                }

                // Empty text skips ValidateField and parsing, so Value keeps whatever it held
                // before.
                if (!string.IsNullOrEmpty(value))
                {
                    ValidateField(value);

                    Value = ValidateFormatAndParse(value);
                }

                // Any earlier flagged error, including one from a previous call, skips the
                // mandatory and restriction checks.
                if (!HasError)
                {
                    DoMandatoryAndRestrictionValidation(value);
                }
            }
            catch (Exception e)
            {
                // A null input throws at the Contains call and ends up here, leaving Value null.
                HasError = true;

                ErrorLogger.CatchException(e);

               Value = value;
            }
        }

        private void DoMandatoryAndRestrictionValidation(string value)
        {
            try
            {
                // Accepted values of a field restriction depend on another field's current value,
                // so they are loaded first; this may set Restriction to null and send flow to the
                // next branch.
                if (Restriction is IFieldRestriction)
                {
                    FillAcceptedRestrictionValues();
                }

                if (Restriction == null)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        // Empty is rejected when inserting a mandatory field or when deleting and
                        // the field is a key field; && binds tighter than ||.
                        if (OwnerMasterFile.Operation == OperationType.Insert && Mandatory.IsMandatory() ||
                            OwnerMasterFile.Operation == OperationType.Delete && KeyField)
                        {
                            throw new MandatoryException(Id, SheetName, DisplayName);
                        }
                    }

                    return;
                }

                Restriction.RefreshAcceptedValuesWithAcceptedFields(OwnerMasterFile);

                // A string field whose restriction lists an empty code may stay empty without the
                // mandatory check.
                if (string.IsNullOrEmpty(value) && !RestrictionAllowEmptyValues())
                {
                    if (OwnerMasterFile.Operation == OperationType.Insert && Mandatory.IsMandatory() || 
                        OwnerMasterFile.Operation == OperationType.Delete && KeyField)
                    {
                        throw new MandatoryException(Id, SheetName, DisplayName);
                    }
                }

                if (!string.IsNullOrEmpty(value))
                {
                    if (FieldType == typeof(bool))
                    {
                        // Boolean text is upper-cased first, so mixed-case input reaches Validate
                        // in one form.
                        value = value.ToUpper();
                    }

                    // Each of the following early returns accepts the value without calling
                    // Restriction.Validate.
                    if (Restriction.AcceptsAlphanumerical)
                    {
                        return;
                    }

                    // Digits-only text passes when the restriction accepts numbers.
                    if (Restriction.AcceptsNumerical &&
                        Regex.IsMatch(value, RegularExpressions.ONLY_NUMBERS))
                    {
                        return;
                    }

                    // In share-table or notification master files, a field named by the prefix
                    // plus one final digit is exempt.
                    if (MasterFileRules.IsShareTableOrNotificationMasterFile(OwnerMasterFile.MasterFileName) &&
                        FieldName.StartsWith(Auxiliaries.RelatedContactCommunicationWay) &&
                        new Regex(Auxiliaries.RelatedContactCommunicationWay + "\\d$").IsMatch(FieldName))
                    {
                        return;
                    }

                    if (Restriction is AttributeRestriction && AppSettings.CodeResources.IsWebpart())
                    {
                        return;
                    }

                    if (!Restriction.Validate(value))
                    {
                        throw new InvalidValueException(Id, SheetName, DisplayName, value);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are flagged and logged, not rethrown to SetValue.
                HasError = true;

                ErrorLogger.CatchException(e);
            }
        }

        //This method is intended to take the values from another field within the same MF or from a related MF of an attribute
        private void FillAcceptedRestrictionValues()
        {
            IFieldRestriction fieldRestriction = (IFieldRestriction)Restriction;

            string value;

            // The source field is read from this master file when the restriction names no file or
            // names the owner itself.
            if (string.IsNullOrEmpty(fieldRestriction.MasterFileName) || fieldRestriction.MasterFileName == OwnerMasterFile.MasterFileName)
            {
                value = OwnerMasterFile.GetFieldValue(((IFieldRestriction)Restriction).FieldName);
            }
            else
            {
                // Otherwise the owner is treated as a RelatedMasterFile and only its parent is
                // consulted; any other file name raises.
                IMasterFile relatedMasterFile = ((RelatedMasterFile)OwnerMasterFile).ParentMasterFile;

                if (fieldRestriction.MasterFileName == relatedMasterFile.MasterFileName)
                {
                    value = relatedMasterFile.GetFieldValue(((IFieldRestriction)Restriction).FieldName);
                }
                else
                {
                    throw new Exception("Unable to get the acceptedValues for the restriction of the field");
                }
            }

            // A non-empty source value fills the accepted list; an empty one removes the
            // restriction unless it accepts empty.
            if (!string.IsNullOrEmpty(value))
            {
                fieldRestriction.FillAcceptedValues(value);
            }
            else if (!fieldRestriction.AcceptsEmpty)
            {
                // The field's own property is replaced, so later SetValue calls also run without a
                // restriction.
                Restriction = null;
            }
        }

        private bool RestrictionAllowEmptyValues()
        {
            // Only string fields qualify; e.g. accepted codes "", "A" allow an empty string field,
            // while an int field always returns false.
            if (Restriction != null && FieldType == typeof(string))
            {
                return Restriction.AcceptedValues.Any(x => x.Code == string.Empty);
            }

            return false;
        }

        public string GetStringValue()
        {
            if (Value != null)
            {
                // Formatting is left to FieldValueFormatter; a null Value gives an empty string.
                return FieldValueFormatter.FormatFieldValue(this);
            }

            return string.Empty;
        }

        #endregion

        #region Validations

        protected virtual void ValidateField(string value)
        {
            // Booleans, dates and fields whose name contains "Email" skip range, length and key
            // checks.
            if (FieldType != typeof(bool) && FieldType != typeof(DateTime) && !FieldName.Contains("Email"))
            {
                ValidateMinMax(value);
                ValidateLength(value);
                ValidateKeyField(value);
            }
        }

        /// <summary>
        /// On a parse failure the error is flagged and the raw text is returned, so SetValue stores
        /// the string as Value.
        /// </summary>
        protected object ValidateFormatAndParse(string value)
        {
            try
            {
                return ParseValue(FieldType, value);
            }
            catch (Exception e)
            {
                HasError = true;

                ErrorLogger.CatchException(e);

                return value;
            }
        }

        private object ParseValue(Type outputType, string value)
        {
            try
            {
                // Nullable types are unwrapped and parsed as their underlying type, e.g. int? is
                // parsed as int.
                if (outputType.IsGenericType && outputType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    if (value == null)
                    {
                        return outputType;
                    }

                    Type geType = outputType.GetGenericArguments()[0];

                    return ParseValue(geType, value);
                }

                if (outputType == typeof(Double) || outputType == typeof(Single))
                {
                    // Only a dot is accepted as the decimal separator: "1.5" passes, while "1,5"
                    // and "1.2.3" fail.
                    if (value.Contains(",") || value.Count(f => f == '.') > 1)
                    {
                        throw new InvalidDecimalFormatException(Id, SheetName, DisplayName, value);
                    }
                }

                if (outputType == typeof(DateTime))
                {
                    // Dates must have exactly three slash-separated parts.
                    string[] dateSplitted = value.Split('/');

                    if (dateSplitted.Length != 3)
                    {
                        throw new ValueFormatException(Id, SheetName, DisplayName, outputType, value?.GetType()); 
                    }

                    // Single-digit parts are zero-padded: "1/2/2020" becomes "01/02/2020".
                    dateSplitted[0] = dateSplitted[0].Length == 1 ? "0" + dateSplitted[0] : dateSplitted[0];
                    dateSplitted[1] = dateSplitted[1].Length == 1 ? "0" + dateSplitted[1] : dateSplitted[1];
                    // The third part is cut to four characters, dropping trailing text such as
                    // "2020 10:00" to "2020"; a shorter part throws and is caught below.
                    dateSplitted[2] = dateSplitted[2].Substring(0, 4);

                    value = string.Join("/", dateSplitted);

                    if (value.Length != 10)
                    {
                        throw new ValueFormatException(Id, SheetName, DisplayName, outputType, value?.GetType());
                    }

                    DateTime dt = (DateTime)Convert.ChangeType(value, outputType, new DateFormatProvider());

                    // Only years from 1900 to 2099 are accepted.
                    if (dt.Year > 2099 || dt.Year < 1900)
                    {
                        throw new ValueFormatException(Id, SheetName, DisplayName, dt.Year);
                    }

                    return dt;
                }

                // The invariant culture makes "." the decimal separator whatever the machine
                // settings.
                return Convert.ChangeType(value, outputType, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Every failure in this method, including the decimal and date errors thrown
                // above, surfaces as a ValueFormatException.
                throw new ValueFormatException(Id, SheetName, DisplayName, outputType, value?.GetType());
            }
        }

        private void ValidateKeyField(string value)
        {
            try
            {
                // Runs only for an id field of a MasterFile whose attribute is registered and
                // whose Operation is still undecided, so the first such value decides it.
                if (IsRelatedIdOrMainIdField() &&
                    OwnerMasterFile is MasterFile &&
                    AttributeRegistry.Attributes.ContainsKey(OwnerMasterFile.Attribute) &&
                    ((MasterFile)OwnerMasterFile).Operation == null)
                {
                    SetMasterFileOperation(value);

                    if (((MasterFile)OwnerMasterFile).Operation == OperationType.Insert)
                    {
                        // Only an inserted id has to match the attribute's numeric rule.
                        ValidateAlphanumericOrNumeric(value);
                    }
                }
            }
            catch (Exception e)
            {
                HasError = true;

                ErrorLogger.CatchException(e);
            }
        }

        private void ValidateAlphanumericOrNumeric(string value)
        {
            // For non-alphanumeric attributes any non-digit fails, e.g. "12a"; "123" passes.
            if (AttributeRegistry.Attributes[OwnerMasterFile.Attribute].Alphanumeric == false &&
                Regex.Matches(value, "[^0-9]").Count != 0)
            {
                HasError = true;
                // When Id is null, the value itself names the failing record.
                throw new ValueFormatException(Id ?? value, SheetName, DisplayName, typeof(int), value.GetType());
            }
        }

        private void SetMasterFileOperation(string value)
        {
            // An existing value for this attribute means Delete; none means Insert.
            AttributeValueStructure attributeValue = AttributeHelper.GetStatusIndependentAttributeValue(OwnerMasterFile.Attribute, value);

            ((MasterFile)OwnerMasterFile).Operation = attributeValue == null ? OperationType.Insert : OperationType.Delete;
        }

        private void ValidateLength(string value)
        {
            try
            {
                // The number GetEncoding returns for the text is compared with the field's Length.
                if (value.GetEncoding() > Length)
                {
                    // An id field without an Id is reported by its value instead.
                    if (IsRelatedIdOrMainIdField() && string.IsNullOrEmpty(Id))
                    {
                        throw new InvalidLengthException(value, SheetName, DisplayName, value.GetEncoding(), Length);
                    }

                    throw new InvalidLengthException(Id, SheetName, DisplayName, value.GetEncoding(), Length);
                }
            }
            catch (Exception e)
            {
                HasError = true;

                ErrorLogger.CatchException(e);
            }
        }

        #region MinMax

        private void ValidateMinMax(string value)
        {
            // Each check catches its own exception, so both can log an error for the same value.
            ValidateMaxValue(value);
            ValidateMinValue(value);
        }

        private void ValidateMaxValue(string value)
        {
            try
            {
                // Range checks apply only to numeric field types and only when the text parses as
                // a number, read as the value is (invariant culture); "10.5" is above a maximum of 10.
                if (Max != null &&
                    (FieldType == typeof(Int32) || FieldType == typeof(Double) || FieldType == typeof(Single) || FieldType == typeof(Int64)) &&
                    (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double valueParsed)) &&
                    (valueParsed > Max))
                {
                    // Max is cast to int only for the error message.
                    throw new ValueOutOfMaxLimitException(Id, SheetName, DisplayName, valueParsed, (int)Max);
                }
            }
            catch (Exception e)
            {
                HasError = true;

                ErrorLogger.CatchException(e);
            }
        }

        private void ValidateMinValue(string value)
        {
            try
            {
                // Mirrors the maximum check: with Min 0, "-1" is flagged, while non-numeric text
                // is left to parsing.
                if (Min != null &&
                    (FieldType == typeof(Int32) || FieldType == typeof(Double) || FieldType == typeof(Single) || FieldType == typeof(Int64)) &&
                    (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double valueParsed)) &&
                    (valueParsed < Min))
                {
                    throw new ValueOutOfMinLimitException(Id, SheetName, DisplayName, valueParsed, (int)Min);
                }
            }
            catch (Exception e)
            {
                HasError = true;

                ErrorLogger.CatchException(e);
            }
        }

        #endregion

        #endregion
    }
}
