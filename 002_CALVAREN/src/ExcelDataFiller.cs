/*
 * Loads one worksheet into the shared state inherited from DataFiller, reading every row from
 * column 2 onward: row 1 gives default values, row 3 gives field names, and rows from 5 down give
 * cell values. FillDataTable clears that state first, then reads defaults, names and values in
 * that order, and ends with CheckOrphanValues on the worksheet name.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.MasterFileObjectModels;
using OfficeOpenXml;
using CALVAREN.Common.MasterFileObjectModels.Core;
using CALVAREN.Common.Commands.MasterFile.Load;
using CALVAREN.Reader.Reader.Base;

internal sealed class ExcelDataFiller : DataFiller
{
    internal void FillDataTable<T>(ExcelWorksheet worksheet, T masterFile)
    {
        TotalRows = 0;

        DefaultValues.Clear();
        FieldNames.Clear();
        Values.Clear();

        // Row 1 keeps blank cells as empty strings, so each default stays in line with its column,
        // while row 3 below drops blank cells.
        DefaultValues.AddRange(GetStringFromRow(worksheet, 1));

        FieldNames.AddRange(GetStringFromRow(worksheet, 3, false));

        GetValues(worksheet);

        CheckOrphanValues(worksheet.Name, masterFile);
    }

    private static List<String> GetStringFromRow(ExcelWorksheet worksheet, Int32 row, Boolean overWriteEmpty = true)
    {
        try
        {
            var responses = new List<String>();

            // A worksheet with no Dimension throws here, and the catch turns that into an empty
            // list.
            for (var j = 2; j <= worksheet.Dimension.End.Column; j++)
            {
                var obj = worksheet.Cells[row, j].Value;

                if (obj != null)
                {
                    responses.Add(obj.ToString());
                    continue;
                }

                if (overWriteEmpty)
                {
                    responses.Add(String.Empty);
                }
            }

            return responses;
        }
        catch (Exception)
        {
            return new List<String>();
        }
    }

    private void GetValues(ExcelWorksheet worksheet)
    {
        var sheetEndRow = GetLastRowWithValues(worksheet);

        for (var i = 0; i < sheetEndRow; i++)
        {
            for (var j = 0; j < TotalColumns; j++)
            {
                // Keys are zero-based (row, column) pairs, so sheet cell row 5, column 2 is stored
                // as (0, 0). Empty cells are stored as null.
                var value = worksheet.Cells[i + 5, j + 2]?.Value?.ToString();

                Values.Add(Tuple.Create(i, j), value);
            }
        }
    }

    private int GetLastRowWithValues(ExcelWorksheet worksheet)
    {
        for (int rowNumber = worksheet.Dimension?.End.Row ?? 0; rowNumber >= 5; --rowNumber)
        {
            var foundData = true;

            for (var j = 0; j < TotalColumns; j++)
            {
                // This check reads columns from 2, the same columns the values are read from.
                var obj = worksheet.Cells[rowNumber, j + 2]?.Value?.ToString();

                // The flag stays true only while every cell read so far is empty, so false means
                // the row holds data.
                foundData &= String.IsNullOrEmpty(obj);
            }

            if (!foundData)
            {
                // Turns the sheet row into a row count: data last found on row 9 gives 5 rows (5
                // to 9).
                return rowNumber - 4;
            }
        }

        // With no Dimension, or nothing on or below row 5, no rows are read.
        return 0;
    }
}
