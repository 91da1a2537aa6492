namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Base;
    using Common.CommonStructures;
    using Common.Interface.Structures.Restriction;
    
    /// <summary>
    /// Values come from a data list class, named by assembly and type, that the service runs with
    /// the given arguments.
    /// </summary>
    internal sealed class DataListRestriction : RestrictionBase, IDataListRestriction
    {
        #region Implementation of IDataListRestriction

        /// <summary>
        /// Gets or sets the assembly of the DataListClass.
        /// </summary>
        /// <value>
        /// The assembly.
        /// </value>
        public string Assembly { get; set; }

        /// <summary>
        /// Gets or sets the type of the <see cref="IDataListRestriction" />.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the arguments for the data list class.
        /// </summary>
        /// <value>
        /// The arguments.
        /// </value>
        public string Arguments { get; set; }

        /// <summary>
        /// Gets or sets database field to get the values from.
        /// </summary>
        /// <value>
        /// The db field to get the value from.
        /// </value>
        public string DbField { get; set; }
        
        /// <summary>
        /// Gets or sets name of the table to get database values from.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        public string TableName { get; set; }
        #endregion

        /// <summary>
        /// Gets the accepted values.
        /// </summary>
        /// <returns>List of <see cref="ValueDescriptionStructure" /></returns>
        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            // All five settings are passed through unchanged; the service does the loading, and
            // the call happens only on the first read of AcceptedValues.
            return ServiceCaller.GetDataListValues(Assembly, Type, Arguments, DbField, TableName);
        }
    }
}
