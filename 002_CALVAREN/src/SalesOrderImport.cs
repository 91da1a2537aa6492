/*
 * Configures the "LG04" sales-order import by supplying fixed names and codes to ReportOrderBase.
 * It also supplies three helper objects: a batch-record mapper for the insert rows, a report job
 * for the batch input, and a proxy converter for article carriers.
 */
using Agresso.Interface.Common;
using Agresso.Interface.Common.Definition;
using Agresso.Interface.Fundamentals.DocArchive;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.Fundamentals.Reporting.Definition;
using BackgroundTask = Agresso.Interface.Fundamentals.Parallel.BackgroundTask;
using Agresso.Meta;
using Agresso.Module.Fundamentals;
using Agresso.Server.Foundation;
using Agresso.Types;
using Agresso.Interface.Fundamentals;

using CALVAREN.Service.Base;
using CALVAREN.Data.Base;
using CALVAREN.Entity.Base;
using CALVAREN.Definition.Structures;

internal sealed class SalesOrderImport : ReportOrderBase {
    #region Fields

    /// <summary>
    /// Created once per import and reused, since BatchRecordBase clears its column list on each
    /// build.
    /// </summary>
    private readonly BatchRecordBase _mf = new AlgBatchInputMapper();

    private readonly ReportJobBase InterfaceMap_G04 = new BatchInputMapper();

    private readonly ExternalProxyConverter _proxy = new ArticleCarrierMapper();

    #endregion

    #region Constructors

    public SalesOrderImport(CalvarenServiceContext ctx) : base(ctx) {
        // Runs after the base constructor, giving the use case the same service context.
        GetUseCase().Ctx = ctx;
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Each override returns a constant or one of the fields above, so every call yields the same
    /// value or instance.
    /// </summary>
    internal override string GetReportName() => "LG04";
    internal override string GetTableName() => "algbatchinput";
    internal override string GetReportTitle() => "asoheader";
    internal override string GetOutputKind() => "SO";
    internal override string GetTemplateName() => "SO103";
    internal override string GetCulture() => "103";
    internal override ReportJobBase GetRecordSet() => InterfaceMap_G04;
    internal override BatchRecordBase GetResultTable() => _mf;
    internal override ExternalProxyConverter GetDataCarrier() => _proxy;

    #endregion
}
