/*
 * Declares a restriction whose values are read from a table, naming value and description columns,
 * a list of column filters, and options to filter by client and by status.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.QueryRestriction", "CALVAREN.Internal")]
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
