/*
 * Builds one row of batch-input data for a purchase order by pairing named fields of master-file
 * objects with column names of the batch-input table, plus a few fixed values. The base parser is
 * given the target table and the master table through the two overridden names. GetFieldsAndValues
 * receives the master file that owns the batch and a related master file whose fields fill the
 * row. Client and transaction type are set directly and the batch id comes from the master file.
 * Every other column is read from the related file, except that line and sequence numbers are
 * forced to zero for some files, chosen by the file's name.
 */
using System;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.PurchaseOrder
{
    /// <summary>
    /// Specialises the shared batch-input parser: it supplies only table names and the
    /// field-to-column map, and relies on the inherited SetValue and CreateFieldQuery helpers.
    /// </summary>
    internal sealed class PurchaseOrderBatchInputParser : ReportBase.BatchInputParser
    {
        /// <summary>
        /// Destination table for the rows built in GetFieldsAndValues.
        /// </summary>
        protected override string TableName
        {
            get
            {
                return "algbatchinput";
            }
        }

        /// <summary>
        /// Table that the master file's data belongs to, given to the base parser alongside
        /// TableName.
        /// </summary>
        protected override string MasterFileTableName
        {
            get
            {
                return "apoheader";
            }
        }

        /// <summary>
        /// Each CreateFieldQuery call names the field in the master-file object, the type to read
        /// it as, and then the target column. The type arguments are double for amounts and rates,
        /// DateTime for dates, long for order and voucher ids, and int for keys, sets and periods.
        /// </summary>
        internal override void GetFieldsAndValues(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile)
        {
            // The client is taken from the current Agresso session, not from either file, so the
            // row is stamped with the session's client at the time the parser runs.
            this.SetValue("client", Agresso.Foundation.AppContext.Current.Session.Client);
            // Fixed transaction type; the report handler sends the same "41" as a report
            // parameter, so the two values belong together.
            this.SetValue("trans_type", "41");
            // The batch id is read from the master file, not the related one, so rows built for
            // one batch carry the same id that the report handler passes as batch_id.
            this.CreateFieldQuery<string>(masterFile, "BatchID", "batch_id");

            // From here on, every column is read from the related master file unless a branch
            // below sets it directly.
            this.CreateFieldQuery<string>(relatedMasterFile, "Account", "account");
            this.CreateFieldQuery<string>(relatedMasterFile, "Accountable", "accountable");
            this.CreateFieldQuery<string>(relatedMasterFile, "Address", "address");
            this.CreateFieldQuery<int>(relatedMasterFile, "AllocationKey", "allocation_key");
            this.CreateFieldQuery<double>(relatedMasterFile, "Amount", "amount");
            this.CreateFieldQuery<int>(relatedMasterFile, "AmountSet", "amount_set");
            this.CreateFieldQuery<string>(relatedMasterFile, "AparId", "apar_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "AparIdRef", "apar_id_ref");
            this.CreateFieldQuery<string>(relatedMasterFile, "AparName", "apar_name");
            this.CreateFieldQuery<string>(relatedMasterFile, "ArtDescr", "art_descr");
            this.CreateFieldQuery<string>(relatedMasterFile, "Article", "article");
            this.CreateFieldQuery<string>(relatedMasterFile, "Att1Id", "att_1_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Att2Id", "att_2_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Att3Id", "att_3_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Att4Id", "att_4_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Att5Id", "att_5_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Att6Id", "att_6_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Att7Id", "att_7_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "BankAccount", "bank_account");
            this.CreateFieldQuery<string>(relatedMasterFile, "ClientRef", "client_ref");
            this.CreateFieldQuery<DateTime>(relatedMasterFile, "ConfirmDate", "confirm_date");
            this.CreateFieldQuery<string>(relatedMasterFile, "ContractId", "contract_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Control", "control");
            this.CreateFieldQuery<double>(relatedMasterFile, "CurAmount", "cur_amount");
            this.CreateFieldQuery<string>(relatedMasterFile, "Currency", "currency");
            this.CreateFieldQuery<string>(relatedMasterFile, "DelMetDescr", "del_met_descr");
            this.CreateFieldQuery<string>(relatedMasterFile, "DelTermDescr", "del_term_descr");
            this.CreateFieldQuery<string>(relatedMasterFile, "DelivAddr", "deliv_addr");
            this.CreateFieldQuery<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
            this.CreateFieldQuery<string>(relatedMasterFile, "DelivCountr", "deliv_countr");
            this.CreateFieldQuery<DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
            this.CreateFieldQuery<string>(relatedMasterFile, "DelivMethod", "deliv_method");
            this.CreateFieldQuery<string>(relatedMasterFile, "DelivTerms", "deliv_terms");
            this.CreateFieldQuery<string>(relatedMasterFile, "Dim1", "dim_1");
            this.CreateFieldQuery<string>(relatedMasterFile, "Dim2", "dim_2");
            this.CreateFieldQuery<string>(relatedMasterFile, "Dim3", "dim_3");
            this.CreateFieldQuery<string>(relatedMasterFile, "Dim4", "dim_4");
            this.CreateFieldQuery<string>(relatedMasterFile, "Dim5", "dim_5");
            this.CreateFieldQuery<string>(relatedMasterFile, "Dim6", "dim_6");
            this.CreateFieldQuery<string>(relatedMasterFile, "Dim7", "dim_7");
            this.CreateFieldQuery<string>(relatedMasterFile, "DimValue1", "dim_value_1");
            this.CreateFieldQuery<string>(relatedMasterFile, "DimValue2", "dim_value_2");
            this.CreateFieldQuery<string>(relatedMasterFile, "DimValue3", "dim_value_3");
            this.CreateFieldQuery<string>(relatedMasterFile, "DimValue4", "dim_value_4");
            this.CreateFieldQuery<string>(relatedMasterFile, "DimValue5", "dim_value_5");
            this.CreateFieldQuery<string>(relatedMasterFile, "DimValue6", "dim_value_6");
            this.CreateFieldQuery<string>(relatedMasterFile, "DimValue7", "dim_value_7");
            // The discount percent goes through its own helper instead of the generic typed query.
            this.CreateDiscountFieldQuery(relatedMasterFile, "DiscPercent", "disc_percent");
            this.CreateFieldQuery<string>(relatedMasterFile, "Ean", "ean");
            this.CreateFieldQuery<double>(relatedMasterFile, "ExchRate", "exch_rate");
            this.CreateFieldQuery<string>(relatedMasterFile, "ExtOrdRef", "ext_ord_ref");
            this.CreateFieldQuery<string>(relatedMasterFile, "ExtOrderId", "ext_order_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "IntruleId", "intrule_id");
            // Header files get line_no 0 instead of a read value. For example, a file named
            // "PurchaseOrderHeader" gets 0, while "PurchaseOrderLines" reads its LineNo field. The
            // test is a case-sensitive substring match, so "header" in lower case would not take
            // this branch.
            if (relatedMasterFile.MasterFileName.Contains("Header"))
                this.SetValue("line_no", 0);
            else
            this.CreateFieldQuery<int>(relatedMasterFile, "LineNo", "line_no");
            this.CreateFieldQuery<string>(relatedMasterFile, "Location", "location");
            // Field names and column names do not always follow one pattern: LongInfo feeds
            // long_info1 here, and PaymentTerms feeds terms_id further down.
            this.CreateFieldQuery<string>(relatedMasterFile, "LongInfo", "long_info1");
            this.CreateFieldQuery<string>(relatedMasterFile, "LongInfo2", "long_info2");
            this.CreateFieldQuery<string>(relatedMasterFile, "Lot", "lot");
            this.CreateFieldQuery<string>(relatedMasterFile, "MainAparId", "main_apar_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "MarkAttention", "mark_attention");
            this.CreateFieldQuery<string>(relatedMasterFile, "MarkCtryCd", "mark_ctry_cd");
            this.CreateFieldQuery<string>(relatedMasterFile, "Markings", "markings");
            this.CreateFieldQuery<DateTime>(relatedMasterFile, "ObsDate", "obs_date");
            this.CreateFieldQuery<DateTime>(relatedMasterFile, "OrderDate", "order_date");
            this.CreateFieldQuery<long>(relatedMasterFile, "OrderId", "order_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "OrderType", "order_type");
            this.CreateFieldQuery<string>(relatedMasterFile, "PayMethod", "pay_method");
            this.CreateFieldQuery<string>(relatedMasterFile, "PayTemp", "pay_temp");
            this.CreateFieldQuery<int>(relatedMasterFile, "Period", "period");
            this.CreateFieldQuery<string>(relatedMasterFile, "Place", "place");
            this.CreateFieldQuery<string>(relatedMasterFile, "Province", "province");
            this.CreateFieldQuery<string>(relatedMasterFile, "RelValue", "rel_value");
            this.CreateFieldQuery<string>(relatedMasterFile, "Responsible", "responsible");
            this.CreateFieldQuery<string>(relatedMasterFile, "Responsible2", "responsible2");
            // SequenceNo is read only for files whose name contains neither "Header" nor "Lines";
            // both header and line files get 0. With a "…Header" file, a "…Lines" file and some
            // third file name, only the third reads its own sequence number.
            if (relatedMasterFile.MasterFileName.Contains("Header")
                || relatedMasterFile.MasterFileName.Contains("Lines"))
                this.SetValue("sequence_no", 0);
            else
                this.CreateFieldQuery<int>(relatedMasterFile, "SequenceNo", "sequence_no");
            // SequenceRef is always read, even where sequence_no was just forced to 0.
            this.CreateFieldQuery<int>(relatedMasterFile, "SequenceRef", "sequence_ref");
            this.CreateFieldQuery<string>(relatedMasterFile, "SerialNo", "serial_no");
            this.CreateFieldQuery<string>(relatedMasterFile, "ShortInfo", "short_info");
            this.CreateFieldQuery<string>(relatedMasterFile, "Status", "status");
            this.CreateFieldQuery<string>(relatedMasterFile, "SupArticle", "sup_article");
            this.CreateFieldQuery<string>(relatedMasterFile, "TaxCode", "tax_code");
            this.CreateFieldQuery<string>(relatedMasterFile, "TaxSystem", "tax_system");
            this.CreateFieldQuery<int>(relatedMasterFile, "TemplateId", "template_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "PaymentTerms", "terms_id");
            this.CreateFieldQuery<string>(relatedMasterFile, "Text1", "Text1");
            this.CreateFieldQuery<string>(relatedMasterFile, "Text2", "text2");
            this.CreateFieldQuery<string>(relatedMasterFile, "Text3", "text3");
            this.CreateFieldQuery<string>(relatedMasterFile, "Text4", "text4");
            this.CreateFieldQuery<string>(relatedMasterFile, "UnitCode", "unit_code");
            this.CreateFieldQuery<string>(relatedMasterFile, "UnitDescr", "unit_descr");
            // The number column is filled by a helper that takes no field or column name, so that
            // mapping is decided inside the helper.
            this.CreateNumberField(relatedMasterFile);
            // The voucher reference is read as long, like OrderId.
            this.CreateFieldQuery<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
            this.CreateFieldQuery<string>(relatedMasterFile, "VoucherType", "voucher_type");
            this.CreateFieldQuery<string>(relatedMasterFile, "Warehouse", "warehouse");
            this.CreateFieldQuery<string>(relatedMasterFile, "ZipCode", "zip_code");
        }
    }
}
