/*
 * Wraps the text of an unexpected error in a fixed prefix.
 */
using CALVAREN.Common.Exceptions.Base;
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class UnhandledException : CalvarenExceptionBase
    {
        public UnhandledException(string message)
        {
            Id = Int32.MaxValue.ToString();
            // The message is passed as a format argument, not as the format string, so braces
            // inside it cannot break string.Format.
            ExcMessage = string.Format("Unhandled Exception. " + Environment.NewLine + "{0}", message);
        }
    }
}
