/*
 * Caches the next_no counters of one number series from aagiddetail and aagidcountdet in static
 * lists and writes them back with one UPDATE per row. Initialize clears all state, records the
 * series and attribute ids and loads both tables for a client; AssignNewNumber reloads both tables
 * and then asks the supplied generator for a new id; SaveNumbers writes each cached row back and
 * then resets. The ids and lists are static, so every caller shares them, and the ids stored by
 * Initialize drive every later load and save until Reset runs.
 */
using System.Collections.Generic;
using System.Data;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using Agresso.Types;

internal static class AutonumberCounters
{
    /// <summary>
    /// Used in the no_series_id filter of every query here; null before the first Initialize or
    /// Reset, and an empty string after Reset.
    /// </summary>
    private static string _noSeriesId;

    /// <summary>
    /// Filters and updates only aagiddetail rows; the aagidcountdet queries do not use it.
    /// </summary>
    private static string _attributeId;

    /// <summary>
    /// Each entry is identified by line_no together with rel_value, and entries are kept in the
    /// order the rows were read.
    /// </summary>
    private static readonly List<CountDetailEntry> CountDetails = new List<CountDetailEntry>();
    private static readonly List<NumberLine> NumberLines = new List<NumberLine>();

    private static string GetNoSeriesId() { return _noSeriesId; }

    private static void SetNoSeriesId(string value) { _noSeriesId = value; }

    private static string GetAttributeId() { return _attributeId; }

    private static void SetAttributeId(string value) { _attributeId = value; }

    internal static void Initialize(string noSeriesId, string attributeId, string client)
    {
        // Reset runs first so that rows loaded for an earlier series are removed before the new
        // ids are stored.
        Reset();
        SetNoSeriesId(noSeriesId);
        SetAttributeId(attributeId);
        // The ids must be stored before the loads, because both queries read them through the
        // getters.
        LoadNumberLines(client);
        LoadCountDetails(client);
    }

    internal static void AssignNewNumber(IAutoNumberGenerator generator, TAttId attributeId, IdHeaderEntity header, DataCarrier dataCarrier, string client)
    {
        // Each load appends its rows to the lists; only Reset empties them.
        LoadNumberLines(client);
        LoadCountDetails(client);

        generator.GetNewId(attributeId, header, dataCarrier);
    }

    /// <summary>
    /// Writes back each loaded next_no with one UPDATE per row, newest first, so the earliest
    /// loaded values are written last. Reset then clears the ids and
    /// lists, so Initialize must run again before another save.
    /// </summary>
    internal static void SaveNumbers(string client)
    {
        for (int i = NumberLines.Count - 1; i >= 0; i--)
        {
            var line = NumberLines[i];
            var sql = new Sql(@"  UPDATE aagiddetail SET");
            sql.Append(@"        next_no = @next_no");
            sql.Append(@" WHERE");
            sql.Append(@"        attribute_id = @attribute_id AND ");
            sql.Append(@"        client = @client AND ");
            sql.Append(@"        no_series_id = @no_series_id AND ");
            sql.Append(@"        line_no = @line_no");
            // Unlike the aagidcountdet update below, this one also matches on attribute_id.
            sql[@"attribute_id"] = GetAttributeId();
            sql[@"client"] = client;
            sql[@"no_series_id"] = GetNoSeriesId();
            sql[@"line_no"] = line.GetLineNo();
            sql[@"next_no"] = line.GetNextNo();

            DatabaseContext.Current.Execute(sql);
        }

        for (int i = CountDetails.Count - 1; i >= 0; i--)
        {
            var entry = CountDetails[i];
            var sql = new Sql(@"  UPDATE aagidcountdet SET");
            sql.Append(@"        next_no = @next_no");
            sql.Append(@" WHERE");
            sql.Append(@"        client = @client AND ");
            sql.Append(@"        no_series_id = @no_series_id AND ");
            sql.Append(@"        line_no = @line_no AND ");
            sql.Append(@"        rel_value = @rel_value");
            sql[@"client"] = client;
            sql[@"no_series_id"] = GetNoSeriesId();
            sql[@"line_no"] = entry.GetLineNo();
            sql[@"rel_value"] = entry.GetRelValue();
            sql[@"next_no"] = entry.GetNextNo();

            DatabaseContext.Current.Execute(sql);
        }

        // After this, both ids are empty strings, so a later load matches only rows with empty ids
        // unless Initialize runs again.
        Reset();
    }

    internal static void Reset()
    {
        SetNoSeriesId(string.Empty);
        SetAttributeId(string.Empty);
        CountDetails.Clear();
        NumberLines.Clear();
    }

    private static void LoadNumberLines(string client)
    {
        using (var table = new DataTable())
        {
            table.Columns.Add(@"LineNumber");
            table.Columns.Add(@"NextNumber");

            var sql = new Sql(
                @"SELECT line_no AS LineNumber, next_no AS NextNumber FROM aagiddetail 
                                WHERE client = @client AND attribute_id = @attribute_id AND no_series_id = @no_series_id"
            );
            // A null client or id is sent as an empty string, so the filter compares against ''
            // rather than NULL.
            sql[@"client"] = client ?? string.Empty;
            sql[@"attribute_id"] = GetAttributeId() ?? string.Empty;
            sql[@"no_series_id"] = GetNoSeriesId() ?? string.Empty;

            DatabaseContext.Current.Read(sql, table);

            foreach (DataRow row in table.Rows)
            {
                var line = new NumberLine();
                // A NULL column becomes an empty string through ToString, and int.Parse then
                // throws FormatException.
                line.SetLineNo(int.Parse(row["LineNumber"].ToString()));
                line.SetNextNo(int.Parse(row["NextNumber"].ToString()));
                NumberLines.Add(line);
            }
        }
    }

    private static void LoadCountDetails(string client)
    {
        using (var table = new DataTable())
        {
            table.Columns.Add(@"LineNumber");
            table.Columns.Add(@"NextNumber");
            table.Columns.Add(@"RelValue");

            var sql = new Sql(
                @"SELECT line_no AS LineNumber, next_no AS NextNumber, rel_value AS RelValue FROM aagidcountdet 
                                WHERE client = @client AND no_series_id = @no_series_id"
            );
            sql[@"client"] = client ?? string.Empty;
            sql[@"no_series_id"] = GetNoSeriesId() ?? string.Empty;

            DatabaseContext.Current.Read(sql, table);

            foreach (DataRow row in table.Rows)
            {
                var entry = new CountDetailEntry();
                entry.SetLineNo(int.Parse(row["LineNumber"].ToString()));
                entry.SetNextNo(int.Parse(row["NextNumber"].ToString()));
                // The direct cast throws InvalidCastException when rel_value is NULL, because the
                // cell then holds DBNull.
                entry.SetRelValue((string)row["RelValue"]);
                CountDetails.Add(entry);
            }
        }
    }

    /// <summary>
    /// Adds rel_value to the line number and counter it inherits from NumberLine.
    /// </summary>
    private sealed class CountDetailEntry : NumberLine
    {
        internal string GetRelValue()
        {
            return _relValue;
        }

        internal void SetRelValue(string value) { _relValue = value; }

        private string _relValue;
    }

    private class NumberLine
    {
        internal int GetLineNo()
        {
            return _lineNo;
        }

        internal void SetLineNo(int value) { _lineNo = value; }

        internal int GetNextNo()
        {
            return _nextNo;
        }

        internal void SetNextNo(int value) { _nextNo = value; }

        private int _lineNo;

        private int _nextNo;
    }
}
