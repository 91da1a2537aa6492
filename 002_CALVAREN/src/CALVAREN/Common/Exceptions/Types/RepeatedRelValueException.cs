/*
 * Reports a relation repeated for the same related attribute in a sheet and asks for the line
 * numbers to be corrected. Like its sibling classes, it is not sealed.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public class RepeatedRelValueException : CalvarenExceptionBase
    {
        public RepeatedRelValueException(string id, string mfName, string relatedAttribute)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Repeated relation for related attribute: \"" + relatedAttribute + "\". Please correct line numbers";
        }
    }
}
