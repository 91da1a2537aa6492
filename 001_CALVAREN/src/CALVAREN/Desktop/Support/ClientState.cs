/*
 * Holds the client's shared run-time services as singletons and static members. DialogService
 * shows message boxes, or writes to standard error when the static Headless flag is set; in that
 * case every yes/no question is answered no. ErrorLogger keeps each error's message in a
 * process-wide list and sends the full exception text to ApplicationState. ApplicationState only
 * buffers log lines in memory; nothing reaches the log file in the temp folder until Flush runs,
 * which LogImport and DisplayLogDialog do. AppSettings reads settings.json once, when the type is
 * first used, and writes it back only in SaveSettings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface;
using Newtonsoft.Json;

/// <summary>
/// Message boxes of the client (MessageDialog is the same class under its other name). Without
/// a window (the command line) the texts go to the console and questions are answered no.
/// </summary>
public class DialogService
{
    /// <summary>
    /// Created when the type is first used; GetInstance and Instance both return this same object.
    /// </summary>
    private static readonly DialogService instance = new DialogService();

    /// <summary>
    /// Static, so one switch covers every caller, including ApplicationState.DisplayLogDialog; set
    /// it before the first message is shown.
    /// </summary>
    public static bool Headless { get; set; }

    public static DialogService GetInstance() => instance;

    public static DialogService Instance() => instance;

    public void Error(string caption, string text) => this.Show(text, caption, MessageBoxIcon.Error);

    /// <summary>
    /// With a detail, text and detail appear on separate lines under the fixed caption; with a null
    /// detail only the text is shown.
    /// </summary>
    public void DisplayError(string text, string detail = null) => this.Show(detail == null ? text : text + Environment.NewLine + detail, "CALVAREN", MessageBoxIcon.Error);

    public void DisplayWarning(string text, string caption) => this.Show(text, caption, MessageBoxIcon.Warning);

    public void ShowWarning(string text, string caption) => this.Show(text, caption, MessageBoxIcon.Warning);

    public void ShowMessage(string text, string caption) => this.Show(text, caption, MessageBoxIcon.Information);

    /// <summary>Shows a success message; yes opens the file it names.</summary>
    public void ShowDetail(string text, string caption, string path)
    {
        // The file check runs only after a yes, and a headless Ask returns false, so a headless
        // run never starts a process.
        if (this.Ask(text + Environment.NewLine + Environment.NewLine + "Open?", caption) && File.Exists(path))
        {
            Process.Start(path);
        }
    }

    public bool DisplayWarningResult(string text) => this.Ask(text, "CALVAREN");

    public bool ShowAlert(string text) => this.Ask(text, "CALVAREN");

    private void Show(string text, string caption, MessageBoxIcon icon)
    {
        if (Headless)
        {
            // Output is "caption: text", for example "CALVAREN: Import failed".
            Console.Error.WriteLine(caption + ": " + text);
            return;
        }

        MessageBox.Show(text, caption, MessageBoxButtons.OK, icon);
    }

    private bool Ask(string text, string caption)
    {
        if (Headless)
        {
            Console.Error.WriteLine(caption + ": " + text);
            // No is the answer whenever no user can reply, so callers always take their negative
            // branch when headless.
            return false;
        }

        return MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }
}

/// <summary>
/// The client's error log: what a job reports is kept for the job (HasErrors) and written to the
/// log file of <see cref="ApplicationState"/>.
/// </summary>
public static class ErrorLogger
{
    /// <summary>
    /// Stores messages only; the full exception text, with type and stack trace, goes to the log
    /// through Add. Only Clear empties it, so a job that does not clear it first inherits earlier
    /// errors.
    /// </summary>
    private static readonly List<string> errors = new List<string>();

    public static IReadOnlyList<string> Errors => errors;

    public static void Clear() => errors.Clear();

    public static bool HasErrors() => errors.Count > 0;

    /// <summary>Starts a job's log without an entry.</summary>
    public static void Log()
    {
        // Stamps the local time into the log buffer; it leaves the error list as it is.
        ApplicationState.GetInstance().Write("Start " + DateTime.Now);
    }

    public static void Log(Exception exception) => Add(exception);

    public static void LogError(Exception exception) => Add(exception);

    public static void LogException(Exception exception) => Add(exception);

    public static void HandleError(Exception exception) => Add(exception);

    public static void CatchException(Exception exception) => Add(exception);

    /// <summary>
    /// Wraps the record's text in an exception, so it counts for HasErrors like any other error.
    /// </summary>
    public static void agar(object record) => Add(new InvalidOperationException(Convert.ToString(record)));

    public static void LogAndShow(Exception exception)
    {
        Add(exception);
        DialogService.GetInstance().DisplayError(exception.Message);
    }

    /// <summary>A warning is logged and shown but does not count as an error.</summary>
    public static void DisplayWarning(Exception exception)
    {
        // Logged and shown, but never added to the list, so HasErrors stays unchanged.
        ApplicationState.GetInstance().Write("Warning: " + exception.Message);
        DialogService.GetInstance().DisplayWarning(exception.Message, "CALVAREN");
    }

    public static void ShowMessage(Exception exception)
    {
        Add(exception);
        DialogService.GetInstance().DisplayError(exception.Message);
    }

    private static void Add(Exception exception)
    {
        errors.Add(exception.Message);
        // Buffered only; the line reaches disk at the next Flush.
        ApplicationState.GetInstance().Write(exception.ToString());
    }
}

/// <summary>
/// Per-run state of the client: the import's timing and counts, the log file and its dialog.
/// </summary>
public sealed class ApplicationState
{
    private static readonly ApplicationState instance = new ApplicationState();
    /// <summary>
    /// Static and shared by all callers, keyed by display name. AddDictionary with a name that is
    /// already present resets that count to 0.
    /// </summary>
    private static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
    private readonly StringBuilder pending = new StringBuilder();
    private DateTime start;
    private DateTime end;

    public static ApplicationState GetInstance() => instance;

    public static Dictionary<string, int> GetCounts() => counts;

    public static void AddDictionary(string displayName) => counts[displayName] = 0;

    public void ResetDictionary() => counts.Clear();

    public void SetStart(DateTime time) => this.start = time;

    public void SetEnd(DateTime time) => this.end = time;

    public string GetLogDirectory()
    {
        var directory = Path.Combine(Path.GetTempPath(), Constant.ConfigFolderName, "Log");
        // Does nothing when the folder already exists; because GetLogFile calls this every time,
        // the folder is there before each append or read.
        Directory.CreateDirectory(directory);
        return directory;
    }

    public string GetLogFile() => Path.Combine(this.GetLogDirectory(), "CALVAREN.log");

    public void LogImport(string path, int records, bool validationOnly, string message)
    {
        // With validationOnly false, path "a.xlsx", 10 records and counts {Customers: 3}, this
        // gives "Import a.xlsx: 10 records, Customers 3 (start - end) message". Start and end use
        // the current culture, and they are DateTime.MinValue if SetStart or SetEnd was never
        // called.
        this.Write(string.Format("{0} {1}: {2} records{3} ({4} - {5}) {6}", validationOnly ? "Validate" : "Import", path, records,
            string.Concat(counts.Select(c => ", " + c.Key + " " + c.Value)), this.start, this.end, message));
        this.Flush();
    }

    public void Write(string line)
    {
        // The lock on the buffer keeps Write and Flush from different threads from interleaving.
        lock (this.pending)
        {
            this.pending.AppendLine(line);
        }
    }

    public void Flush()
    {
        lock (this.pending)
        {
            // AppendAllText creates the file if it is missing. The buffer is cleared only after
            // the append succeeds, so a failed write keeps the lines for the next Flush.
            File.AppendAllText(this.GetLogFile(), this.pending.ToString());
            this.pending.Clear();
        }
    }

    public void DisplayLogDialog()
    {
        // Flushing first makes the dialog include lines that are still buffered. The file also
        // holds earlier runs, because it is only ever appended to.
        this.Flush();
        if (DialogService.Headless)
        {
            Console.Error.WriteLine(File.ReadAllText(this.GetLogFile()));
            return;
        }

        // The using block disposes the form once the modal ShowDialog returns.
        using (var form = new Form { Text = "Log", Width = 800, Height = 500, StartPosition = FormStartPosition.CenterParent })
        {
            form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = File.ReadAllText(this.GetLogFile()) });
            form.ShowDialog();
        }
    }

    public void ResetFlexiDefinitionCache() => AttributeRegistry.GetFlexiGroups().Clear();

    public void ResetFlexiSessionCache() => DefinitionCache.Clean();

    /// <summary>Called after a refresh; the client keeps no translations of its own.</summary>
    public void SetSystemTranslatorArray()
    {
    }
}

/// <summary>
/// The client's settings: the local options (kept in a file of the user's) and the server's
/// settings the context loads.
/// </summary>
public sealed class AppSettings
{
    /// <summary>
    /// Load runs on the type's first use. A file that is missing, that fails to parse as JSON, or
    /// that holds just null yields defaults; other I/O exceptions are not caught here.
    /// </summary>
    private static AppSettings instance = Load();

    public static AppSettings Default => instance;

    public static AppSettings Instance => instance;

    public static AppSettings CodeResources => instance;

    public string Client { get; set; } = string.Empty;

    public string UserName { get; set; } = Environment.UserName;

    public string Url { get; set; } = "http://127.0.0.1:8085/CALVARENService";

    /// <summary>The ERP password the web service checks with the user name and client.</summary>
    public string Password { get; set; } = string.Empty;

    public bool IgnoreAcceptedValues { get; set; }

    public int MaxAttributeValueCount { get; set; } = 1000;

    public int ValueLimit { get; set; } = 5000;

    /// <summary>
    /// Computed in the constructor; a value stored in settings.json replaces it on load.
    /// </summary>
    public string ProjectVersion { get; set; } = AttributeRegistry.GetVersionNumber().ToString();

    public bool IncludeData { get; set; }

    public bool IncludeHelpTab { get; set; } = true;

    public bool ProtectReport { get; set; }

    public string WorkbookPassword { get; set; } = string.Empty;

    public bool ValidationOnly { get; set; }

    public bool ContinueOnErrors { get; set; }

    public bool RefreshEnabled { get; set; } = true;

    public bool ExclusionEnabled { get; set; }

    public int AllowablesById { get; set; }

    /// <summary>0 rejects updates, 1 rejects creates, 2 takes both.</summary>
    public int MainOperation { get; set; } = 2;

    public bool Compress { get; set; } = true;

    public CALVAREN.Common.DateFormat DateFormat { get; set; }

    /// <summary>
    /// Excluded from settings.json, so it is null until GetSettings has run in the current process.
    /// </summary>
    [JsonIgnore]
    public SettingStructure ServerSettings { get; private set; }

    public static AppSettings Get() => instance;

    public static AppSettings GetInstance() => instance;

    public static AppSettings aiuv() => instance;

    public static AppSettings GetApplication() => instance;

    /// <summary>
    /// A per-user path under local application data, separate from the log folder in the temp path.
    /// </summary>
    public static string SettingsFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constant.ConfigFolderName, "settings.json");

    /// <summary>Loads the server's settings through the context's connection.</summary>
    public static void GetSettings(IConnection connection)
    {
        instance.ServerSettings = connection.GetSetting();
    }

    public static void SaveSettings()
    {
        // Creates the settings folder, so the first save works on a machine that has no settings
        // yet.
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
        File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(instance, Formatting.Indented));
    }

    private static AppSettings Load()
    {
        try
        {
            if (File.Exists(SettingsFile))
            {
                // The ?? covers a file whose whole content is the JSON literal null.
                return JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(SettingsFile)) ?? new AppSettings();
            }
        }
        catch (JsonException)
        {
        }

        return new AppSettings();
    }

    public string atbd() => this.Client;

    public bool atdh() => this.Compress;

    public CALVAREN.Common.DateFormat atbl() => this.DateFormat;

    public bool IsWebpart() => false;

    public bool IsDRAVAREL() => false;

    public bool GetIncludeData() => this.IncludeData;

    public void SetIncludeData(bool value) => this.IncludeData = value;

    public bool GetIncludeHelpTab() => this.IncludeHelpTab;

    public void SetIncludeHelpTab(bool value) => this.IncludeHelpTab = value;

    public bool GetProtectReport() => this.ProtectReport;

    public void SetProtectReport(bool value) => this.ProtectReport = value;

    /// <summary>The workbook password the generate job passes with the protect option.</summary>
    public string ShouldProcessReport() => this.WorkbookPassword;

    public bool IsValidationOnly() => this.ValidationOnly;

    public bool ContinueOnError() => this.ContinueOnErrors;

    public bool IsRefreshEnabled() => this.RefreshEnabled;

    public bool IsExclusionEnabled() => this.ExclusionEnabled;

    public bool IsFirstTimeLoad() => false;

    public int GetAllowablesById() => this.AllowablesById;

    public int GetCalvarenMainOperation() => this.MainOperation;

    /// <summary>
    /// Returns the same flag as ContinueOnError.
    /// </summary>
    public bool HandleHasErrorInCalvarenMainOperation() => this.ContinueOnErrors;

    public string GetUserName() => this.UserName;

    /// <summary>
    /// Comes from MasterFileRules, not from the DateFormat property.
    /// </summary>
    public string GetDateFormat() => MasterFileRules.jde();

    public string GetCustomSqlJoinStatement() => string.Empty;

    public bool DisableParentChildValidation() => false;
}

/// <summary>Names of the client's own folders.</summary>
public static class Constant
{
    public const string ConfigFolderName = "CALVAREN";
}
