/// <summary>
/// Builds one record for a fixed batch-input table by copying named values from two source objects
/// into snake_case columns. The table name comes from the GetTableName override. FillFromMasterFile
/// fills the columns through the inherited CopyValue and AddColumn helpers, in the order the calls
/// are written. masterFile supplies the interface, batch id and zip code columns, and
/// relatedMasterFile supplies the rest, except the client column, which is taken from the current
/// application session. The class declares no fields of its own, so any state lives in the base
/// class.
/// </summary>
internal sealed class ResultTableImpl : BatchRecordBase {
	[System.Runtime.CompilerServices.SpecialName]
	protected override string GetTableName() {
		// The literal is fixed, so every instance of this class targets the same table.
		return "acrbatchinput";
	}

	/// <summary>
	/// Each CopyValue call pairs a member name on one of the two arguments with a destination
	/// column name, and its type argument gives the value type for that column. Only the client
	/// column is written without reading either argument.
	/// </summary>
	internal override void FillFromMasterFile(CALVAREN.Definition.Structures.IMasterFile masterFile, CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile) {
		// The first two columns come from masterFile, not relatedMasterFile.
		this.CopyValue<string>(masterFile, "Interface", "interface"); 
		this.CopyValue<string>(masterFile, "BatchID", "batch_id"); 
		// The type argument changes from column to column (int here, string next), so a new column
		// must use the type its source member has.
		this.CopyValue<int>(relatedMasterFile, "DcFlag", "dc_flag"); 
		this.CopyValue<string>(relatedMasterFile, "TransType", "trans_type"); 
		this.CopyValue<string>(relatedMasterFile, "VoucherType", "voucher_type"); 
		this.CopyValue<string>(relatedMasterFile, "Account", "account"); 
		this.CopyValue<string>(relatedMasterFile, "Dim1", "dim_1"); 
		this.CopyValue<string>(relatedMasterFile, "Dim2", "dim_2"); 
		this.CopyValue<string>(relatedMasterFile, "Dim3", "dim_3"); 
		this.CopyValue<string>(relatedMasterFile, "Dim4", "dim_4"); 
		this.CopyValue<string>(relatedMasterFile, "Dim5", "dim_5"); 
		this.CopyValue<string>(relatedMasterFile, "Dim6", "dim_6"); 
		this.CopyValue<string>(relatedMasterFile, "Dim7", "dim_7"); 
		this.CopyValue<string>(relatedMasterFile, "Description", "description"); 
		// Date columns such as trans_date and voucher_date are copied as DateTime values, not as
		// strings.
		this.CopyValue<System.DateTime>(relatedMasterFile, "TransDate", "trans_date"); 
		this.CopyValue<string>(relatedMasterFile, "Currency", "currency"); 
		this.CopyValue<string>(relatedMasterFile, "TaxCode", "tax_code"); 
		this.CopyValue<string>(relatedMasterFile, "TaxSystem", "tax_system"); 
		this.CopyValue<double>(relatedMasterFile, "Value1", "value_1"); 
		this.CopyValue<double>(relatedMasterFile, "Value2", "value_2"); 
		this.CopyValue<double>(relatedMasterFile, "Value3", "value_3"); 
		this.CopyValue<double>(relatedMasterFile, "Amount", "amount"); 
		this.CopyValue<double>(relatedMasterFile, "CurAmount", "cur_amount"); 
		this.CopyValue<int>(relatedMasterFile, "Period", "period"); 
		this.CopyValue<System.DateTime>(relatedMasterFile, "VoucherDate", "voucher_date"); 
		this.CopyValue<string>(relatedMasterFile, "ExtRef", "ext_ref"); 
		// client is set from the ambient session, so this method relies on AppContext.Current
		// having a session when it runs.
		this.AddColumn("client", Agresso.Foundation.AppContext.Current.Session.Client);
		this.CopyValue<int>(relatedMasterFile, "SequenceNo", "sequence_no"); 
		this.CopyValue<string>(relatedMasterFile, "Account2", "account2"); 
		this.CopyValue<string>(relatedMasterFile, "Address", "address"); 
		this.CopyValue<int>(relatedMasterFile, "AllocationKey", "allocation_key"); 
		this.CopyValue<string>(relatedMasterFile, "AparId", "apar_id"); 
		this.CopyValue<string>(relatedMasterFile, "AparName", "apar_name"); 
		this.CopyValue<string>(relatedMasterFile, "AparType", "apar_type"); 
		this.CopyValue<System.DateTime>(relatedMasterFile, "ArrivalDate", "arrival_date"); 
		// Identifier-like columns such as arrive_id, order_id and voucher_no use long, while
		// sequence_no and tax_id use int.
		this.CopyValue<long>(relatedMasterFile, "ArriveId", "arrive_id"); 
		this.CopyValue<string>(relatedMasterFile, "BankAccType", "bank_acc_type"); 
		this.CopyValue<string>(relatedMasterFile, "BankAccount", "bank_account"); 
		this.CopyValue<double>(relatedMasterFile, "BaseAmount", "base_amount"); 
		this.CopyValue<double>(relatedMasterFile, "BaseCurr", "base_curr"); 
		this.CopyValue<string>(relatedMasterFile, "ClearingCode", "clearing_code"); 
		this.CopyValue<string>(relatedMasterFile, "Commitment", "commitment"); 
		this.CopyValue<System.DateTime>(relatedMasterFile, "ComplDelay", "compl_delay"); 
		this.CopyValue<string>(relatedMasterFile, "Complaint", "complaint"); 
		this.CopyValue<string>(relatedMasterFile, "CurrLicence", "curr_licence"); 
		// Column names do not always follow the member name: DiscountDate maps to disc_date.
		this.CopyValue<System.DateTime>(relatedMasterFile, "DiscountDate", "disc_date"); 
		this.CopyValue<double>(relatedMasterFile, "Discount", "discount"); 
		this.CopyValue<System.DateTime>(relatedMasterFile, "DueDate", "due_date"); 
		this.CopyValue<string>(relatedMasterFile, "ExtInvRef", "ext_inv_ref"); 
		this.CopyValue<string>(relatedMasterFile, "FactorShort", "factor_short"); 
		this.CopyValue<string>(relatedMasterFile, "IntruleId", "intrule_id"); 
		this.CopyValue<string>(relatedMasterFile, "Kid", "kid"); 
		// Number maps to number_1, another column name that differs from the member name.
		this.CopyValue<double>(relatedMasterFile, "Number", "number_1"); 
		this.CopyValue<long>(relatedMasterFile, "OrderId", "order_id"); 
		this.CopyValue<long>(relatedMasterFile, "OrigReference", "orig_reference"); 
		this.CopyValue<string>(relatedMasterFile, "PayCurrency", "pay_currency"); 
		this.CopyValue<int>(relatedMasterFile, "PayFlag", "pay_flag"); 
		this.CopyValue<string>(relatedMasterFile, "PayMethod", "pay_method"); 
		this.CopyValue<string>(relatedMasterFile, "PayTempId", "pay_temp_id"); 
		this.CopyValue<string>(relatedMasterFile, "PayTransfer", "pay_transfer"); 
		this.CopyValue<int>(relatedMasterFile, "PeriodNo", "period_no"); 
		this.CopyValue<string>(relatedMasterFile, "Place", "place"); 
		this.CopyValue<string>(relatedMasterFile, "Province", "province"); 
		this.CopyValue<string>(relatedMasterFile, "Responsible", "responsible"); 
		this.CopyValue<int>(relatedMasterFile, "SequenceRef", "sequence_ref"); 
		this.CopyValue<string>(relatedMasterFile, "Status", "status"); 
		this.CopyValue<string>(relatedMasterFile, "Swift", "swift"); 
		this.CopyValue<int>(relatedMasterFile, "TaxId", "tax_id"); 
		this.CopyValue<string>(relatedMasterFile, "VatRegNo", "vat_reg_no"); 
		this.CopyValue<long>(relatedMasterFile, "VoucherNo", "voucher_no"); 
		this.CopyValue<long>(relatedMasterFile, "VoucherRef", "voucher_ref"); 
		// The last column, zip_code, reads from masterFile, like interface and batch_id at the
		// top.
		this.CopyValue<string>(masterFile, "ZipCode", "zip_code"); 
	}
}
