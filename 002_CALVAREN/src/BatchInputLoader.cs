/*
 * Fills the parameter row of a report job aimed at "aglbatchinput" from a master file.
 * GetTargetName supplies the target. ApplyMasterFile writes fixed values, the batch id and the
 * period, then copies the optional fields.
 */
using Agresso.Meta;
using Agresso.ServerExtension;
using Agresso.Types;
using CALVAREN.Common.ServerAPI;
using CALVAREN.Definition.Structures;

internal sealed class BatchInputLoader: ReportJobBase
{
    protected override string GetTargetName()
    {
        return "aglbatchinput";
    }

    protected override void ApplyMasterFile(IMasterFile masterFile)
    {
        // Only the first row of "repparamdata" is written, so the report must already hold at
        // least one parameter row.
        var reportData = GetReport().GetRows("repparamdata");

        reportData[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
        // Period is read as an int and stored as its decimal text, so 7 becomes "7".
        reportData[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
        // These literal codes and blanks are written on every run, whatever the master file holds.
        reportData[0]["input_file"] = "";
        reportData[0]["file_type"] = "4";
        reportData[0]["trans_type"] = "51";
        reportData[0]["SO13_variant"] = 0;
        reportData[0]["SO03_variant"] = 0;
        reportData[0]["format"] = "55";
        reportData[0]["order_type"] = "";

        // Each call pairs a master-file field name with the parameter column it maps to, read as
        // the given type.
        SetValueIfNotNull<bool>(masterFile, reportData, "KeepOrderId", "keep_orderid");
        SetValueIfNotNull<bool>(masterFile, reportData, "StopOnErr", "stop_on_err");
        SetValueIfNotNull<string>(masterFile, reportData, "VoucherType", "voucher_type");
        SetValueIfNotNull<bool>(masterFile, reportData, "TestYn", "test_yn");
        SetValueIfNotNull<bool>(masterFile, reportData, "WorkflowYn", "workflow_yn");
        SetValueIfNotNull<string>(masterFile, reportData, "Query", "query");
        SetValueIfNotNull<string>(masterFile, reportData, "QueryParam1", "query_param1");
        SetValueIfNotNull<string>(masterFile, reportData, "QueryParam2", "query_param2");
        SetValueIfNotNull<string>(masterFile, reportData, "QueryParam3", "query_param3");
        SetValueIfNotNull<bool>(masterFile, reportData, "Asqlflag", "asqlflag");
        SetValueIfNotNull<string>(masterFile, reportData, "ReportFile", "report_file");
        SetValueIfNotNull<string>(masterFile, reportData, "Relation", "relation");
    }
}
