/*
 * Reports an unbalanced transaction range and the amount it is off by.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidAmountSumException : CalvarenExceptionBase
    {	
        public InvalidAmountSumException(string idFrom, string idTo, double sum)
		{
		    // Only idFrom sets Id; idTo appears only in the message.
		    SetIdNumber(ref idFrom);
			ExcMessage = string.Format("Transaction SeqNo from: {0}" +
										" To: {1}. The transaction is not balanced by {2}." +
                                        " Check the Amount field", idFrom, idTo, sum);
		}
    }
}
