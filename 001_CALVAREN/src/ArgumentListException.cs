/*
 * Builds the error message of a reportable error from resource strings, the scope path and the
 * query or instance type. Both constructors run the scope path through NormalizePath before using
 * it in the text. The second constructor also names the selected properties and the joined SQL
 * parts, choosing its wording by how many properties there are.
 */
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
///     Exception describing a failed WMI query
/// </summary>
public sealed class ArgumentListException : ReportableError
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ArgumentListException" /> class.
    /// </summary>
    /// <param name="scopePath">Scope path.</param>
    /// <param name="queryOrInstanceType">Query or instance type.</param>
    public ArgumentListException(string scopePath, string queryOrInstanceType)
    {
        // The path is passed by ref, so whatever NormalizePath leaves in it is what goes into the
        // message.
        NormalizePath(ref scopePath);
        SetMessage(ResourceStrings.GetString(-994892336) + scopePath + ResourceStrings.GetString(-994892313) + queryOrInstanceType + ResourceStrings.GetString(-994888744));
    }

    /// <summary>
    ///     Initializes a new instance of the <see cref="ArgumentListException" /> class.
    /// </summary>
    /// <param name="scopePath">Scope path.</param>
    /// <param name="query">Query.</param>
    /// <param name="propertiesToSelect">Properties to select.</param>
    /// <param name="sqlBits">Sql bits.</param>
    public ArgumentListException(string scopePath, string query, IEnumerable<string> propertiesToSelect, IEnumerable<string> sqlBits)
    {
        NormalizePath(ref scopePath);
        // The properties are copied to an array once so their count can be switched on and the
        // items reused without enumerating the sequence again.
        string[] sname = propertiesToSelect.ToArray();

        // This message covers only the scope and query, and each non-empty case below replaces it.
        SetMessage(ResourceStrings.GetString(-994892336) + scopePath + ResourceStrings.GetString(-994892313) + query + ResourceStrings.GetString(-994888744));

        switch (sname.Length)
        {
            // With no properties the constructor throws a plain Exception, so no instance is
            // created at all.
            case 0:
                throw new Exception(ResourceStrings.GetString(-994888780));
            case 1:
                SetMessage(ResourceStrings.GetString(-994892336) + scopePath + ResourceStrings.GetString(-994892313) + query + ResourceStrings.GetString(-994888934) + sname[0] + ResourceStrings.GetString(-994849598) + string.Join(ResourceStrings.GetString(-994884529), sqlBits) + ResourceStrings.GetString(-994849576));
                return;
            // Two properties are joined with a different separator string than the three-or-more
            // case uses.
            case 2:
                SetMessage(ResourceStrings.GetString(-994892336) + scopePath + ResourceStrings.GetString(-994892313) + query + ResourceStrings.GetString(-994849567) + string.Join(ResourceStrings.GetString(-994849626), sname) + ResourceStrings.GetString(-994849598) + string.Join(ResourceStrings.GetString(-994884529), sqlBits) + ResourceStrings.GetString(-994849576));
                return;
            default:
                SetMessage(ResourceStrings.GetString(-994892336) + scopePath + ResourceStrings.GetString(-994892313) + query + ResourceStrings.GetString(-994849567) + string.Join(ResourceStrings.GetString(-994849608), sname) + ResourceStrings.GetString(-994849598) + string.Join(ResourceStrings.GetString(-994884529), sqlBits) + ResourceStrings.GetString(-994849576));
                return;
        }
    }
}
