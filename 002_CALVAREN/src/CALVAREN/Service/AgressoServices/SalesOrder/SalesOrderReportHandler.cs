/*
 * Fills the first row of the repparamdata table in CalvarenDataCarrier with the sales-order batch
 * report parameters: fixed format values plus the batch id, period and options read from the
 * header master file.
 */
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;

namespace CALVAREN.Service.AgressoServices.SalesOrder
{
    internal sealed class SalesOrderReportHandler : ReportHandler
    {
        protected override string TableName => "aglbatchinput";

        protected override void SetRepOrderData(IMasterFile masterFile)
        {
            // Only row 0 is written, so repparamdata must already hold at least one row when this
            // runs.
            var repParam = CalvarenDataCarrier.GetRows("repparamdata");
            repParam[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
            // The period is read as int and stored as text, e.g. 5 becomes "5".
            repParam[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
            // These lines set fixed values: empty input file and order type, file type 4,
            // transaction type 42 as in the parser, both variants 0 and format 55.
            repParam[0]["input_file"] = "";
            repParam[0]["file_type"] = "4";
            repParam[0]["trans_type"] = "42";
            repParam[0]["SO13_variant"] = 0;
            repParam[0]["SO03_variant"] = 0;
            repParam[0]["format"] = "55";
            repParam[0]["order_type"] = "";
            // The remaining parameters come from header fields through SetParameter, each read as
            // the given type.
            SetParameter<bool>(masterFile, repParam, "KeepOrderId", "keep_orderid");
            SetParameter<bool>(masterFile, repParam, "StopOnErr", "stop_on_err");
            SetParameter<string>(masterFile, repParam, "VoucherType", "voucher_type");
            SetParameter<bool>(masterFile, repParam, "TestYn", "test_yn");
            SetParameter<bool>(masterFile, repParam, "WorkflowYn", "workflow_yn");
            SetParameter<string>(masterFile, repParam, "Query", "query");
            SetParameter<string>(masterFile, repParam, "QueryParam1", "query_param1");
            SetParameter<string>(masterFile, repParam, "QueryParam2", "query_param2");
            SetParameter<string>(masterFile, repParam, "QueryParam3", "query_param3");
            SetParameter<bool>(masterFile, repParam, "Asqlflag", "asqlflag");
            SetParameter<string>(masterFile, repParam, "ReportFile", "report_file");
            SetParameter<string>(masterFile, repParam, "Relation", "relation");
        }
    }
}
