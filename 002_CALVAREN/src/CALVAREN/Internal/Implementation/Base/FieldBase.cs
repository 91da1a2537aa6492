/*
 * Holds one typed field value of a master file and turns raw text into that value, recording
 * problems rather than throwing them. SetValue is the entry point. It normalises the text, runs
 * the length, min/max and key checks through ValidateField, and parses the text into FieldType.
 * Only when no error was recorded does it apply the mandatory rules and the Restriction. Most
 * checks catch their own failures, set HasError and log them, so a bad value produces report
 * entries instead of an exception. Key validation can also set the owning MasterFile's Operation,
 * and the mandatory checks depend on that Operation.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction;

namespace CALVAREN.Internal.Implementation.Base;

/// <summary>
/// Defines Ols Field Base.
/// </summary>
internal abstract partial class FieldBase : IFieldBase
{
    #region Properties

    public abstract string SheetName { get; }

    public abstract string Id { get; }

    protected internal virtual string DisplayName { get; set; }

    protected internal virtual int Length { get; set; }

    protected internal virtual IMasterFileBase OwnerMasterFile { get; set; }

    /// <summary>
    /// These explicit IFieldBase members forward to the protected virtual properties, so an
    /// override in a subclass applies whether the field is reached through the class or through the
    /// interface.
    /// </summary>
    string IFieldBase.DisplayName
    {
        get => DisplayName;
        set => DisplayName = value;
    }

    int IFieldBase.Length
    {
        get => Length;
        set => Length = value;
    }

    IMasterFileBase IFieldBase.OwnerMasterFile
    {
        get => OwnerMasterFile;
        set => OwnerMasterFile = value;
    }

    #endregion

    #region Additional Properties

    /// <summary>
    ///     Gets or sets the Field Type
    /// </summary>
    public Type FieldType { get; set; }

    /// <summary>
    ///     Gets or sets the Mandatory
    /// </summary>
    public Mandatory Mandatory { get; set; }

    /// <summary>
    ///     Gets or sets the Database Name
    /// </summary>
    public virtual string DatabaseName { get; set; }

    /// <summary>
    ///     Gets or sets the Field Name
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    ///     Gets or sets the Column Name
    /// </summary>
    public string ColumnName { get; set; }

    /// <summary>
    ///     Gets or sets the Default Value
    /// </summary>
    public string DefaultValue { get; set; }

    /// <summary>
    ///     Gets or sets the Value
    /// </summary>
    public dynamic Value { get; set; }

    /// <summary>
    ///     Gets or sets the Max
    /// </summary>
    public int? Max { get; set; }

    /// <summary>
    ///     Gets or sets the Min
    /// </summary>
    public int? Min { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether is the Key Field
    /// </summary>
    public bool KeyField { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether is the Display All Decimals
    /// </summary>
    public bool DisplayAllDecimals { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether Accept Default
    /// </summary>
    public bool AcceptDefault { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether Has Error
    /// </summary>
    public bool HasError { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether is the Force Empty
    /// </summary>
    public bool ForceEmpty { get; set; }

    /// <summary>
    ///     Gets or sets the Restriction
    /// </summary>
    public IRestrictionBase Restriction { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether is the Auto Numbering Key Field
    /// </summary>
    public bool AutoNumberingKeyField { get; set; }

    /// <summary>
    ///     Gets the Has Value
    /// </summary>
    public bool HasValue()
    {
        // Decided by the string form rather than by Value, so a field emptied through ForceEmpty
        // (Value is an empty string) reports no value.
        return !string.IsNullOrEmpty(GetStringValue());
    }

    /// <summary>
    ///     Gets the Value.
    /// </summary>
    public T GetValue<T>()
    {
        // Requires an exact type match, so a field whose FieldType is int? throws when read as
        // GetValue<int>().
        if (FieldType == typeof(T))
        {
            return (T)Value;
        }

        throw new Exception("Expected type does not match stored type. The field is type: " + FieldType.FullName);
    }

    /// <summary>
    ///     Sets the Value.
    /// </summary>
    public virtual void SetValue(string value)
    {
        try
        {
            // The sentinel text clears the field and sets ForceEmpty, which later makes the
            // mandatory step store an empty string explicitly instead of leaving Value untouched.
            if (value == "<#EMPTY#>")
            {
                value = string.Empty;
                ForceEmpty = true;
            }

            // Turns the two-character text backslash-n into a real line break for every field
            // except DomainInfo. If value is null, this call throws and the catch below marks the
            // field as errored.
            if (value.Contains("\\n") && FieldName != "DomainInfo")
            {
                value = value.Replace("\\n", Environment.NewLine);
            }

            // Empty text is neither validated nor parsed, so Value keeps whatever it held before
            // unless ForceEmpty replaces it later.
            if (!string.IsNullOrEmpty(value))
            {
                ValidateField(value);
                Value = ValidateFormatAndParse(value);
            }

            // ValidateField and the parse report their failures only through HasError, so this
            // check is what stops mandatory and restriction rules from running on a value already
            // known to be bad.
            if (!HasError)
            {
                DoMandatoryAndRestrictionValidation(value);
            }
        }
        catch (Exception exc)
        {
            // Handles anything not caught by the inner steps. Such failures go to LogError rather
            // than the report, and Value falls back to the raw text.
            HasError = true;

            Logger.Instance.LogError(exc);
            Value = value;
        }
    }

    private void DoMandatoryAndRestrictionValidation(string value)
    {
        try
        {
            // A field restriction takes its accepted values from another field's current value, so
            // it is filled first. Filling may also set Restriction to null, which sends the logic
            // into the unrestricted branch below.
            if (Restriction is IFieldRestriction)
            {
                FillAcceptedRestrictionValues();
            }

            if (Restriction == null)
            {
                // Empty text is mandatory-invalid on an insert of a mandatory field, or on an
                // update of a key field.
                if (string.IsNullOrEmpty(value)
                    && (OwnerMasterFile.Operation == Operation.Insert && Mandatory.IsMandatory()
                        || (OwnerMasterFile.Operation == Operation.Update && KeyField)))
                {
                    throw new MandatoryException(Id, SheetName, DisplayName);
                }

                if (string.IsNullOrEmpty(value) && ForceEmpty)
                {
                    Value = string.Empty;
                }
            }
            else
            {
                // The accepted values are refreshed against the owning master file before any
                // comparison is made.
                Restriction.RefreshAcceptedValuesWithAcceptedFields(OwnerMasterFile);

                if (string.IsNullOrEmpty(value))
                {
                    // On a string field whose accepted values include an empty string, empty text
                    // passes even when the field would otherwise be mandatory.
                    if (!RestrictionAllowEmptyValues()
                        && (OwnerMasterFile.Operation == Operation.Insert && Mandatory.IsMandatory()
                            || (OwnerMasterFile.Operation == Operation.Update && KeyField)))
                    {
                        throw new MandatoryException(Id, SheetName, DisplayName);
                    }

                    if (ForceEmpty)
                    {
                        Value = string.Empty;
                    }
                }
                else
                {
                    // Boolean text is upper-cased before it is compared with the accepted values,
                    // for example "true" becomes "TRUE".
                    if (FieldType == typeof(bool))
                    {
                        value = value.ToUpper();
                    }

                    // These early returns accept the value without calling Restriction.Validate.
                    // Alphanumerical restrictions accept anything, and numerical restrictions
                    // accept digit-only text such as "123" but not "12.5".
                    if (Restriction.AcceptsAlphanumerical)
                    {
                        return;
                    }

                    if (Restriction.AcceptsNumerical && Regex.IsMatch(value, @"^\d+$"))
                    {
                        return;
                    }

                    // This skips validation for fields named Dim followed by exactly one digit,
                    // for example Dim3 but not Dim12.
                    if (FieldName.StartsWith("Dim") && new Regex("^Dim\\d{1}$").IsMatch(FieldName))
                    {
                        return;
                    }

                    // When the SkipAttributeValidation setting is on, attribute restrictions are
                    // skipped.
                    if (Restriction is AttributeRestriction && SettingsManager.GetSettings().SkipAttributeValidation)
                    {
                        return;
                    }

                    // Failures here are reported through CalvarenExceptionBase and never escape to
                    // SetValue.
                    if (!Restriction.Validate(value))
                    {
                        throw new InvalidValueException(Id, SheetName, DisplayName, value);
                    }
                }
            }
        }
        catch (CalvarenExceptionBase exc)
        {
            // Only CalvarenExceptionBase failures are caught here, and they go to the report.
            // Other exception types pass up to SetValue's handler.
            HasError = true;

            Logger.Instance.LogToReport(exc);
        }
    }

    private void FillAcceptedRestrictionValues()
    {
        // The restriction names the master file that holds the source field. An empty name or this
        // file's own name means the field is read locally.
        var fieldRestriction = (IFieldRestriction)Restriction;

        string fieldValue;
        if (string.IsNullOrEmpty(fieldRestriction.MasterFileName)
            || fieldRestriction.MasterFileName == OwnerMasterFile.MasterFileName)
        {
            fieldValue = OwnerMasterFile.GetFieldValue(((IFieldRestriction)Restriction).FieldName);
        }
        else
        {
            // Any other name requires the owner to be a RelatedMasterFile, and only its parent's
            // fields can be read. A name matching neither file throws a plain Exception.
            var parentMasterFile = ((RelatedMasterFile)OwnerMasterFile).ParentMasterFile;

            if (fieldRestriction.MasterFileName == parentMasterFile.MasterFileName)
            {
                fieldValue = ((IMasterFileBase)parentMasterFile).GetFieldValue(((IFieldRestriction)Restriction).FieldName);
            }
            else
            {
                throw new Exception("Cannot get a field restriction from another related masterfile as there could be many!");
            }
        }

        // An empty source value cannot fill the list. If the restriction does not accept empty, it
        // is dropped from this field, and later calls run without it.
        if (!string.IsNullOrEmpty(fieldValue))
        {
            fieldRestriction.FillAcceptedValues(fieldValue);
        }
        else
        {
            if (!fieldRestriction.AcceptsEmpty)
            {
                Restriction = null;
            }
        }
    }

    private bool RestrictionAllowEmptyValues()
    {
        // Only string fields can accept empty text through the accepted-values list. Any other
        // type returns false.
        if (Restriction != null && FieldType == typeof(string))
        {
            return Restriction.AcceptedValues.Any(x => x.Value == string.Empty);
        }

        return false;
    }

    /// <summary>
    ///     Gets the String Value
    /// </summary>
    public string GetStringValue()
    {
        // A null Value is reported as an empty string, so callers never receive null from this
        // method.
        if (Value == null)
        {
            return "";
        }

        return Helper.InternalHelper.GetFieldValue(this);
    }

    protected virtual void ValidateField(string value)
    {
        // Boolean and DateTime fields, and any field whose name contains RelatedId, skip all three
        // checks. Their format is left to ParseValue.
        if (FieldType != typeof(bool)
            && FieldType != typeof(DateTime)
            && !FieldName.Contains("RelatedId"))
        {
            ValidateMinMax(value);
            ValidateLength(value);
            ValidateKeyField(value);
        }
    }

    protected object ValidateFormatAndParse(string value)
    {
        object parsedValue;

        try
        {
            // If parsing fails with a CalvarenExceptionBase, the raw text is returned, so Value
            // still holds the text and HasError flags it.
            parsedValue = ParseValue(FieldType, value);
        }
        catch (CalvarenExceptionBase exc)
        {
            HasError = true;

            Logger.Instance.LogToReport(exc);
            parsedValue = value;
        }

        return parsedValue;
    }

    private object ParseValue(Type outputType, string value)
    {
        object output;

        try
        {
            // A nullable FieldType is parsed as its underlying type. For example, int? parses "5"
            // the same way int does.
            if (outputType.IsGenericType && outputType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                if (value == null)
                {
                    output = outputType;
                    return output;
                }

                var genericType = outputType.GetGenericArguments()[0];
                output = ParseValue(genericType, value);
                return output;
            }

            if (outputType == typeof(double) || outputType == typeof(float))
            {
                // Decimal text may contain at most one dot and no comma, so "1,5" and "1.2.3" are
                // rejected.
                if (value.Contains(",") || value.Count(f => f == '.') > 1)
                {
                    throw new InvalidDecimalFormatException(Id, SheetName, DisplayName, value);
                }
            }

            if (outputType == typeof(DateTime))
            {
                // Dates must have exactly three slash-separated parts.
                var dateParts = value.Split('/');

                if (dateParts.Length != 3)
                {
                    throw new InvalidFormatException(Id, SheetName, DisplayName, outputType, value?.GetType(), value);
                }

                // Single-digit first and second parts are zero-padded, so "1/2/2023" becomes
                // "01/02/2023".
                dateParts[0] = dateParts[0].Length == 1 ? "0" + dateParts[0] : dateParts[0];
                dateParts[1] = dateParts[1].Length == 1 ? "0" + dateParts[1] : dateParts[1];
                // Only the first four characters of the third part are kept, which removes
                // trailing text. For example, "01/02/2023 10:00" becomes "01/02/2023". A third
                // part shorter than four characters throws here and ends up as
                // InvalidFormatException.
                dateParts[2] = dateParts[2].Substring(0, 4);
                value = string.Join("/", dateParts);

                // After normalisation, a valid date is exactly ten characters, for example
                // "01/02/2023". Anything else, such as a three-digit first part, is rejected.
                if (value.Length != 10)
                {
                    throw new InvalidFormatException(Id, SheetName, DisplayName, outputType, value?.GetType(), value);
                }

                var dt = (DateTime)Convert.ChangeType(value, outputType, new DateFormatProvider());

                // Years outside 1900 to 2099 are rejected even when the date itself parses.
                if (dt.Year > 2099 || dt.Year < 1900)
                {
                    throw new InvalidFormatException(Id, SheetName, DisplayName, dt.Year);
                }

                output = dt;

                return output;
            }

            // Other types are converted with the invariant culture, so "12" becomes the int 12,
            // while "12.5" as an int fails.
            output = Convert.ChangeType(value, outputType, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            // Every failure inside the try, including the decimal and date checks above, is
            // rethrown as InvalidFormatException, which carries the target type and the offending
            // text.
            throw new InvalidFormatException(Id, SheetName, DisplayName, outputType, value?.GetType(), value);
        }

        return output;
    }

    private void ValidateKeyField(string value)
    {
        try
        {
            // The key check applies only to id fields of a MasterFile whose attribute has a
            // definition in CalvarenContext.
            if (IsRelatedIdOrMainIdField()
                && OwnerMasterFile is MasterFile
                && CalvarenContext.AttributeDefinitions.ContainsKey(OwnerMasterFile.Attribute))
            {
                // Once the master file has an Operation, later key values leave it unchanged.
                if (((MasterFile)OwnerMasterFile).Operation.HasValue)
                {
                    return;
                }

                // The operation is Update when the attribute already has this value, and Insert
                // when the lookup returns null.
                SetMasterFileOperation(value);

                // The letter check runs only for new records. Values that already exist are not
                // re-checked.
                if (((MasterFile)OwnerMasterFile).Operation == Operation.Insert)
                {
                    ValidateAlphanumericOrNumeric(value);
                }
            }
        }
        catch (CalvarenExceptionBase exc)
        {
            HasError = true;

            Logger.Instance.LogToReport(exc);
        }
    }

    private void ValidateAlphanumericOrNumeric(string value)
    {
        // When the attribute definition is not alphanumeric, any ASCII letter fails the check, for
        // example "A12". Text such as "123" or "12-3" passes.
        if (!CalvarenContext.AttributeDefinitions[OwnerMasterFile.Attribute].Alphanumeric
            && Regex.Matches(value, "[a-zA-Z]").Count > 0)
        {
            HasError = true;
            throw new InvalidFormatException(Id ?? value, SheetName, DisplayName, typeof(int), value.GetType(), value);
        }
    }

    private void SetMasterFileOperation(string value)
    {
        // The lookup ignores the attribute value's status.
        AttributeValueStructure attributeValue = AttributeHelper.GetStatusIndependentAttributeValue(
            OwnerMasterFile.Attribute, value);

        ((MasterFile)OwnerMasterFile).Operation =
            attributeValue == null ? Operation.Insert : Operation.Update;
    }

    private void ValidateLength(string value)
    {
        try
        {
            // Length is measured by LengthAsSql and compared with the field's Length. For example,
            // with Length 10, an eleven-character value fails.
            if (value.LengthAsSql() > Length)
            {
                // An id field with no Id is identified in the report by its own value instead.
                if (IsRelatedIdOrMainIdField() && string.IsNullOrEmpty(Id))
                {
                    throw new InvalidLengthException(value, SheetName, DisplayName, value.LengthAsSql(), Length);
                }

                throw new InvalidLengthException(Id, SheetName, DisplayName, value.LengthAsSql(), Length);
            }
        }
        catch (CalvarenExceptionBase exc)
        {
            HasError = true;

            Logger.Instance.LogToReport(exc);
        }
    }

    private void ValidateMinMax(string value)
    {
        // Each check catches its own exception, so a value can log both a max and a min failure.
        ValidateMaxValue(value);
        ValidateMinValue(value);
    }

    private void ValidateMaxValue(string value)
    {
        try
        {
            // Limits apply only to int, double, float and long fields. Text that does not parse as
            // a number is skipped here and left to ParseValue.
            if (Max != null
                && (FieldType == typeof(int)
                    || FieldType == typeof(double)
                    || FieldType == typeof(float)
                    || FieldType == typeof(long)))
            {
                // Limits are checked when the text parses as a number, read as the value is
                // (invariant culture). For example, with Max 10, "11" and "10.5" fail.
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                    && number > Max)
                {
                    throw new ValueOutOfMaxLimitException(Id, SheetName, DisplayName, number, Max.Value);
                }
            }
        }
        catch (CalvarenExceptionBase exc)
        {
            HasError = true;

            Logger.Instance.LogToReport(exc);
        }
    }

    private void ValidateMinValue(string value)
    {
        try
        {
            if (Min != null
                && (FieldType == typeof(int)
                    || FieldType == typeof(double)
                    || FieldType == typeof(float)
                    || FieldType == typeof(long)))
            {
                // For example, with Min 0, "-1" fails and "0" passes.
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                    && number < Min)
                {
                    throw new ValueOutOfMinLimitException(Id, SheetName, DisplayName, number, Min.Value);
                }
            }
        }
        catch (CalvarenExceptionBase exc)
        {
            HasError = true;

            Logger.Instance.LogToReport(exc);
        }
    }

    #endregion
}
