/*
 * Drives a screen where the user picks a master file (and, for attribute-based master files, an
 * attribute), chooses fields and filters, then either hands the job to a background server process
 * or downloads a CSV zip, a PDF or an XML fields template at once. Form events come in through the
 * overrides. Header changes clear the cached selection in _uiMasterFileSelected,
 * GetUiMasterFileSelected rebuilds it, and the viewer and filter controls are then refreshed.
 * Every read of the selection uses row 0 of the header table, which ClearForm and
 * LoadFieldsTemplate recreate. Edits to the filter table cascade from master file to field,
 * operator and value, so each column's list depends on the column before it.
 */
using CALVAREN.Common.CommonStructures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ACT.Common.Data;
using Agresso.Interface.TopGenExtension;
using CALVAREN.Definition;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Writer;
using CALVAREN.Definition.Structures.UI;
using Newtonsoft.Json;
using Agresso.Interface.CommonExtension;
using CALVAREN.Definition.Structures;
using CALVAREN.DataRetriever;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;

namespace CALVAREN.ACT.Screen.Generate
{
    [Agresso.Interface.TopGenExtension.TopGen("TMFL02", "*", "*", "UI Controller for Screen: Generate CALVAREN File")]
    public class GenerateUiController : BaseController
    {
        #region Const
        //Sections
        public const string HeaderSectionName = "HeaderSection";
        public const string HeaderTableName = "header_table";
        public const string UploadTemplateDialog = "UploadTemplateDialog";
        public const string TemplateUploadSection = "TemplateUploadSection";

        //Table fields
        public const string MasterFileField = "masterfile";
        public const string AttributeField = "attribute";

        //Sections
        public const string OptionsSectionName = "OptionsSection";
        public const string OptionsTableName = "options_table";

        //Fields
        public const string ProtectedWorkbookField = "protected_workbook";
        public const string AcceptedValuesField = "accepted_values";

        //Actions
        public const string GenerateButtonAction = "GenerateExcel";
        public const string GenerateFieldsTemplateButtonAction = "GenerateFieldsTemplate";
        public const string GenerateCsvButtonAction = "GenerateCsv";
        public const string GeneratePdfButtonAction = "GeneratePdf";

        //Template
        public const string TemplateTableName = "template_table";
        public const string TemplatePathField = "template_upload";
        
        #endregion

        #region Properties

        /// <summary>
        /// UI definitions are not loaded in the constructor; they load on the first call to
        /// GetUiMasterFiles, through the static handler, and are then reused for the life of this
        /// controller.
        /// </summary>
        private readonly Lazy<IEnumerable<IUiMasterFile>> _uiDefinitions;
        private readonly IDefinition _definition;
        private readonly ITemplate _templateDefinition;
        private readonly IPdfWriter _pdfWriter;
        private readonly ICsvWriter _csvWriter;
        private readonly IDataRetriever _dataRetriever;
        private readonly IExcelWriter _excelWriter;
        #endregion

        #region Constructor
        public GenerateUiController()
        {
            // The lambda only captures the static handler, so building the Lazy costs nothing
            // until Value is read.
            _uiDefinitions = new Lazy<IEnumerable<IUiMasterFile>>(() => _uiDefinitionHandler.GetUiDefinitions());
            _definition = Factory.CreateObject<IDefinition>();
            _templateDefinition = Factory.CreateObject<ITemplate>();
            _pdfWriter = Factory.CreateObject<IPdfWriter>();
            _csvWriter = Factory.CreateObject<ICsvWriter>();
            _dataRetriever = Factory.CreateObject<IDataRetriever>();
            _excelWriter = Factory.CreateObject<IExcelWriter>();
        }
        #endregion

        #region Fields

        /// <summary>
        /// Per controller instance, so the cached selection is kept per form and not shared across
        /// the process; each change of master file, attribute or template sets it to null to
        /// force a reload.
        /// </summary>
        private IUiMasterFile _uiMasterFileSelected;
        /// <summary>
        /// Static, so one handler instance is shared by every controller in the process, unlike the
        /// per-instance selection cache above.
        /// </summary>
        private static readonly IUiDefinition _uiDefinitionHandler = Factory.CreateObject<IUiDefinition>();

