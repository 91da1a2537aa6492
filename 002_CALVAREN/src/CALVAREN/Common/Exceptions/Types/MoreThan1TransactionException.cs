/*
 * Reports an id with more than one line on the main posting tab. Unlike most classes here, this
 * one is not sealed.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public class MoreThan1TransactionException : CalvarenExceptionBase
    {
        public MoreThan1TransactionException(string id)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", you can only have 1 line in the main posting tab.";
        }
    }
}
