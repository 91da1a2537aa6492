/*
 * A field inside a flexi group, with OwnerFlexiGroup linking back to that group.
 */
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures
{
    [Implement("CALVAREN.Internal.Implementation.FlexiField.FlexiField", "CALVAREN.Internal")]
    public interface IFlexiField : IField
    {
        IFlexiGroup OwnerFlexiGroup { get; set; }
    }
}