        #endregion

        #region UI Methods

        private IEnumerable<IUiMasterFile> GetUiMasterFiles()
        {
            return _uiDefinitions.Value;
        }

        /// <summary>
        /// Feeds the attribute drop-down. The "Attribute" master file offers every definition whose
        /// Status is "N". "Asset" narrows that set to attributes that AttributeHelper reports as
        /// assets. Any other master file gets an empty list. Results are sorted by attribute code.
        /// </summary>
        private IEnumerable<AttributeStructure> GetAttributes()
        {
            var selectedMasterFile = this.GetSelectedMasterFile();

            switch (selectedMasterFile)
            {
                case "Attribute":
                    return CalvarenContext.AttributeDefinitions.Values
                                     .Where(attr => attr.Status == "N")
                                     .OrderBy(attr => attr.Attribute);

                case "Asset":
                    return CalvarenContext.AttributeDefinitions.Values
                                     .Where(attr => AttributeHelper.AttributeIsAsset(attr.Attribute) && attr.Status == "N")
                                     .OrderBy(attr => attr.Attribute);
            }

            return Array.Empty<AttributeStructure>();
        }

        private ISection GetFilterSection()
        {
            return Form.GetSection("FilterSection");
        }

        /// <summary>
        /// Returns an empty string when the header table has no row yet. This lets callers treat
        /// "no row" and "nothing chosen" alike through string.IsNullOrEmpty.
        /// </summary>
        private string GetSelectedMasterFile()
        {
            if (Form.Data.Tables[HeaderTableName].Rows.Count <= 0)
            {
                return string.Empty;
            }

            return Form.Data.Tables[HeaderTableName].Rows[0][MasterFileField].ToString();
        }

        private string GetSelectedAttribute()
        {
            if (Form.Data.Tables[HeaderTableName].Rows.Count <= 0)
            {
                return string.Empty;
            }

            return Form.Data.Tables[HeaderTableName].Rows[0][AttributeField].ToString();
        }

        private bool IsAttributeMasterFile()
        {
            return CommonHelper.IsDynamicAttributeMasterFile(GetSelectedMasterFile());
        }

        /// <summary>
        /// There are three outcomes: a dynamic attribute master file with an attribute chosen, a
        /// fixed master file looked up without an attribute, or null for a dynamic master file
        /// whose attribute is still empty. Callers rely on that null to skip building the UI
        /// selection.
        /// </summary>
        private IMasterFile GetMasterFileDefinition()
        {
            if (IsAttributeMasterFile() && !string.IsNullOrEmpty(GetSelectedAttribute()))
            {
                return _definition.GetMasterFileDefinition(GetSelectedMasterFile(), GetSelectedAttribute());
            }
            else if (!IsAttributeMasterFile())
            {
                return _definition.GetMasterFileDefinition(GetSelectedMasterFile(), null);
            }

            return null;
        }

        /// <summary>
        /// Cached rebuild of the current UI master file. A reload is needed when nothing is cached,
        /// the master file name changed, or (for dynamic master files only) the attribute changed.
        /// The reload is skipped when no master file is selected or no definition exists. In that
        /// case the previous value, which may be null, is returned as it stands.
        /// </summary>
        private IUiMasterFile GetUiMasterFileSelected()
        {
            var selectedMasterFile = this.GetSelectedMasterFile();
            var isDynamicMasterFile = this.IsAttributeMasterFile();

            bool reloadMasterFile = _uiMasterFileSelected == null ||
                                    _uiMasterFileSelected.MasterFileName != selectedMasterFile ||
                                    (isDynamicMasterFile && _uiMasterFileSelected.Attribute != GetSelectedAttribute());

            if (reloadMasterFile && !string.IsNullOrEmpty(selectedMasterFile) && this.GetMasterFileDefinition() != null)
            {
                // First throws when the header holds a master file name that is not among the UI
                // definitions. Single throws unless the definition has exactly one field named
                // "Attribute".
                var uiMasterFile = GetUiMasterFiles().First(a => a.MasterFileName == selectedMasterFile);

                if (isDynamicMasterFile)
                {
                    uiMasterFile.Attribute = this.GetSelectedAttribute();
                    uiMasterFile.Fields.Single(a => a.FieldName == "Attribute").DefaultValue = this.GetSelectedAttribute();
                }

                // Relation and flexi fields are added only after the attribute is set, because the
                // definition passed in depends on the selected attribute.
                _uiDefinitionHandler.LoadRelationAndFlexiFields(uiMasterFile, GetMasterFileDefinition());

                _uiMasterFileSelected = uiMasterFile;
            }

            // The filter control is re-pointed on every call, even when the cache is reused, so
            // any later filter call works on this form's selection.
            Controls.MasterFileFilter.CurrentUiMasterFile = _uiMasterFileSelected;

            return _uiMasterFileSelected;
        }

