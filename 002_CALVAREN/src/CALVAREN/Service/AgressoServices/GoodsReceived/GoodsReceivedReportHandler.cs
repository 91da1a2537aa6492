/*
 * Prepares the parameters for a goods-received batch report in the first row of the repparamdata
 * collection. Batch ID and period are taken from the master file and stored as strings. Fixed
 * values set the file type, transaction type, format and both variants. The remaining options are
 * each paired, by master-file field name and parameter column, through SetParameter.
 */
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;
using Agresso.Meta;

namespace CALVAREN.Service.AgressoServices.GoodsReceived
{
    internal sealed class GoodsReceivedReportHandler : ReportHandler
    {
        protected override string TableName
        {
            get { return "aglbatchinput"; }
        }

        protected override void SetRepOrderData(IMasterFile masterFile)
        {
            // Only row 0 is written, so the collection must already hold at least one row.
            IRowCollection rowCollection = CalvarenDataCarrier.GetRows("repparamdata");

            rowCollection[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
            // The period is read as an int and stored as text, so a period of 5 is written as "5".
            rowCollection[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
            // Input file and order type are cleared to empty strings rather than left as they
            // were.
            rowCollection[0]["input_file"] = "";
            rowCollection[0]["file_type"] = "4";
            // This equals the trans_type set by the goods-received batch input parser.
            rowCollection[0]["trans_type"] = "51";
            rowCollection[0]["SO13_variant"] = 0;
            rowCollection[0]["SO03_variant"] = 0;
            rowCollection[0]["format"] = "55";
            rowCollection[0]["order_type"] = "";
            // Each call pairs a master-file field with a parameter column, typed by the generic
            // argument.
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
