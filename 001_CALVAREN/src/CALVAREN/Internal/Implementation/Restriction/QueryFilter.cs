namespace CALVAREN.Internal.Implementation.Restriction
{
    using Common.Interface.Structures.Restriction;

    /// <summary>
    /// One column = value condition, added with "and" to a QueryRestriction filter.
    /// </summary>
    internal sealed class QueryFilter : IQueryFilter
    {
        #region Implementation of IQueryFilter

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>
        /// The name of the column.
        /// </value>
        public string Column { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        #endregion
    }
}
