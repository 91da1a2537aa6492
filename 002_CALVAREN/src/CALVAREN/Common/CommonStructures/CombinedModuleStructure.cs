/*
 * Plain holder for a module's name, its display name and a licensed flag. No accessor has logic or
 * validation.
 */
namespace CALVAREN.Common.CommonStructures
{
    public sealed class CombinedModuleStructure
    {
        string _name;
        string _displayName;
        bool _licensed;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        /// <summary>
        /// Stays false until it is set.
        /// </summary>
        public bool Licensed
        {
            get { return _licensed; }
            set { _licensed = value; }
        }

    }
}
