/*
 * Holds one flexi group: its name, description, optional table binding, connected attributes and
 * field definitions. Both lists start empty, so callers can add to them without a null check.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public sealed class FlexiGroupContextStructure
    {
        public IList<string> ConnectedAttributes = new List<string>();

        public string Description;

        public IList<FlexiFieldContextDefinition> Fields = new List<FlexiFieldContextDefinition>();

        public bool IsTable;

        public string Name;

        public string TableName;
    }
}
