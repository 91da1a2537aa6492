/*
 * Rewrites key values inside an Excel workbook, held as bytes, after master file records have been
 * saved. It uses the old-to-new key pairs from the save results that have no error. Each pair is
 * applied to the key column of the master file's own sheet and to the key column of each related
 * master file and flexi group sheet present in the workbook. The Personnel and Project master
 * files also get one extra column each. Columns are found by matching the field name in header row
 * 3, starting at column B. Values are replaced only in data rows from row 5 down, and the workbook
 * is returned as new bytes.
 */
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Writer.Implementation
{
    public class ExcelUpdater : IExcelUpdater
    {
        public void Dispose()
        {
        }

        /// <summary>
        /// The package is read from a stream over the given bytes. The result is taken with
        /// GetAsByteArray while the package is still open, so it includes the edits made to the
        /// cells.
        /// </summary>
        public byte[] UpdateMasterFileIds(byte[] excelBytes, IMasterFile definition, List<SaveUpdateResult> result)
        {
            byte[] excelBytesOut;
            using (var readingStream = new System.IO.MemoryStream(excelBytes))
            {
                using (ExcelPackage package = new ExcelPackage(readingStream))
                {
                    string attribute = definition.Attribute;
                    // The workbook is returned without edits when the attribute has no
                    // autonumbering, except for PersonnelEmployment, which is always processed.
                    if (!CalvarenContext.AttributeDefinitions[attribute].HasAutonumbering && definition.MasterFileName != "PersonnelEmployment")
                    { // Dont update Excel if generated code
                        return package.GetAsByteArray();
                    }
                    UpdateMasterFileSheets(definition, result, package);
                    excelBytesOut = package.GetAsByteArray();
                }
            }

            return excelBytesOut;
        }

        private void UpdateMasterFileSheets(IMasterFile definition, IEnumerable<SaveUpdateResult> result, ExcelPackage package)
        {
            // Flattens the key pairs of every result that has no error into one array, so the
            // pairs are enumerated only once and reused for each sheet. For example, two
            // successful results with two pairs each give four pairs, and failed results add none.
            var masterFileKeyFieldsValues = result.Where(r => !r.HasError).Select(m => m.MasterFilesIds).SelectMany(m => m.MasterFileKeys).ToArray();

            ProcessExcelSheet(package, definition.DisplayName, definition.Fields.FirstOrDefault(f => f.KeyField), masterFileKeyFieldsValues);

            // Personnel sheets also update the SupplierId column, but only when the HS_EQUAL_ID
            // parameter exists and its flag is set.
            if (definition.MasterFileName == "Personnel" && CalvarenContext.Parameters.TryGetValue("HS_EQUAL_ID", out var parameter) && parameter.Flag)
            {
                ProcessExcelSheet(package, definition.DisplayName, definition.Fields.FirstOrDefault(f => f.FieldName == "SupplierId"), masterFileKeyFieldsValues);
            }

            if (definition.MasterFileName == "Project")
            {
                ProcessExcelSheet(package, definition.DisplayName, definition.Fields.FirstOrDefault(f => f.FieldName == "HeadProject"), masterFileKeyFieldsValues);
            }

            // Related master files and flexi groups are processed only when the workbook has a
            // sheet with their display name.
            foreach (var relatedMasterFile in definition.RelatedMasterFiles.Where(r => MasterFileSheetExists(package, r.DisplayName)))
            {
                ProcessExcelSheet(package, relatedMasterFile.DisplayName, relatedMasterFile.Fields.FirstOrDefault(f => f.KeyField), masterFileKeyFieldsValues);
            }

            foreach (var flexiGroup in definition.FlexiGroups.Where(r => MasterFileSheetExists(package, r.DisplayName)))
            {
                ProcessExcelSheet(package, flexiGroup.DisplayName, flexiGroup.FlexiFields.FirstOrDefault(f => f.KeyField), masterFileKeyFieldsValues);
            }
        }

        /// <summary>
        /// Nothing is done when no key field was found or when the sheet has no row at or beyond
        /// row 5, the first data row.
        /// </summary>
        private void ProcessExcelSheet(ExcelPackage package, string masterFileDisplayName, IField keyField, MasterFileKeys[] keyPairs)
        {
            if (keyField == null)
            {
                return;
            }
            ExcelWorksheet masterFileSheet = GetMasterFileSheet(package, masterFileDisplayName);

            if (masterFileSheet.Dimension.End.Row < 5)
            {
                return;
            }
            SetMasterFilesId(keyField.FieldName, masterFileSheet, keyPairs);
        }

        private void UpdateLinkedMasterFileSheets(MasterFileLink linkStruct, IMasterFile childDefinition, IEnumerable<SaveUpdateResult> result, ExcelPackage package)
        {
            var masterFileKeyFieldsValues = result.Where(r => !r.HasError).Select(m => m.MasterFilesIds).SelectMany(m => m.MasterFileKeys);

            // Get childmasterfile excel-sheet
            ExcelWorksheet masterFileSheet = GetMasterFileSheet(package, childDefinition.DisplayName);

            SetMasterFilesId(linkStruct.ChildField, masterFileSheet, masterFileKeyFieldsValues);
        }

        private static ExcelWorksheet GetMasterFileSheet(ExcelPackage package, string masterFileDisplayName)
        {
            return package.Workbook.Worksheets[masterFileDisplayName];
        }

        private static bool MasterFileSheetExists(ExcelPackage package, string masterFileDisplayName)
        {
            return package.Workbook.Worksheets[masterFileDisplayName] != null;
        }

        /// <summary>
        /// Each key pair is handled in turn. The header column is looked up by the field name, and
        /// every data cell in that column whose text equals the pair's old value gets the new
        /// value. Pairs whose field name is not in the header are skipped.
        /// </summary>
        private void SetMasterFilesId(string excelFieldName, ExcelWorksheet masterFileSheet, IEnumerable<MasterFileKeys> masterFileKeyFieldsValues)
        {
            foreach (var masterFileKeyFieldsValue in masterFileKeyFieldsValues)
            {
                // Header row 3, from column B to the sheet's last used column.
                string searchRange = "B3:" + CommonHelper.GetColumnNameEquivalent(masterFileSheet.Dimension.End.Column) + "3"; //headerline range
                var fieldAddress = SearchAddress(masterFileSheet, excelFieldName, searchRange);
                if (fieldAddress == null)
                {
                    continue;
                }
                if (masterFileSheet.Dimension.End.Row >= 5) // Are there some data lines below header line number 5?
                {
                    // With the header found in column C and a last used row of 12, this gives
                    // C5:C12.
                    string editRange = string.Format("{0}{1}:", CommonHelper.GetColumnFromRange(fieldAddress), 5) +
                                       string.Format("{0}{1}", CommonHelper.GetColumnFromRange(fieldAddress), masterFileSheet.Dimension.End.Row); // from header line 5 and below
                    var editCells = masterFileSheet.Cells[editRange];

                    // The cell value is compared as text, and empty cells never match.
                    foreach (var editCell in editCells.Where(c => c.Value?.ToString() == masterFileKeyFieldsValue.KeyFieldOldValue))
                    {
                        editCell.Value = masterFileKeyFieldsValue.KeyFieldNewValue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the address of the first cell in the range whose text equals the value, or null
        /// when no cell matches.
        /// </summary>
        private static string SearchAddress(ExcelWorksheet masterFileSheet, string value, string cellRange)
        {
            return masterFileSheet.Cells[cellRange].FirstOrDefault(c => c.Value?.ToString() == value)?.Address;
        }
    }
}
