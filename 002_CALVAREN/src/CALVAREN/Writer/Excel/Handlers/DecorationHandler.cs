/*
 * Lays out the fixed header block of an EPPlus worksheet that the Excel writer fills, and marks
 * single columns within it. Column A holds labels for four header rows, and field columns start at
 * column B. Rows 1 to 4 across all field columns get a silver fill, a lock and thin borders. Row 4
 * is then restyled bold on yellow, and row 3 is hidden. Other helpers flag one column's default
 * cell and autofit one column.
 */
namespace CALVAREN.Writer.Excel.Handlers
{
    using System.Drawing;
    using CALVAREN.Common.Helpers;
    using OfficeOpenXml;
    using OfficeOpenXml.Style;

    internal sealed class DecorationHandler
    {
        internal static void BorderAround(ExcelRange cells)
        {
            cells.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            cells.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            cells.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            cells.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
        }

        /// <summary>
        /// index is a zero-based field position shifted by 2 past the label column, so index 0
        /// lands in B1, the default value row.
        /// </summary>
        internal static void SetDefaultLockedCellDecoration(int index, ExcelWorksheet writer)
        {
            // Set message to not allow default value
            writer.Cells[1, index + 2].Value = "*#NODEFAULT#*";
            var defaultCell = writer.Cells[1, index + 2];
            var noDefault = defaultCell.DataValidation.AddCustomDataValidation();
            // The formula is the Excel empty-text literal.
            noDefault.Formula.ExcelFormula = "\"\"";
            // A custom rule has no operator of its own; EPPlus refuses to save one left at its
            // default (between) without a second formula.
            noDefault.Operator = OfficeOpenXml.DataValidation.ExcelDataValidationOperator.equal;
            defaultCell.Style.Locked = true;
            defaultCell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            defaultCell.Style.Fill.BackgroundColor.SetColor(Color.Red);
        }

        /// <summary>
        /// The range ends at column columnCount + 1 because column A holds the labels, so every
        /// field column B onward is covered.
        /// </summary>
        internal static void SetSheetDecoration(int columnCount, ExcelWorksheet writer)
        {
            // Create named column defenition
            CreateColumnDefinition(writer);

            var rangeWidth = CALVAREN.Common.Helpers.CommonHelper.GetColumnNameEquivalent(columnCount + 1);
            var mainRange = writer.Cells[$"A1:{rangeWidth}4"];

            mainRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
            mainRange.Style.Fill.BackgroundColor.SetColor(Color.Silver);
            mainRange.Style.Locked = true;

            BorderAround(mainRange);

            // Row 4 is restyled after the silver fill on rows 1 to 4, so yellow replaces silver
            // only on this row; reversing the order would lose it.
            var fieldHeadingRange = writer.Cells[$"A4:{rangeWidth}4"];

            fieldHeadingRange.Style.Font.Bold = true;
            fieldHeadingRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
            fieldHeadingRange.Style.Fill.BackgroundColor.SetColor(Color.Yellow);

            // Hide field name row
            writer.Row(3).Hidden = true;
        }

        internal static void SetAutoFit(ExcelWorksheet writer, int lastColumn)
        {
            // The address repeats one column name as "X:X", so only that column is autofitted.
            writer
                .Cells[$"{CALVAREN.Common.Helpers.CommonHelper.GetColumnNameEquivalent(lastColumn)}:{CALVAREN.Common.Helpers.CommonHelper.GetColumnNameEquivalent(lastColumn)}"]
                .AutoFitColumns();
        }

        internal static void CreateColumnDefinition(ExcelWorksheet writer)
        {
            // Row 3 later holds the field names that ExistingDataHandler reads back to look up
            // each record's values.
            writer.Cells[1, 1].Value = "Default Value";
            writer.Cells[2, 1].Value = "Mandatory";
            writer.Cells[3, 1].Value = "Web Service Field Name";
            writer.Cells[4, 1].Value = "Field Name";
            writer.Column(1).AutoFit();
        }
    }
}
