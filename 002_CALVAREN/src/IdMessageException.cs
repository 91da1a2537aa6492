using System;

/// <summary>
/// Exception that carries an id and a message describing a failed data load.
/// </summary>
internal sealed class IdMessageException : Exception, DataLoadException
{
    private string detail;
    private int errorCode;

    /// <summary>
    /// Initializes a new instance of the <see cref="IdMessageException"/> class.
    /// </summary>
    /// <param name="id">The id; a numeric id is also used as the error code.</param>
    /// <param name="message">The message.</param>
    public IdMessageException(string id, string message)
    {
        // A non-numeric or empty id leaves ErrorCode at 0; only a fully numeric id such as "42"
        // sets it to 42.
        NormalizeId(ref id);
        Detail = "Id: " + id + ", Message: " + message;
    }

    /// <summary>
    /// Gets or sets the detail text.
    /// </summary>
    public string Detail
    {
        get { return detail; }
        set { detail = value; }
    }

    /// <summary>
    /// Gets or sets the error code.
    /// </summary>
    public int ErrorCode
    {
        get { return errorCode; }
        set { errorCode = value; }
    }

    private void NormalizeId(ref string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            int parsedId;
            ErrorCode = int.TryParse(id, out parsedId) ? parsedId : 0;
            return;
        }

        // An empty or null id is replaced here so the detail text always shows an id; the code
        // stays 0.
        id = "NO ID SUPPLIED";
    }
}
