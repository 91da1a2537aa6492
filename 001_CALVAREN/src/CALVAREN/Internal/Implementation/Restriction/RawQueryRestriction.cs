namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using System.Linq;
    using Base;
    using Common.CommonStructures;
    using Common.Interface.Structures.Restriction;

    /// <summary>
    /// This class is used to get accepted values with raw query
    /// </summary>
    /// <seealso cref="CALVAREN.Internal.Implementation.Restriction.Base.RestrictionBase" />
    /// <seealso cref="CALVAREN.Common.Interface.Structures.Restriction.IRawQueryRestriction" />
    internal class RawQueryRestriction : RestrictionBase, IRawQueryRestriction
    {
        #region Implementation of IRawQueryRestriction

        /// <summary>
        /// Gets or sets the query which is applied to the database.
        /// </summary>
        /// <value>
        /// The query.
        /// </value>
        public string Query { get; set; }

        #endregion
        
        /// <summary>
        /// The query text goes to the service unchanged.
        /// </summary>
        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            return
                ServiceCaller.GetDefinitionValues(Query)
                    .ToList();
        }
    }
}
