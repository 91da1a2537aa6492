/*
 * The screen-side view of a field: names, type as text, default, visibility, length, and whether
 * it shows in data retrieval. Type is a string here, unlike IFieldBase.FieldType.
 */
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures.UI
{
    [Implement("CALVAREN.Internal.Implementation.UI.UiField", "CALVAREN.Internal")]
    public interface IUiField : IUiSelectableField
    {
        bool RelatedIdOrMainIdField { get; set; }
        string FieldName { get; set; }
        string DisplayName { get; set; }
        string DefaultValue { get; set; }
        bool AcceptDefault { get; set; }
        string Type { get; set; }
        bool Hidden { get; set; }
        string Description { get; set; }
        int Length { get; set; }
        string DatabaseName { get; set; }
        bool ShowInDataRetrieve { get; set; }
        string ToString();
    }
}
