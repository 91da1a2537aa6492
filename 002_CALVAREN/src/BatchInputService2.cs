/// <summary>
/// Configures a report order by overriding the base getters with fixed report, table, output,
/// template and culture codes, and hands out three helper objects created once per instance.
/// </summary>
internal sealed class BatchInputService2 : ReportOrderBase {
  /// <summary>
  /// These helper objects are set when the instance is created and never replaced, so repeated
  /// getter calls return the same objects.
  /// </summary>
  private readonly ReportJobBase recordSet = new AglBatchInput();
  private readonly BatchRecordBase resultTable = new AlgBatchInputImport();
  private readonly DataCarrier dataCarrier = new DataCarrier();

  /// <summary>
  /// The context goes to the base constructor and is also assigned to Ctx on the object
  /// UceService() returns.
  /// </summary>
  public BatchInputService2(CALVAREN.Service.Base.CalvarenServiceContext context) : base(context) => this.UceService().Ctx = context;

  internal override string GetReportName() => "LG04";

  internal override string GetTableName() => "algbatchinput";

  internal override string GetOutputKind() => "ST";

  internal override string GetTemplateName() => "ST48";

  internal override string GetCulture() => "48";

  internal override ReportJobBase GetRecordSet() => this.recordSet;

  internal override BatchRecordBase GetResultTable() => this.resultTable;

  internal override DataCarrier GetDataCarrier() => this.dataCarrier;
}