        #endregion
        #region Additional Variables

        /// <summary>
        /// The option checkbox counts as on only when the stored value is exactly "1"; a missing
        /// options row reads as off.
        /// </summary>
        private bool ProtectedWorkbook()
        {
            if (Form.Data.Tables[OptionsTableName].Rows.Count > 0)
            {
                return Form.Data.Tables[OptionsTableName].Rows[0][ProtectedWorkbookField].ToString().Equals("1");
            }

            return false;
        }

        private bool AcceptedValues()
        {
            if (Form.Data.Tables[OptionsTableName].Rows.Count > 0)
            {
                return Form.Data.Tables[OptionsTableName].Rows[0][AcceptedValuesField].ToString().Equals("1");
            }

            return false;
        }

        #endregion
        #region Overrides

        /// <summary>
        /// A filter row can be added only when a master file is chosen and the filter section is
        /// editable. Otherwise the base handler is skipped too, so no row is added.
        /// </summary>
        protected override void OnAddingRow(object sender, AddRowEventArgs e)
        {
            if (string.IsNullOrEmpty(this.GetSelectedMasterFile()) || GetFilterSection().IsReadOnly)
            {
                return;
            }

            base.OnAddingRow(sender, e);

            Controls.MasterFileFilter.AddRow(this.Form);
        }

        protected override void OnCalledAction(object sender, ActionEventArgs e)
        {
            base.OnCalledAction(sender, e);

            // With no master file chosen, no action is handled, including opening or closing the
            // template upload dialog.
            if (string.IsNullOrEmpty(this.GetSelectedMasterFile()))
            {
                return;
            }

            switch (e.Action)
            {
                case GenerateButtonAction:
                    this.CreateServerProcess();
                    break;

                case GenerateCsvButtonAction:
                    this.OnGenerateCsvButton();
                    break;

                case GenerateFieldsTemplateButtonAction:
                    this.OnGenerateFieldsTemplate();
                    break;

                case GeneratePdfButtonAction:
                    this.OnGeneratePdfButton();
                    break;

                case "LoadTemplate":
                    this.Form.GetSection(UploadTemplateDialog).OpenDialog();
                    break;

                case "CloseUpload":
                    this.Form.GetSection(UploadTemplateDialog).CloseDialog();
                    break;
            }
        }

        /// <summary>
        /// Settings are synced first, so ClearForm seeds the options row from current values. The
        /// master file refresh then rebuilds the viewer and filter for the default master file that
        /// ClearForm placed in the header.
        /// </summary>
        protected override void OnCleared(object sender, ClearEventArgs e)
        {
            SettingsManager.SyncSettings();
            ClearForm();
            OnMasterFileValidating();
        }

        protected override void OnFileUploaded(object sender, FileUploadEventArgs e)
        {
            base.OnFileUploaded(sender, e);

            if (string.IsNullOrEmpty(e.UploadedFile?.FileName))
            {
                return;
            }

            if (e.SectionName == TemplateUploadSection)
            {
                // The upload stream is copied to a byte array before parsing, so the template
                // loader never works on the live request stream.
                LoadFieldsTemplate(this.ReadFully(e.UploadedFile.InputStream));
            }
        }

