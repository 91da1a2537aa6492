using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;
using OfficeOpenXml;
using OfficeOpenXml.Style;

// The template writer's helpers that no file declares. The server builds the same sheets with
// its DecorationHandler, HelpTabHandler and ExistingDataHandler.
namespace CALVAREN.Common.Interface.Structures.Helpers
{
    /// <summary>The header block and columns of a template sheet.</summary>
    internal static class SheetFormatter
    {
        /// <summary>Rows 1 to 4 (default, mandatory, field name, display name) form a locked grey block with a filter on the display names; the field-name row is hidden.</summary>
        internal static void SetExcelAutoFilter(int fieldCount, ExcelWorksheet sheet)
        {
            var header = sheet.Cells[1, 1, 4, fieldCount + 1];
            header.Style.Fill.PatternType = ExcelFillStyle.Solid;
            header.Style.Fill.BackgroundColor.SetColor(Color.Silver);
            header.Style.Locked = true;
            var names = sheet.Cells[4, 1, 4, fieldCount + 1];
            names.Style.Font.Bold = true;
            names.Style.Fill.BackgroundColor.SetColor(Color.Yellow);
            if (fieldCount > 0)
            {
                sheet.Cells[4, 2, 4, fieldCount + 1].AutoFilter = true;
            }

            sheet.Row(3).Hidden = true;
        }

        internal static void SetExcelMasterFileColumnWidth(ExcelWorksheet sheet, int column)
        {
            sheet.Column(column).AutoFit();
        }

        /// <summary>The default cell of a field without defaults is locked, red and carries the marker.</summary>
        internal static void SetDefaultCellMergeAndUnlock(int index, ExcelWorksheet sheet)
        {
            var cell = sheet.Cells[1, index + 2];
            cell.Value = Other.Na;
            cell.Style.Locked = true;
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(Color.Red);
        }
    }

    internal static class FieldDatabaseNames
    {
        /// <summary>The database name of a field that has no column of its own.</summary>
        internal static readonly string None = "#FieldDatabaseNames.None";
    }

    /// <summary>The help sheet: the accepted values of every restricted field of the template.</summary>
    internal sealed class HelpSheetWriter
    {
        private readonly ExcelWorkbook workbook;
        private readonly IUiMasterFile uiMasterFile;
        private readonly IMasterFile masterFile;

        internal HelpSheetWriter(ExcelWorkbook workbook, IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            this.workbook = workbook;
            this.uiMasterFile = uiMasterFile;
            this.masterFile = masterFile;
        }

        internal void AddHelpTextToHelpTab(Color tabColor)
        {
            var sheet = this.workbook.Worksheets.Add(this.uiMasterFile.DisplayName + ApplicationConstants.FlexiSheetNameSplit + ApplicationConstants.ClientName);
            if (tabColor != Color.Empty)
            {
                sheet.TabColor = tabColor;
            }

            sheet.Cells.Style.Numberformat.Format = ApplicationConstants.ExcelTextNumberFormat;
            var row = 1;
            var shown = new HashSet<string>(CALVAREN.Writer.Implementation.FieldListHelper.ToFieldList(this.uiMasterFile.Fields).Select(f => f.FieldName));
            var definitions = this.masterFile.Fields
                .Concat(this.masterFile.RelatedMasterFiles.SelectMany(r => r.Fields))
                .Where(f => f.Restriction != null && shown.Contains(f.FieldName));
            foreach (var field in definitions)
            {
                sheet.Cells[row, 1].Value = field.DisplayName;
                sheet.Cells[row, 1].Style.Font.Bold = true;
                row++;
                foreach (var value in field.Restriction.AcceptedValues)
                {
                    sheet.Cells[row, 1].Value = value.Code;
                    sheet.Cells[row, 2].Value = value.GetDescription();
                    row++;
                }

                row++;
            }

            sheet.Cells.Style.Locked = true;
        }
    }

    /// <summary>Example rows: for every field with a restriction, one of its accepted values.</summary>
    internal sealed class ExampleRowWriter
    {
        private const int ExampleRows = 3;
        private readonly ExcelWorkbook workbook;

        internal ExampleRowWriter(ExcelWorkbook workbook)
        {
            this.workbook = workbook;
        }

        internal void AddExampleRows(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            this.Write(masterFile.DisplayName, masterFile.Fields);
            foreach (var related in masterFile.RelatedMasterFiles.Where(r => uiMasterFile.RelatedMasterFiles.Any(u => u.MasterFileName == r.MasterFileName && u.AllowExampleValues && (u.IsSelected || u.Mandatory))))
            {
                this.Write(related.DisplayName, related.Fields);
            }
        }

