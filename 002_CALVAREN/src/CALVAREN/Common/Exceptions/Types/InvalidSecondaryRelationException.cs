/*
 * Reports a relation whose secondary relation in the named sheet does not exist. Unlike most
 * messages here, it has no Id prefix and shows the id as RelatedId.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidSecondaryRelationException : CalvarenExceptionBase
    {
        public InvalidSecondaryRelationException(string id, string mfName, string secondaryRelatedMfName)
        {
            SetIdNumber(ref id);
            ExcMessage = "There is a relation in sheet \"" + mfName + "\" with RelatedId: \"" + id + "\" and related with the sheet: \"" + secondaryRelatedMfName + "\" and said secondary relation does not exist.";
        }
    }
}
