/*
 * Flexi field UI definition that belongs to a flexi group and accepts defaults from the moment it
 * is constructed.
 */
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Internal.Implementation.UI.FlexiField;

internal sealed class UiFlexiField : UiField, IUiFlexiField
{
    public UiFlexiField()
    {
        AcceptDefault = true;
    }

    public IUiFlexiGroup OwnerFlexiGroup { get; set; }
    public int Order { get; set; }

    public override string DatabaseName
    {
        get
        {
            // The two marker field names map to an empty database name; any other name is used
            // unchanged.
            if (FieldName != "@$$##LineNumber##$$@" &&
                FieldName != "@$$##RelatedId##$$@")
                return FieldName;
            return "";
        }
    }
}
