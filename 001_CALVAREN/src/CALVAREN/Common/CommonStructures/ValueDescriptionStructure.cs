/*
 * Serializable pair of a code and a description, used as a base class for value types; the
 * description is reached only through GetDescription and SetDescription, not through a property.
 */
using System;

namespace CALVAREN.Common.CommonStructures
{
    [Serializable]
    public class ValueDescriptionStructure
    {
        public ValueDescriptionStructure(string code, string description)
        {
            Code = code;
            SetDescription(description);
        }

        /// <summary>
        /// The code-only constructor stores an empty description, while the parameterless
        /// constructor leaves both the code and the description null.
        /// </summary>
        public ValueDescriptionStructure(string code)
        {
            Code = code;
            SetDescription(String.Empty);
        }

        public ValueDescriptionStructure() { }
        private string _code;
        private string _description;
        
        public string Code { get { return _code; } set { _code = value; } }

        public string GetDescription() { return _description; }
        public void SetDescription(string description) { _description = description; }
    }
}
