using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Exceptions;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;
using CALVAREN.Desktop.Properties;
using CALVAREN.Desktop.UIComponents;

using CALVAREN.Desktop.Helpers;
using static CALVAREN.Desktop.Helpers.Dispatcher;
using Filter = CALVAREN.Common.CommonStructures.Filter;

/// <inheritdoc cref="System.Windows.Forms.Form" />
/// <summary>
///     Defines the <see cref="ExportForm" />
/// </summary>
/// <seealso cref="System.Windows.Forms.Form" />
[System.CodeDom.Compiler.GeneratedCode("Winform Designer", "VS2013")]
public sealed class ExportForm : Form
{
    /// <summary>
    ///     Whether an export is running
    /// </summary>
    private bool _stopExport;

    /// <summary>
    ///     The _uiCombinedMasterFile
    /// </summary>
    private IEnumerable<IUiCombinedMasterFile> _uiCombinedMasterFile;

    /// <summary>
    ///     The _uiMasterFile
    /// </summary>
    private IEnumerable<IUiMasterFile> _uiMasterFile;

    /// <summary>
    ///     The _wdExcel
    /// </summary>
    private IExcelWriter _wdExcel;

    ///<summary>
    ///     The _masterFileJsonObj
    /// </summary>

    private IMasterFile _masterFileJsonObj;

    /// <summary>
    ///     The _combinedFileJsonObj
    /// </summary>
    private ICombinedMasterFile _combinedFileJsonObj;

    /// <summary>
    ///     The _componenets
    /// </summary>
    private System.ComponentModel.IContainer _componenets;

    private ComboBox cboSelect;
    private Label lblSelect;
    private MasterFileTabControl dataGridFields;
    private Button btnGenerate;
    private Label lblAttribute;
    private ComboBox cboAttrbiute;
    private ProgressStatusBar progressBar;
    private ToolTip toolTip1;
    private Label lblGenerate;
    private ImageToggle optShouldProtectReport;
    private ImageToggle optData;
    private ImageToggle optName;
    private Label lblSeparator;
    private FilterGrid listFilters;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem loadToolStripMenuItem;
    private ToolStripMenuItem btnSaveTemplate;
    private ToolStripMenuItem saveAsToolStripMenuItem;
    private ToolStripMenuItem pDFToolStripMenuItem;
    private ToolStripMenuItem csvToolStripMenuItem;
    private Label lblMasterFile;

    /// <summary>
    ///     Opens the last generated file when the progress bar is clicked
    /// </summary>
    private EventHandler _openFileHandler;

    /// <summary>
    ///     Gets the _definition
    /// </summary>
    private readonly IDefinition _definition = ServiceLocator.Resolve<IDefinition>();

    /// <summary>
    ///     Gets the _template
    /// </summary>
    private readonly ITemplate _template = ServiceLocator.Resolve<ITemplate>();

    /// <summary>
    ///     Gets the _wdPdf
    /// </summary>
    private readonly IPdfWriter _wdPdf = ServiceLocator.Resolve<IPdfWriter>();

    /// <summary>
    ///     Gets the _wdCsv
    /// </summary>
    private readonly ICsvWriter _wdCsv = ServiceLocator.Resolve<ICsvWriter>();

    /// <summary>
    /// Gets the data retriever.
    /// </summary>
    /// <value>
    /// The data retriever.
    /// </value>
    private readonly IDataRetriever _dataRetriever = ServiceLocator.Resolve<IDataRetriever>();

    /// <summary>
    ///     Gets the _uiDefinition
    /// </summary>
    private readonly IUiDefinition _uiDefinition = ServiceLocator.Resolve<IUiDefinition>();

    /// <summary>
    ///     Gets or sets the ProgressError
    /// </summary>
    private string _progressError = string.Empty;

    /// <inheritdoc cref="System.Windows.Forms.Form" />
    /// <summary>
    ///     Initializes a new instance of the <see cref="ExportForm" />
    ///     class.
    /// </summary>
    public ExportForm()
    {
        InitializeComponent();
        progressBar.SetText(ResourceStrings.Get(-994865712));
    }


    /// <summary>
    /// Shows the progress of the excel writer.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="ProgressEventArgs" /> instance containing the event data.</param>
    public void OnExcelProgress(object sender, ProgressEventArgs e)
    {
        progressBar.BeginInvoke(new MethodInvoker(delegate
        {
            progressBar.Value = e.GetValue();
            progressBar.SetText(e.GetText());
            progressBar.Refresh();
        }));
    }

    /// <summary>
    /// Gets or sets the template file path.
    /// </summary>
    private string FilePath { get; set; }

    /// <summary>
    /// Sets the path.
    /// </summary>
    /// <param name="path">The path.</param>
    private void SetPath(string path)
    {
        FilePath = path;
        btnSaveTemplate.Enabled = true;
    }

    /// <summary>
    /// Gets the excel writer
    /// </summary>
    private IExcelWriter GetExcelWriter()
    {
        if (_wdExcel != null) return _wdExcel;
        _wdExcel = ServiceLocator.Resolve<IExcelWriter>();
        _wdExcel.ProgressEvt += OnExcelProgress;
        return _wdExcel;
    }

