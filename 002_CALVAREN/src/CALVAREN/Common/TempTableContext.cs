using System;
using System.Collections.Generic;

using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.ServerExtension;

namespace CALVAREN.Common;

/// <summary>
/// Adds support for creating and deleting temp tables through a using statement.
/// You need to add Try Catch around the code that created a temp in case the 
/// exception happens before the context was added
/// </summary>
public class TempTableContext : IDisposable
{
    /// <summary>
    /// Temp tables are created on this nested connection and dropped in Dispose.
    /// </summary>
    private readonly IDatabase _dbContext;
    private readonly ManagedConnectionBehaviourScope _managedConnectionBehaviourScope;
    private readonly HashSet<string> _callReferenceTables = new();
    
    public TempTableContext()
    {
        _dbContext                            = DatabaseContext.CreateNestedConnection();
        // ForceNested routes database calls made inside this scope to the nested connection until
        // the scope is disposed.
        _managedConnectionBehaviourScope      = new ManagedConnectionBehaviourScope(_dbContext, ManagedConnectionBehaviour.ForceNested);
    }
    
    /// <summary>
    /// Turns a select into a temp-table statement and returns the generated table name. The
    /// placeholder ##TEMPTABLE## in the query is replaced with that name.
    /// </summary>
    public string CreateTempTable(string sql)
    {
        var tableName = ServerAPI.Current.DatabaseAPI.GetNextTempTableName();

        // Oracle creates the table with CREATE TABLE ... AS below, so an INTO clause must not
        // remain.
        if (sql.Contains("INTO ##TEMPTABLE##"))
            if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
                sql = sql.Replace("INTO ##TEMPTABLE##", "");
        
        // typical MSSql
        if (!sql.Contains("INTO") && !sql.Contains("CREATE TABLE"))
        {
            // The provider check reads DatabaseContext.Current, which inside the scope is the
            // nested connection.
            if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
                sql = "CREATE TABLE " + tableName + " AS " + sql;
            else
            {
                // after the select statement we need to insert an "into xxx" ,xxx is the temp table name.
                var fromPosition = sql.IndexOf("FROM", StringComparison.Ordinal);
                // Uses the first "FROM" by ordinal, case-sensitive match; a lowercase "from", or
                // "FROM" inside an earlier subquery or column name, moves the insert point.
                sql = sql.Insert(fromPosition, "INTO " + tableName + " ");
            }
        }
        
        var tempTable = sql.Replace("##TEMPTABLE##", tableName);
        Log.Logger.Instance.LogVerbose("Generating temp table " + tableName + " with query: " + tempTable);
        _dbContext.Execute(tempTable);
        // Recorded only after Execute succeeds, so a failed create is never dropped.
        _callReferenceTables.Add(tableName);
        return tableName;
    }
    
    /// <summary>
    /// The scope and connection are released first, then each recorded table is dropped. A failed
    /// drop is swallowed so the remaining tables are still attempted.
    /// </summary>
    public void Dispose()
    {
        _managedConnectionBehaviourScope.Dispose();
        _dbContext.Dispose();
        foreach (var item in _callReferenceTables)
            try
            {
                ServerAPI.Current.DatabaseAPI.DropTable(item);
            }
            catch { }
    }
}
