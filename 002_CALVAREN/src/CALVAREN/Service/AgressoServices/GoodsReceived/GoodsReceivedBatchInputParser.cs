/*
 * Fills one goods-received batch input row. The batch ID is read from the header master file, and
 * the delivery, order, location, lot and price values are read from the related line. Client and
 * transaction type are set directly rather than read from either file.
 */
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;
using Agresso.Foundation;

namespace CALVAREN.Service.AgressoServices.GoodsReceived
{
    internal sealed class GoodsReceivedBatchInputParser : BatchInputParser
    {
        protected override string TableName
        {
            get { return "algbatchinput"; }
        }

        internal override void GetFieldsAndValues(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile)
        {
            // The client comes from the current session, not from the master file.
            SetValue("client", AppContext.Current.Session.Client);
            // This matches the trans_type that the report handler writes, so the rows and the
            // report request agree.
            SetValue("trans_type", "51");
            CreateFieldQuery<string>(masterFile, "BatchID", "batch_id");
            CreateFieldQuery<System.DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
            CreateFieldQuery<string>(relatedMasterFile, "ExtOrdRef", "ext_ord_ref");
            CreateFieldQuery<int>(relatedMasterFile, "LineNo", "line_no");
            CreateFieldQuery<string>(relatedMasterFile, "Location", "location");
            CreateFieldQuery<string>(relatedMasterFile, "LongInfo", "long_info1");
            CreateFieldQuery<string>(relatedMasterFile, "Lot", "lot");
            CreateFieldQuery<long>(relatedMasterFile, "OrderId", "order_id");
            CreateFieldQuery<string>(relatedMasterFile, "SerialNo", "serial_no");
            this.CreateNumberField(relatedMasterFile);
            CreateFieldQuery<string>(relatedMasterFile, "VoucherType", "voucher_type");
            CreateFieldQuery<string>(relatedMasterFile, "Warehouse", "warehouse");
            CreateFieldQuery<double>(relatedMasterFile, "UnitPrice", "unit_price");
        }
    }
}
