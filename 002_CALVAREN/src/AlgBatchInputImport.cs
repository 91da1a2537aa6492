/*
 * Builds one algbatchinput row. FillFromMasterFile adds the session's client and a fixed
 * trans_type, then calls dje_zLABL5BAR_dortatix once per column, passing a source record, a field
 * name and a column name. Only batch_id is read from the master file, and every other column is
 * read from the related master file, so both must describe the same record. The type argument of
 * each call gives the .NET type used for that column.
 */
#nullable disable
internal sealed class AlgBatchInputImport : BatchRecordBase
{
    /// <summary>
    /// The base record gets its table name through this override.
    /// </summary>
    protected override string GetTableName() => "algbatchinput";

    internal override void FillFromMasterFile(
      CALVAREN.Definition.Structures.IMasterFile masterFile,
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      // The client is read from the current session, so an active session context must exist when
      // FillFromMasterFile runs.
      this.AddColumn("client", Agresso.Foundation.AppContext.Current.Session.Client);
      // trans_type is the same fixed text on every row and is not taken from either record.
      this.AddColumn("trans_type", "46");
      // batch_id comes from the parent master file, unlike all the columns after it.
      this.dje_zLABL5BAR_dortatix<string>(masterFile, "BatchID", "batch_id");
      this.dje_zLABL5BAR_dortatix<long>(relatedMasterFile, "OrderId", "order_id");
      this.dje_zLABL5BAR_dortatix<int>(relatedMasterFile, "LineNo", "line_no");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Account", "account");
      this.dje_zLABL5BAR_dortatix<double>(relatedMasterFile, "Amount", "amount");
      this.dje_zLABL5BAR_dortatix<int>(relatedMasterFile, "AmountSet", "amount_set");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Article", "article");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim1", "dim_1");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim2", "dim_2");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim3", "dim_3");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim4", "dim_4");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim5", "dim_5");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim6", "dim_6");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim7", "dim_7");
      this.dje_zLABL5BAR_dortatix<int>(relatedMasterFile, "Period", "period");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "RelValue", "rel_value");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Responsible", "responsible");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "TaxCode", "tax_code");
      this.dje_zLABL5BAR_dortatix<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "VoucherType", "voucher_type");
      this.dje_zLABL5BAR_dortatix<double>(relatedMasterFile, "Value1", "value_1");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Location", "location");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "SerialNo", "serial_no");
      // deliv_date is the only column read as System.DateTime, while amount and value_1 are read
      // as double.
      this.dje_zLABL5BAR_dortatix<System.DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Warehouse", "warehouse");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Lot", "lot");
    }
}
