/// <summary>
/// Fills the first row of the "repparamdata" parameter table for the "aglbatchinput" report target
/// from a master file. The batch ID and period are read directly, several columns get fixed values
/// that ignore the master file, and every other column is filled by passing a master-file field
/// name, its column name and its expected type to ReportJobBase.CopyField.
/// </summary>
internal sealed class AglBatchInputService : ReportJobBase {
  protected override string GetTargetName() => "aglbatchinput";

  protected override void ApplyMasterFile(CALVAREN.Definition.Structures.IMasterFile masterFile) {
    // Only row 0 is ever written, so the parameter data must already hold at least one row before
    // this runs.
    Agresso.Meta.IRowCollection rows = this.GetParameterData().GetRows("repparamdata");
    rows[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
    // Period is read as an int and stored as its decimal text, e.g. 7 becomes "7".
    rows[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
    // From here to order_type the values are constants; the two variant columns take the integer 0
    // rather than a string.
    rows[0]["input_file"] = "";
    rows[0]["file_type"] = "4";
    rows[0]["trans_type"] = "49";
    rows[0]["SO13_variant"] = 0;
    rows[0]["SO03_variant"] = 0;
    rows[0]["format"] = "55";
    rows[0]["order_type"] = "";
    ReportJobBase.CopyField<bool>(masterFile, rows, "KeepOrderId", "keep_orderid");
    ReportJobBase.CopyField<bool>(masterFile, rows, "StopOnErr", "stop_on_err");
    ReportJobBase.CopyField<string>(masterFile, rows, "VoucherType", "voucher_type");
    ReportJobBase.CopyField<bool>(masterFile, rows, "TestYn", "test_yn");
    ReportJobBase.CopyField<bool>(masterFile, rows, "WorkflowYn", "workflow_yn");
    ReportJobBase.CopyField<string>(masterFile, rows, "Query", "query");
    ReportJobBase.CopyField<string>(masterFile, rows, "QueryParam1", "query_param1");
    ReportJobBase.CopyField<string>(masterFile, rows, "QueryParam2", "query_param2");
    ReportJobBase.CopyField<string>(masterFile, rows, "QueryParam3", "query_param3");
    ReportJobBase.CopyField<bool>(masterFile, rows, "Asqlflag", "asqlflag");
    ReportJobBase.CopyField<string>(masterFile, rows, "ReportFile", "report_file");
    ReportJobBase.CopyField<string>(masterFile, rows, "Relation", "relation");
  }
}
