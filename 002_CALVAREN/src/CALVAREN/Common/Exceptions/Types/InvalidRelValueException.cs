/*
 * Reports a relation value that is not valid for its related attribute. The message names the
 * sheet, the value and the attribute, after the id has passed through SetIdNumber.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidRelValueException : CalvarenExceptionBase
    {
        public InvalidRelValueException(string id, string mfName, string value, string relatedAttribute)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid relation value: \"" + value + "\" for related attribute: \"" + relatedAttribute + "\".";
        }
    }
}
