using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Helpers;

/// <summary>
/// What the service reports about the licence. Until it has reported a full licence (no server,
/// no licence, or a demo licence) the client is restricted.
/// </summary>
public static class LicenceState
{
    private static HashSet<string> modules = new HashSet<string>();
    private static DateTime? expiryDate;
    private static string requestCode;
    private static bool? demoVersion;

    public static void acba(HashSet<string> licensedModules) => modules = licensedModules ?? new HashSet<string>();

    public static void acay(DateTime? value) => expiryDate = value;

    public static void acaw(string value) => requestCode = value;

    public static void acau(bool? value) => demoVersion = value;

    public static HashSet<string> GetMasterFiles() => modules;

    public static DateTime? GetExpiryDate() => expiryDate;

    public static string GetRequestCode() => requestCode;

    public static bool IsRestricted() => demoVersion != false;
}

/// <summary>The alternative clients the context loads (supplier, customer, exchange-rate client).</summary>
public static class AlternativeClientSettings
{
    private static string supplierClient;
    private static string customerClient;
    private static string exchangeRateClient;

    public static void SetAlternativeClientAttribute(string value) => supplierClient = value;

    public static void SetAlternativeClientEmailAttribute(string value) => customerClient = value;

    public static void SetAlternativeClientInvoiceMethodAttribute(string value) => exchangeRateClient = value;

    public static string vgd() => supplierClient;

    public static string vgf() => customerClient;

    public static string vgh() => exchangeRateClient;
}

/// <summary>Which master files and combined master files the licence opens.</summary>
public static class CombinedFileHelper
{
    private static readonly HashSet<string> enabled = new HashSet<string>();

    public static void Initialize()
    {
        enabled.Clear();
        enabled.UnionWith(LicenceState.GetMasterFiles());
    }

    public static bool IsMasterFileLicensed(string masterFileName) => LicenceState.GetMasterFiles().Contains(masterFileName);

    /// <summary>Whether a menu id is the menu entry of one of the plug-in's master files.</summary>
    public static bool sdt(string menuId) => EntityMenuAccess.EntityMenuIds.ContainsValue(menuId);

    /// <summary>The master file whose menu entry the menu id is.</summary>
    public static string sds(string menuId) => EntityMenuAccess.EntityMenuIds.First(m => m.Value == menuId).Key;

    public static bool EnabledCombinedMasterFiles(string combinedMasterFileName) => enabled.Contains(combinedMasterFileName);

    public static bool CombinedMasterFileHaslogic(string combinedMasterFileName) => enabled.Contains(combinedMasterFileName);
}

/// <summary>Messages of one import run that are written once (transactions, warnings).</summary>
public static class DatabaseCache
{
    private static readonly List<string> messages = new List<string>();
    private static bool available;

    public static void Initialize()
    {
        messages.Clear();
        available = true;
    }

    public static void Clean()
    {
        messages.Clear();
        available = false;
    }

    public static bool IsAvailable() => available;

    public static void LogTransaction(string message)
    {
        messages.Add(message);
        ApplicationState.GetInstance().Write(message);
    }

    public static void aivg(string message) => LogTransaction(message);

    public static bool IsWarningMessageExist(string message) => messages.Contains(message);

    public static void AddMessagesToList(string message) => LogTransaction(message);
}

/// <summary>Lookups of the connection, kept until the context is cleaned.</summary>
public static class DefinitionCache
{
    private static readonly Dictionary<string, object> cache = new Dictionary<string, object>();

    public static void Clean() => cache.Clear();

    public static List<ValueDescriptionStructure> GetListValues(params string[] key) => Get<List<ValueDescriptionStructure>>("L", key);

    public static void StoreListValues(string tableName, string valueColumn, string descriptionColumn, string filter, string orderColumn, List<ValueDescriptionStructure> list) =>
        cache["L" + string.Join("\u0001", tableName, valueColumn, descriptionColumn, filter, orderColumn)] = list;

    public static List<ValueDescriptionStructure> GetDataListValues(params string[] key) => Get<List<ValueDescriptionStructure>>("D", key);

    public static void StoreDataListValues(string assembly, string type, string arguments, string dbField, string tableName, List<ValueDescriptionStructure> list) =>
        cache["D" + string.Join("\u0001", assembly, type, arguments, dbField, tableName)] = list;

    public static List<ValueDescriptionStructure> GetDoubleStringList(string query) => Get<List<ValueDescriptionStructure>>("Q", query);

    public static void StoreDoubleStringList(string query, List<ValueDescriptionStructure> list) => cache["Q" + query] = list;

    private static T Get<T>(string kind, params string[] key) where T : class =>
        cache.TryGetValue(kind + string.Join("\u0001", key), out var value) ? (T)value : null;
}

