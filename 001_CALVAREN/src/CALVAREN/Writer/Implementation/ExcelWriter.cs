/*
 * Builds a new Excel template workbook from UI field selections and saves it to a path, for one
 * master file or for a combined set. Each master file gets a sheet, then sheets for its selected
 * or mandatory related master files and flexi groups, then optional help, example rows and
 * appended master file sheets, and a hidden control sheet. CreateSheet lays out each data sheet
 * alike: row 1 defaults, row 2 mandatory mode, row 3 field names, row 4 display names with
 * comments, all from column 2, so data begins at row 5. Workbook and _masterFile are set at the
 * start of a write and read by the helpers after it.
 */
using CALVAREN.Common.Helpers;
using OfficeOpenXml;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.Helpers;
using CALVAREN.Common.Interface.Structures.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CALVAREN.Writer.Implementation
{
    using IExcelWriter = CALVAREN.Common.Interface.IExcelWriter;

    /// <summary>
    /// Progress is reported through the inherited OnProgressChanged.
    /// </summary>
    internal sealed class ExcelWriter : ValidatorBase, IExcelWriter, IDisposable
    {
        /// <summary>
        /// The master file whose attribute CreateControlSheet writes; it is set before any sheet is
        /// made, and in a combined write it ends up holding the last master file.
        /// </summary>
        private IMasterFile _masterFile;

        #region Constructors

        public ExcelWriter() { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The workbook of the package being written; every sheet helper adds its sheets here, so
        /// it must be set before CreateSheet or CreateControlSheet runs.
        /// </summary>
        private ExcelWorkbook Workbook { get; set; }

        /// <summary>
        /// Set only by WriteMasterFile; the combined write never adds example rows.
        /// </summary>
        private bool AddExampleRows { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Holds nothing to release; each package is disposed inside the write that created it.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Save a Excel with New Combined MasterFile Template with visible and hidden tabs
        /// </summary>
        public Task Write(IUiCombinedMasterFile uiCombinedMasterFile, ICombinedMasterFile combinedMasterFile, string path, bool createHelpTab, bool protectWorkbook, string workbookPassword)
        {
            // The work runs on a thread pool task, so exceptions thrown while writing surface when
            // the returned task is awaited.
            return Task.Run(() =>
            {
                WriteCombinedMasterFile(uiCombinedMasterFile, combinedMasterFile, path, createHelpTab, protectWorkbook, workbookPassword);
            });
        }

        public Task Write(IUiMasterFile uiMasterFile, IMasterFile masterFile, IMasterFile[] masterFilesToAdd, string path, bool addExampleRows, bool createHelpTab, bool protectWorkbook, string workbookPassword)
        {
            return Task.Run(() =>
            {
                WriteMasterFile(uiMasterFile, masterFile, masterFilesToAdd, path, addExampleRows, createHelpTab, protectWorkbook, workbookPassword);
            });
        }

        #endregion Public Methods

        #region Private Methods

        private void WriteCombinedMasterFile(IUiCombinedMasterFile uiCombinedMasterFile, ICombinedMasterFile combinedMasterFile, string path, bool createHelpTab, bool protectWorkbook, string workbookPassword)
        {
            var package = new ExcelPackage();
            using (package)
            {
                Workbook = package.Workbook;

                var numberOfMasterFiles = combinedMasterFile.MasterFiles.Count;
                var colorProvider = new CALVAREN.Writer.Helper.ColorHelper(numberOfMasterFiles);
                for (int i = 0; i < numberOfMasterFiles; i++)
                {
                    // Progress is the share of master files already done, e.g. with 4 master files
                    // i = 1 reports 25; the last report in the loop is 75, below 100.
                    var progress = ((decimal)i / numberOfMasterFiles) * 100;
                    OnProgressChanged(ApplicationConstants.ProgressUiCreatedentTemplateMessage, Convert.ToInt32(progress));
                    var masterFile = combinedMasterFile.MasterFiles[i];
                    // Kept for CreateControlSheet, which runs after the loop and so sees the last
                    // master file.
                    _masterFile = masterFile;
                    var uiMasterFile = uiCombinedMasterFile.MasterFiles[i];
                    try
                    {
                        //colours for masterfiles and all linked sheets under
                        var currentcolor = colorProvider.GetNextColor();

                        CreateSheet(masterFile.DisplayName, uiMasterFile.Fields.ToList(), currentcolor);

                        //check to see if there are related sheets/flexi sheets associated to the masterfile
                        foreach (var linked in uiMasterFile.RelatedMasterFiles.Where(x => x.IsSelected || x.Mandatory))
                        {
                            CreateSheet(linked.DisplayName, linked.Fields.ToList(), currentcolor);
                        }

                        foreach (var flexiGroup in uiMasterFile.FlexiGroups.Where(x => x.IsSelected || x.Mandatory))
                        {
                            // Flexi sheet names here join the group prefix and group name, which
                            // keeps groups of the same name under different prefixes apart; the
                            // single master file write uses the bare group name.
                            CreateSheet(flexiGroup.Prefix + ApplicationConstants.FlexiSheetNameSplit + flexiGroup.FlexiGroupName, flexiGroup.FlexiFields.ToList(), currentcolor);
                        }
                        if (createHelpTab)
                        {
                            new HelpSheetWriter(Workbook, uiMasterFile, masterFile).AddHelpTextToHelpTab(currentcolor);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors whose message contains the invalid file name character constant
                        // become a plain Exception with the invalid characters message; any other
                        // error is wrapped in ExcelWriteException carrying its message, and the
                        // remaining master files are not written.
                        if (ex.Message.Contains(ApplicationConstants.InvalidFileNameCharacter))
                        {
                            throw new Exception(ApplicationConstants.InvalidFileNameChars);
                        }
                        throw new ExcelWriteException(ex.Message, true);
                    }
                }

                // Each sheet is password protected but still allows row insertion, and cells left
                // unlocked by CreateSheet stay editable; locking the structure blocks adding,
                // removing or renaming sheets in Excel, while windows stay unlocked.
                if (protectWorkbook)
                {
                    foreach (var worksheet in package.Workbook.Worksheets)
                    {
                        worksheet.Protection.IsProtected = true;
                        worksheet.Protection.AllowInsertRows = true;
                        worksheet.Protection.SetPassword(workbookPassword);
                    }
                    package.Workbook.Protection.LockStructure = true;
                    package.Workbook.Protection.LockWindows = false;
                    package.Workbook.Protection.SetPassword(workbookPassword);
                }


                // Added after the protection loop, so here the control sheet does not get sheet
                // protection, unlike in WriteMasterFile.
                CreateControlSheet(combinedMasterFile.CombinedMasterFileName);

                package.SaveAs(new FileInfo(path));
            }
        }

        private void WriteMasterFile(IUiMasterFile uiMasterFile, IMasterFile masterFile, IMasterFile[] masterFilesToAdd, string path, bool addExampleRows, bool createHelpTab, bool protectWorkbook, string workbookPassword)
        {
            _masterFile = masterFile;
            try
            {
                var package = new ExcelPackage();
                using (package)
                {
                    Workbook = package.Workbook;
                    AddExampleRows = addExampleRows;
                    // For the asset and attribute master files, CreateSheet also locks column 2,
                    // the first field column.
                    CreateSheet(masterFile.DisplayName, uiMasterFile.Fields.ToList(), Color.Empty,
                        masterFile.MasterFileName == ApplicationConstants.AssetMasterFileName || masterFile.MasterFileName == ApplicationConstants.AttributeMasterFileName);
                    // Progress here moves in fixed steps (25, 40, 55, 70, 95) rather than by
                    // count; 55 and 70 are reported only when their optional step runs.
                    OnProgressChanged(ApplicationConstants.ProgressCreatingTemplateMessage, 25);

                    foreach (var linked in uiMasterFile.RelatedMasterFiles.Where(x => x.IsSelected || x.Mandatory))
                    {
                        CreateSheet(linked.DisplayName, linked.Fields.ToList(), Color.Empty);
                    }

                    OnProgressChanged(ApplicationConstants.ProgressCreatingTemplateLinkedMessage, 40);

                    foreach (var flexiGroup in uiMasterFile.FlexiGroups.Where(x => x.IsSelected || x.Mandatory))
                    {
                        CreateSheet(flexiGroup.FlexiGroupName, flexiGroup.FlexiFields.ToList(), Color.Empty);
                    }

                    //help
                    if (createHelpTab)
                    {
                        OnProgressChanged(ApplicationConstants.ProgressCreatingTemplateHelpMessage, 55);
                        new HelpSheetWriter(Workbook, uiMasterFile, masterFile).AddHelpTextToHelpTab(Color.Empty);
                    }

                    if (AddExampleRows)
                    {
                        OnProgressChanged(ApplicationConstants.ProgressExampleDataMessage, 70);
                        // Example rows are written into the sheets created above, so this has to
                        // follow the CreateSheet calls.
                        new ExampleRowWriter(Workbook).AddExampleRows(uiMasterFile, masterFile);
                    }

                    // The null test comes first because HasItems is given the array itself.
                    if (masterFilesToAdd != null && CollectionHelper.HasItems(masterFilesToAdd))
                    {
                        OnProgressChanged(ApplicationConstants.addMasterFilesWorksheetMessage, 70);
                        new MasterFileAppender().CreateAdditionalMasterFilesWorksheet(Workbook, masterFilesToAdd.ToList());
                    }

                    OnProgressChanged(ApplicationConstants.ProgressAlmostCompleteMessage, 95);
                    // Created before protection is applied, so the hidden control sheet is
                    // protected along with the rest.
                    CreateControlSheet(masterFile.MasterFileName);

                    if (protectWorkbook)
                    {
                        foreach (var worksheet in package.Workbook.Worksheets)
                        {
                            worksheet.Protection.IsProtected = true;
                            worksheet.Protection.AllowInsertRows = true;
                            worksheet.Protection.SetPassword(workbookPassword);
                        }
                        package.Workbook.Protection.LockStructure = true;
                        package.Workbook.Protection.LockWindows = false;
                        package.Workbook.Protection.SetPassword(workbookPassword);
                    }

                    package.SaveAs(new FileInfo(path));
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains(ApplicationConstants.InvalidFileNameCharacter))
                {
                    throw new Exception(ApplicationConstants.InvalidFileNameChars);
                }
                throw new ExcelWriteException(ex.Message, true);
            }
        }

        private void CreateControlSheet(string masterfileName)
        {
            // Fixed layout by position: row 1 build version, row 2 master file name, row 4
            // attribute id only when the master file has an attribute, row 5 bridge version; row 3
            // stays empty.
            var worksheet = Workbook.Worksheets.Add(ApplicationConstants.ControlWorksheetTitle);
            worksheet.Name = ApplicationConstants.ControlWorksheetTitle;
            worksheet.Cells[1, 1].Value = ApplicationConstants.SheetHiddenControlFieldBuildVersionNo;
            worksheet.Cells[1, 2].Value = AppSettings.Instance.ProjectVersion;
            worksheet.Cells[2, 1].Value = ApplicationConstants.SheetHiddenControlFieldMasterFile;
            worksheet.Cells[2, 2].Value = masterfileName;
            if (!string.IsNullOrEmpty(_masterFile.Attribute))
            {
                worksheet.Cells[4, 1].Value = ApplicationConstants.SheetHiddenControlFieldAttribute;
                worksheet.Cells[4, 2].Value = AttributeHelper.GetAttributeId(_masterFile.Attribute);
            }
            worksheet.Cells[5, 1].Value = ApplicationConstants.SheetHiddenControlFieldBridgeVersionNo;
            worksheet.Cells[5, 2].Value = ApplicationConstants.BridgeVersionNumber;
            // Hidden rather than very hidden, so a user could unhide it in Excel unless the
            // workbook structure is locked.
            worksheet.Hidden = eWorkSheetHidden.Hidden;
        }

        private void CreateSheet<T>(string sheetName, List<T> fields, Color tabColor, bool isAssetOrAttributeMasterFile = false) where T : IUiField
        {
            // Hidden fields are removed first, so column positions count only visible fields:
            // field i goes to column i + 2, leaving column 1 without headers.
            fields = FieldListHelper.CheckRemoveHidden(fields);

            var workSheet = Workbook.Worksheets.Add(sheetName);
            if (tabColor != Color.Empty)
            {
                workSheet.TabColor = tabColor;
            }
            // Every cell starts unlocked and in the text number format, so once the sheet is
            // protected the data rows stay editable and entered values keep their text form.
            workSheet.Cells.Style.Locked = false;
            workSheet.Cells.Style.Numberformat.Format = ApplicationConstants.ExcelTextNumberFormat;
            SheetFormatter.SetExcelAutoFilter(fields.Count, workSheet);
            //for each field, set properties and add field name and display name to 3rd and 4th row
            for (int i = 0; i < fields.Count; i++)
            {
                SetMandatoryCell(fields[i], i, workSheet);

                SetDefaultCell(fields[i], i, workSheet);

                // E.g. the third visible field, i = 2, fills column 4 (D): row 3 gets its field
                // name and row 4 its display name.
                workSheet.Cells[3, i + 2].Value = fields[i].FieldName;
                //fill row 4 with field display names
                workSheet.Cells[4, i + 2].Value = fields[i].DisplayName;

                if (fields[i].Description != null)
                {
                    // A field without a description gets no comment at all, even if it has a
                    // default or a length.
                    AddComment(fields, i, workSheet);
                }

                //set column width
                SheetFormatter.SetExcelMasterFileColumnWidth(workSheet, i + 2);
            }
            if (isAssetOrAttributeMasterFile)
            {
                workSheet.Column(2).Style.Locked = true;
            }
        }

        /// <summary>
        /// Builds the comment for the display name cell from the description, then appends in order
        /// the default value, a not-in-data-retrieve note, the database name unless it is None, and
        /// the maximum length unless it is 0.
        /// </summary>
        private static void AddComment<T>(List<T> fields, int i, ExcelWorksheet workSheet) where T : IUiField
        {
            var comment = fields[i].Description;
            if (!string.IsNullOrEmpty(fields[i].DefaultValue))
            {
                comment = comment + ApplicationConstants.NewLine + ApplicationConstants.ExcelDetailsDefaultValueText + fields[i].DefaultValue + ApplicationConstants.ExcelDetailsDefaultValueTextItalic;
            }
            if (!fields[i].ShowInDataRetrieve)
            {
                comment += ApplicationConstants.NotInDataRetrieveFile;
            }
            if (!string.IsNullOrEmpty(fields[i].DatabaseName) && fields[i].DatabaseName != FieldDatabaseNames.None)
            {
                comment = comment + System.Environment.NewLine + ApplicationConstants.ExcelDetailsFieldNamesText + fields[i].DatabaseName;
            }
            if (fields[i].Length != 0)
            {
                comment = comment + System.Environment.NewLine + ApplicationConstants.ExcelDetailsMaxLengthText + fields[i].Length;
            }
            // The comment goes on row 4, the display name cell of the field's column.
            SetCellComment(workSheet.Cells[4, i + 2], comment);
        }

        private static void SetCellComment(ExcelRange range, string text)
        {
            // Comments carry ClientName as author, use the comment font at size 10 and are
            // auto-sized to the text.
            range.AddComment(text, ApplicationConstants.ClientName);
            range.Comment.AutoFit = true;
            range.Comment.Font.FontName = ApplicationConstants.CommentFontName;
            range.Comment.Font.Size = 10;
        }

        private void SetMandatoryCell(IUiField field, int i, ExcelWorksheet workSheet)
        {
            // Row 2 shows the mandatory mode: standard entry in sky blue, insertion only in
            // goldenrod with a three-line comment, any other mode as optional without fill.
            if (field.Mandatory == MandatoryMode.StandardEntry)
            {
                workSheet.Cells[2, i + 2].Value = ApplicationConstants.SheetTwoHeaderMandatoryStandardEntryText;
                workSheet.Cells[2, i + 2].Style.Fill.BackgroundColor.SetColor(Color.SkyBlue);
            }
            else if (field.Mandatory == MandatoryMode.InsertionOnly)
            {
                workSheet.Cells[2, i + 2].Value = ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyEntryText;
                var range = workSheet.Cells[2, i + 2];
                range.Style.Fill.BackgroundColor.SetColor(Color.Goldenrod);
                SetCellComment(range, ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyCellComment + Environment.NewLine
                                                      + ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyCellComment2 + Environment.NewLine
                                                      + ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyCellComment3);
            }
            else
            {
                workSheet.Cells[2, i + 2].Value = ApplicationConstants.SheetTwoHeaderMandatoryOptionalEntryText;
            }
        }

        private static void SetDefaultCell(IUiField field, int i, ExcelWorksheet workSheet)
        {
            // A field that does not accept a default has its row 1 cell handled by
            // SheetFormatter's merge and unlock; otherwise row 1 holds its default value, left
            // unlocked so it can be changed under protection.
            if (!field.AcceptDefault)
            {
                SheetFormatter.SetDefaultCellMergeAndUnlock(i, workSheet);
            }
            else
            {
                //only allow this field to be edited should it have accept defaults
                //fill row 1 with accept defaults if true, if false then do not default value
                workSheet.Cells[1, i + 2].Value = field.DefaultValue;
                workSheet.Cells[1, i + 2].Style.Locked = false;
            }
        }
    }
    #endregion Private Methods
}
