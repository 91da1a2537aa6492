/*
 * Fills the report-parameter row that orders a stock withdrawal batch-input run for the
 * aglbatchinput table. Batch id and period come from the master file, and the file type,
 * transaction type, format and variant codes are fixed. Optional client-adjusted values are then
 * copied into named parameter columns through the inherited SetParameter. Only the first row of
 * the data carrier's repparamdata rows is written.
 */
using Agresso.Meta;
using CALVAREN.Service.AgressoServices.ReportBase;

namespace CALVAREN.Service.AgressoServices.StockWithdrawal
{
    internal sealed class StockWithdrawalReportHandler : ReportHandler
    {
        protected override string TableName => "aglbatchinput";

        protected override void SetRepOrderData(Definition.Structures.IMasterFile masterFile)
        {
            // Indexing [0] below requires repparamdata to hold at least one row; with none, the
            // first assignment throws.
            var parameters = CalvarenDataCarrier.GetRows("repparamdata");
            parameters[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
            // The period is read as an int and stored as text, so Period 5 is written as "5".
            parameters[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
            parameters[0]["input_file"] = "";
            parameters[0]["file_type"] = "4";
            parameters[0]["trans_type"] = "46";
            // The two variant columns get the number 0, while the other fixed values are stored as
            // strings.
            parameters[0]["SO13_variant"] = 0;
            parameters[0]["SO03_variant"] = 0;
            parameters[0]["format"] = "55";
            parameters[0]["order_type"] = "";

            // Klientanpassad ordergrupp.
            SetParameter<bool>(masterFile, parameters, "KeepOrderId", "keep_orderid");
            // The type argument states how the master-file field is read before it is written to
            // the parameter column named second.
            SetParameter<bool>(masterFile, parameters, "StopOnErr", "stop_on_err");

            // Klientanpassade aktiva parametrar.
            SetParameter<string>(masterFile, parameters, "VoucherType", "voucher_type");
            SetParameter<bool>(masterFile, parameters, "TestYn", "test_yn");
            SetParameter<bool>(masterFile, parameters, "WorkflowYn", "workflow_yn");
            SetParameter<string>(masterFile, parameters, "Query", "query");
            SetParameter<string>(masterFile, parameters, "QueryParam1", "query_param1");
            SetParameter<string>(masterFile, parameters, "QueryParam2", "query_param2");
            SetParameter<string>(masterFile, parameters, "QueryParam3", "query_param3");
            SetParameter<bool>(masterFile, parameters, "Asqlflag", "asqlflag");
            SetParameter<string>(masterFile, parameters, "ReportFile", "report_file");
            SetParameter<string>(masterFile, parameters, "Relation", "relation");
        }
    }
}
