using System;
using System.Collections.Generic;
using System.Linq;

// The client's error types that no file declares. Their texts are hidden with the client's
// strings, so each message is its type's name followed by the values it was given.

/// <summary>Base of the client's reported errors: a message set by the subclass.</summary>
public abstract class ReportableError : Exception
{
    private string message;

    public override string Message => this.message ?? base.Message;

    protected void SetMessage(string text) => this.message = text;

    /// <summary>Paths are shown with forward slashes and without surrounding separators.</summary>
    protected static void NormalizePath(ref string path) => path = (path ?? string.Empty).Replace('\\', '/').Trim('/');

    public void LogException() => ErrorLogger.LogException(this);
}

/// <summary>An error about a value in the data; its message names the type and the values.</summary>
public abstract class ValueException : Exception
{
    protected ValueException(params object[] values)
        : base("#{type}: " + string.Join(", ", values.Select(v => Convert.ToString(v))))
    {
        this.Values = values;
    }

    public object[] Values { get; }

    public override string Message => base.Message.Replace("{type}", this.GetType().Name);
}

public sealed class MissingRelatedAttributeException : ValueException
{
    public MissingRelatedAttributeException(params object[] values) : base(values)
    {
    }
}

public sealed class MasterFileErrorException : ValueException
{
    public MasterFileErrorException(params object[] values) : base(values)
    {
    }
}

public sealed class MasterFileIdException : ValueException
{
    public MasterFileIdException(params object[] values) : base(values)
    {
    }
}

public sealed class OperationCancelledException : ValueException
{
    public OperationCancelledException(params object[] values) : base(values)
    {
    }
}

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class ValueFormatException : ValueException
    {
        public ValueFormatException(params object[] values) : base(values)
        {
        }
    }
}

namespace CALVAREN.Reader.Exceptions
{
    public sealed class OrphanValuesException : ValueException
    {
        public OrphanValuesException(params object[] values) : base(values)
        {
        }
    }

    public sealed class MissingFlexiParentException : ValueException
    {
        public MissingFlexiParentException(params object[] values) : base(values)
        {
        }
    }

    public sealed class MissingParentMasterFileException : ValueException
    {
        public MissingParentMasterFileException(params object[] values) : base(values)
        {
        }
    }
}

namespace CALVAREN.Common.Exceptions
{
    /// <summary>Errors of a business rule; all their messages are shown together.</summary>
    public class BusinessException : Exception
    {
        public BusinessException(IEnumerable<string> messages) : base(string.Join(Environment.NewLine, messages))
        {
            this.Messages = messages.ToList();
        }

        public List<string> Messages { get; }

        public string GetAllErrorMessages() => string.Join(Environment.NewLine, this.Messages);
    }
}

namespace CALVAREN.Common.Parser
{
    public sealed class MasterFileValidationException : ValueException
    {
        public MasterFileValidationException(params object[] values) : base(values)
        {
        }
    }
}
