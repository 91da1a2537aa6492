/*
 * Declares a restriction between an owner attribute and a flexi field attribute, with flags for
 * whether this side is the child and whether it is mandatory.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.ParentChildRestriction", "CALVAREN.Internal")]
    public interface IParentChildRestriction : IRestrictionBase
    {
        string OwnerAttribute { get; set; }
        string FlexiFieldAttribute { get; set; }
        bool IsChild { get; set; }
        bool Mandatory { get; set; }
    }
}
