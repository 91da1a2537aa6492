/*
 * Turns one sheet row of a flexifield group into a cloned group attached to its parent master
 * file, then fills it with flexifields cloned from the template by field name. Column 0 of the row
 * holds the parent key. A lookup failure while attaching is logged to the report and flags the
 * group instead of stopping the parse. A field name the template lacks throws instead.
 */
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
internal abstract class FlexiGroupParserBase : ParserBase
{
    protected void ParseFlexiGroupRow(IFlexiGroup groupTemplate, int row)
    {
        Logger.Instance.Log(
            $"Parsing rows for flexifield group: {groupTemplate.DisplayName} Row: {row}");
        // The template is left untouched; each row gets its own shallow clone to add fields to.
        IFlexiGroup flexiGroup = groupTemplate.ShallowClone();
        var parentKey = GetFieldValue(0, row);
        AttachToParentMasterFile(flexiGroup, parentKey);
        // Fields are parsed only when a parent was found; the two validations below still run on a
        // group left without an owner.
        if (flexiGroup.OwnerMasterFile != null)
            ParseFlexiFields(groupTemplate, row,
                flexiGroup);

        flexiGroup.ValidateRelatedMasterFileNotRepeated();
        flexiGroup.ValidateParentChildRelations();
    }
    private void ParseFlexiFields(IFlexiGroup groupTemplate,
        int row,
        IFlexiGroup flexiGroup)
    {
        // Every column is visited, including column 0 that carried the parent key, so its name
        // must also exist in the template or CreateFlexiField throws.
        for (var index = 0; index < Data.FieldNames.Count; index++)
        {
            var fieldValue = GetFieldValue(index, row);
            var fieldName = Data.FieldNames.ElementAt(index);
            // if this field is empty then we_need to check the
            // operation and if it is update we will not update
            // the field value
            if (string.IsNullOrEmpty(fieldValue))
                if (flexiGroup.Operation == Operation.Update)
                    continue;
            var flexiField = CreateFlexiField(groupTemplate, flexiGroup,
                fieldName, fieldValue);
            flexiGroup.FlexiFields.Add(flexiField);
        }
    }
    private static IFlexiField CreateFlexiField(IFlexiGroup groupTemplate,
        IFlexiGroup flexiGroup, string fieldName,
        string fieldValue)
    {
        // A column name the template does not contain means the sheet no longer matches the group
        // structure, so parsing stops with a popup asking to regenerate the excel.
        if (groupTemplate.FlexiFields.All(field => field.FieldName != fieldName))
            throw new PopupException("FlexiField structure has changed. Please regenerate the excel.", false);

        IFlexiField flexiField =
            ((IFlexiField)groupTemplate.FlexiFields.First(field => field.FieldName == fieldName)
                .ShallowClone());
        flexiField.OwnerFlexiGroup = flexiGroup;
        flexiField.SetValue(fieldValue);
        return flexiField;
    }
    private void AttachToParentMasterFile(IFlexiGroup flexiGroup,
        string parentKey)
    {
        try
        {
            var parent = GetParentMasterFileWithMultiKey(flexiGroup, parentKey);
            flexiGroup.OwnerMasterFile = parent;
            parent.FlexiGroups.Add(flexiGroup);
        }
        catch (CalvarenExceptionBase exception)
        {
            // The group is marked as failed and the error goes to the report; exceptions of other
            // types propagate to the caller.
            flexiGroup.HasError = true;
            Logger.Instance.LogToReport(exception);
        }
    }
}
