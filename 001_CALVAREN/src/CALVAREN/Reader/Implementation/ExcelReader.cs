/*
 * Reads master files stored as .xlsx or .xls workbooks through EPPlus (OfficeOpenXml).
 * GetControlValues reads the control values from cells of the "ControlSheet" worksheet and keeps
 * the version in ExcelVersion, which both SetAndValidateContextValues overloads then check, so
 * GetControlValues must be called on the same instance before Read. ParseMasterFile sets the
 * static ParserBase.Definition and delegates to an ExcelParser, forwarding progress from it and
 * its synonym and mapping sub-parsers.
 */
using MessageDialog = global::DialogService;
using OfficeOpenXml;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Reader.Implementation.Base;
using CALVAREN.Reader.Reader.Base;
using System;
using System.Collections.Generic;
using System.IO;

namespace CALVAREN.Reader.Implementation
{
    using IExcelReader = CALVAREN.Common.Interface.IExcelReader;

    internal sealed class ExcelReader : ReaderBase, IExcelReader, IReader
    {
        public ExcelReader()
        {
        }

        /// <summary>
        /// Null until GetControlValues succeeds; a null version differs from
        /// Constants.ControlSheetVersion and so triggers the version prompt.
        /// </summary>
        private string ExcelVersion { get; set; }

        public override ControlFileInfo GetControlValues(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    throw new ExcelWriteException(CalvarenFaultType.MasterFileDoesNotExits, false);
                }

                if (Path.GetExtension(path) != ".xlsx" && Path.GetExtension(path) != ".xls")
                {
                    throw new ExcelWriteException(CalvarenFaultType.WrongMasterFile, false);
                }

                // Cells are 1-based [row, column], so the values come from B2, B4 and B5; a
                // missing worksheet or empty cell throws here and ends up as
                // CorruptedExcelControlSheet.
                using (var excelFile = new ExcelPackage(new FileInfo(path)))
                {
                    var myWorksheet = excelFile.Workbook.Worksheets["ControlSheet"];

                    var controlSheet = new ControlFileInfo
                    {
                        FilePath = path,
                        MasterFileName = myWorksheet.Cells[2, 2].Value.ToString(),
                        AttributeId = myWorksheet.Cells[4, 2].Value.ToString(),
                        Attribute = AttributeHelper.GetAttributeById(myWorksheet.Cells[4, 2].Value.ToString()),
                        ControlSheetVersion = ExcelVersion = myWorksheet.Cells[5, 2].Value.ToString()
                    };

                    return controlSheet;
                }
            }
            catch (Exception e)
            {
                // Rethrowing keeps the specific faults raised above instead of mapping them to
                // CorruptedExcelControlSheet.
                if (e is ExcelWriteException)
                    throw;

                throw new ExcelWriteException(CalvarenFaultType.CorruptedExcelControlSheet, false);
            }
        }

        /// <summary>
        /// The attribute is checked from the raw AttributeId, then the licence; the version and
        /// workflow prompts, skipped under folder mapping, can each set the cancel flag that Read
        /// checks before parsing.
        /// </summary>
        protected override void SetAndValidateContextValues(ControlFileInfo fileInfo, IMasterFile masterFileDefinition, MessageDialog dialog)
        {
            // Validate control sheet.
            ValidateControlSheetAttribute(fileInfo.AttributeId);
            ValidateLicence(fileInfo.MasterFileName);

            if (!AttributeRegistry.IsFolderMapping)
            {
                ValidateControlSheetVersion(ExcelVersion, dialog);

                // Validates that the attribute does not have autonumbering and is not in the WF
                ValidateAttributeIsOnWorkflowAndAutonumbering(masterFileDefinition, dialog);
            }
        }

        /// <summary>
        /// Only licences and the control sheet version are checked for combined files; there is no
        /// attribute check here.
        /// </summary>
        protected override void SetAndValidateContextValues(ControlFileInfo fileInfo, ICombinedMasterFile combinedMasterFileDefinition, MessageDialog dialog)
        {
            foreach (var masterFile in combinedMasterFileDefinition.MasterFiles)            
            {
                ValidateLicence(masterFile.MasterFileName);
            }

            if (!AttributeRegistry.IsFolderMapping)
            {
                ValidateControlSheetVersion(ExcelVersion, dialog);
            }
        }

        protected override IDictionary<IEnumerable<string>, IMasterFile> ParseMasterFile(string path, IMasterFile masterFileDefinition)
        {
            ParserBase.Definition = masterFileDefinition;

            var parser = new ExcelParser();
            parser.ProgressEvt += ProgressEventHandler;
            // The sub-parsers raise their own progress events, so they are wired to the same
            // handler as the main parser.
            parser.SynonymParser.ProgressEvt += ProgressEventHandler;
            parser.MappingsParser.ProgressEvt += ProgressEventHandler;

            return parser.ParseMasterFileLayout(path);
        }
    }
}
