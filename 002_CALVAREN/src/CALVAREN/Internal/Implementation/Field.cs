/*
 * Represents one column value of a master-file row and adds sheet-specific rules on top of
 * FieldBase. Length and Id are derived from the owning master file and the shared CalvarenContext
 * definitions rather than stored alone. ValidateField runs the relation checks on relation sheets,
 * then the asset-group check on the Asset sheet, then the base validation. The relation checks
 * read the row's RelAttr field through GetRelatedAttributeValue and record their failures on
 * HasError and the report instead of throwing.
 */
using System;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Internal.Implementation.Base;

namespace CALVAREN.Internal.Implementation
{
    internal sealed class Field : FieldBase, IField
    {
        /// <summary>
        /// Null until a length is set; while null the getter falls back to a default.
        /// </summary>
        private int? _length = null;

        protected internal override int Length
        {
            get
            {
                // Key columns of the main attribute take the attribute definition's length, except
                // PeriodFrom and Status, which keep their own length.
                if (IsRelatedIdOrMainIdField()
                    && FieldName != "PeriodFrom"
                    && FieldName != "Status")
                    return CalvarenContext.AttributeDefinitions[OwnerMasterFile.Attribute].Length;

                if (_length.HasValue)
                {
                    // Numeric columns get three extra characters; for example a long field set to
                    // length 10 reports 13.
                    if (FieldType == typeof(long))
                        return _length.Value + 3;

                    if (FieldType == typeof(double))
                        return _length.Value + 3;

                    return _length.Value;
                }

                // No length was set, so a wide default is used.
                return 2000;
            }
            set
            {
                _length = value;
            }
        }

        public override string Id
        {
            get
            {
                // The row's Id comes from its first related-id or main-id field, so every field of
                // a row reports the same Id even when it is not a key itself.
                IField field = OwnerMasterFile.Fields.FirstOrDefault(x => x.IsRelatedIdOrMainIdField());
                if (field != null)
                    return field.Value.ToString();

                if (IsRelatedIdOrMainIdField())
                    return Value?.ToString();

                return null;
            }
        }

        public override string SheetName
        {
            get { return OwnerMasterFile.DisplayName; }
        }

        public override bool IsRelatedIdOrMainIdField()
        {
            // A key field named RelatedId counts as an id field whatever the key columns are;
            // otherwise the database name must be one of the owning master file's key columns.
            if (KeyField && FieldName == "RelatedId")
                return true;

            return KeyField && OwnerMasterFile is IMasterFile
                   && ((IMasterFile)OwnerMasterFile).KeyColumns.Contains(DatabaseName);
        }

        public override IField ShallowClone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares the owner master file
            // and value references.
            return (IField)MemberwiseClone();
        }

        protected override void ValidateField(string value)
        {
            // Relation sheets run all three relation checks; each one acts only on fields whose
            // name contains its own marker text.
            if (OwnerMasterFile.MasterFileName.Contains("_Relation"))
            {
                ValidateRelationPercentage(value);

                ValidateRelationValue1(value);

                ValidateRelationValue(value);
            }

            // On the Asset sheet the chosen asset group must have the sheet's attribute as its
            // base attribute; an unknown group yields a null base attribute and is also rejected
            // when the attribute is set. This error is thrown, unlike the relation checks.
            if (OwnerMasterFile.MasterFileName == "Asset"
                && FieldName == "AssetGroup"
                && CalvarenContext.AssetGroupDefinitions.SingleOrDefault(ag => ag.AssetGroup == value)?.BaseAttribute != OwnerMasterFile.Attribute)
            {
                throw new InvalidAssetGroupException(Id, OwnerMasterFile.DisplayName, value, OwnerMasterFile.Attribute);
            }

            base.ValidateField(value);
        }

