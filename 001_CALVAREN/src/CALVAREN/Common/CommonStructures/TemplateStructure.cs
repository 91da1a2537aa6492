/*
 * Serializable template description that ties a master file, attribute and version to a list of
 * filters and a list of sheets, each sheet carrying its own fields.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.CommonStructures
{
    [Serializable]
    public sealed class TemplateStructure
    {
        public string MasterFile { get; set; }
        public string Attribute { get; set; }
        public string Version { get; set; }
        public List<Filter> Filters = new List<Filter>();
        public List<Sheet> Sheets = new List<Sheet>();
    }
}
