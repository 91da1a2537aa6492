/*
 * Fills in a ReportOrderBase subclass with fixed report, table, output-kind, template and culture
 * strings, plus three helper objects the base class reaches through the overridden getters.
 */
using CALVAREN.Service.Base;

internal sealed class AcrBatchInputService : ReportOrderBase
{
    /// <summary>
    /// Created once per service instance, so every getter call returns the same object.
    /// </summary>
    readonly ReportJobBase _recordSet = new InputRecordSetImpl();
    readonly BatchRecordBase _resultTable = new ResultTableImpl();
    readonly DataCarrier _dataCarrier = new DataCarrier();
    /// <summary>
    /// Also passes the same context to the object from GetUseCase.
    /// </summary>
    public AcrBatchInputService(CalvarenServiceContext ctx) : base(ctx) { GetUseCase().Ctx = ctx;}
    internal override string GetReportName() => "GL07";

    internal override string GetTableName() => "acrbatchinput";

    internal override string GetOutputKind() => "BI";
    internal override string GetTemplateName() => "BI88";
    internal override string GetCulture() => "88";

    internal override ReportJobBase GetRecordSet() => _recordSet;

    internal override BatchRecordBase GetResultTable() => _resultTable;

    internal override DataCarrier GetDataCarrier() => _dataCarrier;
}
