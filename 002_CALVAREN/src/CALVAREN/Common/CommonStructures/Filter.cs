using System;

namespace CALVAREN.Common.CommonStructures
{
    /// <summary>
    /// Describes one filter condition on a master file column; the value is kept as a string
    /// whatever the column type.
    /// </summary>
    [Serializable]
    public class Filter
    {
        string _masterFileName;
        string _fieldName;
        SqlOperator _operator;
        string _value;

        /// <summary>
        /// Name of master file e.g. User
        /// </summary>
        public string MasterFileName
        {
            get { return _masterFileName; }
            set { _masterFileName = value; }
        }

        /// <summary>
        /// Name of database column
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /// <summary>
        /// The SQL operator
        /// </summary>
        public SqlOperator Operator
        {
            // Defaults to the first member of SqlOperator when left unset.
            get { return _operator; }
            set { _operator = value; }
        }

        /// <summary>
        /// The SQL Value
        /// </summary>
        public string Value
        {
            // Held as text; converting it to the column's type is left to whoever builds the
            // query.
            get { return _value; }
            set { _value = value; }
        }
    }
}
