/*
 * Pairs a field name with a master file name. The constructor fills both through the public
 * setters, which store any value, null included, without checks.
 */
namespace CALVAREN.Common.CommonStructures
{
    public class AcceptedField
    {
        private string _fieldName;
        private string _masterFile;

        public AcceptedField(string fieldName, string masterFile)
        {
            this.FieldName = fieldName;
            this.MasterFile = masterFile;
        }

        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        public string MasterFile
        {
            get { return _masterFile; }
            set { _masterFile = value; }
        }
    }
}