/// <summary>Conversions the client's definitions and screens use.</summary>
public static class BooleanConverter
{
    public static bool ToBoolean(MandatoryMode mode) => mode.IsMandatory();

    public static bool ToBool(MandatoryMode mode) => mode.IsMandatory();

    public static T ParseEnum<T>(string value) where T : struct => (T)Enum.Parse(typeof(T), value, true);

    /// <summary>The version as major.minor, the form definitions list their versions in.</summary>
    public static Version ToVersion(Version version) => new Version(version.Major, Math.Max(version.Minor, 0));

    /// <summary>The display name of an enum value (its Description, else its name).</summary>
    public static string uou<T>(T value) where T : struct
    {
        var member = typeof(T).GetField(value.ToString());
        var description = member == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(member, typeof(DescriptionAttribute));
        return description?.Description ?? value.ToString();
    }
}

/// <summary>Collection tests the client uses.</summary>
public static class CollectionHelper
{
    public static bool HasItems<T>(IEnumerable<T> items) => items != null && items.Any();

    public static bool HasAny<T>(IEnumerable<T> items) => items != null && items.Any();

    public static bool IsNotEmpty<T>(IEnumerable<T> items) => items != null && items.Any();

    /// <summary>The same test as HasItems, as the query filters call it.</summary>
    public static bool FillsNeeds<T>(this IEnumerable<T> items) => HasItems(items);

    public static T FirstOrNull<T>(System.Collections.IEnumerable items) where T : class => items?.OfType<T>().FirstOrDefault();
}

/// <summary>
/// Rules about master files and their cells the client applies; where the server has the same
/// rule (CommonHelper) the client uses it.
/// </summary>
public static class MasterFileRules
{
    public static readonly DateTime MinDate = CommonHelper.MinDate;

    /// <summary>The date format of the workbooks, as the user chose it (the server's GetConfigurationDateFormat).</summary>
    public static string jde() => AppSettings.GetInstance().DateFormat == CALVAREN.Common.DateFormat.MonthDayYear ? "MM'/'dd'/'yyyy" : "dd'/'MM'/'yyyy";

    /// <summary>The date format of the dates the service sends.</summary>
    public static string jdf() => STATIC.LANGUAGE_CULTURE_DATE_FORMAT;

    public static string GetDateTimeFormat() => jde();

    /// <summary>Forward slashes in written values need the .NET release the server checks for.</summary>
    public static bool SupportsForwardSlashInWriteValues(int netFrameworkReleaseKey) => CommonHelper.CheckForDotNetVersion(netFrameworkReleaseKey);

    public static string GetMasterFilenameString(string[] masterFileNames) => string.Join(", ", masterFileNames);

    public static string GetDisplayName(string[] masterFileNames) => string.Join(", ", masterFileNames);

    public static bool IsRegularMasterFile(string[] masterFileNames) => masterFileNames.All(n => !string.IsNullOrEmpty(n));

    /// <summary>The master files that take their attribute from the generate screen (the server's dynamic-attribute master files).</summary>
    public static bool MasterFileIsDependent(string masterFileName) => CommonHelper.IsDynamicAttributeMasterFile(masterFileName);

    public static bool TableExists(string[] masterFileNames) => true;

    public static bool IsTransaction(string masterFileName) => CommonHelper.IsTransactionMasterFile(masterFileName);

    public static bool IsAmendment(string masterFileName) => CommonHelper.IsAmendmentMasterFile(masterFileName);

    /// <summary>The master file whose repeated values are checked (the server's attribute master file).</summary>
    public static bool IsPayhead(string masterFileName) => CommonHelper.IsAttributeMasterFile(masterFileName);

    public static bool IsShareTableOrNotificationMasterFile(string masterFileName) => false;

    public static bool IsNoTransactionAttribute(string attribute, string value) => false;

    public static AccessFlags GetAccessFlags(string masterFileName)
    {
        var access = AttributeRegistry.GetUserAccessInformation().FirstOrDefault(a => a.MasterFileName == masterFileName);
        return access == null ? AccessFlags.None : access.AccessLevel;
    }

    /// <summary>The column letters of a 1-based column number (1 = A, 27 = AA).</summary>
    public static string GetColumnLetter(int column) => CommonHelper.GetColumnNameEquivalent(column);

    /// <summary>The column letters of a cell address ("AB12" gives "AB").</summary>
    public static string GetColumnOrdinalFromAddress(string address) => CommonHelper.GetColumnFromRange(address);

    /// <summary>Called before each retrieve; the rules keep no per-retrieve state.</summary>
    public static void Reset()
    {
    }
}

