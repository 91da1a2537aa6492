/*
 * Turns rows of a flexi-field sheet into flexi groups attached to master files that were already
 * parsed. For each row, CreateFlexiGroup clones the group definition, reads column 0 as the
 * owner's key and links the clone to that owner. When an owner is set, it builds one flexi field
 * per column from the definition's field with the same header name. A failed owner lookup of the
 * CalvarenExceptionBase kind is recorded on the group and in the report rather than thrown, so one
 * bad row does not stop the load.
 */
using System.Linq;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Reader.Base
{
    internal abstract class FlexiFieldParserBase : ParserBase
    {
        protected FlexiFieldParserBase(IMasterFile definition, DataFiller data) : base(definition, data)
        {
        }

        #region Methods

        /// <summary>
        /// Both validations run even when the owner lookup failed and no fields were filled.
        /// </summary>
        protected void CreateFlexiGroup(IFlexiGroup flexiGroupDefinition, int row)
        {
            Logger.Instance.Log(string.Format("Parsing rows for flexifield group: {0} Row: {1}", flexiGroupDefinition.DisplayName, row));
            // A clone per row keeps the shared definition untouched while each row gets its own
            // owner and fields.
            var flexiGroup = flexiGroupDefinition.ShallowClone();

            var ownerMasterFileKey = GetFieldValue(0, row);

            SetOwnerMasterFileFromFlexiGroup(flexiGroup, ownerMasterFileKey);

            if (flexiGroup.OwnerMasterFile != null)
            {
                FillFlexiFieldsValues(flexiGroupDefinition, row, flexiGroup);
            }

            flexiGroup.ValidateRelatedMasterFileNotRepeated();
            flexiGroup.ValidateParentChildRelations();
        }

        private void FillFlexiFieldsValues(IFlexiGroup flexiGroupDefinition, int row, IFlexiGroup flexiGroup)
        {
            // Every header column becomes a field, including column 0 that holds the owner key, so
            // the definition must declare a field under that header as well.
            for (var dataIndex = 0; dataIndex < Data.FieldNames.Count; dataIndex++)
            {
                var fieldValue = GetFieldValue(dataIndex, row);
                var fieldName = Data.FieldNames.ElementAt(dataIndex);

                // For an Update, a blank cell produces no field at all rather than an empty one;
                // for other operations, blank cells are stored as empty values.
                if (string.IsNullOrEmpty(fieldValue) && flexiGroup.Operation == Common.Operation.Update)
                {
                    continue;
                }

                var flexiField = CreateFlexiField(flexiGroupDefinition, flexiGroup, fieldName, fieldValue);
                flexiGroup.FlexiFields.Add(flexiField);
            }
        }

        private static IFlexiField CreateFlexiField(IFlexiGroup flexiGroupDefinition, IFlexiGroup flexiGroup, string fieldName, string fieldValue)
        {
            // A header name that is absent from the definition means the sheet no longer matches
            // it, and this stops the whole parse rather than just the row.
            if (flexiGroupDefinition.FlexiFields.All(x => x.FieldName != fieldName))
            {
                throw new PopupException("FlexiField structure has changed. Please regenerate the excel.");
            }

            var flexiField = (IFlexiField)flexiGroupDefinition.FlexiFields.First(x => x.FieldName == fieldName).ShallowClone();
            flexiField.OwnerFlexiGroup = flexiGroup;

            flexiField.SetValue(fieldValue);

            return flexiField;
        }

        private void SetOwnerMasterFileFromFlexiGroup(IFlexiGroup flexiGroup, string multiKey)
        {
            try
            {
                var ownerMasterFile = GetParentMasterFileWithMultiKey(flexiGroup, multiKey);
                flexiGroup.OwnerMasterFile = ownerMasterFile;
                ownerMasterFile.FlexiGroups.Add(flexiGroup);
            }
            catch (Common.Exceptions.Base.CalvarenExceptionBase ex)
            {
                // Only CalvarenExceptionBase errors are absorbed here: the group is flagged and
                // parsing goes on, while any other exception propagates.
                flexiGroup.HasError = true;
                Logger.Instance.LogToReport(ex);
            }
        }

        #endregion
    }
}
