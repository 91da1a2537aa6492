/*
 * Styles the header area of an EPPlus worksheet template. Column A gets labels for rows 1 to 4.
 * The header block is filled silver, locked and given thin borders, then row 4 is restyled bold
 * yellow and row 3 is hidden. Separate helpers put a red, locked marker cell with a custom
 * validation in row 1 and autofit a single column.
 */
using CALVAREN.Definition.Collections.V2;
using CALVAREN.Common.Constants;

using OfficeOpenXml;
using OfficeOpenXml.Style;
using CALVAREN.Common.Helpers;

internal sealed class ExcelSheetFormatter
{
    /// <summary>
    /// Sets no colour; it only draws thin borders on all four edges of the given range.
    /// </summary>
    internal static void ColourChangedFieldsInRow(ExcelRange rangeToColour)
    {
        rangeToColour.Style.Border.Top.Style = ExcelBorderStyle.Thin;
        rangeToColour.Style.Border.Left.Style = ExcelBorderStyle.Thin;
        rangeToColour.Style.Border.Right.Style = ExcelBorderStyle.Thin;
        rangeToColour.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
    }

    /// <summary>
    /// https://github.com/JanKallman/EPPlus/wiki/Adding-data-validation
    /// </summary>
    internal static void MarkNoDefaultColumn(int rowCount, ExcelWorksheet sheet)
    {
        // The marker goes in row 1 at column rowCount + 2, so for a rowCount of 5 it lands in
        // column 7.
        sheet.Cells[1, rowCount + 2].Value = "*#NODEFAULT#*";
        
        var noDefaultColumn = sheet.Cells[1, rowCount + 2];

        noDefaultColumn.DataValidation.AddCustomDataValidation().Formula.ExcelFormula = @"""""";
        
        noDefaultColumn.Style.Locked = true;
        noDefaultColumn.Style.Fill.PatternType = ExcelFillStyle.Solid;
        noDefaultColumn.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Red);
    }

    internal static void FormatHeaderRows(int colCount, ExcelWorksheet sheet)
    {
        /**
         * Style attributes are in a separate so we don't have to do the 
         * columns again as it with always cost more time in the loop.
         */
        WriteHeaderLabels(sheet);

        // Spans column A through column colCount + 1, which is the label column plus colCount data
        // columns, over rows 1 to 4.
        ExcelRange lockedRow = sheet.Cells["A1:" + CommonHelper.GetColumnNameEquivalent(colCount + 1) + "4"];

        lockedRow.Style.Fill.PatternType = ExcelFillStyle.Solid;
        lockedRow.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Silver);
        lockedRow.Style.Locked = true;

        ColourChangedFieldsInRow(lockedRow);

        // Row 4 is styled after the silver block, so its yellow fill replaces the silver already
        // applied to that row.
        var editableRow = sheet.Cells["A4:" + CommonHelper.GetColumnNameEquivalent(colCount + 1) + "4"];

        editableRow.Style.Font.Bold = true;
        editableRow.Style.Fill.PatternType = ExcelFillStyle.Solid;
        editableRow.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Yellow);
        
        // Row 3 holds the web service field names, so it stays in the sheet but out of view.
        sheet.Row(3).Hidden = true;
    }

    internal static void AutoFitColumnRange(ExcelWorksheet sheet, int depth)
    {
        // The address repeats one column name, such as "C:C", so only that whole column is
        // autofitted.
        sheet.Cells[CommonHelper.GetColumnNameEquivalent(depth) + ":" + CommonHelper.GetColumnNameEquivalent(depth)].AutoFitColumns();
    }

    internal static void WriteHeaderLabels(ExcelWorksheet sheet) {
        sheet.Cells[1, 1].Value = "Default Value";
        sheet.Cells[2, 1].Value = "Mandatory";
        sheet.Cells[3, 1].Value = "Web Service Field Name";
        sheet.Cells[4, 1].Value = "Field Name";
        sheet.Column(1).AutoFit();
    }
}
