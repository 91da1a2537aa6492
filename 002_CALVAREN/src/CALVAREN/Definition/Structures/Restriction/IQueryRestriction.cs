/*
 * A restriction described by a table, value and description column names, and a list of column
 * filters. It also has options to filter by client and by status.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.QueryRestriction", "CALVAREN.Internal")]
    public interface IQueryRestriction : IRestrictionBase
    {
        List<IQueryFilter> Filters { get; set; }
        string ValueCol { get; set; }
        string DescriptionCol { get; set; }
        string TableName { get; set; }
        bool FilterByClient { get; set; }
        string FilterByStatus { get; set; }
    }
}
