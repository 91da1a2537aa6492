/*
 * Reports a relation repeated for the same sequence ref in a sheet and asks for the line numbers
 * to be corrected. The id goes through SetIdNumber first.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public class RepeatedEmploymentRelValueException : CalvarenExceptionBase
    {
        public RepeatedEmploymentRelValueException(string id, string mfName, string sequenceRef)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Repeated relation for sequence ref: \"" + sequenceRef + "\". Please correct line numbers";
        }
    }
}
