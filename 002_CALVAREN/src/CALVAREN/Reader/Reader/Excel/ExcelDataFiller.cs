/*
 * Loads one Excel worksheet into the shared data filler. Row 1 holds default values, row 3 holds
 * field names and data starts at row 5, always from column 2. FillValues first clears everything
 * left by the previous sheet, because the same filler is reused for the main, relation and
 * flexi-group sheets. It then reads the header rows, reads the data grid and finally runs the
 * orphan check with the sheet name.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Reader.Reader.Base;
using OfficeOpenXml;

namespace CALVAREN.Reader.Reader.Excel
{
    internal sealed class ExcelDataFiller : DataFiller
    {
        #region Internal Methods
        internal void FillValues<T>(ExcelWorksheet worksheet,
            T param)
        {
            TotalRows = 0;
            DefaultValues.Clear();
            FieldNames.Clear();
            Values.Clear();

            // Defaults keep empty cells as empty strings, so their positions stay in line with the
            // columns. Field names skip empty cells, so that list holds only the names that are
            // present.
            DefaultValues.AddRange(ReadRow(worksheet, 1, true));
            FieldNames.AddRange(ReadRow(worksheet, 3, false));
            ReadValues(worksheet);

            CheckOrphanValues(worksheet.Name, param);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Any exception while reading yields an empty list instead of propagating.
        /// </summary>
        private static List<string> ReadRow(ExcelWorksheet worksheet, int line, bool addEmptyValue)
        {
            try
            {
                var row = new List<string>();

                for (var column = 2; column <= worksheet.Dimension.End.Column; column++)
                {
                    var value = worksheet.Cells[line, column].Value;
                    if (value != null)
                    {
                        row.Add(value.ToString());
                    }
                    else if (addEmptyValue)
                    {
                        row.Add(string.Empty);
                    }
                }

                return row;
            }
            catch (Exception)
            {
                return [];
            }
        }

        private void ReadValues(ExcelWorksheet worksheet)
        {
            var lastRow = GetLastLineThatHasValues(worksheet);
            // Values are keyed by zero-based (row, column) within the data window. Empty cells are
            // stored as null, so every position in the grid has an entry.
            for (var currentRow = 0; currentRow < lastRow; currentRow++)
            {
                for (var currentColumn = 0; currentColumn < TotalColumns; currentColumn++)
                {
                    var value = worksheet.Cells[currentRow + 5, currentColumn + 2]?.Value?.ToString();
                    Values.Add(new Tuple<int, int>(currentRow, currentColumn), value);
                }
            }
        }

        /// <summary>
        /// Scans upward from the last used row and stops at row 5. It returns how many data rows
        /// there are, counted up to the last row that has any value. Example: if row 9 is the last
        /// non-empty row, the result is 9 - 4 = 5 (rows 5 to 9). Blank rows at the end are dropped,
        /// but blank rows in between are kept.
        /// </summary>
        private int GetLastLineThatHasValues(ExcelWorksheet worksheet)
        {
            for (var currentLine = worksheet.Dimension?.End.Row ?? 0; currentLine >= 5; currentLine--)
            {
                var emptyLine = true;
                for (var currentColumn = 0; currentColumn < TotalColumns; currentColumn++)
                {
                    // This check starts at column 2, the same column values are read from, so the
                    // scanned window matches the read window.
                    var value = worksheet.Cells[currentLine, currentColumn + 2]?.Value?.ToString();
                    emptyLine &= string.IsNullOrEmpty(value);
                }

                if (!emptyLine)
                {
                    return currentLine - 4;
                }
            }

            // Also reached when the sheet has no dimension or no row 5 or later has a value.
            return 0;
        }
        #endregion
    }
}
