/*
 * Wraps a caught exception, joining its message, inner message and stack trace into one text with
 * blank lines between parts.
 */
using CALVAREN.Service.Base.Exceptions.Interface;
using System;

namespace CALVAREN.Service.Base.Exceptions
{
    internal class UnhandledException : Exception, ICalvarenException
    {
        /// <summary>
        /// The chained constructor runs first, so the caller's text is appended after the
        /// exception's details, not before.
        /// </summary>
        public UnhandledException(string message, Exception ex) : this(ex)
        {
            Id = 999999999;
            AppendMessage(message);
        }

        public UnhandledException(Exception ex)
        {
            Id = 999999999;
            AppendMessage(ex.Message);
            AppendMessage(ex.InnerException?.Message);
            AppendMessage(ex.StackTrace);
        }

        public string Message { get; set; } = string.Empty;
        public int Id { get; set; } = 0;

        private void AppendMessage(string message)
        {
            // Null or empty parts are skipped, so a missing inner exception adds no separator.
            if (!string.IsNullOrEmpty(message))
            {
                if (!string.IsNullOrEmpty(Message))
                {
                    Message += Environment.NewLine + Environment.NewLine;
                }
                Message += message;
            }
        }
    }
}
