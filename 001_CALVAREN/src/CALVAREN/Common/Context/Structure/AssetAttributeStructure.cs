/*
 * Pairs an attribute name with its attribute id for asset use; both are set by the constructor and
 * stay writable afterwards.
 */
namespace CALVAREN.Common.Context.Structure
{
    public class AssetAttributeStructure
    {
        public AssetAttributeStructure(string attribute, string attributeId)
        {
            Attribute = attribute;
            AttributeId = attributeId;
        }

        public string Attribute { get; set; }
        public string AttributeId { get; set; }
    }
}
