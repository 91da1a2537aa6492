/*
 * Sets up a purchase-order batch-input report by overriding the ReportOrderBase hooks with fixed
 * values and three per-instance helper objects, which the base class reaches through the getters.
 */
using System.Runtime.CompilerServices;

    #region CommonExtensions


    #endregion

    #region FormExtensions
    #endregion

    #region BusinessLogicExtensions
    #endregion

    #region Batch Input

/// <summary>
/// The three helper objects are created once for each service instance, so repeated calls to
/// GetRecordSet, GetResultTable or GetDataCarrier on the same instance return the same object. The
/// constructor passes the context to the base first and then also stores it on GetUseCase().Ctx.
/// </summary>
internal sealed class BatchInputService : ReportOrderBase{private readonly ReportJobBase reportJob = new PurchaseOrderReportJob();private readonly BatchRecordBase batchRecord = new PurchaseOrderBatchRecord();private readonly DataCarrierBase dataCarrier = new PurchaseOrderDeliveryGuard();public BatchInputService(CALVAREN.Service.Base.CalvarenServiceContext serviceContext):base(serviceContext){GetUseCase().Ctx=serviceContext;}[SpecialName] internal override string GetReportName(){return "LG04";}[SpecialName] internal override string GetTableName(){return "algbatchinput";}[SpecialName] internal override string GetOutputKind(){return "PO";}[SpecialName] internal override string GetTemplateName(){return "PO320";}[SpecialName] internal override string GetCulture(){return "320";}[SpecialName] internal override ReportJobBase GetRecordSet(){return this.reportJob;}[SpecialName] internal override BatchRecordBase GetResultTable(){return this.batchRecord;}[SpecialName] internal override DataCarrierBase GetDataCarrier(){return this.dataCarrier;}}

    #endregion
