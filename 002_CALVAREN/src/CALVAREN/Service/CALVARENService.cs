/*
 * Gives callers a single entry point to the catalog, the data-retrieval and the save/update layers
 * of the integration. Read-only lookups go straight through to an AttributeCatalog, and filtered
 * data reads go to a RetrieveService. The constructor only registers factories for both, so each
 * is built on first use and then reused by that instance. A save copies the given master files
 * into a new CalvarenServiceContext and picks one Agresso service by the first file's name. Errors
 * from that service are caught and returned with the messages and saved ids, rather than thrown.
 */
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
    /// <summary>
    /// Each instance holds its own lazy catalog and retrieve service, so separate instances do not
    /// share them, while calls on one instance reuse the same two objects once built.
    /// </summary>
    public class CALVARENService
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default mode builds the value once, even when several threads
        /// read it at the same time. The catalog therefore exists only after the first call that
        /// goes through QueryService.
        /// </summary>
        private readonly Lazy<AttributeCatalog> _queryService;
        private readonly Lazy<RetrieveService> _retrieveService;

        /// <summary>
        /// Only the factory delegates are stored here; neither AttributeCatalog nor RetrieveService
        /// is built until its property is first read.
        /// </summary>
        public CALVARENService()
        {
            _queryService = new Lazy<AttributeCatalog>(() => new AttributeCatalog());
            _retrieveService = new Lazy<RetrieveService>(() => new RetrieveService());
        }
        /// <summary>
        /// Only the first master file's name chooses the service, and that service gets the whole
        /// context, including any further files in it. If MasterFiles is empty, First() throws
        /// InvalidOperationException, which CallMasterFileService catches and records as an error.
        /// The names are matched with exact, case-sensitive string comparison, so "supplier" falls
        /// to the default branch.
        /// </summary>
        private void CallAgressoServiceSaveUpdate(CalvarenServiceContext ctx)
        {
            var masterfileName = ctx.MasterFiles.First().MasterFileName;
            switch (masterfileName)
            {
                case "Supplier":
                    new AgressoServices.Supplier.SupplierService(ctx).SaveUpdate();
                    break;
                case "Customer":
                    new AgressoServices.Customer.CustomerService(ctx).SaveUpdate();
                    break;
                case "Asset":
                    new AgressoServices.Asset.AssetService(ctx).SaveUpdate();
                    break;
                case "Product":
                    new AgressoServices.Product.ProductService(ctx).SaveUpdate();
                    break;
                case "Account":
                    new AgressoServices.Account.AccountService(ctx).SaveUpdate();
                    break;
                case "Project":
                    new AgressoServices.Project.ProjectService(ctx).SaveUpdate();
                    break;
                case "CourseEvent":
                    new AgressoServices.CourseEvent.CourseEventService(ctx).SaveUpdate();
                    break;
                case "ExchangeRate":
                    new AgressoServices.ExchangeRate.ExchangeRateService(ctx).SaveUpdate();
                    break;
                case "Balance":
                    new AgressoServices.Balance.BalanceService(ctx).SaveUpdate();
                    break;
                // Both reference kinds share one handler, so a batch whose first file is either
                // name goes to BalanceRateValueService.
                case "BalanceValueReference":
                case "RateValueReference":
                    new AgressoServices.BalanceRateValue.BalanceRateValueService(ctx).SaveUpdate();
                    break;
                case "Rate":
                    new AgressoServices.Rate.RateService(ctx).SaveUpdate();
                    break;
                case "Personnel":
                    new AgressoServices.Personnel.PersonnelService(ctx).SaveUpdate();
                    break;
                case "PersonnelEmployment":
                    new AgressoServices.PersonnelEmployment.PersonnelEmploymentService(ctx).SaveUpdate();
                    break;
                case "PersonnelWorkSchedule":
                    new AgressoServices.PersonnelWorkSchedule.PersonnelWorkScheduleService(ctx).SaveUpdate();
                    break;
                case "Role":
                    new AgressoServices.Roles.RoleService(ctx).SaveUpdate();
                    break;
                case "User":
                    new AgressoServices.User.UserService(ctx).SaveUpdate();
                    break;
                case "Requisition":
                    new AgressoServices.Requisition.RequisitionService(ctx).SaveUpdate();
                    break;
                // HourlyCost is handled by a service that sits in the PaymentDispatch namespace,
                // next to the PaymentDispatch case below.
                case "HourlyCost":
                    new AgressoServices.PaymentDispatch.HourlyCostService(ctx).SaveUpdate();
                    break;
                case "CustomerFactor":
                    new AgressoServices.CustomerFactor.CustomerFactorService(ctx).SaveUpdate();
                    break;
                case "SupplierFactor":
                    new AgressoServices.SupplierFactor.SupplierFactorService(ctx).SaveUpdate();
                    break;
                case "PersonnelCostDistribution":
                    new AgressoServices.PersonnelCostDistribution.PersonnelCostDistributionService(ctx).SaveUpdate();
                    break;
                case "CustomerGroup":
                    new AgressoServices.CustomerGroup.CustomerGroupService(ctx).SaveUpdate();
                    break;
                case "SupplierGroup":
                    new AgressoServices.SupplierGroup.SupplierGroupService(ctx).SaveUpdate();
                    break;
                case "PositionCode":
                    new AgressoServices.PositionCode.PositionCodeService(ctx).SaveUpdate();
                    break;
                case "TrainingNeed":
                    new AgressoServices.TrainingNeed.TrainingNeedService(ctx).SaveUpdate();
                    break;
                case "Position":
                    new AgressoServices.Position.PositionService(ctx).SaveUpdate();
                    break;
                case "PurchaseOrder":
                    new AgressoServices.PurchaseOrder.PurchaseOrderService(ctx).SaveUpdate();
                    break;
                case "GoodsReceived":
                    new AgressoServices.GoodsReceived.GoodsReceivedService(ctx).SaveUpdate();
                    break;
                case "SalesOrder":
                    new AgressoServices.SalesOrder.SalesOrderService(ctx).SaveUpdate();
                    break;
                case "PaymentDispatch":
                    new AgressoServices.PaymentDispatch.PaymentDispatchService(ctx).SaveUpdate();
                    break;
                case "WorkOrder":
                    new AgressoServices.WorkOrder.WorkOrderService(ctx).SaveUpdate();
                    break;
                // All three posting kinds go to one PostingService. Any difference between them
                // has to come from the master files in the context, since this switch passes
                // nothing else.
                case "PostingAr":
                case "PostingAp":
                case "PostingGl":
                    new AgressoServices.Posting.PostingService(ctx).SaveUpdate();
                    break;
                case "PaymentAndDeduction":
                    new AgressoServices.PaymentAndDeduction.PaymentAndDeductionService(ctx).SaveUpdate();
                    break;
                case "Attribute":
                    new AgressoServices.Attribute.AttributeService(ctx).SaveUpdate();
                    break;
                case "PurchaseOrderAmendment":
                    new AgressoServices.PurchaseOrderAmendment.PurchaseOrderAmendmentService(ctx).SaveUpdate();
                    break;
                case "PayScale":
                    new AgressoServices.PayScale.PayScaleService(ctx).SaveUpdate();
                    break;
                case "WorkSchedule":
                    new AgressoServices.WorkSchedule.WorkScheduleService(ctx).SaveUpdate();
                    break;
                case "Course":
                    new AgressoServices.Course.CourseService(ctx).SaveUpdate();
                    break;
                case "TransactionDocumentArchive":
                    new AgressoServices.TransactionDocumentArchive.TransactionDocumentArchiveService(ctx).SaveUpdate();
                    break;
                case "PersonnelRate":
                    new AgressoServices.PersonnelRate.PersonnelRateService(ctx).SaveUpdate();
                    break;
                case "Applicant":
                    new AgressoServices.Applicant.ApplicantService(ctx).SaveUpdate();
                    break;
                case "StockEntry":
                    new AgressoServices.StockEntry.StockEntryService(ctx).SaveUpdate();
                    break;
                case "StockWithdrawal":
                    new AgressoServices.StockWithdrawal.StockWithdrawalService(ctx).SaveUpdate();
                    break;
                // An unknown name does not throw. The error is added to the context and the caller
                // sees it in SaveUpdateResult.Errors, with nothing saved.
                default:
                    ctx.AddError(new Exception("Invalid MasterFile"));
                    break;
            }
        }
        /// <summary>
        /// Reading either property forces its Lazy to build the service, so every delegating method
        /// below triggers construction on its first call.
        /// </summary>
        internal AttributeCatalog QueryService => _queryService.Value;
        internal RetrieveService RetrieveService => _retrieveService.Value;

        private IAccessRights _accessRights;
        /// <summary>
        /// Built through ObjectFactory the first time it is read while the field is null, then
        /// cached in _accessRights for later reads.
        /// </summary>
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
        /// <summary>
        /// The SQL text is handed to the catalog unchanged, and the DataSet it returns goes
        /// straight back to the caller.
        /// </summary>
        public DataSet GetDataSet(string sql)
        {
            return QueryService.RunQuery(sql);
        }

        public Dictionary<string, List<ValueDescriptionStructure>> GetSystemListValues()
        {
            return QueryService.GetValueLists();
        }

        /// <summary>
        /// The client code is passed as given here, while GetParameters and several methods below
        /// upper-case it first.
        /// </summary>
        public IDictionary<string, AssetAttributeStructure> GetAssetAttributeIds(string client)
        {
            return QueryService.GetAssetAttributes(client);
        }
        /// <summary>
        /// The client is upper-cased before the lookup, so "abc" and "ABC" return the same
        /// parameter set.
        /// </summary>
        public IDictionary<string, ParameterStructure> GetParameters(string client)
        {
            return QueryService.GetParameters(client.ToUpper());
        }

        public TitleResponse GetTitles()
        {
            return QueryService.GetTitles();
        }
        /// <summary>
        /// The client and document type are both passed without case conversion.
        /// </summary>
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

        /// <summary>
        /// The five parts of the query go to the catalog unchanged; the catalog builds the query
        /// from the column, table, filter and order names.
        /// </summary>
        public List<ValueDescriptionStructure> ExecuteValueDescriptionQuery(string valueColumn, string descriptionColumn,
            string tableName, string filter, string orderColumn)
        {
            return QueryService.GetValueDescriptions(valueColumn, descriptionColumn, tableName, filter, orderColumn);
        }

        /// <summary>
        /// The whole query text is given to the catalog, which turns its result into
        /// value/description pairs.
        /// </summary>
        public List<ValueDescriptionStructure> ExecuteRawQuery(string query)
        {
            return QueryService.GetValueDescriptionsByQuery(query);
        }

        /// <summary>
        /// Returns a pair of statement strings built by the catalog, one named for dropping and one
        /// for creating the temp table for this attribute. The caller runs them in whatever order
        /// it needs.
        /// </summary>
        public (string dropTable, string createTable) GetAttributeValuesTempTable(TempTableContext htScope,
            string attributeId)
        {
            return QueryService.CreateTempTables(htScope, attributeId);
        }

        /// <summary>
        /// Client, resource id and sequence reference are passed as given, with no upper-casing.
        /// </summary>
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

        /// <summary>
        /// The matrix is found by the upper-cased client together with its numeric id.
        /// </summary>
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

        /// <summary>
        /// The general settings and the list of batch sizes go to the catalog in a single call.
        /// </summary>
        public void SaveSettings(SettingStructure settings, List<BatchSizeSettingStructure> batchSizes)
        {
            QueryService.SaveSettings(settings, batchSizes);
        }

        /// <summary>
        /// The main select and its child selects go to RetrieveService, which returns one filtered
        /// DataSet.
        /// </summary>
        public DataSet RetrieveData(MainSelect mainSelect, List<ChildSelect> childSelects)
        {
            return RetrieveService.RetrieveFilteredDataSet(mainSelect, childSelects);
        }

        /// <summary>
        /// Builds a list service from the type, assembly and arguments text and asks it for every
        /// row. Each entry's value is turned into a string with ToString, and its description is
        /// copied as it is.
        /// </summary>
        public List<ValueDescriptionStructure> GetDataListValues(string assembly, string type, string arguments,
            string fieldName, string tableName, string client)
        {
            using (var dataTable = new DataTable("datalist"))
            {
                var dataSet = new DataSet();
                dataSet.Tables.Add(dataTable);
                dataSet.Tables[0].Columns.Add("value");
                dataSet.Tables[0].Columns.Add("description");
                // The client string becomes a ClientContext through the explicit cast and is
                // passed with the field and table names as the list context.
                var context = new DataListContext((ClientContext)client, fieldName, tableName);

                // BatchOffset.AllRows asks for the full list in one call instead of one batch. The
                // third descriptor argument is always an empty string here.
                return new ListServiceDescriptor(type, assembly, string.Empty, arguments).Service.GetList(context, BatchOffset.AllRows).Select(x =>
                    new ValueDescriptionStructure() { Description = x.Description, Value = x.Value.ToString() }).ToList();
            }
        }

        /// <summary>
        /// Combines the installed Agresso version from Helper with the current database provider,
        /// cast from its enum to int.
        /// </summary>
        public SystemInformation GetSystemInformation()
        {
            return new SystemInformation()
            {
                InstalledAgressoVersion = Helper.GetInstalledAgressoVersion(),
                DataBaseProvider = (int)DatabaseContext.Current.Info.Provider
            };
        }
        /// <summary>
        /// Public entry for saves; all of the work is done in CallMasterFileService.
        /// </summary>
        public SaveUpdateResult SaveUpdate(List<IMasterFile> masterfiles)
        {
            return CallMasterFileService(masterfiles);
        }

        /// <summary>
        /// A new context is created on each call, so errors, messages and saved ids never carry
        /// over from one call to the next.
        /// </summary>
        private SaveUpdateResult CallMasterFileService(List<IMasterFile> masterfiles)
        {
            var ctx = new CalvarenServiceContext();
            // The files must be in the context before dispatch, because
            // CallAgressoServiceSaveUpdate reads the name of the first one.
            foreach (var masterfile in masterfiles)
                ctx.MasterFiles.Add(masterfile);
            // Any exception thrown by dispatch or by the chosen service becomes an entry in the
            // context's errors, so the caller gets a result instead of an exception.
            try
            {
                CallAgressoServiceSaveUpdate(ctx);
            }
            catch (Exception e)
            {
                ctx.AddError(e);
            }
            // Built after the try block, so the result comes back both on success and after a
            // caught exception. It carries whatever the service recorded before any failure.
            return new SaveUpdateResult
            {
                Errors = ctx.GetErrors(),
                Messages = ctx.GetMessages(),
                MasterFilesIds = ctx.SavedInformation
            };
        }

    }
}