    /// <summary>
    ///     Gets the _uiCombinedMasterFile
    /// </summary>
    private IEnumerable<IUiCombinedMasterFile> GetUiCombinedMasterFile()
    {
        if (_uiCombinedMasterFile != null)
            return _uiCombinedMasterFile;

        try
        {
            _uiCombinedMasterFile = _uiDefinition.GetCombinedUiDefinitions();
        }
        catch (Exception)
        {
            throw new MissingRelatedAttributeException(GetMessage.BadCombinedConfiguration);
        }

        return _uiCombinedMasterFile;
    }

    /// <summary>
    ///     Gets the _uiMasterFile
    /// </summary>
    private IEnumerable<IUiMasterFile> GetUiMasterFile()
    {
        if (_uiMasterFile != null)
            return _uiMasterFile;

        try
        {
            _uiMasterFile = _uiDefinition.GetUiDefinitions();
        }
        catch (Exception e)
        {
            throw new MissingRelatedAttributeException($"{GetMessage.BadConfiguration} {Constant.ConfigFolderName}! \n\n{e}");
        }

        return _uiMasterFile;
    }

    /// <summary>
    ///     Gets the _masterFileJsonObj
    /// </summary>
    private IMasterFile GetMasterFileJsonObj()
    {
        if (_masterFileJsonObj == null ||
            _masterFileJsonObj.MasterFileName != GetMasterFile().MasterFileName ||
            (GetAttributeComboBox() != null && _masterFileJsonObj.Attribute != GetAttributeComboBox().Attribute))
        {
            _masterFileJsonObj = IsMasterFileDependent()
                ? _definition.GetMasterFileDefinition(GetMasterFile().MasterFileName, GetAttributeComboBox().Attribute)
                : _definition.GetMasterFileDefinition(GetMasterFile().MasterFileName, null);
        }

        return _masterFileJsonObj;
    }

    /// <summary>
    ///     Gets the _combinedFileJsonObj
    /// </summary>
    private ICombinedMasterFile GetCombinedMasterFileJsonObj()
    {
        if (_combinedFileJsonObj == null ||
            _combinedFileJsonObj.CombinedMasterFileName != GetCombinedMasterFile().CombinedMasterFileName)
        {
            _combinedFileJsonObj =
                _definition.GetCombinedMasterFileDefinition(GetCombinedMasterFile().CombinedMasterFileName);
        }


        return _combinedFileJsonObj;
    }

    /// <summary>
    /// Determines whether [is master file dependent].
    /// </summary>
    private bool IsMasterFileDependent()
    {
        return MasterFileRules.MasterFileIsDependent(GetMasterFile().MasterFileName);
    }

    /// <summary>
    ///     Gets the masterfile
    /// </summary>
    private IUiMasterFile GetMasterFile()
    {
        return cboSelect.SelectedItem as IUiMasterFile;
    }

    /// <summary>
    ///     Gets the combinedMasterfile
    /// </summary>
    private IUiCombinedMasterFile GetCombinedMasterFile()
    {
        return cboSelect.SelectedItem as IUiCombinedMasterFile;
    }


    /// <summary>
    ///     Gets the selected attribute
    /// </summary>
    private AttributeStructure GetAttributeComboBox()
    {
        return (AttributeStructure)cboAttrbiute.SelectedItem;
    }

    /// <summary>
    /// When the form is loaded.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void ExportForm_Load(object sender, System.EventArgs e)
    {
        toolTip1.SetToolTip(optName, GetMessage.HelpTab);
        toolTip1.SetToolTip(optData, GetMessage.AddExampleRow);
        toolTip1.SetToolTip(optShouldProtectReport, GetMessage.LockTheExcelTooltip);

        cboSelect.Items.AddRange(GetUiMasterFile().Where(m => MasterFileRules.IsRegularMasterFile(new[] { m.MasterFileName })).ToArray());
        cboSelect.Items.AddRange(GetUiCombinedMasterFile().Where(m => MasterFileRules.IsRegularMasterFile(m.MasterFiles.Select(d => d.MasterFileName).ToArray()) && CombinedFileHelper.CombinedMasterFileHaslogic(m.CombinedMasterFileName)).ToArray());
        dataGridFields.SetRetrieveButton(listFilters);
        optShouldProtectReport.SetIsChecked(AppSettings.Get().GetProtectReport());
        optData.SetIsChecked(AppSettings.Get().GetIncludeData());
        listFilters.Enabled = !optData.IsChecked();
        optName.SetIsChecked(AppSettings.Get().GetIncludeHelpTab());
        listFilters.RowsAdded += ListFiltersRowChanged;
        listFilters.RowsRemoved += ListFiltersRowDeleted;

        CboSelectIndexChanged();
    }

