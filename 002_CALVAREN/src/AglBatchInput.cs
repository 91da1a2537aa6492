/*
 * Prepares the parameter row for the "aglbatchinput" report job from a master file. Batch ID and
 * period are copied from the master file, a fixed set of format and type codes is written, and the
 * remaining options are passed through SetStringParameter.
 */
using System.Data;

using Agresso.Interface.Common;
using Agresso.Interface.Common.Definition;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.Fundamentals.Reporting.Definition;
using Agresso.Interface.Fundamentals.Parallel;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Meta.Definition;
using Agresso.Module.Fundamentals;
using Agresso.Server.Foundation;
using Agresso.Types;

using CALVAREN.Service.Base;
using CALVAREN.Data.Base;
using CALVAREN.Definition.Structures;

using ae = CALVAREN.Data.Base.CalvarenPersistenceExtensions;

internal sealed class AglBatchInput : ReportJobBase {

    protected override string GetTargetName() { return "aglbatchinput"; }

    /// <summary>
    /// Writes only the first row of the "repparamdata" table in GetParameters(), so that row must
    /// already exist.
    /// </summary>
    protected override void ApplyMasterFile(IMasterFile mf) {
        var repParamdata = GetParameters().GetRows("repparamdata");
        repParamdata[0]["batch_id"] =  mf.GetFieldValue<string>("BatchID");
        // The period is read as an int and stored as its string form, for example 3 becomes "3".
        repParamdata[0]["period"] =  mf.GetFieldValue<int>("Period").ToString();
        // The input file and order type are always blank here, and the codes on the following
        // lines are fixed for every batch.
        repParamdata[0]["input_file"] = "";
        repParamdata[0]["file_type"] = "4";
        repParamdata[0]["trans_type"] = "46";
        repParamdata[0]["SO13_variant"] = 0;
        repParamdata[0]["SO03_variant"] = 0;
        repParamdata[0]["format"] = "55";
        repParamdata[0]["order_type"] = "";
        // Each call names the master-file field first and the parameter column second, and the
        // type argument is the type the field is read as.
        SetStringParameter<bool>(mf, repParamdata, "KeepOrderId", "keep_orderid");
        SetStringParameter<bool>(mf, repParamdata, "StopOnErr", "stop_on_err");
        SetStringParameter<string>(mf, repParamdata, "VoucherType", "voucher_type");
        SetStringParameter<bool>(mf, repParamdata, "TestYn", "test_yn");
        SetStringParameter<bool>(mf, repParamdata, "WorkflowYn", "workflow_yn");
        SetStringParameter<string>(mf, repParamdata, "Query", "query");
        SetStringParameter<string>(mf, repParamdata, "QueryParam1", "query_param1");
        SetStringParameter<string>(mf, repParamdata, "QueryParam2", "query_param2");
        SetStringParameter<string>(mf, repParamdata, "QueryParam3", "query_param3");
        SetStringParameter<bool>(mf, repParamdata, "Asqlflag", "asqlflag");
        SetStringParameter<string>(mf, repParamdata, "ReportFile", "report_file");
        SetStringParameter<string>(mf, repParamdata, "Relation", "relation");
    }

}
