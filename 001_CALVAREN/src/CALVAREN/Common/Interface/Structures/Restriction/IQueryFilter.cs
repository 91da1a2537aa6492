/*
 * Holds one column and value pair, the element type of IQueryRestriction.Filters.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.QueryFilter", "CALVAREN.Internal")]
    public interface IQueryFilter
    {
        string Column { get; set; }
        string Value { get; set; }
    }
}
