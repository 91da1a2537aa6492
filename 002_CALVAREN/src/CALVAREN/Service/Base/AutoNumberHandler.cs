/*
 * Snapshots the next_no counters of one number series before an autonumbered save, so they can be
 * written back if the save fails. GetAutoNumbersBeforeSave clears earlier state, stores the series
 * and attribute ids, and reads rows from aagiddetail and aagidcountdet into two static lists.
 * SetNextNumber appends another snapshot and then asks the generator for a new id. RestoreCounters
 * writes every snapshot back and clears the state. All state is static, so every caller in the
 * process shares one series id, one attribute id and one pair of lists until ClearData runs.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using Agresso.Types;
using System.Collections.Generic;
using System.Data;

namespace CALVAREN.Service.Base
{
    /// <summary>
    /// Will back up all autonumber pickup-entities of a "run" of the transaction integration.
    /// Each "run" represents all related autonumber entities from 1 or more "rows" (MHDR and related entities).
    /// If an error occurs during the update of a "run", all autonumber entities will be reset back to their original values.
    /// </summary>
    internal static class AutoNumberHandler
    {
        /// <summary>
        /// Both ids start as null and ClearData resets them to an empty string; the queries turn
        /// null into an empty string, so either state gives the same filter.
        /// </summary>
        private static string                                                     _noSeriesId;
        private static string                                                     _attributeId;
        /// <summary>
        /// Snapshots from aagidcountdet, one entry per row read; repeated snapshots add duplicate
        /// keys instead of replacing earlier ones.
        /// </summary>
        private static readonly List<AutoNumberDetail>                            _autoNumberDetails      = new List<AutoNumberDetail>();
        /// <summary>
        /// Snapshots from aagiddetail, kept in read order; RestoreCounters relies on this order so
        /// that the oldest value is written last.
        /// </summary>
        private static readonly List<AutoNumberRow>                               _autoNumberOriginalData = new List<AutoNumberRow>();

        //Restore methods
        internal static void GetAutoNumbersBeforeSave(string noSeriesId, string attributeId, string client)
        {
            // Clearing first means a new run never restores counters captured for an earlier
            // series.
            ClearData();
            SetNoSeriesId(noSeriesId);
            SetAttributeId(attributeId);
            GetAutoNumberRows(client);
            GetAutoNumberDetails(client);
        }

        /// <summary>
        /// Call this after GetAutoNumbersBeforeSave, because the snapshot queries use the series
        /// and attribute ids it stored; without them the queries filter on empty strings.
        /// </summary>
        internal static void SetNextNumber(IAutoNumberGenerator autoNumberGenerator, TAttId attributeId, IdHeaderEntity entity, DataCarrier dataCarrier, string client)
        {
            // There is no clear here, so calling this after GetAutoNumbersBeforeSave appends
            // further snapshots of the counters. Restore walks them newest first, so the earliest
            // values are written last.
            GetAutoNumberRows(client);
            GetAutoNumberDetails(client);
            // The snapshot is taken before GetNewId, so the recorded values are the counters as
            // they stood before this id was drawn.
            autoNumberGenerator.GetNewId(attributeId, entity, dataCarrier);
        }

        internal static void RestoreCounters(string client)
        {
            for (int i = _autoNumberOriginalData.Count - 1; i >= 0; i--)
            {
                AutoNumberRow row = _autoNumberOriginalData[i];
                Sql sql = @"  UPDATE aagiddetail SET";
                sql.Append("        next_no = @next_no");
                sql.Append(" WHERE");
                sql.Append("        attribute_id = @attribute_id AND ");
                sql.Append("        client = @client AND ");
                sql.Append("        no_series_id = @no_series_id AND ");
                sql.Append("        line_no = @line_no");

                // The ids come from the static fields, so this must run before ClearData empties
                // them.
                sql["attribute_id"] = GetAttributeId();
                sql["client"]       = client;
                sql["no_series_id"] = GetNoSeriesId();
                sql["line_no"]      = row.GetLineNumber();
                sql["next_no"]      = row.GetNextNumber();

                DatabaseContext.Current.Execute(sql);
            }

            // Relation counters are keyed by line number and relation value instead of attribute
            // id, and are restored in the same newest-first order.
            for (int i = _autoNumberDetails.Count - 1; i >= 0; i--)
            {
                AutoNumberDetail detail = _autoNumberDetails[i];
                Sql sql = @"  UPDATE aagidcountdet SET";
                sql.Append("        next_no = @next_no");
                sql.Append(" WHERE");
                sql.Append("        client = @client AND ");
                sql.Append("        no_series_id = @no_series_id AND ");
                sql.Append("        line_no = @line_no AND ");
                sql.Append("        rel_value = @rel_value");

                // This update uses the client parameter, the same client the details were read for.
                sql["client"]       = client;
                sql["no_series_id"] = GetNoSeriesId();
                sql["line_no"]      = detail.GetLineNumber();
                sql["rel_value"]    = detail.GetRelValue();
                sql["next_no"]      = detail.GetNextNumber();

                DatabaseContext.Current.Execute(sql);
            }

            // Clearing afterwards stops a second RestoreCounters call from replaying the same
            // values.
            ClearData();
        }

        internal static void ClearData()
        {
            AutoNumberHandler.SetNoSeriesId(string.Empty);
            AutoNumberHandler.SetAttributeId(string.Empty);
            _autoNumberDetails.Clear();
            _autoNumberOriginalData.Clear();
        }

        private static void GetAutoNumberRows(string client)
        {
            // The columns are added without a type, so each value comes back as text and is parsed
            // to an int; a value that is not integer text makes int.Parse throw.
            DataTable table = new DataTable();
           
            try
            {
                table.Columns.Add("LineNumber");
                table.Columns.Add("NextNumber");
                
                // Wrapped the SQL to make it readable.
                Sql sql = "SELECT line_no AS LineNumber, next_no AS NextNumber FROM aagiddetail " +
                                "WHERE "                          +
                                "client = @client AND " +
                                "attribute_id = @attribute_id AND " +
                                "no_series_id = @no_series_id";

                sql["client"]       = client ?? string.Empty;
                sql["attribute_id"] = GetAttributeId() ?? string.Empty;
                sql["no_series_id"] = GetNoSeriesId() ?? string.Empty;

                DatabaseContext.Current.Read(sql, table);
                foreach (DataRow row in table.Rows)
                {
                    AutoNumberRow autoNumberRow = new AutoNumberRow();
                    autoNumberRow.SetLineNumber(int.Parse(row["LineNumber"].ToString()));
                    autoNumberRow.SetNextNumber(int.Parse(row["NextNumber"].ToString()));
                    _autoNumberOriginalData.Add(autoNumberRow);
                }
            }
            finally
            {
                // The finally disposes the table even when the read or a parse throws, and rows
                // already added to the list before the failure stay in it.
                table.Dispose();
            }
        }

        private static void GetAutoNumberDetails(string client)
        {
            DataTable table = new DataTable();
            
            try
            {
                table.Columns.Add("LineNumber");
                table.Columns.Add("NextNumber");
                table.Columns.Add("RelValue");
                
                // Wrapped the SQL to make it readable.
                Sql sql = "SELECT line_no AS LineNumber, next_no AS NextNumber, rel_value AS RelValue FROM aagidcountdet " +
                                "WHERE "                          +
                                "client = @client AND " +
                                "no_series_id = @no_series_id";

                sql["client"]       = client ?? string.Empty;
                sql["no_series_id"] = GetNoSeriesId() ?? string.Empty;

                DatabaseContext.Current.Read(sql, table);
                foreach (DataRow row in table.Rows)
                {
                    AutoNumberDetail autoNumberDetail = new AutoNumberDetail();
                    autoNumberDetail.SetLineNumber(int.Parse(row["LineNumber"].ToString()));
                    autoNumberDetail.SetNextNumber(int.Parse(row["NextNumber"].ToString()));
                    // The relation value is kept as text because RestoreCounters uses it as part
                    // of the update key.
                    autoNumberDetail.SetRelValue((string)row["RelValue"]);
                    _autoNumberDetails.Add(autoNumberDetail);
                }
            }
            finally
            {
                table.Dispose();
            }
        }

        private static string GetAttributeId()
        {
            return _attributeId;
        }

        private static void SetAttributeId(string id)
        {
            _attributeId = id;
        }

        private static string GetNoSeriesId()
        {
            return _noSeriesId;
        }

        private static void SetNoSeriesId(string id)
        {
            _noSeriesId = id;
        }

        private class AutoNumberRow
        {
            private int _lineNumber;
            private int _nextNumber;

            internal int    GetLineNumber()                   { return _lineNumber;    }
            internal void   SetLineNumber(int id)             {        _lineNumber = id; }
            internal int    GetNextNumber()                   { return _nextNumber;    }
            internal void   SetNextNumber(int id)             {        _nextNumber = id; }
        }

        /// <summary>
        /// Adds the relation value to the line and counter pair, matching the extra key column of
        /// aagidcountdet.
        /// </summary>
        private sealed class AutoNumberDetail : AutoNumberRow
        {
            private string _relValue;
            internal string  GetRelValue()                    { return _relValue;    }
            internal void   SetRelValue(string id)            {        _relValue = id; }
        }
    }
}
