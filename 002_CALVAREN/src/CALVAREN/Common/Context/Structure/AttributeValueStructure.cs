/*
 * Extends the value and description pair with the owning attribute, a status, a directly related
 * value, a PeriodFrom to PeriodTo range and the values of its relations.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Common.Context.Structure
{
    public sealed class AttributeValueStructure : ValueDescriptionStructure
    {
        private string _directRelatedValue;
        private string _attribute;
        private string _status;
        /// <summary>
        /// Both period bounds default to zero until assigned.
        /// </summary>
        private int _periodFrom;
        private int _periodTo;
        /// <summary>
        /// Relations starts as an empty list, so callers can add to it without creating one first.
        /// </summary>
        public List<RelationValueStructure> Relations = new List<RelationValueStructure>();
        
        public string DirectRelationValue
        {
            get { return _directRelatedValue; }
            set { _directRelatedValue = value; }
        }

        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public int PeriodFrom
        {
            get { return _periodFrom; }
            set { _periodFrom = value; }
        }

        public int PeriodTo
        {
            get { return _periodTo; }
            set { _periodTo = value; }
        }
    }
}
