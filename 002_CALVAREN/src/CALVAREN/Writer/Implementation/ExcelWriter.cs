using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CALVAREN.ACT;
using CALVAREN.Common;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Writer.Excel.Handlers;
using CALVAREN.Writer.Helper;
using OfficeOpenXml;

namespace CALVAREN.Writer.Implementation
{
    /// <summary>
    /// Builds a template workbook: one sheet per record type, with default values in row 1,
    /// mandatory markers in row 2, field names in row 3 and display names in row 4, all starting at
    /// column 2, and the hidden control sheet that the reader checks.
    /// Ported from the desktop's ExcelWriter (single master file path) onto the server's handlers.
    /// </summary>
    internal sealed class ExcelWriter : IExcelWriter
    {
        /// <summary>
        /// Read by the control sheet for its attribute row, so it must be set before the control
        /// sheet is created.
        /// </summary>
        private IMasterFile _masterFile;

        private ExcelWorkbook Workbook { get; set; }

        public void Dispose()
        {
        }

        /// <summary>
        /// The caller owns the returned package and disposes it. With acceptedValues the help sheet
        /// lists the values each field accepts.
        /// </summary>
        public ExcelPackage Write(IUiMasterFile uiMasterFile, IMasterFile masterFile, IMasterFile[] masterFilesToAdd, bool acceptedValues, bool protectWorkbook, string workbookPassword)
        {
            _masterFile = masterFile;
            var package = new ExcelPackage();
            Workbook = package.Workbook;

            // On asset and attribute templates, column 2 (the first field) is locked.
            CreateSheet(masterFile.DisplayName, uiMasterFile.Fields.ToList(), Color.Empty,
                masterFile.MasterFileName == "Asset" || masterFile.MasterFileName == "Attribute");

            foreach (var linked in uiMasterFile.RelatedMasterFiles.Where(x => x.IsSelected || x.Mandatory))
            {
                CreateSheet(linked.DisplayName, linked.Fields.ToList(), Color.Empty);
            }

            foreach (var flexiGroup in uiMasterFile.FlexiGroups.Where(x => x.IsSelected || x.Mandatory))
            {
                CreateSheet(flexiGroup.FlexiGroupName, flexiGroup.FlexiFields.ToList(), Color.Empty);
            }

            if (acceptedValues)
            {
                new HelpTabHandler(Workbook, uiMasterFile, masterFile).CreateHelpSheet(Color.Empty);
            }

            // The null check comes first so the helper never receives a null array.
            if (masterFilesToAdd != null && CollectionHelpers.ArrayHasItems(masterFilesToAdd))
            {
                new ExistingDataHandler().InsertExistingMasterFiles(Workbook, masterFilesToAdd.ToList());
            }

            // The control sheet is added before protection, so it gets the same password as the
            // other sheets.
            CreateControlSheet(masterFile.MasterFileName);

            if (protectWorkbook)
            {
                foreach (var worksheet in package.Workbook.Worksheets)
                {
                    // Sheets are locked, but all cells were unlocked on creation, so users can
                    // still enter data and insert rows.
                    worksheet.Protection.IsProtected = true;
                    worksheet.Protection.AllowInsertRows = true;
                    worksheet.Protection.SetPassword(workbookPassword);
                }
                package.Workbook.Protection.LockStructure = true;
                package.Workbook.Protection.LockWindows = false;
                package.Workbook.Protection.SetPassword(workbookPassword);
            }

            return package;
        }