    /// <summary>
    /// Lists the filters row deleted.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DataGridViewRowsRemovedEventArgs" /> instance containing the event data.</param>
    private void ListFiltersRowDeleted(object sender, DataGridViewRowsRemovedEventArgs e)
    {
        if (listFilters.Rows.Count > 1)
        {
            DisableExampleRowOption();
        }
        else
        {
            EnableExampleRowOption();
        }

        optData.Refresh();
    }

    /// <summary>
    /// Lists the filters row changed.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DataGridViewRowsAddedEventArgs" /> instance containing the event data.</param>
    private void ListFiltersRowChanged(object sender, DataGridViewRowsAddedEventArgs e)
    {
        if (listFilters.Rows.Count > 1)
        {
            DisableExampleRowOption();
        }
        else
        {
            EnableExampleRowOption();
        }

        optData.Refresh();
    }

    /// <summary>
    /// Event when cboSelect changes.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void cboSelect_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (GetCombinedMasterFile() != null)
        {
            menuStrip1.Enabled = false;
            listFilters.ClearColumns();
            _uiDefinition.LoadRelationAndFlexiFields(GetCombinedMasterFile(), GetCombinedMasterFileJsonObj());
            dataGridFields.LoadCombinedMasterFile(GetCombinedMasterFile());
            LoadMasterFileName(GetCombinedMasterFile());
            return;
        }

        menuStrip1.Enabled = true;
        lblAttribute.Visible = IsMasterFileDependent();
        cboAttrbiute.Visible = IsMasterFileDependent();

        if (IsMasterFileDependent())
        {
            LoadAttributes(GetMasterFile().MasterFileName);
            cboAttrbiute.SelectedIndex = 0;
        }
        else
        {
            _uiDefinition.LoadRelationAndFlexiFields(GetMasterFile(), GetMasterFileJsonObj());
            dataGridFields.LoadMasterFile(GetMasterFile());
            listFilters.Initialize(GetMasterFile(), GetMasterFileJsonObj());
        }

