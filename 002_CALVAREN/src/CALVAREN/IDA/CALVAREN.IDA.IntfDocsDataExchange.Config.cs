namespace CALVAREN.IDA
{
    /// <summary />
    public static partial class IntfDocsDataExchange
    {
        /// <summary />
        public static partial class Masterfile
        {
            public static partial class algbatchinput
            {
                /// <summary />
                public static partial class Header
                {
                    /// <summary>
                    /// Get the client value
                    /// </summary>
                    public const string Client = "client";
                }

                /// <summary />
                public static partial class Lines
                {
                    /// <summary>
                    /// Get the trans_type value
                    /// </summary>
                    public const string trans_type = "trans_type";
                }

            }

            public static partial class apoheader
            {
                /// <summary />
                public static partial class Lines
                {
                    /// <summary>
                    /// Get the BatchID value
                    /// </summary>
                    public const string BatchID = "batch_id";

                    /// <summary>
                    /// Get the Account value
                    /// </summary>
                    public const string Account = "account";

                    /// <summary>
                    /// Get the Accountable value
                    /// </summary>
                    public const string Accountable = "accountable";

                    /// <summary>
                    /// Get the Address value
                    /// </summary>
                    public const string Address = "address";

                    /// <summary>
                    /// Get the AllocationKey value
                    /// </summary>
                    public const string AllocationKey = "allocation_key";

                    /// <summary>
                    /// Get the Amount value
                    /// </summary>
                    public const string Amount = "amount";

                    /// <summary>
                    /// Get the AmountSet value
                    /// </summary>
                    public const string AmountSet = "amount_set";

                    /// <summary>
                    /// Get the AparId value
                    /// </summary>
                    public const string AparId = "apar_id";

                    /// <summary>
                    /// Get the AparIdRef value
                    /// </summary>
                    public const string AparIdRef = "apar_id_ref";

                    /// <summary>
                    /// Get the AparName value
                    /// </summary>
                    public const string AparName = "apar_name";

                    /// <summary>
                    /// Get the ArtDescr value
                    /// </summary>
                    public const string ArtDescr = "art_descr";

                    /// <summary>
                    /// Get the Article value
                    /// </summary>
                    public const string Article = "article";

                    /// <summary>
                    /// Get the Att1Id value
                    /// </summary>
                    public const string Att1Id = "att_1_id";

                    /// <summary>
                    /// Get the Att2Id value
                    /// </summary>
                    public const string Att2Id = "att_2_id";

                    /// <summary>
                    /// Get the Att3Id value
                    /// </summary>
                    public const string Att3Id = "att_3_id";

                    /// <summary>
                    /// Get the Att4Id value
                    /// </summary>
                    public const string Att4Id = "att_4_id";

                    /// <summary>
                    /// Get the Att5Id value
                    /// </summary>
                    public const string Att5Id = "att_5_id";

                    /// <summary>
                    /// Get the Att6Id value
                    /// </summary>
                    public const string Att6Id = "att_6_id";

                    /// <summary>
                    /// Get the Att7Id value
                    /// </summary>
                    public const string Att7Id = "att_7_id";

                    /// <summary>
                    /// Get the BankAccount value
                    /// </summary>
                    public const string BankAccount = "bank_account";

                    /// <summary>
                    /// Get the ClientRef value
                    /// </summary>
                    public const string ClientRef = "client_ref";

                    /// <summary>
                    /// Get the ConfirmDate value
                    /// </summary>
                    public const string ConfirmDate = "confirm_date";

                    /// <summary>
                    /// Get the ContractId value
                    /// </summary>
                    public const string ContractId = "contract_id";

                    /// <summary>
                    /// Get the Control value
                    /// </summary>
                    public const string Control = "control";

                    /// <summary>
                    /// Get the CurAmount value
                    /// </summary>
                    public const string CurAmount = "cur_amount";

                    /// <summary>
                    /// Get the Currency value
                    /// </summary>
                    public const string Currency = "currency";

                    /// <summary>
                    /// Get the DelMetDescr value
                    /// </summary>
                    public const string DelMetDescr = "del_met_descr";

                    /// <summary>
                    /// Get the DelTermDescr value
                    /// </summary>
                    public const string DelTermDescr = "del_term_descr";

                    /// <summary>
                    /// Get the DelivAddr value
                    /// </summary>
                    public const string DelivAddr = "deliv_addr";

                    /// <summary>
                    /// Get the DelivAttention value
                    /// </summary>
                    public const string DelivAttention = "deliv_attention";

                    /// <summary>
                    /// Get the DelivCountr value
                    /// </summary>
                    public const string DelivCountr = "deliv_countr";

                    /// <summary>
                    /// Get the DelivDate value
                    /// </summary>
                    public const string DelivDate = "deliv_date";

                    /// <summary>
                    /// Get the DelivMethod value
                    /// </summary>
                    public const string DelivMethod = "deliv_method";

                    /// <summary>
                    /// Get the DelivTerms value
                    /// </summary>
                    public const string DelivTerms = "deliv_terms";

                    /// <summary>
                    /// Get the Dim1 value
                    /// </summary>
                    public const string Dim1 = "dim_1";

                    /// <summary>
                    /// Get the Dim2 value
                    /// </summary>
                    public const string Dim2 = "dim_2";

                    /// <summary>
                    /// Get the Dim3 value
                    /// </summary>
                    public const string Dim3 = "dim_3";

                    /// <summary>
                    /// Get the Dim4 value
                    /// </summary>
                    public const string Dim4 = "dim_4";

                    /// <summary>
                    /// Get the Dim5 value
                    /// </summary>
                    public const string Dim5 = "dim_5";

                    /// <summary>
                    /// Get the Dim6 value
                    /// </summary>
                    public const string Dim6 = "dim_6";

                    /// <summary>
                    /// Get the Dim7 value
                    /// </summary>
                    public const string Dim7 = "dim_7";

                    /// <summary>
                    /// Get the DimValue1 value
                    /// </summary>
                    public const string DimValue1 = "dim_value_1";

                    /// <summary>
                    /// Get the DimValue2 value
                    /// </summary>
                    public const string DimValue2 = "dim_value_2";

                    /// <summary>
                    /// Get the DimValue3 value
                    /// </summary>
                    public const string DimValue3 = "dim_value_3";

                    /// <summary>
                    /// Get the DimValue4 value
                    /// </summary>
                    public const string DimValue4 = "dim_value_4";

                    /// <summary>
                    /// Get the DimValue5 value
                    /// </summary>
                    public const string DimValue5 = "dim_value_5";

                    /// <summary>
                    /// Get the DimValue6 value
                    /// </summary>
                    public const string DimValue6 = "dim_value_6";

                    /// <summary>
                    /// Get the DimValue7 value
                    /// </summary>
                    public const string DimValue7 = "dim_value_7";

                    /// <summary>
                    /// Get the DiscPercent value
                    /// </summary>
                    public const string DiscPercent = "disc_percent";

                    /// <summary>
                    /// Get the Ean value
                    /// </summary>
                    public const string Ean = "ean";

                    /// <summary>
                    /// Get the ExchRate value
                    /// </summary>
                    public const string ExchRate = "exch_rate";

                    /// <summary>
                    /// Get the ExtOrdRef value
                    /// </summary>
                    public const string ExtOrdRef = "ext_ord_ref";

                    /// <summary>
                    /// Get the ExtOrderId value
                    /// </summary>
                    public const string ExtOrderId = "ext_order_id";

                    /// <summary>
                    /// Get the IntruleId value
                    /// </summary>
                    public const string IntruleId = "intrule_id";

                    /// <summary>
                    /// Get the LineNo value
                    /// </summary>
                    public const string LineNo = "line_no";

                    /// <summary>
                    /// Get the Location value
                    /// </summary>
                    public const string Location = "location";

                    /// <summary>
                    /// Get the LongInfo value
                    /// </summary>
                    public const string LongInfo = "long_info1";

                    /// <summary>
                    /// Get the LongInfo2 value
                    /// </summary>
                    public const string LongInfo2 = "long_info2";

                    /// <summary>
                    /// Get the Lot value
                    /// </summary>
                    public const string Lot = "lot";

                    /// <summary>
                    /// Get the MainAparId value
                    /// </summary>
                    public const string MainAparId = "main_apar_id";

                    /// <summary>
                    /// Get the MarkAttention value
                    /// </summary>
                    public const string MarkAttention = "mark_attention";

                    /// <summary>
                    /// Get the MarkCtryCd value
                    /// </summary>
                    public const string MarkCtryCd = "mark_ctry_cd";

                    /// <summary>
                    /// Get the Markings value
                    /// </summary>
                    public const string Markings = "markings";

                    /// <summary>
                    /// Get the ObsDate value
                    /// </summary>
                    public const string ObsDate = "obs_date";

                    /// <summary>
                    /// Get the OrderDate value
                    /// </summary>
                    public const string OrderDate = "order_date";

                    /// <summary>
                    /// Get the OrderId value
                    /// </summary>
                    public const string OrderId = "order_id";

                    /// <summary>
                    /// Get the OrderType value
                    /// </summary>
                    public const string OrderType = "order_type";

                    /// <summary>
                    /// Get the PayMethod value
                    /// </summary>
                    public const string PayMethod = "pay_method";

                    /// <summary>
                    /// Get the PayTemp value
                    /// </summary>
                    public const string PayTemp = "pay_temp";

                    /// <summary>
                    /// Get the Period value
                    /// </summary>
                    public const string Period = "period";

                    /// <summary>
                    /// Get the Place value
                    /// </summary>
                    public const string Place = "place";

                    /// <summary>
                    /// Get the Province value
                    /// </summary>
                    public const string Province = "province";

                    /// <summary>
                    /// Get the RelValue value
                    /// </summary>
                    public const string RelValue = "rel_value";

                    /// <summary>
                    /// Get the Responsible value
                    /// </summary>
                    public const string Responsible = "responsible";

                    /// <summary>
                    /// Get the Responsible2 value
                    /// </summary>
                    public const string Responsible2 = "responsible2";

                    /// <summary>
                    /// Get the SequenceNo value
                    /// </summary>
                    public const string SequenceNo = "sequence_no";

                    /// <summary>
                    /// Get the SequenceRef value
                    /// </summary>
                    public const string SequenceRef = "sequence_ref";

                    /// <summary>
                    /// Get the SerialNo value
                    /// </summary>
                    public const string SerialNo = "serial_no";

                    /// <summary>
                    /// Get the ShortInfo value
                    /// </summary>
                    public const string ShortInfo = "short_info";

                    /// <summary>
                    /// Get the Status value
                    /// </summary>
                    public const string Status = "status";

                    /// <summary>
                    /// Get the SupArticle value
                    /// </summary>
                    public const string SupArticle = "sup_article";

                    /// <summary>
                    /// Get the TaxCode value
                    /// </summary>
                    public const string TaxCode = "tax_code";

                    /// <summary>
                    /// Get the TaxSystem value
                    /// </summary>
                    public const string TaxSystem = "tax_system";

                    /// <summary>
                    /// Get the TemplateId value
                    /// </summary>
                    public const string TemplateId = "template_id";

                    /// <summary>
                    /// Get the PaymentTerms value
                    /// </summary>
                    public const string PaymentTerms = "terms_id";

                    /// <summary>
                    /// Get the Text1 value
                    /// </summary>
                    public const string Text1 = "Text1";

                    /// <summary>
                    /// Get the Text2 value
                    /// </summary>
                    public const string Text2 = "text2";

                    /// <summary>
                    /// Get the Text3 value
                    /// </summary>
                    public const string Text3 = "text3";

                    /// <summary>
                    /// Get the Text4 value
                    /// </summary>
                    public const string Text4 = "text4";

                    /// <summary>
                    /// Get the UnitCode value
                    /// </summary>
                    public const string UnitCode = "unit_code";

                    /// <summary>
                    /// Get the UnitDescr value
                    /// </summary>
                    public const string UnitDescr = "unit_descr";

                    /// <summary>
                    /// Get the VoucherRef value
                    /// </summary>
                    public const string VoucherRef = "voucher_ref";

                    /// <summary>
                    /// Get the VoucherType value
                    /// </summary>
                    public const string VoucherType = "voucher_type";

                    /// <summary>
                    /// Get the Warehouse value
                    /// </summary>
                    public const string Warehouse = "warehouse";

                    /// <summary>
                    /// Get the ZipCode value
                    /// </summary>
                    public const string ZipCode = "zip_code";
                }

            }

        }

    }

}
