/*
 * Fills the single parameter row for the report run. SetRepOrderData takes the first row of the
 * "repparamdata" collection held by CalvarenDataCarrier and writes three groups of values into it.
 * These are the batch id and period from the master file, a set of fixed import settings, and
 * optional flags and query values copied through SetParameter.
 */
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.PurchaseOrder
{
    internal sealed class PurchaseOrderReportHandler : ReportBase.ReportHandler
    {
        protected override string TableName
        {
            get
            {
                return "aglbatchinput";
            }
        }

        protected override void SetRepOrderData(IMasterFile masterFile)
        {
            // Only row 0 is written, so the collection must already hold at least one row before
            // this runs.
            Agresso.Meta.IRowCollection rowCollection = CalvarenDataCarrier.GetRows("repparamdata");
            rowCollection[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
            // The period is read as an int and stored as text, so 7 becomes "7".
            rowCollection[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
            // Fixed import settings, including the same transaction type "41" that the batch-input
            // parser writes into each row.
            rowCollection[0]["input_file"] = "";
            rowCollection[0]["file_type"] = "4";
            rowCollection[0]["trans_type"] = "41";
            rowCollection[0]["SO13_variant"] = 0;
            rowCollection[0]["SO03_variant"] = 0;
            rowCollection[0]["format"] = "55";
            rowCollection[0]["order_type"] = "";
            // The remaining parameters are copied from named master-file fields as the given type;
            // bool is used for the yes/no switches.
            SetParameter<bool>(masterFile, rowCollection, "KeepOrderId", "keep_orderid");
            SetParameter<bool>(masterFile, rowCollection, "StopOnErr", "stop_on_err");
            SetParameter<string>(masterFile, rowCollection, "VoucherType", "voucher_type");
            SetParameter<bool>(masterFile, rowCollection, "TestYn", "test_yn");
            SetParameter<bool>(masterFile, rowCollection, "WorkflowYn", "workflow_yn");
            SetParameter<string>(masterFile, rowCollection, "Query", "query");
            SetParameter<string>(masterFile, rowCollection, "QueryParam1", "query_param1");
            SetParameter<string>(masterFile, rowCollection, "QueryParam2", "query_param2");
            SetParameter<string>(masterFile, rowCollection, "QueryParam3", "query_param3");
            SetParameter<bool>(masterFile, rowCollection, "Asqlflag", "asqlflag");
            SetParameter<string>(masterFile, rowCollection, "ReportFile", "report_file");
            SetParameter<string>(masterFile, rowCollection, "Relation", "relation");
        }
    }
}
