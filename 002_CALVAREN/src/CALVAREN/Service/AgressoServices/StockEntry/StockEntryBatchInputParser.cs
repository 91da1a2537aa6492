// --------------------------------------------------------------------
//  Class       StockEntryBatchInputParser
//  ENVIRONMENT
//	Language    :	C#
//  DESCRIPTION
//      Service specific class to parse and map fields and values to AlgBatchInput.
// --------------------------------------------------------------------
using Agresso.Foundation;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;

namespace CALVAREN.Service.AgressoServices.StockEntry
{
    /// <summary>
    /// Service specific class to parse and map fields and values to <see cref="TableName"/>.
    /// </summary>
    internal sealed class StockEntryBatchInputParser : BatchInputParser
    {
        // --------------------------------------------------------------------
        /// <summary>
        /// Table name.
        /// </summary>
        // --------------------------------------------------------------------

        protected override string TableName => "algbatchinput";
        /// <summary>
        /// This parser also sets the master-file table name, pointing it at the same algbatchinput
        /// table as TableName.
        /// </summary>
        protected override string MasterFileTableName => "algbatchinput";

        // --------------------------------------------------------------------
        /// <summary>
        /// Creates a FieldWithValue for AlgBatchInput.
        /// </summary>
        /// <param name="masterFile">The masterFile.</param>
        /// <param name="relatedMasterFile">The relatedMasterFile.</param>
        // --------------------------------------------------------------------
        internal override void GetFieldsAndValues(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile)
        {
            // The client comes from the current session, not from the master file, so every row is
            // written for the logged-in client.
            SetValue("client", AppContext.Current.Session.Client);
            // Transaction type 49 is fixed for every stock entry line. StockEntryReportHandler
            // passes the same value to the report, so the batch rows and the report run use
            // matching types.
            SetValue("trans_type", "49");
            // Only the batch id is read from the header master file. Every other column comes from
            // the line, so all lines of one header share a batch_id, and the report handler passes
            // that same batch_id to the report.
            CreateFieldQuery<string>(masterFile, "BatchID", "batch_id");
            // Each call pairs a field of the related master file with its algbatchinput column.
            // The type argument is the type the field value is read as, for example long for
            // OrderId and double for Amount.
            CreateFieldQuery<long>(relatedMasterFile, "OrderId", "order_id");
            CreateFieldQuery<int>(relatedMasterFile, "LineNo", "line_no");
            CreateFieldQuery<string>(relatedMasterFile, "Account", "account");
            CreateFieldQuery<double>(relatedMasterFile, "Amount", "amount");
            CreateFieldQuery<int>(relatedMasterFile, "AmountSet", "amount_set");
            CreateFieldQuery<string>(relatedMasterFile, "Article", "article");
            CreateFieldQuery<string>(relatedMasterFile, "Dim1", "dim_1");
            CreateFieldQuery<string>(relatedMasterFile, "Dim2", "dim_2");
            CreateFieldQuery<string>(relatedMasterFile, "Dim3", "dim_3");
            CreateFieldQuery<string>(relatedMasterFile, "Dim4", "dim_4");
            CreateFieldQuery<string>(relatedMasterFile, "Dim5", "dim_5");
            CreateFieldQuery<string>(relatedMasterFile, "Dim6", "dim_6");
            CreateFieldQuery<string>(relatedMasterFile, "Dim7", "dim_7");
            // The period is read from each line here. The report handler instead reads Period from
            // the header master file for its run parameters.
            CreateFieldQuery<int>(relatedMasterFile, "Period", "period");
            CreateFieldQuery<string>(relatedMasterFile, "RelValue", "rel_value");
            CreateFieldQuery<string>(relatedMasterFile, "Responsible", "responsible");
            CreateFieldQuery<string>(relatedMasterFile, "TaxCode", "tax_code");
            CreateFieldQuery<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
            CreateFieldQuery<string>(relatedMasterFile, "VoucherType", "voucher_type");
            CreateFieldQuery<double>(relatedMasterFile, "Value1", "value_1");
            CreateFieldQuery<string>(relatedMasterFile, "Location", "location");
            CreateFieldQuery<string>(relatedMasterFile, "SerialNo", "serial_no");
            // DelivDate is read as a .NET DateTime, unlike the Agresso TDate type used for
            // relation date fields elsewhere.
            CreateFieldQuery<System.DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
            CreateFieldQuery<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
            CreateFieldQuery<string>(relatedMasterFile, "Warehouse", "warehouse");
            CreateFieldQuery<string>(relatedMasterFile, "Lot", "lot");

        }
    }
}
