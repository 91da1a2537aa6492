/*
 * Serializable document-archive value: code and description from the base class, a document type
 * and its list of index definitions.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public sealed class DocArchiveValueStructure : CALVAREN.Common.CommonStructures.ValueDescriptionStructure
    {
        public string DocType { get; set; }
        public List<DocArchiveIndexStructure> Indexes = new List<DocArchiveIndexStructure>();
    }
}
