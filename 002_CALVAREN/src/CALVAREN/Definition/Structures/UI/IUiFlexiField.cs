/*
 * A UI field that belongs to one flexi group and has a position within that group.
 */
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures.UI
{
    [Implement("CALVAREN.Internal.Implementation.UI.FlexiField.UiFlexiField", "CALVAREN.Internal")]
    public interface IUiFlexiField : IUiField
    {
        IUiFlexiGroup OwnerFlexiGroup { get; set; }
        int Order { get; set; }
    }
}