        LoadMasterFileName(GetMasterFile());
    }

    /// <summary>
    /// Event when cboAttrbiute changes.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void cboAttribute_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (IsMasterFileDependent())
        {
            GetMasterFile().Attribute = GetAttributeComboBox().Attribute;
        }

        if (GetMasterFile().MasterFileName == MasterFileName.ASSET_MASTERFILENAME)
        {
            var flexiMasterFiles = GetUiMasterFile().Where(d => d.MasterFileName != MasterFileName.ASSET_MASTERFILENAME)
                .Select(d => d.Attribute);

            if (AttributeHelper.AttributeIsAsset(GetAttributeComboBox().Attribute))
            {
                DialogService.Instance().DisplayWarning(GetMessage.InferredRelationsNotAvailable, string.Empty);
            }
            else if (flexiMasterFiles.Contains(GetMasterFile().Attribute))
            {
                DialogService.Instance().DisplayWarning(GetMessage.InferredRelationsAvailable, string.Empty);
            }
        }

        GetMasterFile().Fields.Single(f => f.FieldName == MasterFileName.ASSET_MASTERFILENAME).DefaultValue =
            GetAttributeComboBox().Attribute;
        _uiDefinition.LoadRelationAndFlexiFields(GetMasterFile(), GetMasterFileJsonObj());
        dataGridFields.LoadMasterFile(GetMasterFile());
        listFilters.Initialize(GetMasterFile(), GetMasterFileJsonObj());
    }


    /// <summary>
    ///     Generates the selected template when the button is clicked
    /// </summary>
    private async void GenerateTemplateButton_Click(object sender, EventArgs e)
    {
        if (!IsInputTemplateValid())
        {
            return;
        }

        if (GetCombinedMasterFile() != null)
        {
            await GenerateCombinedMasterFileTemplate();
        }
        else
        {
            await GenerateMasterFileTemplate();
        }


    }

    /// <summary>
    /// Generates the master file template.
    /// </summary>
    private async Task GenerateMasterFileTemplate()
    {
        Cursor = Cursors.WaitCursor;
        string detailReportFilePath = String.Empty;
        try
        {
            ErrorLogger.Log();
            detailReportFilePath = FileDialogHelper.GetSaveFilePath(this, $"{DateTime.Now} - {GetMasterFile().DisplayName} Details.xlsx");
            if (detailReportFilePath != null)
            {
                using (GetExcelWriter())
                {
                    progressBar.Click -= _openFileHandler;
                    Filter[] sFilters = listFilters.GetActiveFilters().ToArray();
                    progressBar.Value = 0;
                    progressBar.SetText(CollectionHelper.IsNotEmpty(sFilters)
                        ? MessageEnum.LoadingFilter
                        : MessageEnum.LoadingData);
                    progressBar.Refresh();
                    _stopExport = true;

                    var retrieveData =
                        _dataRetriever.RetrieveData(GetMasterFile(), sFilters, null).ToArray();


                    await GetExcelWriter().Write(GetMasterFile(), GetMasterFileJsonObj(), retrieveData, detailReportFilePath,
                        optData.IsChecked(), optName.IsChecked(), optShouldProtectReport.IsChecked(), AppSettings.Get().ShouldProcessReport());

                    _stopExport = false;
                    progressBar.SetText("Done");
                    progressBar.Value = 100;
                    _openFileHandler = (s, args) => Open(detailReportFilePath);
                    progressBar.Click += _openFileHandler;

                    DialogService.Instance().ShowDetail($"Masterfile successfully generated!{Environment.NewLine}{detailReportFilePath}", "Success", detailReportFilePath);
                }
            }
        }
        catch (Exception exception)
        {
            _progressError = exception.Message;
            var business = exception as BusinessException;

            if (business != null)
            {
                _progressError = business.GetAllErrorMessages();
            }

            _stopExport = false;
            DialogService.Instance().DisplayError(_progressError);
            ErrorLogger.LogError(exception);
            progressBar.SetText(ResourceStrings.Get(-994873766));
            progressBar.Value = 100;

            ApplicationState.GetInstance().Flush();
            ApplicationState.GetInstance().DisplayLogDialog();
        }
        finally
        {
            Cursor = Cursors.Arrow;
        }
    }

    /// <summary>
    /// Generates the combined master file template.
    /// </summary>
    private async Task GenerateCombinedMasterFileTemplate()
    {
        Cursor = Cursors.WaitCursor;
        string saveFileName = string.Empty;
        try
        {
            ErrorLogger.Log();
            string displayName = GetMasterFile()?.DisplayName ?? GetCombinedMasterFile()?.DisplayName ?? string.Empty;
            saveFileName = FileDialogHelper.GetSaveFilePath(this, $"{DateTime.Now} - {displayName} Details.xlsx");
            if (saveFileName != null)
            {
                using (GetExcelWriter())
                {
                    progressBar.Click -= _openFileHandler;

                    progressBar.Value = 0;
                    progressBar.SetText(MessageEnum.LoadingData);
                    progressBar.Refresh();
                    _stopExport = true;

                    await GetExcelWriter().Write(GetCombinedMasterFile(), GetCombinedMasterFileJsonObj()
                        , saveFileName, optName.IsChecked(), optShouldProtectReport.IsChecked(), AppSettings.Get().ShouldProcessReport());

                    _stopExport = false;
                    progressBar.SetText("Done");
                    progressBar.Value = 100;
                    _openFileHandler = (s, args) => Open(saveFileName);
                    progressBar.Click += _openFileHandler;

                    DialogService.Instance().ShowDetail($"Masterfile successfully generated!{Environment.NewLine}{saveFileName}", "Success", saveFileName);
                }
            }
        }
        catch (Exception exception)
        {
            _progressError = exception.Message;
            var business = exception as BusinessException;

            if (business != null)
            {
                _progressError = business.GetAllErrorMessages();
            }

            _stopExport = false;
            DialogService.Instance().DisplayError(_progressError);
            ErrorLogger.LogError(exception);
            progressBar.SetText(ResourceStrings.Get(-994873766));
            progressBar.Value = 100;

            ApplicationState.GetInstance().Flush();
            ApplicationState.GetInstance().DisplayLogDialog();
        }
        finally
        {
            Cursor = Cursors.Arrow;
        }
    }

    /// <summary>
    /// Disables the example row option.
    /// </summary>
    private void DisableExampleRowOption()
    {
        optData.Enabled = false;
        optData.SetIsChecked(false);
        optData.SetPreview(Resources.AddExampleRowsDisabled);
    }

    /// <summary>
    /// Enables the example row option.
    /// </summary>
    private void EnableExampleRowOption()
    {
        optData.Enabled = true;
        optData.SetIsChecked(false);
        optData.SetPreview(Resources.AddExampleRowsNo);
    }

    /// <summary>
    /// Opens the file path provided.
    /// </summary>
    /// <param name="path">The path.</param>
    private void Open(string path)
    {
        if (File.Exists(path))
        {
            Close();
            Process.Start(path);
        }
        else
        {
            DialogService.Instance().DisplayError(GetMessage.CannotOpen, null);
        }
    }

    /// <summary>
    /// Cbo select index changed.
    /// </summary>
    private void CboSelectIndexChanged()
    {
        if (cboSelect.SelectedIndex == 0)
        {
            cboSelect.SelectedIndex = 1;
        }

        cboSelect.SelectedIndex = 0;
    }

    /// <summary>
    /// Loads the attributes based on the masterfillename 
    /// </summary>
    /// <param name="sMasterFileName">masterfilename</param>
    private void LoadAttributes(string sMasterFileName)
    {
        cboAttrbiute.Items.Clear();

        if (sMasterFileName == MasterFileName.ASSET_MASTERFILENAME)
        {
            cboAttrbiute.Items.AddRange(AttributeRegistry.GetAllAttributes().Values.Where(e => e.Status == StatusActive).OrderBy(t => t.Attribute).ToArray());
        }
        else if (sMasterFileName == FlexiAttributeStructure.FlexiStructureType)
        {
            cboAttrbiute.Items.AddRange(AttributeRegistry.GetAllAttributes().Values.Where(e => AttributeHelper.AttributeIsAsset(e.Attribute) && e.Status == StatusActive).OrderBy(t => t.Attribute).ToArray());
        }
    }

    private void LoadMasterFileName(IUiMasterFile myIUiMasterFile)
    {
        lblMasterFile.Text = MasterFileRules.GetMasterFilenameString(new[] { myIUiMasterFile.MasterFileName });
    }

    private void LoadMasterFileName(IUiCombinedMasterFile myIUiMasterFile)
    {
        lblMasterFile.Text = MasterFileRules.GetMasterFilenameString(myIUiMasterFile.MasterFiles.Select(e=>e.MasterFileName).ToArray());
    }

    /// <summary>
    /// Saves the template to the current path.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void btnSaveTemplate_Click(object sender, EventArgs e)
    {
        if (!IsInputTemplateValid())
        {
            return;
        }

        try
        {
            if (!string.IsNullOrEmpty(FilePath))
            {
                _template.SaveTemplate(GetMasterFile(), listFilters.GetActiveFilters(), FilePath);
            }
        }
        catch (Exception exception)
        {
            DialogService.Instance().DisplayError(GetMessage.TemplateNotSaved, exception.ToString());
        }
    }

    /// <summary>
    /// Saves the template to a new path.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void btnSaveas_Click(object sender, EventArgs e)
    {
        if (!IsInputTemplateValid())
        {
            return;
        }

        try
        {

            string selectedPath = FileDialogHelper.GetSaveLocation(this);


            if (selectedPath != null)
            {
                _template.SaveTemplate(GetMasterFile(), listFilters.GetActiveFilters(), selectedPath);
            }
        }
        catch (Exception)
        {
            DialogService.Instance().DisplayError(GetMessage.TemplateNotSaved);
        }
    }

    private bool IsInputTemplateValid()
    {
        string[] errorFilter = listFilters.ValidateFilters().ToArray();

        if (CollectionHelper.IsNotEmpty(errorFilter))
        {
            DialogService.Instance().DisplayError(string.Join(Environment.NewLine, errorFilter), null);
            return false;
        }

        return true;
    }

    private void loadToolStripMenuItem_Click(object sender, EventArgs e)
    {
        bool cancelled = false;

        try
        {
            string selectedPath = FileDialogHelper.RetrieveTemplate(this);

            if (selectedPath != null)
            {
                TemplateStructure mTemplateStructure = _template.LoadTemplate(selectedPath);

                if (mTemplateStructure.Version != AttributeRegistry.GetVersionNumber().ToString())
                {
                    Invoke(new Action(() =>
                    {
                        string customMessage = GetMessage.TemplateOutdated + Environment.NewLine + GetMessage.TemplateWillOnlyLoadDataCompatible + Environment.NewLine + Environment.NewLine + GetMessage.ContinueToUse;

                        if (!DialogService.Instance().DisplayWarningResult(customMessage))
                        {
                            cancelled = true;
                        }
                    }));
                }

                if (!cancelled)
                {
                    cboSelect.SelectedItem = cboSelect.Items.Cast<IUiMasterFile>()
                       .First(d => d.MasterFileName == mTemplateStructure.MasterFile);

                    if (IsMasterFileDependent())
                    {
                        cboAttrbiute.SelectedItem = cboAttrbiute.Items.Cast<AttributeStructure>()
                        .First(d => d.Attribute == mTemplateStructure.Attribute);
                    }

                    listFilters.LoadFilters(mTemplateStructure.Filters);
                    dataGridFields.ApplySheetSelections(mTemplateStructure.Sheets);

                    SetPath(selectedPath);
                }
            }
        }
        catch (Exception loadedException)
        {
            DialogService.Instance().DisplayError(GetMessage.TemplateCannotLoad, loadedException.ToString());
            CboSelectIndexChanged();
        }
    }

    private void optHelp_MouseDown(object sender, MouseEventArgs e)
    {
        AppSettings.Get().SetIncludeHelpTab(optName.IsChecked());
        AppSettings.SaveSettings();
    }

    private void optPreview_MouseDown(object sender, MouseEventArgs e)
    {
        AppSettings.Get().SetIncludeData(optData.IsChecked());
        listFilters.Enabled = !optData.IsChecked();
        AppSettings.SaveSettings();
    }

    private void optShouldProtectReport_MouseDown(object sender, MouseEventArgs e)
    {
        AppSettings.Get().SetProtectReport(optShouldProtectReport.IsChecked());
        AppSettings.SaveSettings();
    }

    private async void pDFToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            string filePath = FileDialogHelper.GetPdfFilePath(this);

            if (filePath == null)
            {
                return;
            }

            await _wdPdf.GeneratePdf(GetMasterFile(), filePath);
            Process.Start(filePath);
        }
        catch (Exception exception)
        {
            DialogService.Instance().DisplayError(GetMessage.SomethingWrongPDF, exception.ToString());
        }
    }

    private async void csvToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            string filePath = FileDialogHelper.GetCSVFilePath(this,
                $"{GetMasterFile().MasterFileName + UserInterfaceConstant.UnderScore + AttributeHelper.GetAttributeId(GetMasterFile().Attribute)} Details.csv");

            if (filePath == null)
            {
                return;
            }

            await _wdCsv.Write(GetMasterFile(), GetMasterFileJsonObj(), filePath);
            Process.Start(filePath);
        }
        catch (Exception exception)
        {
            DialogService.Instance().DisplayError(GetMessage.SomethingWrongCSV, exception.ToString());
        }
    }

    /// <summary>
    /// Asks for confirmation before closing while an export is running.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="FormClosingEventArgs" /> instance containing the event data.</param>
    private void ExportForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (_stopExport && DialogService.Instance().DisplayWarningResult(ResourceStrings.Get(-994865494)))
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && _componenets != null)
        {
            _componenets.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        _componenets = new System.ComponentModel.Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportForm));
        cboSelect = new ComboBox();
        lblSelect = new Label();
        btnGenerate = new Button();
        lblAttribute = new Label();
        cboAttrbiute = new ComboBox();
        toolTip1 = new ToolTip(_componenets);
        lblGenerate = new Label();
        lblSeparator = new Label();
        listFilters = new FilterGrid();
        optName = new ImageToggle();
        optData = new ImageToggle();
        optShouldProtectReport = new ImageToggle();
        progressBar = new ProgressStatusBar();
        dataGridFields = new MasterFileTabControl();
        menuStrip1 = new MenuStrip();
        fileToolStripMenuItem = new ToolStripMenuItem();
        loadToolStripMenuItem = new ToolStripMenuItem();
        btnSaveTemplate = new ToolStripMenuItem();
        saveAsToolStripMenuItem = new ToolStripMenuItem();
        pDFToolStripMenuItem = new ToolStripMenuItem();
        csvToolStripMenuItem = new ToolStripMenuItem();
        lblMasterFile = new Label();
        ((ISupportInitialize)listFilters).BeginInit();
        ((ISupportInitialize)optName).BeginInit();
        ((ISupportInitialize)optData).BeginInit();
        ((ISupportInitialize)optShouldProtectReport).BeginInit();
        menuStrip1.SuspendLayout();
        SuspendLayout();
        // 
        // cboSelect
        // 
        cboSelect.Font = new Font(ResourceStrings.Get(-994839845), 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
        cboSelect.ForeColor = Color.Black;
        cboSelect.FormattingEnabled = true;
        cboSelect.Location = new Point(109, 48);
        cboSelect.Margin = new Padding(3, 2, 3, 2);
        cboSelect.Name = ResourceStrings.Get(-994865283);
        cboSelect.Size = new Size(491, 31);
        cboSelect.TabIndex = 1;
        cboSelect.SelectedIndexChanged += cboSelect_SelectedIndexChanged;
        // 
        // lblSelect
        // 
        lblSelect.AutoSize = true;
        lblSelect.Font = new Font(ResourceStrings.Get(-994865400), 7.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
        lblSelect.ForeColor = Color.FromArgb(237, 27, 51);
        lblSelect.Location = new Point(15, 55);
        lblSelect.Name = ResourceStrings.Get(-994865361);
        lblSelect.Size = new Size(86, 20);
        lblSelect.TabIndex = 2;
        lblSelect.Text = ResourceStrings.Get(-994865349);
        // 
        // btnGenerate
        // 
        btnGenerate.BackgroundImage = Resources.Generate;
        btnGenerate.BackgroundImageLayout = ImageLayout.Zoom;
        btnGenerate.Cursor = Cursors.Hand;
        btnGenerate.FlatStyle = FlatStyle.Popup;
        btnGenerate.Location = new Point(986, 878);
        btnGenerate.Margin = new Padding(3, 2, 3, 2);
        btnGenerate.Name = ResourceStrings.Get(-994867002);
        btnGenerate.Size = new Size(72, 74);
        btnGenerate.TabIndex = 10;
        btnGenerate.UseVisualStyleBackColor = true;
        btnGenerate.Click += GenerateTemplateButton_Click;
        // 
        // lblAttribute
        // 
        lblAttribute.AutoSize = true;
        lblAttribute.ForeColor = Color.FromArgb(237, 27, 51);
        lblAttribute.Location = new Point(680, 55);
        lblAttribute.Name = ResourceStrings.Get(-994866991);
        lblAttribute.Size = new Size(74, 20);
        lblAttribute.TabIndex = 20;
        lblAttribute.Text = ResourceStrings.Get(-994866948);
        lblAttribute.Visible = false;
        // 
        // cboAttrbiute
        // 
        cboAttrbiute.AutoCompleteMode = AutoCompleteMode.Suggest;
        cboAttrbiute.Font = new Font(ResourceStrings.Get(-994839845), 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
        cboAttrbiute.ForeColor = Color.Black;
        cboAttrbiute.FormattingEnabled = true;
        cboAttrbiute.Location = new Point(759, 48);
        cboAttrbiute.Margin = new Padding(3, 2, 3, 2);
        cboAttrbiute.Name = ResourceStrings.Get(-994867059);
        cboAttrbiute.Size = new Size(298, 31);
        cboAttrbiute.TabIndex = 3;
        cboAttrbiute.SelectedIndexChanged += cboAttribute_SelectedIndexChanged;
        // 
        // lblGenerate
        // 
        lblGenerate.AutoSize = true;
        lblGenerate.ForeColor = Color.FromArgb(237, 27, 51);
        lblGenerate.Location = new Point(984, 954);
        lblGenerate.Name = ResourceStrings.Get(-994867045);
        lblGenerate.Size = new Size(77, 20);
        lblGenerate.TabIndex = 78;
        lblGenerate.Text = ResourceStrings.Get(-994867036);
        // 
        // lblSeparator
        // 
        lblSeparator.BackColor = Color.FromArgb(237, 27, 51);
        lblSeparator.Location = new Point(15, 94);
        lblSeparator.Margin = new Padding(4, 0, 4, 0);
        lblSeparator.Name = ResourceStrings.Get(-994867017);
        lblSeparator.Size = new Size(1044, 9);
        lblSeparator.TabIndex = 82;
        // 
        // listFilters
        // 
        listFilters.AllowUserToResizeRows = false;
        listFilters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        listFilters.Location = new Point(14, 118);
        listFilters.Margin = new Padding(3, 2, 3, 2);
        listFilters.Name = ResourceStrings.Get(-994867112);
        listFilters.RowHeadersVisible = false;
        listFilters.RowHeadersWidth = 62;
        listFilters.Size = new Size(1044, 200);
        listFilters.TabIndex = 84;
        // 
        // optName
        // 
        optName.SetCheckedImage(Resources.AddHelpTabYes);
        optName.SetCheckedText(ResourceStrings.Get(-994867093));
        optName.Cursor = Cursors.Hand;
        optName.SetPreview(Resources.AddHelpTabNo);
        optName.SetUncheckedText(ResourceStrings.Get(-994867083));
        optName.Location = new Point(616, 889);
        optName.Margin = new Padding(4, 5, 4, 5);
        optName.Name = ResourceStrings.Get(-994867174);
        optName.SetIsChecked(false);
        optName.Size = new Size(234, 40);
        optName.TabIndex = 81;
        optName.TabStop = false;
        optName.MouseDown += optHelp_MouseDown;
        // 
        // optData
        // 
        optData.SetCheckedImage(Resources.AddExampleRowsYes);
        optData.SetCheckedText(ResourceStrings.Get(-994867166));
        optData.Cursor = Cursors.Hand;
        optData.SetPreview(Resources.AddExampleRowsNo);
        optData.SetUncheckedText(ResourceStrings.Get(-994867152));
        optData.Location = new Point(352, 889);
        optData.Margin = new Padding(4, 5, 4, 5);
        optData.Name = ResourceStrings.Get(-994866723);
        optData.SetIsChecked(false);
        optData.Size = new Size(249, 40);
        optData.TabIndex = 80;
        optData.TabStop = false;
        optData.MouseDown += optPreview_MouseDown;
        // 
        // optShouldProtectReport
        // 
        optShouldProtectReport.SetCheckedImage(Resources.ProtectExcelYes);
        optShouldProtectReport.SetCheckedText(ResourceStrings.Get(-994866712));
        optShouldProtectReport.Cursor = Cursors.Hand;
        optShouldProtectReport.SetPreview(Resources.ProtectExcelNo);
        optShouldProtectReport.SetUncheckedText(ResourceStrings.Get(-994866703));
        optShouldProtectReport.InitialImage = null;
        optShouldProtectReport.Location = new Point(57, 889);
        optShouldProtectReport.Margin = new Padding(4, 5, 4, 5);
        optShouldProtectReport.Name = ResourceStrings.Get(-994866796);
        optShouldProtectReport.SetIsChecked(false);
        optShouldProtectReport.Size = new Size(267, 40);
        optShouldProtectReport.TabIndex = 79;
        optShouldProtectReport.TabStop = false;
        optShouldProtectReport.MouseDown += optShouldProtectReport_MouseDown;
        // 
        // progressBar
        // 
        progressBar.SetText(null);
        progressBar.Location = new Point(14, 822);
        progressBar.Margin = new Padding(3, 2, 3, 2);
        progressBar.Name = ResourceStrings.Get(-994866781);
        progressBar.Size = new Size(1048, 42);
        progressBar.TabIndex = 21;
        // 
        // dataGridFields
        // 
        dataGridFields.SetRetrieveButton(null);
        dataGridFields.Location = new Point(15, 329);
        dataGridFields.Margin = new Padding(3, 2, 3, 2);
        dataGridFields.Name = ResourceStrings.Get(-994866767);
        dataGridFields.SelectedIndex = 0;
        dataGridFields.Size = new Size(1047, 482);
        dataGridFields.TabIndex = 5;
        // 
        // menuStrip1
        // 
        menuStrip1.GripMargin = new Padding(2, 2, 0, 2);
        menuStrip1.ImageScalingSize = new Size(20, 20);
        menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, pDFToolStripMenuItem, csvToolStripMenuItem });
        menuStrip1.Location = new Point(0, 0);
        menuStrip1.Name = ResourceStrings.Get(-994866850);
        menuStrip1.Padding = new Padding(6, 2, 0, 2);
        menuStrip1.Size = new Size(1074, 36);
        menuStrip1.TabIndex = 86;
        menuStrip1.Text = ResourceStrings.Get(-994866850);
        // 
        // fileToolStripMenuItem
        // 
        fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { loadToolStripMenuItem, btnSaveTemplate, saveAsToolStripMenuItem });
        fileToolStripMenuItem.Name = ResourceStrings.Get(-994866833);
        fileToolStripMenuItem.Size = new Size(99, 32);
        fileToolStripMenuItem.Text = ResourceStrings.Get(-994866822);
        // 
        // loadToolStripMenuItem
        // 
        loadToolStripMenuItem.Name = ResourceStrings.Get(-994866931);
        loadToolStripMenuItem.Size = new Size(188, 34);
        loadToolStripMenuItem.Text = ResourceStrings.Get(-994866916);
        loadToolStripMenuItem.Click += loadToolStripMenuItem_Click;
        // 
        // btnSaveTemplate
        // 
        btnSaveTemplate.Enabled = false;
        btnSaveTemplate.Name = ResourceStrings.Get(-994866925);
        btnSaveTemplate.Size = new Size(188, 34);
        btnSaveTemplate.Text = ResourceStrings.Get(-994866910);
        btnSaveTemplate.Click += btnSaveTemplate_Click;
        // 
        // saveAsToolStripMenuItem
        // 
        saveAsToolStripMenuItem.Name = ResourceStrings.Get(-994866887);
        saveAsToolStripMenuItem.Size = new Size(188, 34);
        saveAsToolStripMenuItem.Text = ResourceStrings.Get(-994866490);
        saveAsToolStripMenuItem.Click += btnSaveas_Click;
        // 
        // pDFToolStripMenuItem
        // 
        pDFToolStripMenuItem.Name = ResourceStrings.Get(-994866473);
        pDFToolStripMenuItem.Size = new Size(135, 32);
        pDFToolStripMenuItem.Text = ResourceStrings.Get(-994866446);
        pDFToolStripMenuItem.Click += pDFToolStripMenuItem_Click;
        // 
        // csvToolStripMenuItem
        // 
        csvToolStripMenuItem.Name = ResourceStrings.Get(-994866559);
        csvToolStripMenuItem.Size = new Size(207, 32);
        csvToolStripMenuItem.Text = ResourceStrings.Get(-994866505);
        csvToolStripMenuItem.Click += csvToolStripMenuItem_Click;
        // 
        // lblMasterFile
        // 
        lblMasterFile.AutoSize = true;
        lblMasterFile.Font = new Font(ResourceStrings.Get(-994865400), 7.8f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, 0);
        lblMasterFile.ForeColor = Color.Black;
        lblMasterFile.Location = new Point(613, 55);
        lblMasterFile.Name = ResourceStrings.Get(-994866598);
        lblMasterFile.Size = new Size(59, 20);
        lblMasterFile.TabIndex = 87;
        lblMasterFile.Text = ResourceStrings.Get(-994866589);
        // 
        // ExportForm
        // 
        AutoScaleDimensions = new SizeF(9f, 20f);
        AutoScaleMode = AutoScaleMode.Font;
        AutoScroll = true;
        BackColor = SystemColors.ButtonHighlight;
        ClientSize = new Size(1074, 978);
        Controls.Add(lblMasterFile);
        Controls.Add(menuStrip1);
        Controls.Add(listFilters);
        Controls.Add(lblSeparator);
        Controls.Add(optName);
        Controls.Add(optData);
        Controls.Add(optShouldProtectReport);
        Controls.Add(lblGenerate);
        Controls.Add(progressBar);
        Controls.Add(cboAttrbiute);
        Controls.Add(lblAttribute);
        Controls.Add(btnGenerate);
        Controls.Add(dataGridFields);
        Controls.Add(lblSelect);
        Controls.Add(cboSelect);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Icon = (Icon)resources.GetObject(ResourceStrings.Get(-994866569));
        Margin = new Padding(3, 2, 3, 2);
        MaximizeBox = false;
        MaximumSize = new Size(1096, 1120);
        MinimizeBox = false;
        Name = ResourceStrings.Get(-994866684);
        Text = ResourceStrings.Get(-994866644);
        FormClosing += ExportForm_FormClosing;
        Load += ExportForm_Load;
        ((ISupportInitialize)listFilters).EndInit();
        ((ISupportInitialize)optName).EndInit();
        ((ISupportInitialize)optData).EndInit();
        ((ISupportInitialize)optShouldProtectReport).EndInit();
        menuStrip1.ResumeLayout(false);
        menuStrip1.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
