namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using System.Linq;
    using Base;
    using Common.CommonStructures;
    using Common.Interface.Structures.Restriction;

    /// <summary>
    /// Accepted values come from a table through the value and description columns, filtered by
    /// client, status and extra column conditions.
    /// </summary>
    internal sealed class QueryRestriction : RestrictionBase, IQueryRestriction
    {
        /// <summary>
        /// Columns are inserted into the filter as given; only the values are escaped.
        /// </summary>
        public List<IQueryFilter> Filters { get; set; } = new List<IQueryFilter>();

        #region Implementation of IQueryRestriction

        /// <summary>
        /// Gets or sets the database value column to get from.
        /// </summary>
        /// <value>
        /// The database value column to get from.
        /// </value>
        public string ValueCol { get; set; }

        /// <summary>
        /// Gets or sets the database description column to get from.
        /// </summary>
        /// <value>
        /// The database description column to get from.
        /// </value>
        public string DescriptionCol { get; set; }

        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        public string TableName { get; set; }

        /// <summary>
        /// If the query restriction should be filtering values by client.
        /// </summary>
        public bool FilterByClient { get; set; }

        /// <summary>
        /// The status value the query should be filtered with as well (e.g. Status='Active').
        /// </summary>
        public string FilterByStatus { get; set; }

        #endregion

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            string queryFilter = GetQueryFilter();
            // The filter string is passed to the service as built; an empty string means there is
            // no filter at all.
            return ServiceCaller.GetDefinitionValues(TableName, ValueCol, DescriptionCol, queryFilter, string.Empty)
                .ToList();
        }

        private string GetQueryFilter()
        {
            string filter = string.Empty;
            if(FilterByClient)
            {
                // Example result: [Client]='X' and [Status]='Active'
                filter += @"[Client]='" + EscapeValue(AppSettings.Default.Client) + @"' ";
            }
            if(!string.IsNullOrEmpty(FilterByStatus))
            {
                // Checks whether a client condition was already written, so "and" is needed to
                // join the next condition.
                if(filter.Contains("='"))
                {
                    filter += @" and ";
                }
                filter += @"[Status]='" + EscapeValue(FilterByStatus) + @"' ";
            }
            if(Filters.FillsNeeds())
            {
                foreach(IQueryFilter queryFilter in Filters)
                {
                    // Checks whether a condition was already written, so "and" is needed to
                    // join the next condition.
                    if(!string.IsNullOrEmpty(filter))
                    {
                        filter += @" and " + queryFilter.Column + @"='" + EscapeValue(queryFilter.Value) + @"' ";
                    }
                    else
                    {
                        filter += queryFilter.Column + @"='" + EscapeValue(queryFilter.Value) + @"' ";
                    }
                }
            }
            return filter;
        }

        private static string EscapeValue(string value)
        {
            // Quotes are doubled for SQL string literals, so O'Neil becomes O''Neil; null stays
            // null.
            return value?.Replace("'", "''");
        }
    }
}
