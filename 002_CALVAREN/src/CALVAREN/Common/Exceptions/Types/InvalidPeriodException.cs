/*
 * Reports a transaction whose period differs from the others sharing its voucher number. The id is
 * labelled as a transaction sequence number, not a sheet id.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidPeriodException : CalvarenExceptionBase
    {
        public InvalidPeriodException(string id)
        {
            SetIdNumber(ref id);
            ExcMessage = "Transaction SeqNo: " + id + ". Invalid period. All transactions that have the same voucher number (or no voucher number) must have the same period.";
        }
    }
}
