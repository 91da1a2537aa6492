/*
 * Reports a transaction whose account type and transaction type are shown together as a mismatch.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidAccountTypeException : CalvarenExceptionBase
    {
        public InvalidAccountTypeException(string id, string accountType, string transactionType)
        {
            SetIdNumber(ref id);
            ExcMessage = $"Transaction SeqNo: {id}. The account type is \"{accountType}\" and the transaction type is \"{transactionType}\"";
        }
    }
}
