/*
 * The transaction version of InvalidValueException, which labels the id as a transaction sequence
 * number.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.Transaction
{
    public sealed class InvalidTransValueException : CalvarenExceptionBase
    {
        public InvalidTransValueException(string id, string mfName, string fieldName, string value)
        {
            SetIdNumber(ref id);

            // Null or empty input is printed as "(empty)", so the quotes in the message are never
            // blank.
            if (string.IsNullOrEmpty(value))
                value = "(empty)";

            ExcMessage = "Transaction SeqNo: " + id + ", Sheet: " + mfName + ". Invalid value: \"" + value + "\" for field: \"" + fieldName + "\".";
        }
    }
}
