/*
 * Serializable index definition for a document archive: its attribute, length and sequence number,
 * whether parked or closed entries are allowed, and its flag.
 */
using System;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public sealed class DocArchiveIndexStructure
    {
        public string Attribute { get; set; }
        public int Length { get; set; }
        public int SequenceNo { get; set; }
        public bool AllowParked { get; set; }
        public bool AllowClosed { get; set; }
        public DocArchiveFlag Flag { get; set; }
    }
}
