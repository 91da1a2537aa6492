/*
 * Holds a query in an unfiltered and a filtered form, and keeps the filtered form only when it
 * differs from the unfiltered one, so HasFilters tells whether a distinct filtered query exists.
 */
using System;

namespace CALVAREN.DataRetriever.Handlers;

public class RetrieveQuery
{
    public RetrieveQuery(string query) => QueryWithoutFilters = query;

    /// <summary>
    /// Item1 is the filtered query and Item2 the unfiltered one.
    /// </summary>
    public RetrieveQuery(Tuple<string, string> tuple)
    {
        QueryWithoutFilters = tuple.Item2;
        QueryWithFilters    = tuple.Item1 == tuple.Item2 ? null : tuple.Item1;
    }

    public RetrieveQuery(string queryNoFilters, string queryWithFilters)
    {
        QueryWithoutFilters = queryNoFilters;
        // A filtered query ending in WHERE 1 = 1 adds no condition, so QueryWithFilters stays
        // null.
        if (queryWithFilters.TrimEnd().EndsWith("WHERE 1 = 1") == false)
            QueryWithFilters = queryNoFilters == queryWithFilters ? null : queryWithFilters;
    }

    public string QueryWithoutFilters { get; set; }

    public string QueryWithFilters { get; set; }

    public bool HasFilters => !string.IsNullOrEmpty(QueryWithFilters);
}
