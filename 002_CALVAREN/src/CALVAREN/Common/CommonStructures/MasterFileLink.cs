/*
 * Stores three strings: a child master file name, a parent field and a child field. The class only
 * holds them and checks nothing.
 */
namespace CALVAREN.Common.CommonStructures
{
    public class MasterFileLink
    {
        /// <summary>
        /// All three fields are null until they are set.
        /// </summary>
        private string _childMasterFileName;
        private string _parentField;
        private string _childField;

        public string ChildMasterFileName
        {
            get { return _childMasterFileName; }
            set { _childMasterFileName = value; }
        }

        public string ParentField
        {
            get { return _parentField; }
            set { _parentField = value; }
        }

        public string ChildField
        {
            get { return _childField; }
            set { _childField = value; }
        }
    }
}
