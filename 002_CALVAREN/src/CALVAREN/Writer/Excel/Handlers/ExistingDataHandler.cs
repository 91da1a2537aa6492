/*
 * Writes existing records into worksheets that already carry the four header rows, starting at row
 * 5, column B. The entry method writes the main records to the sheet named by the first record's
 * display name. It then groups all nested related master files by master file name and all flexi
 * groups by display name, and writes each group to the sheet of that name. Those groups are
 * skipped when no sheet has the name. Each row's values are looked up by the field names in hidden
 * row 3, so the sheet header decides which fields appear. For transaction document archives, rows
 * are also folded into outline groups per transaction, using two static fields that the entry
 * method resets first.
 */
namespace CALVAREN.Writer.Excel.Handlers
{
    using OfficeOpenXml;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using CALVAREN.Definition.Structures;

    internal sealed class ExistingDataHandler
    {
        /// <summary>
        /// Static state shared across calls and instances: each call resets it before grouping,
        /// but this is not thread safe.
        /// </summary>
        private static int _subLevelCount;
        private static string _currentTrnId;

        /// <summary>
        /// fileCollection must be non-empty, since First() throws on an empty list.
        /// </summary>
        internal void InsertExistingMasterFiles(ExcelWorkbook wb, IList<IMasterFile> fileCollection)
        {
            var ws = wb.Worksheets[fileCollection.First().DisplayName];
            // Seeding with the first record's transaction makes the first record count as
            // belonging to the current transaction.
            _currentTrnId = fileCollection[0].GetFieldValue("TransactionId");
            _subLevelCount = 0;
            InsertRows(fileCollection.ToArray(), ws);

            if (fileCollection.First().MasterFileName == "TransactionDocumentArchive")
            {
                InsertOutlineGrouping(fileCollection, ws);
            }

            foreach (var rmfGrp in fileCollection.SelectMany(mf => mf.RelatedMasterFiles).GroupBy(rmf => rmf.MasterFileName).Select(grp => grp.ToList()).ToList())
            {
                InsertRelatedMasterFiles(wb, rmfGrp);
            }

            foreach (var ffiGrp in fileCollection.SelectMany(mf => mf.FlexiGroups).GroupBy(ffi => ffi.DisplayName).Select(grp => grp.ToList()).ToList())
            {
                InsertFlexiMasterFiles(wb, ffiGrp);
            }
        }

        /// <summary>
        /// Walks records in sheet order. A record with SequenceNo 0 and a different TransactionId
        /// closes the previous transaction by grouping rows ending at index i - 1. The last record
        /// always closes the final group.
        /// </summary>
        private static void InsertOutlineGrouping(IList<IMasterFile> fileCollection, ExcelWorksheet ws)
        {
            for (var i = 0; i < fileCollection.Count; i++)
            {
                var seqNo = Convert.ToInt32(fileCollection[i].GetFieldValue("SequenceNo"));
                var trnId = fileCollection[i].GetFieldValue("TransactionId");

                if (seqNo != 0)
                {
                    if (_currentTrnId == trnId)
                    {
                        // Nonzero sequence numbers within the current transaction overwrite the
                        // count, so it holds the last one seen before the group closes.
                        _subLevelCount = seqNo;
                    }
                }

                if (seqNo == 0 && _currentTrnId != trnId)
                {
                    GroupOutline(ws, i - 1);

                    _currentTrnId = trnId;
                    _subLevelCount = seqNo;
                }

                if (i + 1 == fileCollection.Count)
                {
                    GroupOutline(ws, i);
                }
            }
        }

        private static void GroupOutline(ExcelWorksheet ws, int arrayIndex)
        {
            // Record index k sits on row k + 5. For arrayIndex 7 and _subLevelCount 3: start = 9,
            // end = 11, and the exclusive loop sets rows 9 and 10 to outline level 1, collapsed.
            var start = arrayIndex + 5 - _subLevelCount;
            var end = arrayIndex + 5 - 1;

            for (var i = start; i < end; i++)
            {
                ws.Row(i).OutlineLevel = 1;
                ws.Row(i).Collapsed = true;
            }
        }

        private static void InsertRelatedMasterFiles(ExcelWorkbook wb, List<IRelatedMasterFile> rows)
        {
            var ws = wb.Worksheets[rows.First().DisplayName];

            if (ws == null)
            {
                return;
            }

            // Typing the array as IMasterFileBase[] selects the InsertRows overload that reads
            // values with GetFieldValue.
            IMasterFileBase[] rmfs = rows.ToArray();
            InsertRows(rmfs, ws);
        }

        private static void InsertFlexiMasterFiles(ExcelWorkbook wb, List<IFlexiGroup> ffis)
        {
            var ws = wb.Worksheets[ffis.First().DisplayName];

            if (ws == null)
            {
                return;
            }

            // An IFlexiGroup[] selects the overload that reads values with GetFlexiFieldValue.
            InsertRows(ffis.ToArray(), ws);
        }

        private static void InsertRows(IMasterFileBase[] fileCollection, ExcelWorksheet ws)
        {
            var recordCount = fileCollection.Length;
            // The last used column minus the label column gives the field count; headers through
            // column E give 4 fields, B to E.
            var fieldCount = ws.Dimension.End.Column - 1;
            var fieldCols = GetFieldCols(ws, fieldCount);

            // Load the data into an array
            var data = new string[recordCount][];
            for (var i = 0; i < recordCount; i++)
            {
                data[i] = new string[fieldCount];
                for (var j = 0; j < fieldCount; j++)
                {
                    // Row i, column j takes the record's value for the field named in row 3 of
                    // column j + 2.
                    data[i][j] = fileCollection[i].GetFieldValue(fieldCols[j]);
                }
            }

            // Load the 2D array to the EPPlus into a range
            LoadDataToWorkSheet(ws, recordCount, fieldCount, data);
        }

        private static void InsertRows(IFlexiGroup[] fileCollection, ExcelWorksheet ws)
        {
            var recordCount = fileCollection.Length;
            var fieldCount = ws.Dimension.End.Column - 1;
            var fieldCols = GetFieldCols(ws, fieldCount);

            // Load the data into an array
            var data = new string[recordCount][];
            for (var i = 0; i < recordCount; i++)
            {
                data[i] = new string[fieldCount];
                for (var j = 0; j < fieldCount; j++)
                {
                    // Same layout as the other overload, but values come from GetFlexiFieldValue.
                    data[i][j] = fileCollection[i].GetFlexiFieldValue(fieldCols[j]);
                }
            }

            // Load the 2D array to the EPPlus into a range
            LoadDataToWorkSheet(ws, recordCount, fieldCount, data);
        }

        private static void LoadDataToWorkSheet(ExcelWorksheet ws, int recordCount, int fieldCount, string[][] data)
        {
            // Data goes in below the four header rows and right of the label column, one inner
            // array per sheet row.
            ws.Cells[
                5,
                2,
                recordCount,
                fieldCount].LoadFromArrays(data);
        }

        private static string[] GetFieldCols(ExcelWorksheet ws, int fieldCount)
        {
            var fieldCols = new string[fieldCount];
            for (var i = 0; i < fieldCount; i++)
            {
                // Every header cell from B3 to the last used column must hold a value; a null
                // Value makes ToString() throw.
                fieldCols[i] = ws.Cells[3, i + 2].Value.ToString();
            }

            return fieldCols;
        }
    }
}