        /// <summary>
        /// Stores the master file (B2), the attribute id (B4, only when the type has an attribute)
        /// and the version (B5) in the hidden "_mflcontrol" sheet that the reader checks.
        /// </summary>
        private void CreateControlSheet(string masterfileName)
        {
            var worksheet = Workbook.Worksheets.Add("_mflcontrol");
            worksheet.Cells[1, 1].Value = "BuildVersionNo";
            worksheet.Cells[1, 2].Value = VersionInfo.Version;
            worksheet.Cells[2, 1].Value = "MasterFile";
            worksheet.Cells[2, 2].Value = masterfileName;
            if (!string.IsNullOrEmpty(_masterFile.Attribute))
            {
                worksheet.Cells[4, 1].Value = "Attribute";
                worksheet.Cells[4, 2].Value = AttributeHelper.GetAttributeId(_masterFile.Attribute);
            }
            worksheet.Cells[5, 1].Value = "BridgeVersionNo";
            worksheet.Cells[5, 2].Value = VersionInfo.Version;
            worksheet.Hidden = eWorkSheetHidden.Hidden;
        }

        private void CreateSheet<T>(string sheetName, List<T> fields, Color tabColor, bool isAssetOrAttributeMasterFile = false) where T : IUiField
        {
            // Hidden and unselected fields are removed first, so the column positions match the
            // fields that are written.
            fields = WriterHelper.GetActiveFields(fields);

            var workSheet = Workbook.Worksheets.Add(sheetName);
            if (tabColor != Color.Empty)
            {
                workSheet.TabColor = tabColor;
            }
            // Every cell is unlocked and formatted as text, so entries such as codes with leading
            // zeros keep their exact form when data is entered.
            workSheet.Cells.Style.Locked = false;
            workSheet.Cells.Style.Numberformat.Format = "@";
            DecorationHandler.SetSheetDecoration(fields.Count, workSheet);
            for (int i = 0; i < fields.Count; i++)
            {
                SetMandatoryCell(fields[i], i, workSheet);

                SetDefaultCell(fields[i], i, workSheet);

                workSheet.Cells[3, i + 2].Value = fields[i].FieldName;
                workSheet.Cells[4, i + 2].Value = fields[i].DisplayName;

                if (fields[i].Description != null)
                {
                    AddComment(fields[i], i, workSheet);
                }

                DecorationHandler.SetAutoFit(workSheet, i + 2);
            }
            if (isAssetOrAttributeMasterFile)
            {
                // Locking applies only once the sheet is protected; without protection the column
                // can still be edited.
                workSheet.Column(2).Style.Locked = true;
            }
        }

        private static void AddComment(IUiField field, int i, ExcelWorksheet workSheet)
        {
            var comment = field.Description;
            if (!string.IsNullOrEmpty(field.DatabaseName))
            {
                comment = comment + System.Environment.NewLine + field.DatabaseName;
            }
            if (field.Length != 0)
            {
                comment = comment + System.Environment.NewLine + "Length: " + field.Length;
            }
            // The note goes on the display name cell in row 4, the header users read.
            var range = workSheet.Cells[4, i + 2];
            range.AddComment(comment, "CALVAREN");
            range.Comment.AutoFit = true;
        }

        private static void SetMandatoryCell(IUiField field, int i, ExcelWorksheet workSheet)
        {
            var cell = workSheet.Cells[2, i + 2];
            cell.Value = field.Mandatory.ToString();
            if (field.Mandatory == Mandatory.InsertionOnly)
            {
                cell.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                cell.Style.Fill.BackgroundColor.SetColor(Color.Goldenrod);
            }
            else if (field.Mandatory.IsMandatory())
            {
                cell.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                cell.Style.Fill.BackgroundColor.SetColor(Color.SkyBlue);
            }
        }

        private static void SetDefaultCell(IUiField field, int i, ExcelWorksheet workSheet)
        {
            // A field that does not accept defaults gets its row 1 cell locked and marked instead
            // of a value.
            if (!field.AcceptDefault)
            {
                DecorationHandler.SetDefaultLockedCellDecoration(i, workSheet);
            }
            else
            {
                workSheet.Cells[1, i + 2].Value = field.DefaultValue;
                workSheet.Cells[1, i + 2].Style.Locked = false;
            }
        }
    }
}
