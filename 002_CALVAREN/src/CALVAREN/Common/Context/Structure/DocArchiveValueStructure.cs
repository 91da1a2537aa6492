/*
 * Holds a document archive definition value: the inherited value and description plus a document
 * type and the list of index attributes.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public sealed class DocArchiveValueStructure : ValueDescriptionStructure
    {
        private string _docType;
        public List<DocArchiveIndexStructure> Indexes = new List<DocArchiveIndexStructure>();

        public string DocType
        {
            get { return _docType; }
            set { _docType = value; }
        }
    }
}
