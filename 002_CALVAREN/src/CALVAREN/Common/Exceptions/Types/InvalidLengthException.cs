/*
 * Reports a field longer than allowed. string.Format puts maxLength first and currentlength
 * second, so a maximum of 50 and a current length of 62 give Maximum is: "50" Current is: "62".
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidLengthException : CalvarenExceptionBase
    {
        public InvalidLengthException(string id, string mfName, string displayName, int currentlength, int maxLength)
        {
            SetIdNumber(ref id);
            this.ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid Length in field \"" + displayName + "\". " + string.Format("Maximum is: \"{0}\" Current is: \"{1}\" ", maxLength, currentlength) + "Note: Every line break count as 2 characters long in SQL";
        }
    }
}