        private void ValidateRelationPercentage(string value)
        {
            if (FieldName.Contains("Percentage"))
            {
                try
                {
                    // Skipped when RelAttr is already in error, so one bad attribute is not
                    // reported again for each dependent column.
                    if (!GetRelatedAttributeValue(out var relatedAttribute))
                        return;

                    // A disallowed percentage only logs a warning; the range check still runs.
                    if (!CalvarenContext.AttributeDefinitions[OwnerMasterFile.Attribute].GetRelationDefinition(relatedAttribute).AllowPercentage)
                        Logger.Instance.LogWarning("Id: " + Id + ", Sheet: " + SheetName + $". Attribute: {relatedAttribute}. WARNING: This attribute doesn't allow percentage.");

                    // Bounds are inclusive: 0 and 100 pass, while 100.5 or -1 are rejected.
                    // Parsing uses the invariant culture, so the decimal separator is a dot.
                    if (double.Parse(value, System.Globalization.CultureInfo.InvariantCulture) > 100
                        || double.Parse(value, System.Globalization.CultureInfo.InvariantCulture) < 0)
                        throw new InvalidRelPercentageException(Id, SheetName, relatedAttribute);
                }
                catch (CalvarenExceptionBase e)
                {
                    // Relation failures are caught and recorded so validation of the remaining
                    // fields continues.
                    HasError = true;
                    Logger.Instance.LogToReport(e);
                }
            }
        }

        private void ValidateRelationValue1(string value)
        {
            if (FieldName.Contains("Value1"))
            {
                try
                {
                    if (!GetRelatedAttributeValue(out var relatedAttribute))
                        return;

                    // Only a nonzero integer is rejected when the relation does not allow a value;
                    // "0" or text that is not an integer passes.
                    if (int.TryParse(value, out var parsedValue)
                        && parsedValue != 0
                        && !CalvarenContext.AttributeDefinitions[OwnerMasterFile.Attribute].GetRelationDefinition(relatedAttribute).AllowValue)
                        throw new InvalidRelFieldException(Id, SheetName, relatedAttribute, DisplayName);
                }
                catch (CalvarenExceptionBase e)
                {
                    HasError = true;
                    Logger.Instance.LogToReport(e);
                }
            }
        }

        private void ValidateRelationValue(string value)
        {
            if (FieldName.Contains("RelValue"))
            {
                try
                {
                    if (!GetRelatedAttributeValue(out var relatedAttribute))
                        return;

                    // An empty value is an error only when the relation is mandatory.
                    if (string.IsNullOrEmpty(value))
                    {
                        if (CalvarenContext.AttributeDefinitions[OwnerMasterFile.Attribute].GetRelationDefinition(relatedAttribute).Mandatory)
                            throw new MandatoryRelValueException(Id, relatedAttribute);
                    }
                    else if (relatedAttribute != OwnerMasterFile.Attribute || value != Id)
                    {
                        // A row relating to itself (same attribute and value equal to its own Id)
                        // is not looked up. Otherwise the value must be an active value of the
                        // related attribute, unless that attribute's maintenance is "O" or the
                        // settings skip attribute validation.
                        if (CalvarenContext.AttributeDefinitions[relatedAttribute].Maintenance != "O" &&
                            !SettingsManager.GetSettings().SkipAttributeValidation &&
                            !AttributeHelper.ActiveValueExists(relatedAttribute, value))
                            throw new InvalidRelValueException(Id, SheetName, value, relatedAttribute);
                    }
                }
                catch (CalvarenExceptionBase e)
                {
                    HasError = true;
                    Logger.Instance.LogToReport(e);
                }
            }
        }

        private bool GetRelatedAttributeValue(out string relatedAttribute)
        {
            relatedAttribute = "";

            // First requires a RelAttr field on the row; a missing one throws.
            if (OwnerMasterFile.Fields.First(f => f.FieldName == "RelAttr").HasError)
                return false;

            relatedAttribute = OwnerMasterFile.GetFieldValue("RelAttr");

            // An empty RelAttr means that column has not been filled yet, so the relation columns
            // must come after it in the sheet.
            if (string.IsNullOrEmpty(relatedAttribute))
                throw new UnhandledException("Incorrect column order in the Relation tab. Regenerate excel and respect the column order in the Relation tab");

            return true;
        }
    }
}
