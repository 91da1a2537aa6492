/*
 * One column and value pair. IQueryRestriction holds a list of these as its Filters.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.QueryFilter", "CALVAREN.Internal")]
    public interface IQueryFilter
    {
        string Column { get; set; }
        string Value { get; set; }
    }
}
