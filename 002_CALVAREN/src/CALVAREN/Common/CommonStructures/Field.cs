using System;

namespace CALVAREN.Common.CommonStructures
{
    /// <summary>
    /// Serializable so a view definition's column list can be persisted with its selection state.
    /// </summary>
    [Serializable]
    public sealed class Field
    {
        string _name;
        bool _selected;

        /// <summary>
        /// Name of database column
        /// </summary>
        public string FieldName
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Is column selected in view definition
        /// </summary>
        public bool Selected
        {
            // Defaults to false, so a newly created field is unselected.
            get { return _selected; }
            set { _selected = value; }
        }
    }
}
