/*
 * Declares the client's component contracts: the connection to the service, the context handler,
 * definitions, readers, writers, the Excel updater and the data retriever. Each interface carries
 * the implementation's type name and assembly name in CALVARENComponent, and ServiceLocator
 * creates or resolves it from them. IConnection carries all server traffic: context data,
 * definitions, settings, licensing, queries and saving master files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;
using CALVAREN.Desktop.CALVARENServiceProxy;
using CALVAREN.Common.Context.Matrix;

// The client's component interfaces that no file declares; members as their callers use them,
// each bound to its implementation by name as the declared interfaces are.
namespace CALVAREN.Common.Interface
{
    [CALVARENComponent("CALVAREN.Connection.Implementation.Connection", "CALVAREN.Connection")]
    public interface IConnection
    {
        event EventHandler<ProgressEventArgs> ProgressEvt;
        /// <summary>
        /// CachedDictionary calls this once on its connection before the first fetch;
        /// DisposeContextService is the counterpart.
        /// </summary>
        void StartContextService();
        void DisposeContextService();
        void SetServiceInformation();
        IDictionary<string, List<ValueDescriptionStructure>> GetSystemValues();
        IDictionary<string, AutonumberOption> GetParameters();
        string GetCompanyLanguage();
        string GetSystemSetupCode();
        IDictionary<string, AssetAttributeStructure> GetAssetAttributes();
        DataSet GetAttributeValues(string attributeId, string dimValue, int fromRow, int toRow);
        /// <summary>
        /// Callers set exactly one argument: PersonnelEmploymentDictionary passes either a resource
        /// id with a null sequence ref or the reverse.
        /// </summary>
        List<PersonnelEmploymentStructure> GetPersonnelEmploymentValues(string resourceId, string sequenceRef);
        DocArchiveValueStructure GetDocArchiveStructure(string docType);
        List<AssetGroupStructure> GetAssetGroupsDefinitions();
        List<UserAccessStructure> GetUserAccessDefinitions();
        IDictionary<string, AttributeStructure> GetAttributeDefinitions();
        IDictionary<string, FlexiGroupContextStructure> GetFlexiFieldDefinitions();
        Tuple<string, string, string> GetAlternativeClientDefinitions();
        IDictionary<string, List<AccountRuleStructure>> GetAccountRuleDefinitions();
        void SetLicenseInformation();
        bool ValidateLicense(string key);
        DataSet RetrieveData(MainSelect mainSelect, List<ChildSelect> childSelects);
        DataSet GetDataSet(string query);
        /// <summary>
        /// The order column defaults to empty, so callers that leave it out pass an empty string,
        /// not null.
        /// </summary>
        IEnumerable<ValueDescriptionStructure> GetDefinitionValues(string tableName, string valueColumn, string descriptionColumn, string filter, string orderColumn = "");
        IEnumerable<ValueDescriptionStructure> GetDataListValues(string assembly, string type, string arguments, string dbField, string tableName);
        /// <summary>
        /// MatrixValueDictionary fetches each account-rule matrix through this the first time its
        /// id is looked up.
        /// </summary>
        MatrixStructure GetMatrixDefinition(int matrixId);
        SettingStructure GetSetting();
        void SaveSettings(SettingStructure settings);
        /// <summary>
        /// Takes a whole SQL statement; DefinitionXmlProvider selects columns aliased Value and
        /// Description and reads the first result's Code as the template XML.
        /// </summary>
        IEnumerable<ValueDescriptionStructure> GetDefinitionValues(string query);
        /// <summary>
        /// Saving is asynchronous and gives back one KeyResult list, which IExcelUpdater takes to
        /// write ids back into the source file.
        /// </summary>
        Task<List<KeyResult>> SaveUpdate(IEnumerable<IMasterFile> masterFiles);
    }

    [CALVARENComponent("CALVAREN.Common.Implementation.ContextHandler", "CALVAREN.Common")]
    public interface IContextHandler
    {
        event EventHandler<ProgressEventArgs> ProgressEvt;
        void CleanContext();
        /// <summary>
        /// The progress bar is shown unless the caller passes false.
        /// </summary>
        Task RefreshContext(bool showProgressBar = true);
        void RefreshContext_TopGen(bool save = false);
    }

    [CALVARENComponent("CALVAREN.Definition.Implementation.Definition", "CALVAREN.Definition")]
    public interface IDefinition
    {
        /// <summary>
        /// A null or empty attribute lets the implementation take the attribute from the master
        /// file's AttributeId; a name missing from MasterFiles.Xml gives null.
        /// </summary>
        IMasterFile GetMasterFileDefinition(string masterFileName, string attribute);
        ICombinedMasterFile GetCombinedMasterFileDefinition(string combinedMasterFileName);
        /// <summary>
        /// The implementation answers false rather than throwing when the definition files cannot
        /// be read.
        /// </summary>
        bool MasterFileExists(string masterFileName);
    }

    [CALVARENComponent("CALVAREN.Writer.Implementation.ExcelUpdater", "CALVAREN.Writer")]
    public interface IExcelUpdater : IDisposable
    {
        Task UpdateMasterFileIds(IMasterFile definition, List<KeyResult> result, string path);
        /// <summary>
        /// The overload with a combined definition updates one member master file of that combined
        /// file.
        /// </summary>
        Task UpdateMasterFileIds(ICombinedMasterFile combinedDefinition, IMasterFile definition, List<KeyResult> result, string path);
    }

    [CALVARENComponent("CALVAREN.Reader.Implementation.CsvReader", "CALVAREN.Reader")]
    public interface ICsvReader : IReader
    {
    }

    [CALVARENComponent("CALVAREN.Reader.Implementation.ExcelReader", "CALVAREN.Reader")]
    public interface IExcelReader : IReader
    {
    }

    [CALVARENComponent("CALVAREN.Writer.Implementation.CsvWriter", "CALVAREN.Writer")]
    public interface ICsvWriter
    {
        Task Write(IUiMasterFile uiMasterFile, IMasterFile masterFile, string path);
    }

    [CALVARENComponent("CALVAREN.Definition.Implementation.MasterFileRetriever", "CALVAREN.Definition")]
    public interface IDataRetriever
    {
        /// <summary>
        /// The attribute parameter narrows the retrieval to one attribute's master files.
        /// </summary>
        IEnumerable<IMasterFile> RetrieveData(IUiMasterFile uiMasterFile, Filter[] filters, string attribute);
    }
}

namespace CALVAREN.Common.Interface.Structures
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Field", "CALVAREN.Internal")]
    public interface IField : IFieldBase
    {
    }
}
