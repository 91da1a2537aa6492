// --------------------------------------------------------------------
//  Class       StockEntryReportHandler
//  ENVIRONMENT
//	Language    :	C#
//  DESCRIPTION
//      Service specific class to handle AlgBatchInput for batch job. 
// --------------------------------------------------------------------
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;
using Agresso.Types;

namespace CALVAREN.Service.AgressoServices.StockEntry
{
    /// <summary>
    /// Service specific class to <see cref="TableName"/> for batch job.
    /// </summary>
    internal sealed class StockEntryReportHandler : ReportHandler
    {
        /// <summary>
        /// Table name.
        /// </summary>
        protected override string TableName => "aglbatchinput";

        // --------------------------------------------------------------------
        /// <summary>
        /// Sets the parameter for AlgBatchInput. 
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        // --------------------------------------------------------------------
        protected override void SetRepOrderData(IMasterFile masterFile)
        {
            // Only the first row of repparamdata is written, so that parameter table must already
            // hold at least one row when this runs.
            var dtDataCarrier = CalvarenDataCarrier.GetRows("repparamdata");

            // The batch id must match the batch_id the batch input parser wrote on every line of
            // this batch.
            dtDataCarrier[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
            // Period is read as an int and stored as its decimal string, so a Period of 5 is
            // stored as "5".
            string toStringFromPeriod = masterFile.GetFieldValue<int>("Period").ToString();
            dtDataCarrier[0]["period"] = toStringFromPeriod;
            // The values from here down to order_type are fixed for every stock entry run.
            // trans_type 49 matches the value StockEntryBatchInputParser writes to each batch row.
            dtDataCarrier[0]["input_file"] = "";
            dtDataCarrier[0]["file_type"] = "4";
            dtDataCarrier[0]["trans_type"] = "49";
            dtDataCarrier[0]["SO13_variant"] = 0;
            dtDataCarrier[0]["SO03_variant"] = 0;
            dtDataCarrier[0]["format"] = "55";
            dtDataCarrier[0]["order_type"] = "";

            // The remaining parameters are copied from the master file. The type argument is the
            // type each field is read as before it is stored in the named parameter column.
            SetParameter<bool>(masterFile, dtDataCarrier, "KeepOrderId", "keep_orderid");
            SetParameter<bool>(masterFile, dtDataCarrier, "StopOnErr", "stop_on_err");
            SetParameter<string>(masterFile, dtDataCarrier, "VoucherType", "voucher_type");
            SetParameter<bool>(masterFile, dtDataCarrier, "TestYn", "test_yn");
            SetParameter<bool>(masterFile, dtDataCarrier, "WorkflowYn", "workflow_yn");
            SetParameter<string>(masterFile, dtDataCarrier, "Query", "query");
            SetParameter<string>(masterFile, dtDataCarrier, "QueryParam1", "query_param1");
            SetParameter<string>(masterFile, dtDataCarrier, "QueryParam2", "query_param2");
            SetParameter<string>(masterFile, dtDataCarrier, "QueryParam3", "query_param3");
            SetParameter<bool>(masterFile, dtDataCarrier, "Asqlflag", "asqlflag");
            SetParameter<string>(masterFile, dtDataCarrier, "ReportFile", "report_file");
            SetParameter<string>(masterFile, dtDataCarrier, "Relation", "relation");
        } //eom

    } //eoc
} //eon
