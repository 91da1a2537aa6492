/*
 * Turns string ids and property names into display strings without a lookup table. A numeric id
 * becomes "#" followed by its invariant-culture digits. Each named property becomes "#" followed
 * by its own name, taken through nameof. Get, GetString and hjs give identical results for the
 * same id, so callers may use any of them.
 */
using System.Globalization;

/// <summary>
/// The client's hidden string table. Its data is not part of the source, so every string is a
/// placeholder made from its id (or its name); nothing is decoded and no text is held here.
/// </summary>
public static class ResourceStrings
{
    /// <summary>
    /// Every id gives a string and none throws; for example, 42 gives "#42".
    /// </summary>
    public static string Get(int id)
    {
        // The invariant culture keeps the digits and the minus sign independent of the user's
        // regional settings, so -5 always gives "#-5".
        return "#" + id.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Delegates to Get, so both always agree.
    /// </summary>
    public static string GetString(int id)
    {
        return Get(id);
    }

    /// <summary>
    /// Also delegates to Get; hjs(7) and Get(7) both give "#7".
    /// </summary>
    public static string hjs(int id)
    {
        return Get(id);
    }

    /// <summary>
    /// Shared by every named property below; it adds only the "#" prefix and leaves the name
    /// unchanged.
    /// </summary>
    private static string Named(string name)
    {
        // For the name "Parameters" this gives "#Parameters".
        return "#" + name;
    }

    /// <summary>
    /// Because nameof is checked at compile time, renaming a property also changes the string it
    /// returns. A caller that compares against the old literal text would then stop matching.
    /// </summary>
    public static string ConnectionExceptionMessage => Named(nameof(ConnectionExceptionMessage));
    public static string ServiceInformation => Named(nameof(ServiceInformation));
    public static string ForDatabaseVersions => Named(nameof(ForDatabaseVersions));
    public static string ContinueExecution => Named(nameof(ContinueExecution));
    public static string ContextHandlerPresentationVersion => Named(nameof(ContextHandlerPresentationVersion));
    public static string ConnectionInstanceNotCreatedMessage => Named(nameof(ConnectionInstanceNotCreatedMessage));
    public static string UserAccessDefinitions => Named(nameof(UserAccessDefinitions));
    public static string SystemValuesFetchMessage => Named(nameof(SystemValuesFetchMessage));
    public static string SystemValues => Named(nameof(SystemValues));
    public static string SystemSetupCode => Named(nameof(SystemSetupCode));
    public static string SharedResourceNotSaved => Named(nameof(SharedResourceNotSaved));
    public static string SharedResourceNotRetrieved => Named(nameof(SharedResourceNotRetrieved));
    public static string ServiceMllVersion => Named(nameof(ServiceMllVersion));
    public static string ServiceMinimumVersionRequired => Named(nameof(ServiceMinimumVersionRequired));
    public static string ServiceIncompatibilityRecommendation => Named(nameof(ServiceIncompatibilityRecommendation));
    /// <summary>
    /// Each property builds a new string on every read; nothing is cached.
    /// </summary>
    public static string Parameters => Named(nameof(Parameters));
    public static string MatrixValues => Named(nameof(MatrixValues));
    public static string LicenceProgressDescriptionOne => Named(nameof(LicenceProgressDescriptionOne));
    public static string GeneratingContextMessage => Named(nameof(GeneratingContextMessage));
    public static string ForwardSlashRecommendation => Named(nameof(ForwardSlashRecommendation));
    public static string ForwardSlashMessage => Named(nameof(ForwardSlashMessage));
    public static string FlexigroupDefinitions => Named(nameof(FlexigroupDefinitions));
    public static string ContinueExecutionAgressoVersion => Named(nameof(ContinueExecutionAgressoVersion));
    public static string ContextHandlerSystemInfoMessage => Named(nameof(ContextHandlerSystemInfoMessage));
    public static string ContextHandlerMllVersion => Named(nameof(ContextHandlerMllVersion));
    public static string ContextHandlerMinimumVersionRequired => Named(nameof(ContextHandlerMinimumVersionRequired));
    public static string ConnectionValidateLicenceKey => Named(nameof(ConnectionValidateLicenceKey));
    public static string ConnectionUserAccessRetrieve => Named(nameof(ConnectionUserAccessRetrieve));
    public static string ConnectionSystemSetupCode => Named(nameof(ConnectionSystemSetupCode));
    public static string ConnectionSaveUpdate => Named(nameof(ConnectionSaveUpdate));
    public static string ConnectionRetrieveData => Named(nameof(ConnectionRetrieveData));
    public static string ConnectionPersonnelResourceId => Named(nameof(ConnectionPersonnelResourceId));
    public static string ConnectionPersonnelEmployment => Named(nameof(ConnectionPersonnelEmployment));
    public static string ConnectionParameterRetrieve => Named(nameof(ConnectionParameterRetrieve));
    public static string ConnectionLicenceCheck => Named(nameof(ConnectionLicenceCheck));
    public static string ConnectionFlexiGroupDefinition => Named(nameof(ConnectionFlexiGroupDefinition));
    /// <summary>
    /// The returned text is the member's name exactly as spelled, so "#ConnectionFaileException" is
    /// what callers receive.
    /// </summary>
    public static string ConnectionFaileException => Named(nameof(ConnectionFaileException));
    public static string ConnectionDocArchiveRetrieveError => Named(nameof(ConnectionDocArchiveRetrieveError));
    public static string ConnectionDefaultValuesRetrieveQuery => Named(nameof(ConnectionDefaultValuesRetrieveQuery));
    public static string ConnectionDefaultValuesRetrieve => Named(nameof(ConnectionDefaultValuesRetrieve));
    public static string ConnectionDataListValuesRetrieve => Named(nameof(ConnectionDataListValuesRetrieve));
    public static string ConnectionDataFetchException => Named(nameof(ConnectionDataFetchException));
    public static string ConnectionCompanyLanguageRetrieve => Named(nameof(ConnectionCompanyLanguageRetrieve));
    public static string ConnectionAttributeValuesRetrieve => Named(nameof(ConnectionAttributeValuesRetrieve));
    public static string ConnectionAttributeDefinitionsRetrieve => Named(nameof(ConnectionAttributeDefinitionsRetrieve));
    public static string ConnectionAssetGroupsRetrieve => Named(nameof(ConnectionAssetGroupsRetrieve));
    public static string ConnectionAssetAttributes => Named(nameof(ConnectionAssetAttributes));
    public static string ConnectionAlternativeClients => Named(nameof(ConnectionAlternativeClients));
    public static string ConnectionAccountRulesRetrieve => Named(nameof(ConnectionAccountRulesRetrieve));
    public static string CompatibleWithAgressoVersion => Named(nameof(CompatibleWithAgressoVersion));
    public static string CompanyLanguage => Named(nameof(CompanyLanguage));
    public static string AttributeDefinitions => Named(nameof(AttributeDefinitions));
    public static string AssetGroupProgressDescription => Named(nameof(AssetGroupProgressDescription));
    public static string AssetAttributes => Named(nameof(AssetAttributes));
    public static string AlternativeClientCodes => Named(nameof(AlternativeClientCodes));
    public static string AgrMasterFilesAgressoVersionTwo => Named(nameof(AgrMasterFilesAgressoVersionTwo));
    /// <summary>
    /// The same pattern holds for every property down to this one: "#AccountRuleDefinitions".
    /// </summary>
    public static string AccountRuleDefinitions => Named(nameof(AccountRuleDefinitions));
}
