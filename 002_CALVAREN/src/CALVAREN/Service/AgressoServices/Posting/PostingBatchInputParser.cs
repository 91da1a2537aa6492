/*
 * Turns one posting batch into field and column pairs for the acrbatchinput table. Through
 * CreateFieldQuery, GetFieldsAndValues pairs each input field name with a column name and a type.
 * Batch header values are read from the master file and transaction line values from the related
 * master file. The client column is not taken from input at all but set from the current session.
 */
using System;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;
using Agresso.Foundation;

namespace CALVAREN.Service.AgressoServices.Posting
{
    internal sealed class PostingBatchInputParser : BatchInputParser
    {
        /// <summary>
        /// Target table for every column named in GetFieldsAndValues.
        /// </summary>
        protected override string TableName => "acrbatchinput";

        /// <summary>
        /// Each call passes the source, the input field name, the table column and the type the
        /// value is read as. Input names and column names mostly differ only in case and
        /// underscores, with a few exceptions noted below.
        /// </summary>
        internal override void GetFieldsAndValues(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile)
        {
            // Interface and BatchID are batch-level values, so they come from masterFile rather
            // than from the transaction line.
            CreateFieldQuery<string>(masterFile, "Interface", "interface");
            CreateFieldQuery<string>(masterFile, "BatchID", "batch_id");
            // DcFlag is read as an int. From here on, the related master file supplies the values.
            CreateFieldQuery<int>(relatedMasterFile, "DcFlag", "dc_flag");
            CreateFieldQuery<string>(relatedMasterFile, "TransType", "trans_type");
            CreateFieldQuery<string>(relatedMasterFile, "VoucherType", "voucher_type");
            CreateFieldQuery<string>(relatedMasterFile, "Account", "account");
            // The seven dimension fields map one to one onto columns dim_1 to dim_7.
            CreateFieldQuery<string>(relatedMasterFile, "Dim1", "dim_1");
            CreateFieldQuery<string>(relatedMasterFile, "Dim2", "dim_2");
            CreateFieldQuery<string>(relatedMasterFile, "Dim3", "dim_3");
            CreateFieldQuery<string>(relatedMasterFile, "Dim4", "dim_4");
            CreateFieldQuery<string>(relatedMasterFile, "Dim5", "dim_5");
            CreateFieldQuery<string>(relatedMasterFile, "Dim6", "dim_6");
            CreateFieldQuery<string>(relatedMasterFile, "Dim7", "dim_7");
            CreateFieldQuery<string>(relatedMasterFile, "Description", "description");
            // Dates such as TransDate are read as DateTime, and the values and amounts that follow
            // are read as double.
            CreateFieldQuery<DateTime>(relatedMasterFile, "TransDate", "trans_date");
            CreateFieldQuery<string>(relatedMasterFile, "Currency", "currency");
            CreateFieldQuery<string>(relatedMasterFile, "TaxCode", "tax_code");
            CreateFieldQuery<string>(relatedMasterFile, "TaxSystem", "tax_system");
            CreateFieldQuery<double>(relatedMasterFile, "Value1", "value_1");
            CreateFieldQuery<double>(relatedMasterFile, "Value2", "value_2");
            CreateFieldQuery<double>(relatedMasterFile, "Value3", "value_3");
            CreateFieldQuery<double>(relatedMasterFile, "Amount", "amount");
            CreateFieldQuery<double>(relatedMasterFile, "CurAmount", "cur_amount");
            // Period is an int and is separate from PeriodNo further down, which maps to its own
            // column period_no.
            CreateFieldQuery<int>(relatedMasterFile, "Period", "period");
            CreateFieldQuery<DateTime>(relatedMasterFile, "VoucherDate", "voucher_date");
            CreateFieldQuery<string>(relatedMasterFile, "ExtRef", "ext_ref");
            // The client column takes the session client, not a value from either master file.
            SetValue("client", Agresso.Foundation.AppContext.Current.Session.Client);
            CreateFieldQuery<int>(relatedMasterFile, "SequenceNo", "sequence_no");
            CreateFieldQuery<string>(relatedMasterFile, "Account2", "account2");
            CreateFieldQuery<string>(relatedMasterFile, "Address", "address");
            CreateFieldQuery<int>(relatedMasterFile, "AllocationKey", "allocation_key");
            CreateFieldQuery<string>(relatedMasterFile, "AparId", "apar_id");
            CreateFieldQuery<string>(relatedMasterFile, "AparName", "apar_name");
            CreateFieldQuery<string>(relatedMasterFile, "AparType", "apar_type");
            CreateFieldQuery<DateTime>(relatedMasterFile, "ArrivalDate", "arrival_date");
            // ArriveId, like OrderId, OrigReference, VoucherNo and VoucherRef, is read as long
            // rather than int.
            CreateFieldQuery<long>(relatedMasterFile, "ArriveId", "arrive_id");
            CreateFieldQuery<string>(relatedMasterFile, "BankAccType", "bank_acc_type");
            CreateFieldQuery<string>(relatedMasterFile, "BankAccount", "bank_account");
            CreateFieldQuery<double>(relatedMasterFile, "BaseAmount", "base_amount");
            CreateFieldQuery<double>(relatedMasterFile, "BaseCurr", "base_curr");
            CreateFieldQuery<string>(relatedMasterFile, "ClearingCode", "clearing_code");
            CreateFieldQuery<string>(relatedMasterFile, "Commitment", "commitment");
            CreateFieldQuery<DateTime>(relatedMasterFile, "ComplDelay", "compl_delay");
            CreateFieldQuery<string>(relatedMasterFile, "Complaint", "complaint");
            CreateFieldQuery<string>(relatedMasterFile, "CurrLicence", "curr_licence");
            // Input name and column differ here: DiscountDate goes to disc_date.
            CreateFieldQuery<DateTime>(relatedMasterFile, "DiscountDate", "disc_date");
            CreateFieldQuery<double>(relatedMasterFile, "Discount", "discount");
            CreateFieldQuery<DateTime>(relatedMasterFile, "DueDate", "due_date");
            CreateFieldQuery<string>(relatedMasterFile, "ExtInvRef", "ext_inv_ref");
            CreateFieldQuery<string>(relatedMasterFile, "FactorShort", "factor_short");
            CreateFieldQuery<string>(relatedMasterFile, "IntruleId", "intrule_id");
            CreateFieldQuery<string>(relatedMasterFile, "Kid", "kid");
            // Number goes to number_1 and is read as double.
            CreateFieldQuery<double>(relatedMasterFile, "Number", "number_1");
            CreateFieldQuery<long>(relatedMasterFile, "OrderId", "order_id");
            CreateFieldQuery<long>(relatedMasterFile, "OrigReference", "orig_reference");
            CreateFieldQuery<string>(relatedMasterFile, "PayCurrency", "pay_currency");
            CreateFieldQuery<int>(relatedMasterFile, "PayFlag", "pay_flag");
            CreateFieldQuery<string>(relatedMasterFile, "PayMethod", "pay_method");
            CreateFieldQuery<string>(relatedMasterFile, "PayTempId", "pay_temp_id");
            CreateFieldQuery<string>(relatedMasterFile, "PayTransfer", "pay_transfer");
            CreateFieldQuery<int>(relatedMasterFile, "PeriodNo", "period_no");
            CreateFieldQuery<string>(relatedMasterFile, "Place", "place");
            CreateFieldQuery<string>(relatedMasterFile, "Province", "province");
            CreateFieldQuery<string>(relatedMasterFile, "Responsible", "responsible");
            CreateFieldQuery<int>(relatedMasterFile, "SequenceRef", "sequence_ref");
            CreateFieldQuery<string>(relatedMasterFile, "Status", "status");
            CreateFieldQuery<string>(relatedMasterFile, "Swift", "swift");
            CreateFieldQuery<int>(relatedMasterFile, "TaxId", "tax_id");
            CreateFieldQuery<string>(relatedMasterFile, "VatRegNo", "vat_reg_no");
            CreateFieldQuery<long>(relatedMasterFile, "VoucherNo", "voucher_no");
            CreateFieldQuery<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
            // ZipCode is read from masterFile, the batch header, while Address, Place and Province
            // come from the transaction line.
            CreateFieldQuery<string>(masterFile, "ZipCode", "zip_code");
        }
    }
}