        private void Write(string sheetName, IEnumerable<IField> fields)
        {
            var sheet = this.workbook.Worksheets[sheetName];
            if (sheet?.Dimension == null)
            {
                return;
            }

            var restricted = fields.Where(f => f.Restriction != null && f.Restriction.Count > 0).ToDictionary(f => f.FieldName);
            for (var column = 2; column <= sheet.Dimension.End.Column; column++)
            {
                if (!restricted.TryGetValue(sheet.Cells[3, column].Text, out var field))
                {
                    continue;
                }

                for (var row = 5; row < 5 + ExampleRows; row++)
                {
                    sheet.Cells[row, column].Value = field.Restriction.GetRandomAcceptedValue()?.Code;
                }
            }
        }
    }

    /// <summary>Writes retrieved records into the template's sheets, from row 5, by field name.</summary>
    internal sealed class MasterFileAppender
    {
        internal void CreateAdditionalMasterFilesWorksheet(ExcelWorkbook workbook, List<IMasterFile> masterFiles)
        {
            Append(workbook, masterFiles.First().DisplayName, masterFiles.Select(m => (IMasterFileBase)m));
            foreach (var group in masterFiles.SelectMany(m => m.RelatedMasterFiles).GroupBy(r => r.DisplayName))
            {
                Append(workbook, group.Key, group);
            }
        }

        private static void Append(ExcelWorkbook workbook, string sheetName, IEnumerable<IMasterFileBase> records)
        {
            var sheet = workbook.Worksheets[sheetName];
            if (sheet?.Dimension == null)
            {
                return;
            }

            var columns = Enumerable.Range(2, sheet.Dimension.End.Column - 1).ToDictionary(c => c, c => sheet.Cells[3, c].Text);
            var row = 5;
            foreach (var record in records)
            {
                foreach (var column in columns.Where(c => record.FieldExists(c.Value)))
                {
                    sheet.Cells[row, column.Key].Value = record.GetFieldValue(column.Value);
                }

                row++;
            }
        }
    }
}

namespace CALVAREN.Writer.Implementation
{
    internal static class FieldListHelper
    {
        /// <summary>The fields that appear in a template: the mandatory and the selected ones; hidden fields are left out.</summary>
        internal static List<T> CheckRemoveHidden<T>(List<T> fields) where T : IUiField
        {
            return fields.Where(f => (f.Mandatory != MandatoryMode.Never || f.IsSelected) && !f.Hidden).ToList();
        }

        internal static List<T> ToFieldList<T>(IEnumerable<T> fields) where T : IUiField
        {
            return CheckRemoveHidden(fields.ToList());
        }
    }
}

namespace CALVAREN.Writer.Implementation.Helpers
{
    /// <summary>
    /// Writes, beside the header files of a CSV template, the CSV set the CSV reader loads: the
    /// main file MASTER_ATTRIBUTEID_1.csv and one MASTER_NAME.csv per related master file and flexi
    /// group, each with the field names in its first line.
    /// </summary>
    internal sealed class CsvDirectoryWriter
    {
        private readonly string folder;

        internal CsvDirectoryWriter(string folder)
        {
            this.folder = folder;
        }

        internal void WriteStructureFileForCsv(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            var attributeId = string.IsNullOrEmpty(masterFile.Attribute) ? string.Empty : CALVAREN.Common.Helpers.AttributeHelper.GetAttributeId(masterFile.Attribute);
            this.Write(masterFile.MasterFileName + "_" + attributeId + "_1", uiMasterFile.Fields);
            foreach (var related in uiMasterFile.RelatedMasterFiles.Where(x => x.IsSelected || x.Mandatory))
            {
                this.Write(related.MasterFileName.Contains(masterFile.MasterFileName) ? related.MasterFileName : masterFile.MasterFileName + "_" + related.MasterFileName, related.Fields);
            }

            foreach (var group in uiMasterFile.FlexiGroups.Where(x => x.IsSelected || x.Mandatory))
            {
                this.Write(masterFile.MasterFileName + "_" + group.FlexiGroupName, group.Fields);
            }
        }

        private void Write(string name, IEnumerable<IUiField> fields)
        {
            File.WriteAllText(System.IO.Path.Combine(this.folder, name + ".csv"), string.Join(";", FieldListHelper.ToFieldList(fields).Select(f => f.FieldName)));
        }
    }
}
