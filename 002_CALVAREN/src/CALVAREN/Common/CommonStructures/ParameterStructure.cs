/*
 * Pairs a string value with a boolean flag. The constructor sets both through the properties, and
 * either can be changed later.
 */
namespace CALVAREN.Common.CommonStructures
{
    public class ParameterStructure
    {
        private string _value;
        private bool _flag;

        public ParameterStructure(string value, bool flag)
        {
            this.Value = value;
            this.Flag = flag;
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public bool Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }
    }
}
