/*
 * Declares a restriction tied to a relation by its AttributeId, alongside the shared restriction
 * members.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.RelationRestriction", "CALVAREN.Internal")]
    public interface IRelationRestriction : IRestrictionBase
    {
        string AttributeId { get; set; }
    }
}
