/*
 * Wraps a caught exception as a data-load failure, joining its message, inner message and stack
 * trace into MessageCode with blank lines between them and skipping empty parts.
 */
using System;

internal sealed class CorruptDatabaseException : Exception, DataLoadException
{
    public CorruptDatabaseException(string msg, Exception e) : this(e)
    {
        MessageId = 999999999;
        // This runs after the chained constructor, so the caller's text comes last, after the
        // wrapped exception's stack trace.
        AppendMessage(msg);
    }

    public string MessageCode { get; set; } = String.Empty;
    public int MessageId { get; set; }

    public CorruptDatabaseException(Exception e)
    {
        MessageId = 999999999;
        AppendMessage(e.Message);
        AppendMessage(e.InnerException?.Message);
        AppendMessage(e.StackTrace);
    }

    private void AppendMessage(string msg)
    {
        if (!String.IsNullOrEmpty(msg))
        {
            if (!String.IsNullOrEmpty(this.MessageCode))
            {
                this.MessageCode += Environment.NewLine + Environment.NewLine;
            }
            this.MessageCode += msg;
        }
    }
}
