/*
 * One attribute value: code and description from the base class, plus its attribute, status,
 * period range, direct relation value and the relation values loaded with it.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Context.Structure
{
    public sealed class AttributeValueStructure : CALVAREN.Common.CommonStructures.ValueDescriptionStructure
    {
        public List<RelationValueStructure> Relations = new List<RelationValueStructure>();
        public string DirectRelationValue { get; set; }
        public string Attribute { get; set; }
        public string Status { get; set; }
        public int PeriodFrom { get; set; }
        public int PeriodTo { get; set; }
    }
}
