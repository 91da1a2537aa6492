// --------------------------------------------------------------------
//  Class       StockWithdrawalBatchInputParser
//  ENVIRONMENT
//	Language    :	C#
//  DESCRIPTION
//      Service specific class to parse and map fields and values to AlgBatchInput.
// --------------------------------------------------------------------
using Agresso.Foundation;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;

namespace CALVAREN.Service.AgressoServices.StockWithdrawal
{
    /// <summary>
    /// Service specific class to parse and map fields and values to <see cref="TableName"/>.
    /// </summary>
    internal sealed class StockWithdrawalBatchInputParser : BatchInputParser
    {
        // --------------------------------------------------------------------
        /// <summary>
        /// Table name.
        /// </summary>
        // --------------------------------------------------------------------

        protected override string TableName => "algbatchinput";

        // --------------------------------------------------------------------
        /// <summary>
        /// Creates a FieldWithValue for AlgBatchInput.
        /// </summary>
        /// <param name="masterFile">The masterFile.</param>
        /// <param name="relatedMasterFile">The relatedMasterFile.</param>
        // --------------------------------------------------------------------
        internal override void GetFieldsAndValues(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile)
        {
            // The client is taken from the current session, not from the master file, so all
            // withdrawal lines are written for the logged-in client.
            SetValue("client", AppContext.Current.Session.Client);
            // Transaction type 46 is fixed for every stock withdrawal line. It is the only value
            // this parser sets differently from StockEntryBatchInputParser, which uses 49 with the
            // same column mapping.
            SetValue("trans_type", "46");
            // The batch id is the only value read from the header master file. Every line of one
            // header therefore shares the same batch_id.
            CreateFieldQuery<string>(masterFile, "BatchID", "batch_id");
            // Each call maps a field of the related master file to its algbatchinput column. The
            // type argument sets how the value is read: long for OrderId and VoucherRef, double
            // for Amount and Value1, int for LineNo, AmountSet and Period.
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
            CreateFieldQuery<int>(relatedMasterFile, "Period", "period");
            CreateFieldQuery<string>(relatedMasterFile, "RelValue", "rel_value");
            CreateFieldQuery<string>(relatedMasterFile, "Responsible", "responsible");
            CreateFieldQuery<string>(relatedMasterFile, "TaxCode", "tax_code");
            CreateFieldQuery<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
            CreateFieldQuery<string>(relatedMasterFile, "VoucherType", "voucher_type");
            CreateFieldQuery<double>(relatedMasterFile, "Value1", "value_1");
            CreateFieldQuery<string>(relatedMasterFile, "Location", "location");
            CreateFieldQuery<string>(relatedMasterFile, "SerialNo", "serial_no");
            // The delivery date is read as a .NET DateTime.
            CreateFieldQuery<System.DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
            CreateFieldQuery<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
            CreateFieldQuery<string>(relatedMasterFile, "Warehouse", "warehouse");
            CreateFieldQuery<string>(relatedMasterFile, "Lot", "lot");

        }
    }
}
