/*
 * Reports a transaction that lacks the external invoice reference its transaction type requires.
 * It is keyed by the transaction sequence number after SetIdNumber.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.Transaction
{
    public sealed class MissingExtInvRefException : CalvarenExceptionBase
    {
        public MissingExtInvRefException(string id, string transactionType)
        {
            SetIdNumber(ref id);
            ExcMessage = "Transaction SeqNo: " + id + ". External invoice reference is mandatory for transaction type \"" + transactionType + "\"";
        }
    }
}
