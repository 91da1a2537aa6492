/*
 * Holds the client's context in static fields that live for the whole process. Each setter changes
 * a collection's contents rather than replacing the instance: dictionaries are cleared and
 * refilled by CopyInto, and lists are cleared and then extended. A reference a caller took earlier
 * therefore sees the data of the latest refresh. Many getters and properties are aliases that
 * return the very same field, so a change through one is visible through all of them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.Context.Structure;

/// <summary>
/// The client's context: what the context handler loads from the service (versions, system
/// values, parameters, attribute, asset, flexi-group, account-rule and user-access definitions)
/// and a few switches. The server keeps the same role in CalvarenContext, over the ERP's own
/// types; the client reads its own copy. Callers reach the attribute definitions under several
/// names, all the same dictionary keyed by attribute.
/// </summary>
public static class AttributeRegistry
{
    /// <summary>
    /// The dictionary returned by every attribute alias; SetAttributeStructureRange refills it in
    /// place.
    /// </summary>
    private static readonly Dictionary<string, AttributeStructure> attributes = new Dictionary<string, AttributeStructure>();
    private static readonly Dictionary<string, List<ValueDescriptionStructure>> systemValues = new Dictionary<string, List<ValueDescriptionStructure>>();
    /// <summary>
    /// Each parameter is a value and flag pair.
    /// </summary>
    private static readonly Dictionary<string, AutonumberOption> parameters = new Dictionary<string, AutonumberOption>();
    private static readonly Dictionary<string, FlexiGroupContextStructure> flexiGroups = new Dictionary<string, FlexiGroupContextStructure>();
    private static readonly Dictionary<string, AssetAttributeStructure> assetAttributes = new Dictionary<string, AssetAttributeStructure>();
    /// <summary>
    /// Refilled in place by SetAssetGroupStructureRange, and returned by both jsm and
    /// GetAssetGroups.
    /// </summary>
    private static readonly List<AssetGroupStructure> assetGroups = new List<AssetGroupStructure>();
    private static readonly Dictionary<string, List<AccountRuleStructure>> accountRules = new Dictionary<string, List<AccountRuleStructure>>();
    private static readonly List<UserAccessStructure> userAccess = new List<UserAccessStructure>();
    private static readonly Dictionary<string, string> tableReferences = new Dictionary<string, string>();
    private static readonly Dictionary<string, string> itemIds = new Dictionary<string, string>();
    /// <summary>
    /// This class has no setters for these five collections; callers fill them through the instance
    /// that the getter returns.
    /// </summary>
    private static readonly MatrixValueDictionary matrices = new MatrixValueDictionary();
    private static readonly Dictionary<string, bool> idChecks = new Dictionary<string, bool>();
    private static readonly DocArchiveDefinitionDictionary docArchives = new DocArchiveDefinitionDictionary();
    private static readonly AttributeValueDictionary attributeValues = new AttributeValueDictionary();
    private static readonly PersonnelEmploymentDictionary personnelEmployments = new PersonnelEmploymentDictionary();

    /// <summary>
    /// new Version() is 0.0, so any version comparison made before the context handler sets these
    /// sees 0.0.
    /// </summary>
    private static Version agressoVersion = new Version();
    private static Version serviceVersion = new Version();
    private static Version mllVersion = new Version();
    private static Version serviceMinimumRequired = new Version();
    private static int netFrameworkVersionKeyValue;
    private static DatabaseProvider databaseProvider;
    private static string systemSetupCode;
    /// <summary>
    /// Null until set; DefaultLanguage matches NL in any case ("nl" gives NL) and treats null or
    /// any other value as EN.
    /// </summary>
    private static string companyLanguage;
    private static bool readingCsv;
    private static bool encryptWithAes;
    private static bool useTopGenRefresh;

    public static bool LicenseValidated { get; set; }

    public static bool IsFolderMapping { get; set; }

    public static bool TryConvertSpacesBetweenSentences { get; set; }

    /// <summary>The company language, as the definition reader chooses its texts.</summary>
    public static DatabaseProvider DefaultLanguage =>
        string.Equals(companyLanguage, "NL", StringComparison.OrdinalIgnoreCase) ? DatabaseProvider.NL : DatabaseProvider.EN;

    /// <summary>
    /// Six properties and four methods return this same attributes dictionary.
    /// </summary>
    public static Dictionary<string, AttributeStructure> Attributes => attributes;

    public static Dictionary<string, AttributeStructure> AttributesByName => attributes;

    public static Dictionary<string, AttributeStructure> AttributeInfos => attributes;

    public static Dictionary<string, AttributeStructure> AttributeDictionary => attributes;

    public static Dictionary<string, AttributeStructure> AttributedMasterFiles => attributes;

    public static Dictionary<string, AttributeStructure> MasterFiles => attributes;

    public static Dictionary<string, List<ValueDescriptionStructure>> SystemValues => systemValues;

    public static Dictionary<string, AttributeStructure> GetAttributes() => attributes;

    public static Dictionary<string, AttributeStructure> GetAllAttributes() => attributes;

    public static Dictionary<string, AttributeStructure> GetMasterFileDefinitions() => attributes;

    public static Dictionary<string, AttributeStructure> GetMasterFileStructures() => attributes;

    public static Dictionary<string, List<ValueDescriptionStructure>> GetSystemValues() => systemValues;

    public static Dictionary<string, AutonumberOption> GetParameters() => parameters;

    /// <summary>
    /// Returns the same parameters dictionary as GetParameters.
    /// </summary>
    public static Dictionary<string, AutonumberOption> jry() => parameters;

    public static Dictionary<string, FlexiGroupContextStructure> GetFlexiGroups() => flexiGroups;

    /// <summary>
    /// GetFlexiGroups, GetFlexiFields and GetFlexiGroupDefinition all return the one flexiGroups
    /// dictionary.
    /// </summary>
    public static Dictionary<string, FlexiGroupContextStructure> GetFlexiFields() => flexiGroups;

    public static Dictionary<string, FlexiGroupContextStructure> GetFlexiGroupDefinition() => flexiGroups;

    public static Dictionary<string, AssetAttributeStructure> GetAssetAttributes() => assetAttributes;

    /// <summary>
    /// Returns the same list as GetAssetGroups.
    /// </summary>
    public static List<AssetGroupStructure> jsm() => assetGroups;

    public static List<AssetGroupStructure> GetAssetGroups() => assetGroups;

    public static Dictionary<string, List<AccountRuleStructure>> GetAccountRules() => accountRules;

    public static List<UserAccessStructure> GetUserAccessInformation() => userAccess;

    public static Dictionary<string, string> GetTableReferences() => tableReferences;

    public static Dictionary<string, string> GetItemIds() => itemIds;

    /// <summary>
    /// Returns the live instance; changes a caller makes are seen by every other caller.
    /// </summary>
    public static MatrixValueDictionary GetMatrices() => matrices;

    public static Dictionary<string, bool> GetIdChecks() => idChecks;

    public static DocArchiveDefinitionDictionary GetDocArchives() => docArchives;

    /// <summary>The attribute values read so far, by attribute and value (all values with a null value).</summary>
    public static AttributeValueDictionary GetAttributeValues() => attributeValues;

    public static PersonnelEmploymentDictionary GetPersonnelEmployments() => personnelEmployments;

    public static PersonnelEmploymentDictionary jsg() => personnelEmployments;

    /// <summary>
    /// Each dictionary setter goes through CopyInto, so a null argument leaves the target empty
    /// rather than throwing.
    /// </summary>
    public static void SetSystemValues(IDictionary<string, List<ValueDescriptionStructure>> values) => CopyInto(systemValues, values);

    public static void SetParameters(IDictionary<string, AutonumberOption> values) => CopyInto(parameters, values);

    public static void SetAttributeStructureRange(IDictionary<string, AttributeStructure> values) => CopyInto(attributes, values);

    public static void SetFlexiGroupContextStructureRange(IDictionary<string, FlexiGroupContextStructure> values) => CopyInto(flexiGroups, values);

    public static void SetAssetAttributeStructureRange(IDictionary<string, AssetAttributeStructure> values) => CopyInto(assetAttributes, values);

    public static void SetAccountRuleStructureRange(IDictionary<string, List<AccountRuleStructure>> values) => CopyInto(accountRules, values);

    /// <summary>
    /// Unlike the dictionary setters, this does not accept null: AddRange throws
    /// ArgumentNullException, and by then the list has already been cleared.
    /// </summary>
    public static void SetAssetGroupStructureRange(IEnumerable<AssetGroupStructure> values)
    {
        assetGroups.Clear();
        assetGroups.AddRange(values);
    }

    /// <summary>
    /// MasterFileRules.GetAccessFlags takes the first entry here whose master file name matches,
    /// and returns AccessFlags.None when none matches.
    /// </summary>
    public static void SetUserAccessStructureRange(IEnumerable<UserAccessStructure> values)
    {
        userAccess.Clear();
        userAccess.AddRange(values);
    }

    public static void SetSystemSetupCode(string value) => systemSetupCode = value;

    public static string GetSystemSetupCode() => systemSetupCode;

    public static void SetCompanyLanguage(string value) => companyLanguage = value;

    public static void SetNetFrameworkVersionKeyValue(int value) => netFrameworkVersionKeyValue = value;

    public static int GetNetFrameworkVersionKeyValue() => netFrameworkVersionKeyValue;

    public static void SetAgressoVersion(Version value) => agressoVersion = value;

    public static Version GetAgressoVersion() => agressoVersion;

    /// <summary>
    /// GetAgressoVersion, GetAgressoInstalledVersion and GetCurrentVersion all return the value
    /// that SetAgressoVersion stores.
    /// </summary>
    public static Version GetAgressoInstalledVersion() => agressoVersion;

    public static Version GetCurrentVersion() => agressoVersion;

    public static void SetServiceVersion(Version value) => serviceVersion = value;

    public static Version GetServiceVersion() => serviceVersion;

    public static void SetMllVersion(Version value) => mllVersion = value;

    public static Version GetMllVersion() => mllVersion;

    public static void SetServiceMinimumRequired(Version value) => serviceMinimumRequired = value;

    public static Version GetServiceMinimumRequired() => serviceMinimumRequired;

    public static void SetDataBaseProvider(DatabaseProvider value) => databaseProvider = value;

    /// <summary>
    /// Returns the provider SetDataBaseProvider stored; before that call it is SqlServer, the
    /// enum's zero value.
    /// </summary>
    public static DatabaseProvider jrm() => databaseProvider;

    /// <summary>The client's own version, written into templates and compared when they load.</summary>
    public static Version GetVersionNumber() => Assembly.GetExecutingAssembly().GetName().Version;

    /// <summary>
    /// A plain flag that SetReadingCsv sets and IsReadingCsv returns; this class attaches no other
    /// behaviour to it.
    /// </summary>
    public static void SetReadingCsv(bool value) => readingCsv = value;

    public static bool IsReadingCsv() => readingCsv;

    /// <summary>
    /// Only records the choice; the code that reads IsEncryptMethodAES decides how to encrypt.
    /// </summary>
    public static void ChangeEncryptMethodToAES(bool value) => encryptWithAes = value;

    public static bool IsEncryptMethodAES() => encryptWithAes;

    public static bool UseTopGenRefresh() => useTopGenRefresh;

    /// <summary>
    /// Clearing first means keys absent from the new values do not survive; for example, a target
    /// holding A and B given B and C ends with just B and C, still in the same instance.
    /// </summary>
    private static void CopyInto<TKey, TValue>(IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> values)
    {
        target.Clear();
        if (values == null)
        {
            return;
        }

        foreach (var pair in values)
        {
            target[pair.Key] = pair.Value;
        }
    }
}
