/*
 * Rewrites identity values inside an existing Excel workbook after master file keys have been
 * resolved: a call opens the file at the given path, replaces matching cell values in the data
 * rows of the relevant sheets, and saves it back in place. Both public overloads run on a
 * background task, skip non-Excel paths and pass the work to UpdateMasterFileSheets; the combined
 * overload also walks the linked child master files. Keys come from KeyResult entries without
 * errors, flattened into KeyPair values whose Key is searched for and whose Value replaces it. A
 * column is found by matching the field name in the header range, and only rows from 5 down are
 * changed.
 */
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface;
using OfficeOpenXml;
using CALVAREN.Common.Interface.Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CALVAREN.Writer.Implementation
{
    using IExcelUpdater = CALVAREN.Common.Interface.IExcelUpdater;

    /// <summary>
    /// Holds no fields, so one instance can serve any number of updates.
    /// </summary>
    public class ExcelUpdater : IExcelUpdater, IDisposable
    {
        #region Constructors

        public ExcelUpdater() { }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Holds nothing to release; each workbook is opened and disposed inside the update call
        /// that uses it.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Update Prev Master File Identity
        /// </summary>
        public Task UpdateMasterFileIds(IMasterFile definition, List<KeyResult> result, string path)
        {
            return Task.Run(() =>
            {
                // Only master files whose registry entry has autonumbering, or the reservation
                // system info master file, are rewritten; for any other definition the task
                // completes without opening the file.
                if (AttributeRegistry.AttributedMasterFiles[definition.Attribute].HasAutonumbering ||
                    definition.MasterFileName == ApplicationConstants.ReservationSystemInfo)
                {
                    // Paths whose extension does not contain the Excel extension constant are left
                    // alone; the != true test also treats a null extension as no match.
                    if (Path.GetExtension(path)?.Contains(ApplicationConstants.FileExtensionFormatExcel) != true)
                    {
                        return;
                    }

                    // The package loads the existing workbook, and Save writes the changes back to
                    // the same path.
                    var package = new ExcelPackage(new FileInfo(path));
                    using (package)
                    {
                        UpdateMasterFileSheets(definition, result, package);
                        package.Save();
                    }
                }
            });
        }

        /// <summary>
        /// Update Prev Combined Master File Identity
        /// </summary>
        public Task UpdateMasterFileIds(ICombinedMasterFile combinedDefinition, IMasterFile definition, List<KeyResult> result, string path)
        {
            // Unlike the single overload, this one has no autonumbering check, so any Excel path
            // is rewritten.
            return Task.Run(() =>
            {
                if (Path.GetExtension(path)?.Contains(ApplicationConstants.FileExtensionFormatExcel) != true)
                {
                    return;
                }

                var package = new ExcelPackage(new FileInfo(path));
                using (package)
                {
                    UpdateMasterFileSheets(definition, result, package);

                    // Each child linked to this master file is rewritten in the column named by
                    // the link's ChildField, using the same pairs, after the parent's own sheets
                    // are done.
                    foreach (var childDefinition in combinedDefinition.GetLinkedMasterFiles(definition.MasterFileName))
                    {
                        var linkStruct = combinedDefinition.GetLinkedStructure(definition.MasterFileName, childDefinition.MasterFileName);
                        UpdateLinkedMasterFileSheets(linkStruct, childDefinition, result, package);
                    }

                    package.Save();
                }
            });
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateMasterFileSheets(IMasterFile definition, IEnumerable<KeyResult> result, ExcelPackage package)
        {
            // Results with errors are dropped; the key field values of every remaining result are
            // flattened into one array of pairs, so each sheet below is searched for every pair.
            var masterFilesKeyFieldsValues = result.Where(r => !r.HasErrors()).SelectMany(m => m.GetKeyFieldValues()).SelectMany(m => m.KeyFieldValue).ToArray();

            // The master file's own sheet is rewritten in the column of its first key field;
            // without a key field ProcessExcelSheet does nothing.
            ProcessExcelSheet(package, definition.DisplayName, definition.Fields.FirstOrDefault(f => f.KeyField), masterFilesKeyFieldsValues);

            //Link Card
            if (definition.MasterFileName == ApplicationConstants.Status &&
                AttributeRegistry.MasterFiles.TryGetValue(MasterFileNames.MFReservationSystemInfoCompSfwCardInfo, out var val) && val.IsTravelFusion())
            {
                // For the Status master file, when the registry holds the card info master file
                // and it reports IsTravelFusion, the card link code column of the same sheet is
                // rewritten too.
                ProcessExcelSheet(package, definition.DisplayName, definition.Fields.FirstOrDefault(f => f.FieldName == MasterFileNames.TFReservationSystemInfoGenSysCardLinkCode), masterFilesKeyFieldsValues);
            }

            //Link Client
            if (definition.MasterFileName == ApplicationConstants.Events)
            {
                // For Events, the client identity column of the same sheet is also rewritten with
                // the pairs.
                ProcessExcelSheet(package, definition.DisplayName, definition.Fields.FirstOrDefault(f => f.FieldName == MasterFileNames.EventsClientIdentity), masterFilesKeyFieldsValues);
            }

            // Related and flexi sheets need not be in the workbook, so only those present are
            // processed, each in the column of its own first key field.
            var related = definition.RelatedMasterFiles.Where(r => MasterFileSheetExists(package, r.DisplayName));

            foreach (var link in related)
            {
                ProcessExcelSheet(package, link.DisplayName, link.Fields.FirstOrDefault(f => f.KeyField), masterFilesKeyFieldsValues);
            }

            foreach (var flexi in definition.FlexiGroups.Where(g => MasterFileSheetExists(package, g.DisplayName)))
            {
                ProcessExcelSheet(package, flexi.DisplayName, flexi.FlexiFields.FirstOrDefault(f => f.KeyField), masterFilesKeyFieldsValues);
            }
        }

        private void ProcessExcelSheet(ExcelPackage package, string masterFileDisplayName, IField keyField, KeyPair[] keyPairs)
        {
            if (keyField == null)
            {
                return;
            }

            var masterFileSheet = GetMasterFileSheet(package, masterFileDisplayName);

            // A last used row below 5 means the sheet holds only the four header rows and no data,
            // so nothing is searched.
            if (masterFileSheet.Dimension.End.Row < 5)
            {
                return;
            }

            SetMasterFilesId(keyField.FieldName, masterFileSheet, keyPairs);
        }

        private void UpdateLinkedMasterFileSheets(MasterFileLink linkStruct, IMasterFile childDefinition, IEnumerable<KeyResult> result, ExcelPackage package)
        {
            var masterFilesKeyFieldsValues = result.Where(r => !r.HasErrors()).SelectMany(m => m.GetKeyFieldValues()).SelectMany(m => m.KeyFieldValue).ToArray();
            // Pairs are built the same way as in UpdateMasterFileSheets, once per child.
            var masterFileSheet = GetMasterFileSheet(package, childDefinition.DisplayName);

            // A linked type need not have a sheet in the workbook; then there is nothing to rewrite.
            if (masterFileSheet == null)
            {
                return;
            }

            SetMasterFilesId(linkStruct.ChildField, masterFileSheet, masterFilesKeyFieldsValues);
        }

        private static ExcelWorksheet GetMasterFileSheet(ExcelPackage package, string masterFileDisplayName)
        {
            return package.Workbook.Worksheets[masterFileDisplayName];
        }

        private static bool MasterFileSheetExists(ExcelPackage package, string masterFileDisplayName)
        {
            // Relies on the worksheet indexer yielding null for a name that is not in the
            // workbook.
            return package.Workbook.Worksheets[masterFileDisplayName] != null;
        }

        private void SetMasterFilesId(string excelFieldName, ExcelWorksheet masterFileSheet, IEnumerable<KeyPair> masterFileKeyFieldsValues)
        {
            foreach (var masterFileKeyFieldsValue in masterFileKeyFieldsValues)
            {
                // The search range runs from the start constant to the letter of the last used
                // column, so the header search covers every used column.
                var searchRange = ApplicationConstants.ExcelHeaderSearchRangeStart + MasterFileRules.GetColumnLetter(masterFileSheet.Dimension.End.Column) + ApplicationConstants.ExcelHeaderSearchRangeEnd;
                var addressString = SearchAddress(masterFileSheet, excelFieldName, searchRange);

                if (addressString != null && masterFileSheet.Dimension.End.Row >= 5)
                {
                    // The range covers the found column from row 5 to the last used row, e.g. rows
                    // 5 to 40 when the sheet ends at row 40; the rows above hold headers.
                    var range = string.Format(ApplicationConstants.ExcelRangeFormat, MasterFileRules.GetColumnOrdinalFromAddress(addressString), 5) +
                                string.Format(ApplicationConstants.ExcelRangeFormatWithBrackets, MasterFileRules.GetColumnOrdinalFromAddress(addressString), masterFileSheet.Dimension.End.Row);
                    // Every data cell whose text equals the pair's Key gets the pair's Value;
                    // pairs apply in order, so if one pair's Value equals a later pair's Key,
                    // those cells are changed again.
                    foreach (var cell in masterFileSheet.Cells[range].Where(c => c.Value?.ToString() == masterFileKeyFieldsValue.Key))
                    {
                        cell.Value = masterFileKeyFieldsValue.Value;
                    }
                }
            }
        }

        private static string SearchAddress(ExcelWorksheet masterFileSheet, string value, string cellRange)
        {
            // Returns the address of the first cell in the range whose text equals the value, or
            // null when none matches, which makes SetMasterFilesId skip that pair.
            return masterFileSheet.Cells[cellRange].FirstOrDefault(c => c.Value?.ToString() == value)?.Address;
        }

        #endregion Private Methods
    }
}
