/// <summary>
/// Configures a batch purchase order report job by returning fixed keyword values: report "LG04",
/// table "algbatchinput", title "apoheader", output kind "PO", template "PO117" and culture "117".
/// Each instance creates one report parameter set, one result mapping and one article carrier
/// provider when it is built. Every getter then hands back that same object rather than a new one.
/// </summary>
internal sealed class PurchaseOrderBatchImport : 
	ReportOrderBase
{
    private readonly ReportJobBase reportJob = new 
		BatchInputReportParams();
    private readonly BatchRecordBase 
		resultTable = new ApoHeaderMapping();
    private readonly DataCarrierProvider 
		carrierProvider = new ArticleCarrierProvider();

    public PurchaseOrderBatchImport(CALVAREN.Service.Base.CalvarenServiceContext serviceContext) : 
		base(serviceContext)
    {
        // Gives the use case returned by GetUseCase the same service context during construction.
        GetUseCase().Ctx = serviceContext;
    }

    #region Keywords overrides
    internal override string GetReportName() =>
        "LG04";

    internal override string GetTableName() => 
        "algbatchinput";

    internal override string GetReportTitle()=> 
        "apoheader";

    internal override string GetOutputKind() =>
        "PO";

    internal override string GetTemplateName() =>
        "PO117";

    internal override string GetCulture() =>
        "117";

    internal override ReportJobBase GetRecordSet() =>
        reportJob;

    internal override BatchRecordBase GetResultTable() =>
        resultTable;

    internal override DataCarrierProvider GetDataCarrier() =>
        carrierProvider;
    #endregion
}
