using Agresso.Foundation;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Internal.Implementation.Restriction
{
    /// <summary>
    /// <see cref="IDataListRestriction"/>
    /// </summary>
    internal sealed class DataListRestriction : RestrictionBase, IDataListRestriction
    {

        private string _assembly;
        private string _type;
        private string _arguments;
        private string _dbField;
        private string _tableName;

        /// <summary>
        /// <see cref="IDataListRestriction.Assembly"/>
        /// </summary>
        public string Assembly
        {
            get { return _assembly; }
            set { _assembly = value; }
        }

        /// <summary>
        /// <see cref="IDataListRestriction.Type"/>
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// <see cref="IDataListRestriction.Arguments"/>
        /// </summary>
        public string Arguments
        {
            get { return _arguments; }
            set { _arguments = value; }
        }

        /// <summary>
        /// <see cref="IDataListRestriction.DbField"/>
        /// </summary>
        public string DbField
        {
            get { return _dbField; }
            set { _dbField = value; }
        }

        /// <summary>
        /// <see cref="IDataListRestriction.TableName"/>
        /// </summary>
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        /// <summary>
        /// Gets the accepted values based on the assembly, type, arguments and dbField properties.
        /// </summary>
        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            // Fetched through the service for the current session's client each time; the base
            // class caches the result.
            return ServiceCaller.GetDataListValues(Assembly, Type, Arguments, DbField, TableName, AppContext.Session.Client);
        }
    }
}
