/*
 * Serializable holder for one sheet: its name, whether it is selected, and its list of fields.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.CommonStructures
{
    [Serializable]
    public sealed class Sheet
    {
        public string Name { get; set; }
        public bool Selected { get; set; }
        public List<Field> Fields = new List<Field>();
    }
}