/// <summary>
/// A record's operation: a new record (Insert) or one the ERP has (Update). The client's code names each
/// of the two under several names (the reader sets Insert or Delete, the validations test Create or
/// Update, the access check dbCreate or dbChange), so the names are aliases of the two values, which
/// are also the values of the service's Operation.
/// </summary>
public enum OperationType
{
    Insert,
    Update,
    Add = Insert,
    Create = Insert,
    dbCreate = Insert,
    Delete = Update,
    dbChange = Update
}

public enum MandatoryMode
{
    Never,
    Always,
    InsertionOnly,
    StandardEntry,
    ReadOnly
}

public static class MandatoryModeExtensions
{
    public static bool IsMandatory(this MandatoryMode mode) => mode == MandatoryMode.Always || mode == MandatoryMode.InsertionOnly;
}

[Flags]
public enum AccessFlags
{
    None = 0,
    Read = 1,
    Create = 2,
    Update = 4,
    All = Read | Create | Update
}

public enum DatabaseProvider
{
    SqlServer,
    Oracle,
    NL,
    EN
}

public enum CalvarenFaultType
{
    CorruptedExcelControlSheet,
    InvalidControlSheetAttribute,
    InvalidControlSheetFile,
    InvalidMasterFileFormat,
    MasterFileDoesNotExits,
    MasterFileNameNotFound,
    NotLicensed,
    WrongMasterFile
}

/// <summary>An error the user can act on; flagged to show or hide its stack trace.</summary>
public class ExcelWriteException : Exception
{
    public ExcelWriteException(string message, bool showStackTrace) : base(message)
    {
        this.ShowStackTrace = showStackTrace;
    }

    public ExcelWriteException(CalvarenFaultType fault, bool showStackTrace) : this(fault.ToString(), showStackTrace)
    {
        this.Fault = fault;
    }

    public CalvarenFaultType? Fault { get; }

    public bool ShowStackTrace { get; }
}

/// <summary>A failure while loading the context from the service.</summary>
public sealed class ContextException : Exception
{
    public ContextException(string message, bool showStackTrace) : base(message)
    {
        this.ShowStackTrace = showStackTrace;
    }

    public bool ShowStackTrace { get; }
}

/// <summary>The workbook or CSV set a load reads, with its control values.</summary>
public sealed class ControlFileInfo
{
    public string FilePath { get; set; }

    public string MasterFileName { get; set; }

    public string AttributeId { get; set; }

    public string Attribute { get; set; }

    public string ControlSheetVersion { get; set; }

    public string DefinitionName() => this.MasterFileName;

    public string ExcelFile() => this.FilePath;

    /// <summary>The attribute the definition is built for.</summary>
    public string Version() => this.Attribute;
}

/// <summary>A user's access to one master file.</summary>
public sealed class UserAccessStructure
{
    public string MasterFileName { get; set; }

    public AccessFlags AccessLevel { get; set; }

    public string MenuId { get; set; }
}

/// <summary>A system parameter: its value and flag (the server's ParameterStructure).</summary>
public sealed class AutonumberOption
{
    public AutonumberOption(string value, string flag)
    {
        this.Value = value;
        this.Flag = flag;
    }

    public string Value { get; }

    public string Flag { get; }
}

/// <summary>
/// The result of saving one record: its errors and, for each key, the value in the file and the
/// value the ERP gave it (the server reports the same in SaveUpdateResult/MasterFileKeys).
/// </summary>
public sealed class KeyResult
{
    public List<string> Errors { get; } = new List<string>();

    public List<KeyPair> KeyFieldValue { get; } = new List<KeyPair>();

    public bool HasError() => this.Errors.Count > 0;

    public bool HasErrors() => this.HasError();

    /// <summary>The record's key changes (the updater reads their KeyFieldValue).</summary>
    public IEnumerable<KeyResult> GetKeyFieldValues() => new[] { this };
}

/// <summary>An old key value and the value the ERP gave it.</summary>
public sealed class KeyPair
{
    public string Key { get; set; }

    public string Value { get; set; }
}

/// <summary>An employment that overlaps another of the same resource and position.</summary>
public sealed class ErrorRecord
{
    public ErrorRecord(string id, string resource, string position, bool overlapsInFile)
    {
        this.Id = id;
        this.Resource = resource;
        this.Position = position;
        this.OverlapsInFile = overlapsInFile;
    }

    public string Id { get; }

    public string Resource { get; }

    public string Position { get; }

    /// <summary>True when it overlaps a record of the same file, false when one in the ERP.</summary>
    public bool OverlapsInFile { get; }

    public override string ToString() => string.Join(", ", "#ErrorRecord", this.Id, this.Resource, this.Position, this.OverlapsInFile);
}

public static class AttributeStructureExtensions
{
    /// <summary>Whether the card-info attribute is set up (has active values) for the reservation system.</summary>
    public static bool IsTravelFusion(this CALVAREN.Common.Context.Structure.AttributeStructure attribute) => attribute.ActiveValuesCount > 0;
}
