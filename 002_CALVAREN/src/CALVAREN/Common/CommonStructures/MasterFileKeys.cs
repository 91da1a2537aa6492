/*
 * Records one master file key field with its value before and after a change. All three strings
 * start as null.
 */
namespace CALVAREN.Common.CommonStructures
{
    public class MasterFileKeys
    {
        private string _keyfieldname = null;
        private string _keyFieldOldValue = null;
        private string _keyFieldNewValue = null;

        public string KeyFieldName
        {
            get { return _keyfieldname; }
            set { _keyfieldname = value; }
        }

        /// <summary>
        /// Stays null until it is set, as do the key field name and the new value.
        /// </summary>
        public string KeyFieldOldValue
        {
            get { return _keyFieldOldValue; }
            set { _keyFieldOldValue = value; }
        }

        public string KeyFieldNewValue
        {
            get { return _keyFieldNewValue; }
            set { _keyFieldNewValue = value; }
        }
    }
}
