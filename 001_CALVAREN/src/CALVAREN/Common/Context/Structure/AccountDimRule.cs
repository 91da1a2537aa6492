/*
 * Holds one dimension rule of an account, built entirely from string inputs; the constructor
 * converts the flag and the matrix id out of text.
 */
using DimFlag = CALVAREN.Common.Context.Account.DimFlag;

namespace CALVAREN.Common.Context.Structure
{
    public class AccountDimRule
    {
        public AccountDimRule(string attribute, string attributeId, string dimFlag, string defaultValue, string matrixId, string relatedAttr, string relatedAttrId)
        {
            Attribute = attribute;
            AttributeId = attributeId;
            // Only the first character of dimFlag is cast to DimFlag, so extra characters are
            // ignored; an empty string throws IndexOutOfRangeException and null throws
            // NullReferenceException.
            Flag = (DimFlag)dimFlag[0];
            DefaultValue = defaultValue;
            // int.Parse throws on a null or non-numeric matrixId, so a bad value stops
            // construction instead of defaulting to 0.
            MatrixId = int.Parse(matrixId);
            RelatedAttribute = relatedAttr;
            RelatedAttributeId = relatedAttrId;
        }
        public string Attribute { get; set; }
        public string AttributeId { get; set; }
        public DimFlag Flag { get; set; }
        public string DefaultValue { get; set; }
        public int MatrixId { get; set; }
        public string RelatedAttribute { get; set; }
        public string RelatedAttributeId { get; set; }
    }
}
