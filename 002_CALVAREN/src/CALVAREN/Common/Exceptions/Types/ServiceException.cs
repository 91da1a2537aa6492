/*
 * Wraps error text reported by an external service, with or without a heading.
 */
using CALVAREN.Common.Exceptions.Base;
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class ServiceException : CalvarenExceptionBase
    {
        public ServiceException(string message, bool addHeader = true)
        {
            Id = Int32.MaxValue.ToString();
            
            // When addHeader is true, a heading framed by blank lines comes first, and the message
            // is appended after it.
            if (addHeader)
                ExcMessage = $"{Environment.NewLine}Error thrown by UBW service:{Environment.NewLine}{Environment.NewLine}";

            ExcMessage += message;
        }

        /// <summary>
        /// This overload keeps id unchanged, assigning it straight to Id without SetIdNumber.
        /// </summary>
        public ServiceException(string message, string id, string descr)
        {
            this.Id = id;
            ExcMessage = "UBW ERROR - Id:" + id + " " + descr + ", Detail: " + message;
        }
    }
}
