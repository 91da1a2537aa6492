/*
 * Declares a restriction whose accepted values come from a query held as plain text.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.RawQueryRestriction", "CALVAREN.Internal")]
    public interface IRawQueryRestriction : IRestrictionBase
    {
        string Query { get; set; }
    }
}
