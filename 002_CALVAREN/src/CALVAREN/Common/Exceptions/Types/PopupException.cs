/*
 * A plain Exception, not a CalvarenExceptionBase, that carries a message plus a ShowStackTrace
 * flag, which is false unless set.
 */
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class PopupException : Exception
    {
        public PopupException(string message, bool showStackTrace = false) : base(message)
        {
            ShowStackTrace = showStackTrace;
        }

        public bool ShowStackTrace { get; set; }
    }
}
