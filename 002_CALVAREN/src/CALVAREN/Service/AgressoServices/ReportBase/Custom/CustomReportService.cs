/*
 * Provides a report service in which a few calls are passed on to a CustomReportManager, which the
 * constructor creates and assigns to the Manager property inherited from UseCase. The calls passed
 * on are saving a report, loading a report, fetching variant info, variant data and
 * report-parameter data, setting properties, setting the variant id and setting the server queue.
 * Every other member of ICustomReportService throws NotImplementedException, so callers may only
 * use the forwarded operations. The service keeps no report state of its own. The variant id, the
 * server queue and the context all live in the manager, so a value set through one call is seen by
 * later forwarded calls on the same instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Agresso.Data;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.Fundamentals.WorkFlow;
using Agresso.Meta;
using Agresso.Server.Foundation;
using Agresso.Types;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.ReportBase.Custom
{
    /// <summary>Service for handling report.</summary>
    internal sealed class CustomReportService : UseCase<CustomReportManager>, ICustomReportService
    {
        /// <summary>Initializes a new instance of the <see cref="CustomReportService"/> class.</summary>
        public CustomReportService() => base.Manager = new CustomReportManager();

        /// <summary>Save data in report_param and report_header table.</summary>
        /// <param name="client">The ClientContext.</param>
        /// <param name="dc">The DataCarrier object.</param>
        /// <param name="orderNo">The new order number for the report. Note that it is 0 if it's a maintain frame action and not a print action.</param>
        /// <returns>True if it's treated as a print and want to call the order_report function.</returns>
        public bool SaveReport(ClientContext client, DataCarrier dc, out int orderNo) => this.Manager.SaveReport(client, dc, out orderNo);

        /// <inheritdoc/>
        public CalvarenServiceContext Ctx
        {
            // Reads the context straight from the manager, so the service never holds a separate
            // copy that could drift from what the manager uses.
            get => this.Manager.Ctx;
            // Writes the context into the manager, so every later forwarded call on this instance
            // runs against the context assigned here.
            set => this.Manager.Ctx = value;
        }

        /// <inheritdoc/>
        public IReportOrdering ReportOrderMgr => this.Manager.ReportOrderMgr;

        /// <inheritdoc/>
        public DataCarrier GetVariantInfo(ClientContext client, int variant, bool bUseRepCntMacro) => this.Manager.GetVariantInfo(client, variant, bUseRepCntMacro);

        /// <inheritdoc/>
        public DataCarrier GetRepParamData(ClientContext client, DataCarrier dc) => this.Manager.GetRepParamData(client, dc);

        /// <inheritdoc/>
        public int GetVariantNumberByMenuId(string menuId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void SetProperties(ClientContext client) => this.Manager.SetProperties(client);

        /// <inheritdoc/>
        public void ParseParamValues(string paramString) => throw new NotImplementedException();

        /// <inheritdoc/>
        public int GetVariantNo(ClientContext client, string paramName) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValCopies(ClientContext client, int copies) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValServerQueue(ClientContext client, string serverQueue) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValPriority(ClientContext client, string priority) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValPrinter(ClientContext client, string printer) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValEmailConf(ClientContext client, bool eMailConf) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValStatus(ClientContext client, string status) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValDateTime(ClientContext client, DateTime date, int time) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValOutputType(ClientContext client, string outputType) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValDebugLevel(ClientContext client, int debugType) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValTmpTable(ClientContext client, bool tmpTable) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValDateFromDateTo(ClientContext client, IRow row) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValOpenParams(ClientContext client, string fieldName, string newValue, DateTime date) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ValOpenParams(ClientContext client, string fieldName, string newValue, DateTime date, bool ensureDataListDescriptionsAreValidated = true) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool IsAllParametersFixed(ClientContext client, int variant, string officeMenuId, string repParams, bool checkAdditionalSetupParams = true) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool OrderReport(out int orderNo) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string GetReportTitle(ClientContext client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string[] GetMenuArgs(ClientContext client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string[] GetMenuArgs(ExtendedMenuItem menuItem) => throw new NotImplementedException();

        /// <inheritdoc/>
        public IList<string> GetParamIdList() => throw new NotImplementedException();

        /// <inheritdoc/>
        public DataCarrier GetVariantData(ClientContext client, int variant, bool bUseRepCntMacro) => this.Manager.GetVariantData(client, variant, bUseRepCntMacro);

        /// <inheritdoc/>
        public DataCarrier GetVariantData(ClientContext client, int variant, bool bUseRepCntMacro, bool increaseCounter = true) => this.Manager.GetVariantData(client, variant, bUseRepCntMacro, increaseCounter);

        /// <inheritdoc/>
        public DataCarrier GetParamList(ClientContext client, string paramId, string fieldName, int paramSeqNo, bool addBlankValue) => throw new NotImplementedException();

        /// <inheritdoc/>
        public DataCarrier GetMapValues(string frameName) => throw new NotImplementedException();

        /// <inheritdoc/>
        public DataCarrier GetMapValues(string frameName, string reportName) => throw new NotImplementedException();

        /// <inheritdoc/>
        public DataCarrier GetVariantInfo(ClientContext client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Hashtable GetTransferParams() => throw new NotImplementedException();

        /// <inheritdoc/>
        public DataList GetListFromSql(string client, string filter, string paramId, int typeAheadBatchOffset) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool ReportExists(string menuId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void SetVariantId(int variant) => this.Manager.SetVariantId(variant);

        /// <inheritdoc/>
        public string GetOfficeMenuId(ClientContext client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool LoadReport(ClientContext client, int variant, string officeMenuId, bool bUseRepCntMacro) => this.Manager.LoadReport(client, variant, officeMenuId, bUseRepCntMacro);

        /// <inheritdoc/>
        public void GetDefaultValuesForOpenParameters(DataCarrier valueData, ref int paramSeqNo, ref int specificNo, IList<IReportParam> parameterList, string[] stringArr) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string GetParamName(string paramId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string GetOutputTypeParam(ClientContext client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string GetNewValue(ClientContext client, string newValue, string paramId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public object GetParameter(string paramId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool IsBespoke(ClientContext client, int variant) => throw new NotImplementedException();

        /// <inheritdoc/>
        public ValidationType GetParamValidationType(ClientContext client, string paramId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool IsParamValidationOfTypeCodeDescription(string paramId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public DataCarrier CreateDataCarrierFromSystemValues(string valueListName) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string GetAttribute(string paramId, string client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public IReportParam GetRepParamFromParameterList(string fieldName) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void GetValuesFromInListField(IRow row, string fieldName, DataCarrier dc, bool isDialogListSet, ClientContext client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void GetValuesFromInListField(IRow row, IEnumerable<string> fieldNames, DataCarrier dc, bool isDialogListSet, ClientContext client) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void ReadPrinterParameters(string printer) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool RemoveParameter(string cParamId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void ReloadVariantData(ClientContext client, int variant, bool bUseRepCntMacro, DataCarrier dc) => throw new NotImplementedException();

        /// <inheritdoc/>
        public IList<IReportParam> GetParameters() => throw new NotImplementedException();

        /// <inheritdoc/>
        public string GetPrinterParameterValues(string printer, string configName) => throw new NotImplementedException();

        /// <inheritdoc/>
        public string GetPrinterParameterValuesDescriptions(string printer, string configName) => throw new NotImplementedException();

        /// <inheritdoc/>
        public DataCarrier CreatePrinterParameterValuesDataCarrier(string paramId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void RemoveAllParametersExceptGeneralFromDataCarrier(DataCarrier dc) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void RemoveOldPrinterParametersFromReport(DataCarrier dc) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void ReloadParametersInDataCarrier(DataCarrier dc, string printer) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void ReplaceOldValuesAndRemoveSurplusRowsInDataCarrier(DataCarrier dc) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void FillDataInRepParamDataTableInDataCarrier(DataCarrier dc, DataCarrier dcData) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void MergeDataCarriersWithUpdatedPrinterParameters(DataCarrier dc, DataCarrier dcData) => throw new NotImplementedException();

        /// <inheritdoc/>
        public void RestoreSessionParameters(IList<object> sessionParametersList) => throw new NotImplementedException();

        /// <inheritdoc/>
        public List<object> StoreSessionParameters() => throw new NotImplementedException();

        /// <inheritdoc/>
        public ExtendedMenuItem GetExtendedMenu(string menuId, ApplicationMenuTreeType menuTreeType = ApplicationMenuTreeType.Menu) => throw new NotImplementedException();

        /// <inheritdoc/>
        public bool SetServerQueue(ClientContext client, string serverQueue) => this.Manager.SetServerQueue(client, serverQueue);

        /// <inheritdoc/>
        public bool IsAllParametersFixed(ClientContext client, int variant, string officeMenuid, string repParams) => throw new NotImplementedException();
    }
}
