/*
 * Serializable description of one attribute: its flags, length, value counts, status and its
 * relations to other attributes, with lookup of a relation by attribute name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public sealed class AttributeStructure
    {
        public bool Alphanumeric;
        public string Attribute;
        public string AttributeId;
        private bool _mandatoryAddress;

        /// <summary>
        /// Reads true whenever AttributeId is in AddressRules.KnownAttributes, whatever was
        /// assigned; the setter only changes the result for ids outside that set.
        /// </summary>
        public bool MandatoryAddress
        {
            get { return AddressRules.KnownAttributes.Contains(AttributeId) || _mandatoryAddress; }
            set { _mandatoryAddress = value; }
        }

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

        public override string ToString()
        {
            // Joins name and id with a pipe and ends with a closing bracket, e.g. "Client | C1]".
            return Attribute + " | " + AttributeId + "]";
        }

        public RelationStructure GetRelationDefinition(string attribute)
        {
            // Returns the first relation whose Attribute matches exactly, or null when none does;
            // later entries with the same attribute are never returned.
            return Relations.FirstOrDefault(r => r.Attribute == attribute);
        }
    }
}
