/*
 * Plain data for one employment record: position, resource, sequence ref and date range, plus its
 * relation values. Relations starts as an empty list, so it is never null by default.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.Context.Structure
{
    public sealed class PersonnelEmploymentStructure
    {
        public string Position { get; set; }

        public string Resource { get; set; }

        public string SequenceRef { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public List<RelationValueStructure> Relations = new List<RelationValueStructure>();
    }

    public sealed class RelationValueStructure
    {
        public string RelatedAttribute { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public double? Percentage { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }

        public int LineNumber { get; set; }

        /// <summary>
        /// Shallow copy via MemberwiseClone. Every member here is a string, value type or nullable,
        /// so the copy shares no mutable state. Callers must cast the returned object.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
