/*
 * Describes one attribute and its settings as public fields, with its relations to other
 * attributes held in Relations. MandatoryAddress is forced true for ids in
 * CalvarenConstants.AttributeIdsWithMandatoryAddress, and GetRelationDefinition finds a relation
 * by the related attribute's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public sealed class AttributeStructure
    {
        private bool _mandatoryAddress;
        public bool Alphanumeric;
        public string Attribute;
        public string AttributeId;
        public string DirectRelatedAttribute;
        public bool Form;
        public bool HasAutonumbering;
        public bool HasDocumentArchive;
        public bool HasDatesInRelations;
        public bool IsInWorkflow;
        public int Length;
        public int ActiveValuesCount;
        public int ValuesCount;
        public string Maintenance;
        public bool PeriodSet;
        public List<RelationStructure> Relations = new List<RelationStructure>();
        public bool Value;
        public string Status;
        public string DimNo;

        /// <summary>
        /// Ids listed in CalvarenConstants.AttributeIdsWithMandatoryAddress always report true, whatever
        /// was set; the setter only affects other attributes.
        /// </summary>
        public bool MandatoryAddress 
        {
            get
            {
                string[] inputAttributesIds = CalvarenConstants.AttributeIdsWithMandatoryAddress;
                if (inputAttributesIds.Contains(AttributeId))
                    return true;

                return _mandatoryAddress;
            }
            set { _mandatoryAddress = value; }
        }

        /// <summary>
        /// Formats the name followed by the id in parentheses; for example, an Attribute of Project
        /// and an AttributeId of P1 gives "Project (P1)".
        /// </summary>
        public override string ToString()
        {
            return Attribute + " (" + AttributeId + ")";
        }

        /// <summary>
        /// Returns the first relation whose Attribute equals the given name by ordinal,
        /// case-sensitive comparison, or null when none matches.
        /// </summary>
        public RelationStructure GetRelationDefinition(string attribute)
        {
            return Relations.FirstOrDefault(r => r.Attribute == attribute);
        }
    }
}