        protected override void OnGetValueList(object sender, ValueListEventArgs e)
        {
            base.OnGetValueList(sender, e);

            // A fresh empty list is assigned first, so any table or field not matched below ends
            // up with an empty drop-down.
            e.List = ValueDescriptionListFactory.Create<string>();

            switch (e.TableName)
            {
                case HeaderTableName:
                    {
                        if (e.FieldName == MasterFileField)
                        {
                            var masterFiles = this.GetUiMasterFiles();

                            foreach (var masterfile in masterFiles)
                            {
                                e.List.Add(masterfile.MasterFileName, masterfile.DisplayName);
                            }
                        }
                        else if (e.FieldName == AttributeField)
                        {
                            var attributes = this.GetAttributes();

                            foreach (var attribute in attributes)
                            {
                                // The description reads as code then id in brackets, e.g. code
                                // "X1" with id 7 shows as "X1 (7)". ValidateAttribute builds the
                                // same format.
                                e.List.Add(attribute.Attribute, attribute.Attribute + " (" + attribute.AttributeId + ")");
                            }
                        }
                        break;
                    }
                case "filter_table":
                    {
                        // Filter lists need the current selection, and this call also re-points
                        // the filter control at it. The field list is filled only once the row has
                        // a master file, and the operator list only once it has a field.
                        if (this.GetUiMasterFileSelected() != null)
                        {
                            if (e.Row != null)
                            {
                                string masterFile = e.Row.Table.Columns.Contains(MasterFileField) ? e.Row[MasterFileField].ToString() : string.Empty;
                                string field = e.Row.Table.Columns.Contains("field") ? e.Row["field"].ToString() : string.Empty;

                                switch (e.FieldName)
                                {
                                    case MasterFileField:
                                        Controls.MasterFileFilter.SetListForColumnMasterfileInFilterTable(e);
                                        break;

                                    case "field":
                                        if (!string.IsNullOrEmpty(masterFile))
                                        {
                                            Controls.MasterFileFilter.SetListForColumnFieldInFilterTable(e, masterFile);
                                        }
                                        break;

                                    case "operator":
                                        if (!string.IsNullOrEmpty(field))
                                        {
                                            Controls.MasterFileFilter.SetListForColumnOperatorInFilterTable(e, masterFile, field);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Opening an existing filter row refills its cascading lists from the values already
        /// stored in that row, so the drop-downs match what the row holds.
        /// </summary>
        protected override void OnOpeningRow(object sender, OpenRowEventArgs e)
        {
            base.OnOpeningRow(sender, e);

            if (e.TableName != "filter_table")
            {
                return;
            }

            this.GetUiMasterFileSelected();
            Controls.MasterFileFilter.SetListForColumnMasterfileInFilterTable(Form);
            var masterFileSelected = e.Row[MasterFileField].ToString();

            if (!string.IsNullOrEmpty(masterFileSelected))
            {
                Controls.MasterFileFilter.SetListForColumnFieldInFilterTable(Form, masterFileSelected);
                var fieldSelected = e.Row["field"].ToString();

                if (!string.IsNullOrEmpty(fieldSelected))
                {
                    Controls.MasterFileFilter.SetListForColumnOperatorInFilterTable(Form, masterFileSelected, fieldSelected);
                }
            }
        }

        protected override void OnRowMarked(object sender, RowMarkedEventArgs e)
        {
            base.OnRowMarked(sender, e);

            if (e.TableName.StartsWith("tab_fields_"))
            {
                Controls.MasterFileViewer.ValidateFieldSelected(e, this.GetUiMasterFileSelected(), this.Form);
            }
        }

        protected override void OnValidatingField(object sender, ValidateFieldEventArgs e)
        {
            base.OnValidatingField(sender, e);

            // Changing a column blanks every column after it and picks new defaults. Example:
            // choosing a master file clears field, operator and value, then sets field to the
            // first entry of the new field list. The operator becomes the first operator for that
            // field, and readonly is set from that operator.
            if (e.TableName.Equals("filter_table"))
            {
                this.GetUiMasterFileSelected();
                switch (e.FieldName)
                {
                    case MasterFileField:
                        {
                            e.Row["field"] = string.Empty;
                            e.Row["operator"] = string.Empty;
                            e.Row["value"] = string.Empty;

                            this.ValidateFieldEventFilterTable(e);
                            this.ValidateOperatorEventFilterTable(e);
                            // Runs after the operator default is set, so the read-only flag
                            // reflects the new operator rather than the cleared one.
                            this.ValidateFieldReadOnly(e);

                            break;
                        }
                    case "field":
                        {
                            e.Row["operator"] = string.Empty;
                            e.Row["value"] = string.Empty;

                            this.ValidateOperatorEventFilterTable(e);
                            this.ValidateFieldReadOnly(e);

                            break;
                        }
                    case "operator":
                        {
                            e.Row["value"] = string.Empty;

                            this.ValidateFieldReadOnly(e);

                            break;
                        }
                    case "value":
                        {
                            Controls.MasterFileFilter.SetFilterColumnValue(e);
                            break;
                        }
                }

            }

            if (e.TableName.Equals(HeaderTableName) && !string.IsNullOrEmpty(e.FieldName))
            {
                if (e.FieldName.Equals(MasterFileField))
                {
                    this.OnMasterFileValidating();
                }
                else if (e.FieldName.Equals(AttributeField))
                {
                    this.OnAttributeValidating();
                }
            }

            // A table named "tab_header_Foo" maps to section "tab_Foo" and its child
            // "tab_fields_Foo". The child's row marking is set to the inverse of the header
            // section's. The related master file or flexi group named "Foo" has its IsSelected
            // flag flipped, not read from the row, so each validation toggles it once.
            if (e.TableName.StartsWith("tab_header_"))
            {
                var fieldName = e.TableName.Replace("tab_header_", "");
                var masterFileFieldTabName = $"tab_{fieldName}";
                var masterFileTabName = $"tab_fields_{fieldName}";
                var tabHeader = Form.GetSection(masterFileFieldTabName);
                var tabRelated = tabHeader?.Sections.FirstOrDefault(s => s.SectionName == masterFileTabName);

                if (tabRelated != null)
                {
                    tabRelated.CanMarkRows = !tabHeader.CanMarkRows;
                }


                var relatedMasterFile = GetUiMasterFileSelected().RelatedMasterFiles.FirstOrDefault(m => m.MasterFileName == fieldName);

                if (relatedMasterFile != null)
                {
                    relatedMasterFile.IsSelected = !relatedMasterFile.IsSelected;
                }

                var flexiGroup = GetUiMasterFileSelected().FlexiGroups.FirstOrDefault(m => m.MasterFileName == fieldName);

                if (flexiGroup != null)
                {
                    flexiGroup.IsSelected = !flexiGroup.IsSelected;
                }
            }
        }

        protected override void OnValidatedField(object sender, ValidateFieldEventArgs e)
        {
            base.OnValidatedField(sender, e);

            if (e.TableName.Equals(OptionsTableName))
            {
                if (e.FieldName.Equals(ProtectedWorkbookField))
                {
                    // Option changes go straight into the shared settings object and are saved
                    // right away, so ClearForm reads them back later.
                    SettingsManager.GetSettings().ProtectWorkbook = e.Row[ProtectedWorkbookField].ToString() == "1";
                }
                else if (e.FieldName.Equals(AcceptedValuesField))
                {
                    SettingsManager.GetSettings().AddHelpTab = e.Row[AcceptedValuesField].ToString() == "1";
                }

                SettingsManager.SaveBatchSizes();
            }
        }

        #endregion

        #region Button Events

        private void OnGenerateCsvButton()
        {

            try
            {
                // The name is a 14-digit local timestamp, an underscore and the definition's
                // display name. The writer's bytes are a zip archive, which matches the MIME type
                // passed to the dialog.
                var fileName = $"{DateTime.Now:yyyyMMddHHmmss}_{GetMasterFileDefinition().DisplayName}.zip";
                byte[] content = _csvWriter.Write(this.GetUiMasterFileSelected(), this.GetMasterFileDefinition());

                this.OpenDownloadDialog("CSV", "application/zip", fileName, content);
            }
            catch (Exception e)
            {
                // Unlike the template and PDF paths, a CSV failure leaves the form as it is and
                // only shows the exception text.
                this.ShowSimpleDialog("Error", e.ToString());
            }
        }

        private void OnGenerateFieldsTemplate()
        {
            if (!this.ValidateFilter())
            {
                return;
            }
            try
            {

                // The file name uses the UI display name, while the CSV and PDF names use the
                // master file definition's display name.
                var fileName = $"{DateTime.Now:yyyyMMddHHmmss}_{this.GetUiMasterFileSelected().DisplayName}_Fields_Template.xml";
                var filters = Controls.MasterFileFilter.GetFilters(Form);
                var content = _templateDefinition.GetTemplate(this.GetUiMasterFileSelected(), filters);


                this.OpenDownloadDialog("Fields template", "application/xml", fileName, content);
            }
            catch (Exception e)
            {
                // On failure the whole form is cleared before the error shows, so the user starts
                // again from an empty screen.
                this.Form.Clear();
                this.ShowSimpleDialog("Error", $"Could not download template {e}");
            }
        }

        /// <summary>
        /// The settings are stored under a new GUID in amflgenerate, and only that id is passed to
        /// the server process. The row insert and the blob write share one transaction. The commit
        /// happens before the process is launched, so the id it receives already points to stored
        /// data.
        /// </summary>
        private void CreateServerProcess()
        {
            if (!this.ValidateFilter())
                return;

            try
            {
                var generateId = Guid.NewGuid();
                var generateIdString = generateId.ToString();

                var statement = CurrentContext.Database.CreateStatement();
                statement.Assign("INSERT INTO amflgenerate (id)");
                statement.Append(" VALUES ( @id ) ");

                statement["id"] = generateIdString;

                var data = new GenerateStructure
                {
                    AcceptedValues = this.AcceptedValues(),
                    Filters = Controls.MasterFileFilter.GetFilters(Form).ToArray(),
                    MasterFile = this.GetUiMasterFileSelected(),
                    ProtectedWorkbook = this.ProtectedWorkbook(),
                    WorkBookPassword = SettingsManager.GetSettings().WorkBookPassword
                };

                // TypeNameHandling.All writes .NET type names into the JSON, so members declared
                // as interfaces can be rebuilt as their concrete types when read back.
                // ReferenceLoopHandling.Ignore drops references that would loop back to an object
                // already being written.
                var json = JsonConvert.SerializeObject(data, new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.All
                });

                CurrentContext.Database.BeginTransaction();
                CurrentContext.Database.Execute(statement);
                CurrentContext.Database.UpdateBlob("amflgenerate", "blob", "id = '" + generateIdString + "'", Encoding.UTF8.GetBytes(json));
                CurrentContext.Database.CommitTransaction();

                // The GUID string is the only argument, passed as "generate_id", and the order
                // number returned is shown to the user.
                var orderId = this.LaunchServerProcess("CALVAREN05", Form.Client, CurrentContext.Session.UserId, 0,
                    new KeyValuePair<string, string>("generate_id", generateIdString));

                this.ShowSimpleDialog("LANLERIO CALVAREN Server Process", $"Server process started. OrderId: {orderId}");
            }
            catch (Exception e)
            {
                this.ShowSimpleDialog("Error", e.ToString());
            }
        }

        private void OnGeneratePdfButton()
        {
            try
            {
                var fileName = $"{DateTime.Now:yyyyMMddHHmmss}_{GetMasterFileDefinition().DisplayName}.pdf";
                var content = _pdfWriter.GeneratePdf(this.GetUiMasterFileSelected());

                this.OpenDownloadDialog("Pdf", "application/pdf", fileName, content);
            }
            catch (Exception e)
            {
                this.Form.Clear();
                this.ShowSimpleDialog("Error", $"Could not generate PDF {e}");
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Only tables the form actually contains are reset. The header gets the first UI master
        /// file and an empty attribute; First throws if no definitions exist. Options are seeded
        /// from the stored settings as "1" or "0". The template table gets one blank row.
        /// </summary>
        private void ClearForm()
        {
            if (this.Form.Data.Tables.Contains(HeaderTableName))
            {
                this.Form.Data.Tables[HeaderTableName].Clear();
                var headerRow = this.Form.Data.Tables[HeaderTableName].NewRow();
                headerRow[MasterFileField] = this.GetUiMasterFiles().First().MasterFileName;
                headerRow[AttributeField] = string.Empty;
                this.Form.Data.Tables[HeaderTableName].Rows.Add(headerRow);
            }

            if (this.Form.Data.Tables.Contains(OptionsTableName))
            {
                this.Form.Data.Tables[OptionsTableName].Clear();
                var optionsRow = this.Form.Data.Tables[OptionsTableName].NewRow();
                optionsRow[ProtectedWorkbookField] = SettingsManager.GetSettings().ProtectWorkbook ? "1" : "0";
                optionsRow[AcceptedValuesField] = SettingsManager.GetSettings().AddHelpTab ? "1" : "0";
                this.Form.Data.Tables[OptionsTableName].Rows.Add(optionsRow);
            }

            if (this.Form.Data.Tables.Contains(TemplateTableName))
            {
                this.Form.Data.Tables[TemplateTableName].Clear();
                var txtFilePathRow = this.Form.Data.Tables[TemplateTableName].NewRow();
                this.Form.Data.Tables[TemplateTableName].Rows.Add(txtFilePathRow);
            }
        }

        /// <summary>
        /// The stream is copied in 16 KB chunks until Read returns 0, so inputs that arrive in
        /// pieces are still read in full.
        /// </summary>
        private byte[] ReadFully(Stream fileStream)
        {
            byte[] buffer = new byte[16 * 1024];

            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }

        #endregion

        #region Field Events

        /// <summary>
        /// The cache is cleared first so both refresh calls rebuild for the new header values. The
        /// first call fills _uiMasterFileSelected and the second reuses it. ValidateAttribute runs
        /// before them because it may write a default attribute that the rebuild then reads.
        /// </summary>
        private void OnMasterFileValidating()
        {
            _uiMasterFileSelected = null;
            this.ValidateAttribute();
            Controls.MasterFileViewer.RefreshMasterFile(Form, this.GetUiMasterFileSelected());
            Controls.MasterFileFilter.RefreshMasterFile(Form, this.GetUiMasterFileSelected());
        }

        private void OnAttributeValidating()
        {
            _uiMasterFileSelected = null;
            // The asset check runs after the cache is cleared. Its call to GetUiMasterFileSelected
            // therefore already sees the new attribute.
            this.ValidateAttributeForTypeAsset();
            Controls.MasterFileViewer.RefreshMasterFile(Form, this.GetUiMasterFileSelected());
            Controls.MasterFileFilter.RefreshMasterFile(Form, this.GetUiMasterFileSelected());
        }

        private void ValidateFieldEventFilterTable(ValidateFieldEventArgs e)
        {
            var masterFileSelected = e.Row[MasterFileField].ToString();

            if (string.IsNullOrEmpty(masterFileSelected))
            {
                return;
            }

            Controls.MasterFileFilter.SetListForColumnFieldInFilterTable(this.Form, masterFileSelected);

            // FirstOrDefault leaves field empty when the master file has no fields. The operator
            // step then returns early because field is empty.
            e.Row["field"] = this.Form.GetList("filter_table", "field").FirstOrDefault()?.Value ?? string.Empty;
        }

        private void ValidateOperatorEventFilterTable(ValidateFieldEventArgs e)
        {
            var masterFileSelected = e.Row[MasterFileField].ToString();
            var fieldSelected = e.Row["field"].ToString();

            if (string.IsNullOrEmpty(masterFileSelected) || string.IsNullOrEmpty(fieldSelected))
            {
                return;
            }

            Controls.MasterFileFilter.SetListForColumnOperatorInFilterTable(this.Form, masterFileSelected, fieldSelected);
            // First throws if the chosen field offers no operators.
            e.Row["operator"] = this.Form.GetList("filter_table", "operator").First().Value;
        }

        private void ValidateFieldReadOnly(FieldDataEventArgs e)
        {
            // The row is marked read-only ("1") for the operators True, False, Empty and NotEmpty,
            // and editable ("0") for any other operator.
            e.Row["readonly"] = (e.Row["operator"].Equals("True") || e.Row["operator"].Equals("False") || e.Row["operator"].Equals("Empty") || e.Row["operator"].Equals("NotEmpty")) ? "1" : "0";
        }
        #endregion
        #region Validations

        private bool ValidateFilter()
        {
            // The filter control's selection is shared by all forms, so it is pointed at this
            // form's selection before the filters are read.
            this.GetUiMasterFileSelected();
            var filterErrorList = Controls.MasterFileFilter.ValidateFilters(Form).ToArray();

            if (filterErrorList.Any())
            {
                // All messages go into one dialog, each followed by a newline; for example, errors
                // "A" and "B" give "A", newline, "B", newline.
                this.ShowSimpleDialog("Error", filterErrorList.Aggregate(string.Empty, (current, value) => current + value + Environment.NewLine));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The steps must run in this order. The template's master file replaces the header row,
        /// and the master file refresh rebuilds the controls. That refresh also writes a default
        /// attribute, which the template's attribute then overwrites before the attribute refresh.
        /// Sheets and filters are applied last, onto controls already built for that selection. An
        /// unknown master file or attribute makes First throw. The catch then clears the form and
        /// reports the error.
        /// </summary>
        private void LoadFieldsTemplate(byte[] fileContent)
        {
            try
            {
                var template = _templateDefinition.LoadTemplate(fileContent);

                _uiMasterFileSelected = null;

                Form.Data.Tables[HeaderTableName].Clear();
                var headerRow = Form.Data.Tables[HeaderTableName].NewRow();
                headerRow[MasterFileField] = GetUiMasterFiles().First(a => a.MasterFileName == template.MasterFile).MasterFileName;
                Form.Data.Tables[HeaderTableName].Rows.Add(headerRow);

                OnMasterFileValidating();

                if (IsAttributeMasterFile())
                {
                    Form.Data.Tables[HeaderTableName].Rows[0][AttributeField] = GetAttributes().First(a => a.Attribute == template.Attribute).Attribute;
                    OnAttributeValidating();
                }

                Controls.MasterFileViewer.ApplyTemplate(Form, this.GetUiMasterFileSelected(), template.Sheets);

                if (CollectionHelpers.ListHasItems(template.Filters))
                {
                    Controls.MasterFileFilter.ApplyTemplate(Form, template.Filters);
                }
            }
            catch (Exception e)
            {
                this.Form.Clear();
                this.ShowSimpleDialog("Error", $"Could not load template {e}");
            }
        }

        /// <summary>
        /// Only the "Attribute" master file is checked. An asset attribute gets the first warning.
        /// Otherwise the attribute gets the second warning when it equals the Attribute of another
        /// master file's UI definition. Both are warnings only, and the selection is kept.
        /// </summary>
        private void ValidateAttributeForTypeAsset()
        {
            var masterFileSelected = GetSelectedMasterFile();

            if (masterFileSelected != "Attribute")
            {
                return;
            }

            var allMasterFielNames = this.GetUiMasterFiles()
                                         .Where(a => a.MasterFileName != "Attribute")
                                         .Select(a => a.Attribute);


            if (AttributeHelper.AttributeIsAsset(GetSelectedAttribute()))
            {
                ShowSimpleDialog("Warning", "Please, be aware that the selected attribute should be handled as an asset.");
            }

            else if (allMasterFielNames.Contains(GetUiMasterFileSelected().Attribute))
            {
                this.ShowSimpleDialog("Warning", "Please, be aware that the selected attribute has its own Masterfile handler.");
            }
        }

        /// <summary>
        /// The attribute field is hidden unless the master file is a dynamic attribute one. In that
        /// case the field is shown, its list rebuilt, and row 0 set to the first attribute so the
        /// definition lookup has an attribute to use.
        /// </summary>
        private void ValidateAttribute()
        {
            var attributeField = this.Form.GetSection(HeaderSectionName).GetField(AttributeField);

            attributeField.IsHidden = true;

            if (this.IsAttributeMasterFile())
            {
                attributeField.IsHidden = false;
                var attributes = ValueDescriptionListFactory.Create<string>();

                foreach (var attribute in this.GetAttributes())
                {
                    attributes.Add(attribute.Attribute, attribute.Attribute + " (" + attribute.AttributeId + ")");
                }

                this.Form.SetList(HeaderTableName, AttributeField, attributes);

                Form.Data.Tables[HeaderTableName].Rows[0][AttributeField] = attributes.First().Value;
            }
        }

        #endregion

    }
}
