/*
 * Reads parameter rows from the aagsysvalues table by name and caches them per name behind a
 * dictionary interface. The indexer and TryGetValue call GetValues on a miss. GetValues queries
 * the rows for that name under a fixed setup code, maps each row to a ParameterStructure and
 * stores the list, so later lookups for the same name skip the database. ContainsKey, Keys, Values
 * and Count see only names already loaded, and Clear empties the cache so the next lookup reads
 * again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Agresso.Foundation;

namespace CALVAREN.Common.Settings;

public sealed class SystemSetupValues: IDictionary<string, List<ParameterStructure>>
{
    /// <summary>
    /// Cache keyed by parameter name. A name whose query returned no rows is stored with an empty
    /// list, so it is not queried again.
    /// </summary>
    private readonly Dictionary<string, List<ParameterStructure>> _systemSetupValues = new();

    private Dictionary<string, List<ParameterStructure>> _getSystemSetupValues() => _systemSetupValues;

    public bool ContainsKey(string key) => _getSystemSetupValues().ContainsKey(key);

    public bool TryGetValue(string key, out List<ParameterStructure> value)
    {
        // Loads the name on first request, so this returns true even when the table has no rows
        // for it, giving an empty list as the value.
        if(Keys.Contains(key) == false) GetValues(key);
        return _getSystemSetupValues().TryGetValue(key, out value);
    }

    public List<ParameterStructure> this[string key]
    {
        get
        {
            // For example, the first this["X"] misses, GetValues("X") stores the rows and the next
            // line reads them back; later calls for "X" return from this branch.
            if (_getSystemSetupValues().TryGetValue(key, out List<ParameterStructure> value))
                return value;

            GetValues(key);
            return _getSystemSetupValues()[key];
        }

        // Assigning throws; entries are added only through GetValues.
        set => throw new NotImplementedException();
    }

    public ICollection<string> Keys => _getSystemSetupValues().Keys;

    public ICollection<List<ParameterStructure>> Values => _getSystemSetupValues().Values;

    public void Clear() => _getSystemSetupValues().Clear();

    public void GetValues(string name)
    {
        // Without this check, calling GetValues directly for a name already cached would make the
        // Add at the end throw on the duplicate key.
        if (this.Keys.Contains(name))
            return;

        // Both filter values are bound as parameters. The setup code is fixed, so rows stored
        // under other codes are never read.
        ISql sql = new Sql().Select()
                            .ColumnName("description").Comma()
                            .ColumnName("name").Comma()
                            .ColumnName("number1").Comma()
                            .ColumnName("text1").Comma()
                            .ColumnName("number2").Comma()
                            .ColumnName("text2").Comma()
                            .ColumnName("number3").Comma()
                            .ColumnName("text3").Comma()
                            .ColumnName("sequence_no")
                            .From().TableName("aagsysvalues")
                            .Where().ColumnName("name").Operator(Agresso.Foundation.SqlOperator.Equal).Param("name", name)
                            .And().ColumnName("sys_setup_code").Operator(Agresso.Foundation.SqlOperator.Equal).Param("sysSetupCode", "EN");

        using DataSet dataSet = new ();
        using DataTable dataTable = new();
        
        // Columns are typed before the read so the numeric columns come back as int and the casts
        // in the mapping below match; a null in any numeric column would make its cast throw.
        dataTable.Columns.Add("description", typeof(string));
        dataTable.Columns.Add("name", typeof(string));
        dataTable.Columns.Add("number1", typeof(int));
        dataTable.Columns.Add("text1", typeof(string));
        dataTable.Columns.Add("number2", typeof(int));
        dataTable.Columns.Add("text2", typeof(string));
        dataTable.Columns.Add("number3", typeof(int));
        dataTable.Columns.Add("text3", typeof(string));
        dataTable.Columns.Add("sequence_no", typeof(int));
        
        DatabaseContext.Current.Read(sql, dataTable);
        
        List<ParameterStructure> parameterStructures = dataTable.Rows.Cast<DataRow>().Select(dataRow => new ParameterStructure
                                                                                       {
                                                                                           Description = dataRow["description"].ToString(),
                                                                                           Name        = dataRow["name"].ToString(),
                                                                                           Number1     = (int)dataRow["number1"],
                                                                                           Text1       = dataRow["text1"].ToString(),
                                                                                           Number2     = (int)dataRow["number2"],
                                                                                           Text2       = dataRow["text2"].ToString(),
                                                                                           Number3     = (int)dataRow["number3"],
                                                                                           Text3       = dataRow["text3"].ToString(),
                                                                                           SequenceNo  = (int)dataRow["sequence_no"]
                                                                                       }).ToList();
        
        _getSystemSetupValues().Add(name, parameterStructures);
    }
    
    public IEnumerator<KeyValuePair<string, List<ParameterStructure>>> GetEnumerator() => throw new NotImplementedException();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    
    public void Add(KeyValuePair<string, List<ParameterStructure>> item) => throw new NotImplementedException();

    public bool Contains(KeyValuePair<string, List<ParameterStructure>> item) => throw new NotImplementedException();

    public void CopyTo(KeyValuePair<string, List<ParameterStructure>>[] array, int arrayIndex) => throw new NotImplementedException();

    public bool Remove(KeyValuePair<string, List<ParameterStructure>> item) => throw new NotImplementedException();

    public void Add(string key, List<ParameterStructure> value) => throw new NotImplementedException();

    public bool Remove(string key) => throw new NotImplementedException();

    /// <summary>
    /// Counts only the names loaded so far, not every name in the table.
    /// </summary>
    public int Count => Keys.Count;

    /// <summary>
    /// Reported as read-only because Add, Remove and the indexer setter throw; Clear still empties
    /// the cache.
    /// </summary>
    public bool IsReadOnly => true;
}
