using Agresso.Data;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Account;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Types;
using CALVAREN.Service.Base.Types.OtherStructures;
using CALVAREN.Service.Retrieve;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CALVAREN.Service
{
    public partial class CALVARENService
    {
        private readonly Lazy<AttributeCatalog> _queryService;
        private readonly Lazy<RetrieveService> _retrieveService;

        public CALVARENService()
        {
            _queryService = new Lazy<AttributeCatalog>(() => new AttributeCatalog());
            _retrieveService = new Lazy<RetrieveService>(() => new RetrieveService());
        }
        internal AttributeCatalog QueryService => _queryService.Value;
        internal RetrieveService RetrieveService => _retrieveService.Value;

        private IAccessRights _accessRights;
        private IAccessRights AccessRights
        {
            get
            {
                if (ValueUtil.IsNull(_accessRights))
                {
                    _accessRights = ObjectFactory.CreateInstance<IAccessRights>();
                }
                return _accessRights;
            }
        }
        public DataSet GetDataSet(string sql)
        {
            return QueryService.RunQuery(sql);
        }

        public Dictionary<string, List<ValueDescriptionStructure>> GetSystemListValues()
        {
            return QueryService.GetValueLists();
        }

        public IDictionary<string, AssetAttributeStructure> GetAssetAttributeIds(string client)
        {
            return QueryService.GetAssetAttributes(client);
        }
        public IDictionary<string, ParameterStructure> GetParameters(string client)
        {
            return QueryService.GetParameters(client.ToUpper());
        }

        public TitleResponse GetTitles()
        {
            return QueryService.GetTitles();
        }
        public DocArchiveValueStructure GetDocArchiveDefinition(string client, string docType)
        {
            return QueryService.GetDocArchiveValues(client, docType);
        }

        public string GetSystemSetupCode(string client)
        {
            return QueryService.GetSystemSetupCode(client.ToUpper());
        }
        public string GetCompanyLanguage(string client)
        {
            return QueryService.GetClientLanguage(client.ToUpper());
        }

        public List<ValueDescriptionStructure> ExecuteValueDescriptionQuery(string valueColumn, string descriptionColumn,
            string tableName, string filter, string orderColumn)
        {
            return QueryService.GetValueDescriptions(valueColumn, descriptionColumn, tableName, filter, orderColumn);
        }

        public List<ValueDescriptionStructure> ExecuteRawQuery(string query)
        {
            return QueryService.GetValueDescriptionsByQuery(query);
        }

        public (string dropTable, string createTable) GetAttributeValuesTempTable(TempTableContext htScope,
            string attributeId)
        {
            return QueryService.CreateTempTables(htScope, attributeId);
        }

        public List<PersonnelEmploymentStructure> GetPersonnelEmploymentValues(string client,
            string resourceId, string sequenceRef)
        {
            return QueryService.GetPersonnelEmployments(client, resourceId, sequenceRef);
        }

        public AlternativeClientsDefinition GetAlternativeClientsTable(string client)
        {
            return QueryService.GetAlternativeClients(client);
        }

        public IDictionary<string, FlexiGroupContextStructure> GetFlexiFieldDefinitions(string client)
        {
            return QueryService.GetFlexiGroups(client.ToUpper());
        }

        public IDictionary<string, List<AccountRuleStructure>> GetAccountRulesDefinitions(string client)
        {
            return QueryService.GetAccountRules(client.ToUpper());
        }

        public MatrixStructure GetMatrixDefinition(string client, int matrixId)
        {
            return QueryService.GetMatrix(client.ToUpper(), matrixId);
        }
        public List<AssetGroupStructure> GetAssetGroupDefinitions(string client)
        {
            return QueryService.GetAssetGroups(client.ToUpper());
        }

        public IDictionary<string, AttributeStructure> GetAttributeDefinitions(string client)
        {
            return QueryService.GetAttributes(client.ToUpper());
        }

        public SettingStructure GetSetting()
        {
            return QueryService.GetSettings();
        }

        public void SaveSettings(SettingStructure settings, List<BatchSizeSettingStructure> batchSizes)
        {
            QueryService.SaveSettings(settings, batchSizes);
        }

        public DataSet RetrieveData(MainSelect mainSelect, List<ChildSelect> childSelects)
        {
            return RetrieveService.RetrieveFilteredDataSet(mainSelect, childSelects);
        }

        public List<ValueDescriptionStructure> GetDataListValues(string assembly, string type, string arguments,
            string fieldName, string tableName, string client)
        {
            using (var dataTable = new DataTable("datalist"))
            {
                var dataSet = new DataSet();
                dataSet.Tables.Add(dataTable);
                dataSet.Tables[0].Columns.Add("value");
                dataSet.Tables[0].Columns.Add("description");
                var context = new DataListContext((ClientContext)client, fieldName, tableName);

                return new ListServiceDescriptor(type, assembly, string.Empty, arguments).Service.GetList(context, BatchOffset.AllRows).Select(x =>
                    new ValueDescriptionStructure() { Description = x.Description, Value = x.Value.ToString() }).ToList();
            }
        }

        public SystemInformation GetSystemInformation()
        {
            return new SystemInformation()
            {
                InstalledAgressoVersion = Helper.GetInstalledAgressoVersion(),
                DataBaseProvider = (int)DatabaseContext.Current.Info.Provider
            };
        }

    }
}
