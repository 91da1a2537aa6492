/*
 * Declares a restriction driven by a single system value parameter, named as a string.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.SystemValueRestriction", "CALVAREN.Internal")]
    public interface ISystemValueRestriction : IRestrictionBase
    {
        string SystemValueParameter { get; set; }
    }
}
