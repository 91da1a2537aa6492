/*
 * Supplies allowed values for a field by reading a value column and a description column from a
 * table, narrowed by a generated filter. GetValues builds the filter text first, then tries the
 * shared restriction cache keyed by table, columns and filter. Only on a miss, signalled by null,
 * does it run the query through ServiceCaller and store the resulting list in the cache.
 */
using System.Collections.Generic;
using System.Linq;

using Agresso.Foundation;

using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction;

internal sealed class QueryRestriction : RestrictionBase, IQueryRestriction
{
    public QueryRestriction()
    {
    }

    public List<IQueryFilter> Filters { get; set; } = new();
    public string ValueCol { get; set; }
    public string DescriptionCol { get; set; }
    public string TableName { get; set; }
    public bool FilterByClient { get; set; }
    public string FilterByStatus { get; set; }

    protected override IEnumerable<ValueDescriptionStructure> GetValues()
    {
        // Fetch Query filter
        var queryFilter = GetQueryFilter();

        var queryResult = CalvarenContextRestrictionCache.GetDefinitionValues(TableName, ValueCol, DescriptionCol, queryFilter, "");

        if (queryResult != null)
            return queryResult;

        var list = ServiceCaller
            .ExecuteValueDescriptionQuery(ValueCol, DescriptionCol, TableName, queryFilter, "")
            .ToList();

        CalvarenContextRestrictionCache.AddDefinitionValue(TableName, ValueCol, DescriptionCol, queryFilter, "", list);

        return list;
    }

    /// <summary>
    /// Joins conditions with AND in a fixed order: client, then status, then each filter. For
    /// example, client EN, status N and a filter dim_1 = x give "client = 'EN' AND status = 'N' AND
    /// dim_1 = 'x' ". With no conditions the result is an empty string.
    /// </summary>
    private string GetQueryFilter()
    {
        string query = "";

        if (FilterByClient)
        {
            query = query + "client = '" + EscapeLiteral(AppContext.Session.Client) + "' ";
        }

        if (string.IsNullOrEmpty(FilterByStatus) == false)
        {
            if (query.Contains("client")) query += "AND ";
            query = query + "status = '" + EscapeLiteral(FilterByStatus) + "' ";
        }

        if (Filters is not null && Filters.Count > 0)
            foreach (var filter in Filters)
            {
                if (query.Contains("=")) query = query + "AND " + filter.Column + " = '" + EscapeLiteral(filter.Value) + "' ";
                else query = query + filter.Column + " = '" + EscapeLiteral(filter.Value) + "' ";
            }

        return query;
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside its quoted literal; null passes through
    /// as null.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
        return value?.Replace("'", "''");
    }
}
