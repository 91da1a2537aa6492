/*
 * Fills the single parameter row of the batch input report job from a master file: some parameters
 * are fixed values and the rest are copied from master-file fields.
 */
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;

internal sealed class BatchInputMapper : ReportJobBase
{
    protected override string GetTargetName()
    {
        // Target report name returned to the base class.
        return "aglbatchinput";
    }

    protected override void ApplyMasterFile(IMasterFile bi_par_calvaren)
    {
        // Only the first row of repparamdata is written, so the report data must already hold at
        // least one parameter row.
        var reportParam = this.GetReportData().GetRows("repparamdata");
        reportParam[0]["batch_id"] = bi_par_calvaren.GetFieldValue<string>("BatchID");
        reportParam[0]["period"] = (bi_par_calvaren.GetFieldValue<int>("Period")).ToString();

        // These parameters are fixed constants and do not depend on the master file.
        reportParam[0]["input_file"] = "";
        reportParam[0]["file_type"] = "4";
        reportParam[0]["trans_type"] = "42";
        reportParam[0]["SO13_variant"] = 0;
        reportParam[0]["SO03_variant"] = 0;
        reportParam[0]["format"] = "55";
        reportParam[0]["order_type"] = "";
        // Each call pairs a master-file field name with a report parameter column, typed as bool
        // or string.
        SetMasterData<bool>(bi_par_calvaren, reportParam, "KeepOrderId", "keep_orderid");
        SetMasterData<bool>(bi_par_calvaren, reportParam, "StopOnErr", "stop_on_err");
        SetMasterData<string>(bi_par_calvaren, reportParam, "VoucherType", "voucher_type");
        SetMasterData<bool>(bi_par_calvaren, reportParam, "TestYn", "test_yn");
        SetMasterData<bool>(bi_par_calvaren, reportParam, "WorkflowYn", "workflow_yn");
        SetMasterData<string>(bi_par_calvaren, reportParam, "Query", "query");
        SetMasterData<string>(bi_par_calvaren, reportParam, "QueryParam1", "query_param1");
        SetMasterData<string>(bi_par_calvaren, reportParam, "QueryParam2", "query_param2");
        SetMasterData<string>(bi_par_calvaren, reportParam, "QueryParam3", "query_param3");
        SetMasterData<bool>(bi_par_calvaren, reportParam, "Asqlflag", "asqlflag");
        SetMasterData<string>(bi_par_calvaren, reportParam, "ReportFile", "report_file");
        SetMasterData<string>(bi_par_calvaren, reportParam, "Relation", "relation");
    }
}
