/*
 * Reports an AparId and AparType that do not fit the given transaction type. The id is labelled as
 * a transaction sequence number.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.Transaction
{
    public sealed class InvalidAparException : CalvarenExceptionBase
    {
        public InvalidAparException(string id, string aparId, string aparType, string transactionType)
        {
            SetIdNumber(ref id);
            ExcMessage = "Transaction SeqNo: " + id + ". AparId \"" + aparId + "\" and AparType \"" + aparType + "\" is incorrect for this transaction type \"" + transactionType + "\"";
        }
    }
}
