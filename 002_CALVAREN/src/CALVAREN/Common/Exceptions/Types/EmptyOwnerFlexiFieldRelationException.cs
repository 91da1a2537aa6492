/*
 * Signals that a flexi field cannot be validated because its owner flexi field has no value.
 */
using CALVAREN.Common.Exceptions.Base;


namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class EmptyOwnerFlexiFieldRelationException : CalvarenExceptionBase
	{
        public EmptyOwnerFlexiFieldRelationException(string id, string mfName, string ffName, string ownerFfName)
        {
	        SetIdNumber(ref id);
            ExcMessage = $"Id: {id}, Sheet: {mfName}. The flexi field: \"{ffName}\" needs a value on its owner field: \"{ownerFfName}\" so it can be validated.";
        }
	}
}
