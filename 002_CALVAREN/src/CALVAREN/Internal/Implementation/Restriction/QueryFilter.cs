/*
 * Holds one column and value pair that QueryRestriction turns into an equality condition.
 */
using CALVAREN.Definition.Structures.Restriction;

namespace CALVAREN.Internal.Implementation.Restriction;

internal sealed class QueryFilter : IQueryFilter
{
    public string Column { get; set; }
    public string Value { get; set; }
}
