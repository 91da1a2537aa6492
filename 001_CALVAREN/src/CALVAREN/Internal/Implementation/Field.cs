/*
 * Models an ordinary master-file field on top of FieldBase: it takes the column width, the row id
 * and the sheet name from the owning master file, and adds extra validation. ValidateField runs
 * three relation checks on relation sheets and an asset group check on the main asset sheet, then
 * hands over to the base validation. The relation checks share GetRelatedAttributeValue to read
 * the row's related attribute. They report failures by setting HasError and logging rather than
 * throwing, so validation of the field carries on.
 */
namespace CALVAREN.Internal.Implementation
{
    #region Usings

    using System;
    using System.Data;
    using System.Globalization;
    using System.Linq;

    using Common.Context.Structure;
    using Common.Helpers;
    using Common.Interface.Structures;
    using Common.Exceptions.Types;
    using Common.Resources;

    using Internal.Implementation.Base;

    #endregion

    /// <summary>
    /// Class for a general Field in a masterfile
    /// </summary>
    internal sealed class Field : FieldBase, IField
    {
        #region Fields

        /// <summary>
        /// Width stored through the Length setter; null means no width was set, so the getter falls
        /// back to a default.
        /// </summary>
        private int? _length;

        #endregion
        #region Constructor

        public Field()
        {
        }

        #endregion

        #region Properties

        protected internal override int Length
        {
            get
            {
                // Id fields other than Classification and Location take their width from the
                // owner's master file structure and ignore any stored length.
                if (IsRelatedIdOrMainIdField() && FieldName != MainSheetHeaders.Classification && FieldName != MainSheetHeaders.Location)
                {
                    return AttributeRegistry.GetMasterFileStructures()[OwnerMasterFile.Attribute].Length;
                }

                if (_length != null)
                {
                    // Numeric columns get three extra characters on top of the stored length, e.g.
                    // a Double with a stored length of 10 reports 13.
                    if (FieldType == typeof(Int64) || FieldType == typeof(Double))
                    {
                        return (int)_length + 3;
                    }

                    return (int)_length;
                }

                // Default width when no length has been set and the field is not an id field.
                return 2000;
            }
            set => _length = value;
        }

        public override string Id
        {
            get
            {
                // The row id comes from the first id field among the owner's fields, which may be
                // this field itself; the fallback below is used only when no field in the owner's
                // Fields qualifies.
                var field = OwnerMasterFile.Fields.FirstOrDefault(x => x.IsRelatedIdOrMainIdField());
                if (field != null)
                {
                    return Convert.ToString(field.Value);
                }
                if (IsRelatedIdOrMainIdField())
                {
                    return Convert.ToString(Value);
                }
                return null;
            }
        }

        public override string SheetName => OwnerMasterFile.DisplayName;

        #endregion Properties

        #region Methods

        public override bool IsRelatedIdOrMainIdField()
        {
            // Classification counts as an id field whenever it is a key; any other key field
            // counts only when the owner is an IMasterFile whose KeyColumns lists this field's
            // DatabaseName.
            return (KeyField && FieldName == MainSheetHeaders.Classification) ||
                (KeyField && OwnerMasterFile is IMasterFile && OwnerMasterFile.KeyColumns.Contains(DatabaseName));
        }

        public override IField ShallowClone()
        {
            // MemberwiseClone copies field by field, so the clone shares reference-type members,
            // such as the owning master file, with the original.
            return (Field)MemberwiseClone();
        }

        protected override void ValidateField(string value)
        {
            // The relation checks catch their own exceptions, so a failure there does not stop the
            // asset group check or the base validation.
            if (OwnerMasterFile.MasterFileName.Contains(AssetHeaders.Asset_Relations))
            {
                ValidateRelationPercentage(value);
                ValidateRelationValue1(value);
                ValidateRelationValue(value);
            }

            if (OwnerMasterFile.MasterFileName == MainSheetHeaders.MainAsset && FieldName == MainSheetHeaders.AssetGroup)
            {
                // A value that matches no asset group is reported as an invalid asset group.
                var selectedAssetGroup =
                    AttributeRegistry.GetAssetGroups().SingleOrDefault(ag => ag.AssetGroup == value);

                // A group whose base attribute differs from the sheet's attribute is rejected as
                // well; two groups with the same name make SingleOrDefault throw instead.
                if (selectedAssetGroup?.BaseAttribute != OwnerMasterFile.Attribute)
                {
                    throw new InvalidAssetGroupException(
                        Id,
                        OwnerMasterFile.DisplayName,
                        value,
                        OwnerMasterFile.Attribute);
                }
            }

            // Base validation runs only after the asset group check has passed.
            base.ValidateField(value);
        }

