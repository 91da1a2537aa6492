/*
 * Builds the message for a numeric field whose text does not follow the accepted decimal layout.
 * The id passes through SetIdNumber first, so the message shows the id as that method leaves it.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidDecimalFormatException : CalvarenExceptionBase
    {
        public InvalidDecimalFormatException(string id, string mfName, string fieldName, string value)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid format in field \"" + fieldName + "\" with value \"" + value + "\". The decimal separator must be a dot (.) and thousand separators are not allowed";
        }
    }
}
