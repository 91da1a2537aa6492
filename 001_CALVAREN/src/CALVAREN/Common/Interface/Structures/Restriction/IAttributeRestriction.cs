/*
 * Declares a restriction tied to an attribute by its AttributeId string, on top of the shared
 * restriction members.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.AttributeRestriction", "CALVAREN.Internal")]
    public interface IAttributeRestriction : IRestrictionBase
    {
        string AttributeId { get; set; }
    }
}