        private void ValidateRelationPercentage(string value)
        {
            if (FieldName.Contains(CALVARENConstants.RelationsPercent))
            {
                try
                {
                    // False means the related attribute field already has an error, so this check
                    // is skipped instead of reporting a second problem.
                    if (!GetRelatedAttributeValue(out var relatedAttribute))
                    {
                        return;
                    }

                    // Check if the relationdefinition supports a percentage
                    var allowPercentage = AttributeRegistry.GetMasterFileStructures()[OwnerMasterFile.Attribute]
                        .GetRelationDefinition(relatedAttribute).AllowPercentage;
                    if (!allowPercentage)
                    {
                        // This needs to be a Warning and not an error
                        // The field cannot be recovered ( Will not let the user fix the error)
                        var message = MessageHelper.GetWarningMessage(
                            WarningTypes.PercentageNotSupported,
                            Id,
                            SheetName,
                            relatedAttribute);
                        // Checking first keeps an identical warning from being added to the list
                        // twice.
                        if (!DatabaseCache.IsWarningMessageExist(message))
                        {
                            DatabaseCache.AddMessagesToList(message);
                        }
                    }

                    // The range 0 to 100 is inclusive, e.g. "100" passes and "150" throws; text
                    // that does not parse as a number also throws and is handled by the catch
                    // below.
                    var isOutOfRange = double.Parse(value, CultureInfo.InvariantCulture) > 100 ||
                               double.Parse(value, CultureInfo.InvariantCulture) < 0;
                    if (isOutOfRange)
                    {
                        throw new InvalidRelPercentageException(Id, SheetName, relatedAttribute);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a missing Related_Attribute field, marks this field
                    // as erroneous and is logged instead of reaching ValidateField.
                    HasError = true;
                    ErrorLogger.LogAndShow(ex);
                }
            }
        }

        private void ValidateRelationValue1(string value)
        {
            if (FieldName.Contains(AssetHeaders.Relationship_Value1))
            {
                try
                {
                    if (!GetRelatedAttributeValue(out var relatedAttribute))
                    {
                        return;
                    }

                    // Only a non-zero integer needs the definition's permission: "0", an empty
                    // value or text such as "1.5" that does not parse as int skips the check.
                    if (int.TryParse(value, out var result) && (result != 0))
                    {
                        // Check if the relationdefinition supports a value
                        var allow = AttributeRegistry.GetMasterFileStructures()[OwnerMasterFile.Attribute]
                            .GetRelationDefinition(relatedAttribute).AllowValue;
                        if (!allow)
                        {
                            throw new InvalidRelFieldException(Id, SheetName, relatedAttribute, DisplayName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    HasError = true;
                    ErrorLogger.LogAndShow(ex);
                }
            }
        }

        private void ValidateRelationValue(string value)
        {
            if (FieldName.Contains(CALVARENConstants.IdValue))
            {
                try
                {
                    if (!GetRelatedAttributeValue(out var relatedAttribute))
                    {
                        return;
                    }

                    // An empty value is an error only when the relation definition marks the
                    // relation as mandatory.
                    if (string.IsNullOrEmpty(value))
                    {
                        if (AttributeRegistry.GetMasterFileStructures()[OwnerMasterFile.Attribute].GetRelationDefinition(relatedAttribute).Mandatory)
                        {
                            throw new MandatoryRelValueException(Id, relatedAttribute);
                        }
                    }
                    else
                    {
                        // A row that relates to itself, with the same attribute and a value equal
                        // to its own id, is accepted without the lookup below.
                        if (relatedAttribute == OwnerMasterFile.Attribute && value == Id)
                        {
                            return;
                        }

                        // The value is rejected only when all three hold: the related attribute's
                        // Maintenance is not Active, this is not the first-time load, and no
                        // active value with this id exists for that attribute.
                        if (AttributeRegistry.GetMasterFileStructures()[relatedAttribute].Maintenance != CALVARENConstants.Active &&
                            !AppSettings.GetInstance().IsFirstTimeLoad() &&
                            !AttributeHelper.ActiveValueExists(relatedAttribute, value))
                        {
                            throw new InvalidRelValueException(Id, SheetName, value, relatedAttribute);
                        }
                    }
                }
                catch (Exception ex)
                {
                    HasError = true;
                    ErrorLogger.LogAndShow(ex);
                }
            }
        }

        private bool GetRelatedAttributeValue(out string relatedAttribute)
        {
            relatedAttribute = string.Empty;

            // First throws if the owner has no Related_Attribute field; the calling validators
            // catch that and mark the field as erroneous.
            var relations = OwnerMasterFile.Fields.First(f => f.FieldName == AssetHeaders.Related_Attribute);
            if (relations.HasError)
            {
                return false;
            }

            relatedAttribute = OwnerMasterFile.GetFieldValue(AssetHeaders.Related_Attribute);

            if (string.IsNullOrEmpty(relatedAttribute))
            {
                // An empty related attribute is raised as an exception, which the calling
                // validator catches and logs.
                throw new MissingRelatedAttributeException(AssetHeaders.Related_Attribute);
            }

            return true;
        }

        #endregion
    }
}
