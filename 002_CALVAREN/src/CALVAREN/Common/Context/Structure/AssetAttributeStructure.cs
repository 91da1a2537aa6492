/*
 * Pairs an attribute name with its attribute id; the constructor sets both through the properties,
 * and either can be changed afterwards.
 */
using System;

namespace CALVAREN.Common.Context.Structure
{
    public class AssetAttributeStructure
    {
        private string _attribute;
        private string _attributeId;

        public AssetAttributeStructure(string attribute, string attributeId)
        {
            Attribute = attribute;
            AttributeId = attributeId;
        }

        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        public string AttributeId
        {
            get { return _attributeId; }
            set { _attributeId = value; }
        }
    }
}
