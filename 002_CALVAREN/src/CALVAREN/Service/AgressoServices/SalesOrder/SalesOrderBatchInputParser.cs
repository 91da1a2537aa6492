/*
 * Builds the column values of one sales-order batch input row for the algbatchinput table, with
 * asoheader as the master-file table. GetFieldsAndValues first sets two fixed values, the session
 * client and transaction type 42. It then reads the batch id from the header master file and the
 * remaining columns from the related master file through base-class helpers. Each helper call
 * pairs a master-file field name with a table column name, and its type argument is the type the
 * field value is read as, so the names and types here must match the related master file's fields.
 */
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.ReportBase;

namespace CALVAREN.Service.AgressoServices.SalesOrder
{
    /// <summary>
    /// The class holds only the table names and the field-to-column map; nothing here writes the
    /// row.
    /// </summary>
    internal sealed class SalesOrderBatchInputParser : BatchInputParser
    {
        /// <summary>
        /// Target table for the built row; SalesOrderService returns the same name.
        /// </summary>
        protected override string TableName => "algbatchinput";
        /// <summary>
        /// Master-file table name, matching the one SalesOrderService returns.
        /// </summary>
        protected override string MasterFileTableName => "asoheader";

        /// <summary>
        /// masterFile supplies only BatchID and every other mapped field comes from
        /// relatedMasterFile; neither argument is checked for null here.
        /// </summary>
        internal override void GetFieldsAndValues(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile)
        {
            // The client comes from the current Agresso session, not from either master file, so
            // the row is tied to the session's client.
            SetValue("client", Agresso.Foundation.AppContext.Current.Session.Client);
            // Transaction type 42 is fixed here; SalesOrderReportHandler passes the same 42 as the
            // report's trans_type parameter.
            SetValue("trans_type", "42");
            // The batch id is the only column read from the header; SalesOrderReportHandler reads
            // the same BatchID field for its batch_id parameter.
            CreateFieldQuery<string>(masterFile, "BatchID", "batch_id");
            CreateFieldQuery<string>(relatedMasterFile, "Account", "account");
            CreateFieldQuery<string>(relatedMasterFile, "Accountable", "accountable");
            CreateFieldQuery<string>(relatedMasterFile, "Address", "address");
            // The type argument sets how each field is read: int here, double for amounts and
            // rates, System.DateTime for dates, and long for order_id and voucher_ref.
            CreateFieldQuery<int>(relatedMasterFile, "AllocationKey", "allocation_key");
            CreateFieldQuery<double>(relatedMasterFile, "Amount", "amount");
            CreateFieldQuery<int>(relatedMasterFile, "AmountSet", "amount_set");
            CreateFieldQuery<string>(relatedMasterFile, "AparId", "apar_id");
            CreateFieldQuery<string>(relatedMasterFile, "AparIdRef", "apar_id_ref");
            CreateFieldQuery<string>(relatedMasterFile, "AparName", "apar_name");
            CreateFieldQuery<string>(relatedMasterFile, "ArtDescr", "art_descr");
            CreateFieldQuery<string>(relatedMasterFile, "Article", "article");
            CreateFieldQuery<string>(relatedMasterFile, "Att1Id", "att_1_id");
            CreateFieldQuery<string>(relatedMasterFile, "Att2Id", "att_2_id");
            CreateFieldQuery<string>(relatedMasterFile, "Att3Id", "att_3_id");
            CreateFieldQuery<string>(relatedMasterFile, "Att4Id", "att_4_id");
            CreateFieldQuery<string>(relatedMasterFile, "Att5Id", "att_5_id");
            CreateFieldQuery<string>(relatedMasterFile, "Att6Id", "att_6_id");
            CreateFieldQuery<string>(relatedMasterFile, "Att7Id", "att_7_id");
            CreateFieldQuery<string>(relatedMasterFile, "BankAccount", "bank_account");
            CreateFieldQuery<string>(relatedMasterFile, "ClientRef", "client_ref");
            // Date columns such as confirm_date are read as System.DateTime.
            CreateFieldQuery<System.DateTime>(relatedMasterFile, "ConfirmDate", "confirm_date");
            CreateFieldQuery<string>(relatedMasterFile, "Control", "control");
            CreateFieldQuery<double>(relatedMasterFile, "CurAmount", "cur_amount");
            CreateFieldQuery<string>(relatedMasterFile, "Currency", "currency");
            CreateFieldQuery<string>(relatedMasterFile, "DelMetDescr", "del_met_descr");
            CreateFieldQuery<string>(relatedMasterFile, "DelTermDescr", "del_term_descr");
            CreateFieldQuery<string>(relatedMasterFile, "DelivAddr", "deliv_addr");
            CreateFieldQuery<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
            CreateFieldQuery<string>(relatedMasterFile, "DelivCountr", "deliv_countr");
            CreateFieldQuery<System.DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
            CreateFieldQuery<string>(relatedMasterFile, "DelivMethod", "deliv_method");
            CreateFieldQuery<string>(relatedMasterFile, "DelivTerms", "deliv_terms");
            // Dim1 to Dim7 and DimValue1 to DimValue7 fill the seven dim_n and dim_value_n
            // columns, one field per column.
            CreateFieldQuery<string>(relatedMasterFile, "Dim1", "dim_1");
            CreateFieldQuery<string>(relatedMasterFile, "Dim2", "dim_2");
            CreateFieldQuery<string>(relatedMasterFile, "Dim3", "dim_3");
            CreateFieldQuery<string>(relatedMasterFile, "Dim4", "dim_4");
            CreateFieldQuery<string>(relatedMasterFile, "Dim5", "dim_5");
            CreateFieldQuery<string>(relatedMasterFile, "Dim6", "dim_6");
            CreateFieldQuery<string>(relatedMasterFile, "Dim7", "dim_7");
            CreateFieldQuery<string>(relatedMasterFile, "DimValue1", "dim_value_1");
            CreateFieldQuery<string>(relatedMasterFile, "DimValue2", "dim_value_2");
            CreateFieldQuery<string>(relatedMasterFile, "DimValue3", "dim_value_3");
            CreateFieldQuery<string>(relatedMasterFile, "DimValue4", "dim_value_4");
            CreateFieldQuery<string>(relatedMasterFile, "DimValue5", "dim_value_5");
            CreateFieldQuery<string>(relatedMasterFile, "DimValue6", "dim_value_6");
            CreateFieldQuery<string>(relatedMasterFile, "DimValue7", "dim_value_7");
            // The discount percent goes through its own helper instead of CreateFieldQuery and
            // takes no type argument, so how it is read is decided inside that helper.
            CreateDiscountFieldQuery(relatedMasterFile, "DiscPercent", "disc_percent");
            CreateFieldQuery<string>(relatedMasterFile, "Ean", "ean");
            CreateFieldQuery<double>(relatedMasterFile, "ExchRate", "exch_rate");
            CreateFieldQuery<string>(relatedMasterFile, "ExtOrdRef", "ext_ord_ref");
            CreateFieldQuery<string>(relatedMasterFile, "IntruleId", "intrule_id");
            CreateFieldQuery<int>(relatedMasterFile, "LineNo", "line_no");
            CreateFieldQuery<string>(relatedMasterFile, "Location", "location");
            // Field and column names differ here: LongInfo fills long_info1 while LongInfo2 fills
            // long_info2.
            CreateFieldQuery<string>(relatedMasterFile, "LongInfo", "long_info1");
            CreateFieldQuery<string>(relatedMasterFile, "LongInfo2", "long_info2");
            CreateFieldQuery<string>(relatedMasterFile, "Lot", "lot");
            CreateFieldQuery<string>(relatedMasterFile, "MainAparId", "main_apar_id");
            CreateFieldQuery<string>(relatedMasterFile, "MarkAttention", "mark_attention");
            CreateFieldQuery<string>(relatedMasterFile, "Markings", "markings");
            CreateFieldQuery<System.DateTime>(relatedMasterFile, "ObsDate", "obs_date");
            CreateFieldQuery<System.DateTime>(relatedMasterFile, "OrderDate", "order_date");
            CreateFieldQuery<long>(relatedMasterFile, "OrderId", "order_id");
            CreateFieldQuery<string>(relatedMasterFile, "OrderType", "order_type");
            CreateFieldQuery<string>(relatedMasterFile, "PayMethod", "pay_method");
            CreateFieldQuery<string>(relatedMasterFile, "PayTempId", "pay_temp_id");
            CreateFieldQuery<int>(relatedMasterFile, "Period", "period");
            CreateFieldQuery<string>(relatedMasterFile, "Place", "place");
            CreateFieldQuery<string>(relatedMasterFile, "Province", "province");
            CreateFieldQuery<string>(relatedMasterFile, "RelValue", "rel_value");
            CreateFieldQuery<string>(relatedMasterFile, "Responsible", "responsible");
            CreateFieldQuery<string>(relatedMasterFile, "Responsible2", "responsible2");
            CreateFieldQuery<int>(relatedMasterFile, "SequenceNo", "sequence_no");
            CreateFieldQuery<int>(relatedMasterFile, "SequenceRef", "sequence_ref");
            CreateFieldQuery<string>(relatedMasterFile, "SerialNo", "serial_no");
            CreateFieldQuery<string>(relatedMasterFile, "ShortInfo", "short_info");
            CreateFieldQuery<string>(relatedMasterFile, "Status", "status");
            CreateFieldQuery<string>(relatedMasterFile, "SupArticle", "sup_article");
            CreateFieldQuery<string>(relatedMasterFile, "TaxCode", "tax_code");
            CreateFieldQuery<string>(relatedMasterFile, "TaxSystem", "tax_system");
            CreateFieldQuery<int>(relatedMasterFile, "TemplateId", "template_id");
            // The related master file's TransType is also mapped to trans_type, the same column
            // that was set to 42 at the start of the method.
            CreateFieldQuery<string>(relatedMasterFile, "TransType", "trans_type");
            // PaymentTerms is stored under terms_id, one of the few columns whose name does not
            // follow the field name.
            CreateFieldQuery<string>(relatedMasterFile, "PaymentTerms", "terms_id");
            CreateFieldQuery<string>(relatedMasterFile, "Text1", "Text1");
            CreateFieldQuery<string>(relatedMasterFile, "Text2", "text2");
            CreateFieldQuery<string>(relatedMasterFile, "Text3", "text3");
            CreateFieldQuery<string>(relatedMasterFile, "Text4", "text4");
            CreateFieldQuery<string>(relatedMasterFile, "UnitCode", "unit_code");
            CreateFieldQuery<string>(relatedMasterFile, "UnitDescr", "unit_descr");
            CreateFieldQuery<double>(relatedMasterFile, "UnitPrice", "unit_price");
            // The number column is filled by a separate helper that takes only the related master
            // file; its field and column names are set inside that helper.
            CreateNumberField(relatedMasterFile);
            CreateFieldQuery<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
            CreateFieldQuery<string>(relatedMasterFile, "VoucherType", "voucher_type");
            CreateFieldQuery<string>(relatedMasterFile, "Warehouse", "warehouse");
            CreateFieldQuery<string>(relatedMasterFile, "ZipCode", "zip_code");
        }
    }
}
