/*
 * Prepares the parameter row for a report job whose target name is "aglbatchinput", using one
 * master file record. ApplyMasterFile writes the batch id and period from the record into the
 * first "repparamdata" row. It also writes fixed values for file type, transaction type, format
 * and the two variants, and empty strings for input file and order type. The remaining flags,
 * voucher type, query with its three parameters, report file and relation are handed to the base
 * class helper one field at a time.
 */
using System.Data;

using Agresso.Meta;

using CALVAREN.Definition.Structures;

internal sealed class BatchInputReportParams : ReportJobBase
{
    protected override string GetTargetName() => "aglbatchinput";

    protected override void ApplyMasterFile(IMasterFile masterFile)
    {
        // Only index 0 is written, so the collection must already hold at least one row when this
        // runs.
        IRowCollection rowCollection = this.GetDataCarrier().GetRows("repparamdata");
        rowCollection[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
        // Period is read as an int and stored as text, so 7 becomes "7".
        rowCollection[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
        rowCollection[0]["input_file"] = "";
        rowCollection[0]["file_type"] = "4";
        rowCollection[0]["trans_type"] = "41";
        rowCollection[0]["SO13_variant"] = 0;
        rowCollection[0]["SO03_variant"] = 0;
        rowCollection[0]["format"] = "55";
        rowCollection[0]["order_type"] = "";
        ReportJobBase.SetAndValidateIfValueIsDifferent<bool>(masterFile, rowCollection, "KeepOrderId", "keep_orderid");
        ReportJobBase.SetAndValidateIfValueIsDifferent<bool>(masterFile, rowCollection, "StopOnErr", "stop_on_err");
        ReportJobBase.SetAndValidateIfValueIsDifferent<string>(masterFile, rowCollection, "VoucherType", "voucher_type");
        ReportJobBase.SetAndValidateIfValueIsDifferent<bool>(masterFile, rowCollection, "TestYn", "test_yn");
        ReportJobBase.SetAndValidateIfValueIsDifferent<bool>(masterFile, rowCollection, "WorkflowYn", "workflow_yn");
        ReportJobBase.SetAndValidateIfValueIsDifferent<string>(masterFile, rowCollection, "Query", "query");
        ReportJobBase.SetAndValidateIfValueIsDifferent<string>(masterFile, rowCollection, "QueryParam1", "query_param1");
        ReportJobBase.SetAndValidateIfValueIsDifferent<string>(masterFile, rowCollection, "QueryParam2", "query_param2");
        ReportJobBase.SetAndValidateIfValueIsDifferent<string>(masterFile, rowCollection, "QueryParam3", "query_param3");
        ReportJobBase.SetAndValidateIfValueIsDifferent<bool>(masterFile, rowCollection, "Asqlflag", "asqlflag");
        ReportJobBase.SetAndValidateIfValueIsDifferent<string>(masterFile, rowCollection, "ReportFile", "report_file");
        ReportJobBase.SetAndValidateIfValueIsDifferent<string>(masterFile, rowCollection, "Relation", "relation");
    }
}
