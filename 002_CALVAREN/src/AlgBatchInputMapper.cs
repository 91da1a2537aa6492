/// <summary>
/// Turns one batch record into a set of columns for the algbatchinput table, and names asoheader as
/// its header table. FillFromMasterFile sets the client from the current session and a fixed
/// transaction type. It takes the batch ID from the master file and copies every other value from
/// the related master file, reading each as the type in the generic argument and writing it under a
/// lower-case column name. All values go through the AddColumn, AddField, AddPercentField and
/// AddProductValueOne helpers inherited from BatchRecordBase.
/// </summary>
internal sealed class AlgBatchInputMapper : BatchRecordBase {
    [System.Runtime.CompilerServices.SpecialName]
    protected override string GetTableName() {
        return "algbatchinput";
    }
    [System.Runtime.CompilerServices.SpecialName]
    protected override string GetHeaderTableName() {
        return "asoheader";
    }
    /// <summary>
    /// Each call reads masterFile only for the batch ID and relatedMasterFile for all other mapped
    /// values, so a batch with several related files gives the same batch_id with different line
    /// data.
    /// </summary>
    internal override void FillFromMasterFile(CALVAREN.Definition.Structures.IMasterFile masterFile, CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile) {
        // The client column comes from the active session and not from either file, so each row
        // carries the current session's client.
        AddColumn("client", Agresso.Foundation.AppContext.Current.Session.Client);
        // trans_type gets a fixed literal here and is named again further down, where the
        // TransType field is mapped, so two entries target the same column; keep both in mind when
        // changing either.
        AddColumn("trans_type", "42");
        // This is the only value taken from the master file rather than the related one.
        AddField<string>(masterFile, "BatchID", "batch_id");
        AddField<string>(relatedMasterFile, "Account", "account");
        AddField<string>(relatedMasterFile, "Accountable", "accountable");
        AddField<string>(relatedMasterFile, "Address", "address");
        // The generic argument sets the type the field is read as: AllocationKey is read as int
        // and Amount below as double, so changing a column's type means changing this argument
        // too.
        AddField<int>(relatedMasterFile, "AllocationKey", "allocation_key");
        AddField<double>(relatedMasterFile, "Amount", "amount");
        AddField<int>(relatedMasterFile, "AmountSet", "amount_set");
        AddField<string>(relatedMasterFile, "AparId", "apar_id");
        AddField<string>(relatedMasterFile, "AparIdRef", "apar_id_ref");
        AddField<string>(relatedMasterFile, "AparName", "apar_name");
        AddField<string>(relatedMasterFile, "ArtDescr", "art_descr");
        AddField<string>(relatedMasterFile, "Article", "article");
        AddField<string>(relatedMasterFile, "Att1Id", "att_1_id");
        AddField<string>(relatedMasterFile, "Att2Id", "att_2_id");
        AddField<string>(relatedMasterFile, "Att3Id", "att_3_id");
        AddField<string>(relatedMasterFile, "Att4Id", "att_4_id");
        AddField<string>(relatedMasterFile, "Att5Id", "att_5_id");
        AddField<string>(relatedMasterFile, "Att6Id", "att_6_id");
        AddField<string>(relatedMasterFile, "Att7Id", "att_7_id");
        AddField<string>(relatedMasterFile, "BankAccount", "bank_account");
        AddField<string>(relatedMasterFile, "ClientRef", "client_ref");
        // Date columns such as confirm_date, deliv_date, obs_date and order_date are read as
        // System.DateTime.
        AddField<System.DateTime>(relatedMasterFile, "ConfirmDate", "confirm_date");
        AddField<string>(relatedMasterFile, "Control", "control");
        AddField<double>(relatedMasterFile, "CurAmount", "cur_amount");
        AddField<string>(relatedMasterFile, "Currency", "currency");
        AddField<string>(relatedMasterFile, "DelMetDescr", "del_met_descr");
        AddField<string>(relatedMasterFile, "DelTermDescr", "del_term_descr");
        AddField<string>(relatedMasterFile, "DelivAddr", "deliv_addr");
        AddField<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
        AddField<string>(relatedMasterFile, "DelivCountr", "deliv_countr");
        AddField<System.DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
        AddField<string>(relatedMasterFile, "DelivMethod", "deliv_method");
        AddField<string>(relatedMasterFile, "DelivTerms", "deliv_terms");
        AddField<string>(relatedMasterFile, "Dim1", "dim_1");
        AddField<string>(relatedMasterFile, "Dim2", "dim_2");
        AddField<string>(relatedMasterFile, "Dim3", "dim_3");
        AddField<string>(relatedMasterFile, "Dim4", "dim_4");
        AddField<string>(relatedMasterFile, "Dim5", "dim_5");
        AddField<string>(relatedMasterFile, "Dim6", "dim_6");
        AddField<string>(relatedMasterFile, "Dim7", "dim_7");
        AddField<string>(relatedMasterFile, "DimValue1", "dim_value_1");
        AddField<string>(relatedMasterFile, "DimValue2", "dim_value_2");
        AddField<string>(relatedMasterFile, "DimValue3", "dim_value_3");
        AddField<string>(relatedMasterFile, "DimValue4", "dim_value_4");
        AddField<string>(relatedMasterFile, "DimValue5", "dim_value_5");
        AddField<string>(relatedMasterFile, "DimValue6", "dim_value_6");
        AddField<string>(relatedMasterFile, "DimValue7", "dim_value_7");
        // DiscPercent goes through the separate AddPercentField helper instead of AddField, so it
        // does not follow the plain typed mapping used by its neighbours.
        AddPercentField(relatedMasterFile, "DiscPercent", "disc_percent");
        AddField<string>(relatedMasterFile, "Ean", "ean");
        AddField<double>(relatedMasterFile, "ExchRate", "exch_rate");
        AddField<string>(relatedMasterFile, "ExtOrdRef", "ext_ord_ref");
        AddField<string>(relatedMasterFile, "IntruleId", "intrule_id");
        AddField<int>(relatedMasterFile, "LineNo", "line_no");
        AddField<string>(relatedMasterFile, "Location", "location");
        // Property and column names differ here: LongInfo feeds long_info1, while LongInfo2 feeds
        // long_info2.
        AddField<string>(relatedMasterFile, "LongInfo", "long_info1");
        AddField<string>(relatedMasterFile, "LongInfo2", "long_info2");
        AddField<string>(relatedMasterFile, "Lot", "lot");
        AddField<string>(relatedMasterFile, "MainAparId", "main_apar_id");
        AddField<string>(relatedMasterFile, "MarkAttention", "mark_attention");
        AddField<string>(relatedMasterFile, "Markings", "markings");
        AddField<System.DateTime>(relatedMasterFile, "ObsDate", "obs_date");
        AddField<System.DateTime>(relatedMasterFile, "OrderDate", "order_date");
        // OrderId here and VoucherRef below are read as long, unlike int keys such as LineNo,
        // SequenceNo and SequenceRef.
        AddField<long>(relatedMasterFile, "OrderId", "order_id");
        AddField<string>(relatedMasterFile, "OrderType", "order_type");
        AddField<string>(relatedMasterFile, "PayMethod", "pay_method");
        AddField<string>(relatedMasterFile, "PayTempId", "pay_temp_id");
        AddField<int>(relatedMasterFile, "Period", "period");
        AddField<string>(relatedMasterFile, "Place", "place");
        AddField<string>(relatedMasterFile, "Province", "province");
        AddField<string>(relatedMasterFile, "RelValue", "rel_value");
        AddField<string>(relatedMasterFile, "Responsible", "responsible");
        AddField<string>(relatedMasterFile, "Responsible2", "responsible2");
        AddField<int>(relatedMasterFile, "SequenceNo", "sequence_no");
        AddField<int>(relatedMasterFile, "SequenceRef", "sequence_ref");
        AddField<string>(relatedMasterFile, "SerialNo", "serial_no");
        AddField<string>(relatedMasterFile, "ShortInfo", "short_info");
        AddField<string>(relatedMasterFile, "Status", "status");
        AddField<string>(relatedMasterFile, "SupArticle", "sup_article");
        AddField<string>(relatedMasterFile, "TaxCode", "tax_code");
        AddField<string>(relatedMasterFile, "TaxSystem", "tax_system");
        AddField<int>(relatedMasterFile, "TemplateId", "template_id");
        // This second trans_type entry reads TransType from the related file, alongside the fixed
        // value added at the top of the method.
        AddField<string>(relatedMasterFile, "TransType", "trans_type");
        // The property and column names diverge here: PaymentTerms feeds terms_id.
        AddField<string>(relatedMasterFile, "PaymentTerms", "terms_id");
        AddField<string>(relatedMasterFile, "Text1", "Text1");
        AddField<string>(relatedMasterFile, "Text2", "text2");
        AddField<string>(relatedMasterFile, "Text3", "text3");
        AddField<string>(relatedMasterFile, "Text4", "text4");
        AddField<string>(relatedMasterFile, "UnitCode", "unit_code");
        AddField<string>(relatedMasterFile, "UnitDescr", "unit_descr");
        AddField<double>(relatedMasterFile, "UnitPrice", "unit_price");
        // AddProductValueOne receives only the related file and no field or column names, so what
        // it reads and writes is decided inside that helper.
        AddProductValueOne(relatedMasterFile);
        AddField<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
        AddField<string>(relatedMasterFile, "VoucherType", "voucher_type");
        AddField<string>(relatedMasterFile, "Warehouse", "warehouse");
        AddField<string>(relatedMasterFile, "ZipCode", "zip_code");
    }
}
