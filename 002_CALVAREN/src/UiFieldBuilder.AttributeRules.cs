/*
 * Sets field visibility for a master file from the attribute definition it names: when the
 * attribute name is non-empty, its definition is looked up and the RelValue, PeriodFrom/PeriodTo
 * and Value1 fields are shown or hidden.
 */
using CALVAREN.Common.Context;
using CALVAREN.Definition.Structures.UI;

// ReSharper disable once CheckNamespace
internal abstract partial class UiFieldBuilder
{
    protected static void ApplyAttributeRules(IUiMasterFileBase masterFile)
    {
        var attribName = ((IUiMasterFile)masterFile).Attribute;
        if (!string.IsNullOrEmpty(attribName))
        {
            var attribValue = CalvarenContext.AttributeDefinitions[attribName];

            ApplyRelValueVisibility(masterFile, attribValue);

            ApplyPeriodVisibility(masterFile, attribValue);

            ApplyValueVisibility(masterFile, attribValue);
        }
    }
}
