/*
 * Turns one master-file record and its related record into a row for the batch input table, with
 * the header table named separately. The row's client comes from the current session, and its
 * transaction type is a fixed literal. The batch ID is read from the master file; every other
 * value is read from the related file under a field name that matches its column constant. The
 * line and sequence numbers are forced to zero or read, depending on the related file's name. The
 * percent and product-value fields go through their own helpers.
 */
using CALVAREN.Definition.Structures;
using Batch = CALVAREN.IDA.IntfDocsDataExchange.Masterfile.algbatchinput;
using Lines = CALVAREN.IDA.IntfDocsDataExchange.Masterfile.apoheader.Lines;

/// <summary>
/// Only supplies the table names and the column list; the base class decides how the collected
/// columns are used.
/// </summary>
internal sealed class ApoHeaderMapping : BatchRecordBase
{
    /// <summary>
    /// Target table for the row, separate from the header table returned below.
    /// </summary>
    protected override string GetTableName()
    {
        return "algbatchinput";
    }

    /// <summary>
    /// Header table name, which matches the apoheader column constants used for every field below.
    /// </summary>
    protected override string GetHeaderTableName()
    {
        return "apoheader";
    }

    /// <summary>
    /// Each call passes a source, a field name and a column constant, and the generic argument sets
    /// the expected value type, such as int for Period or long for OrderId. Renaming a field here
    /// must match the related file's field name, not the column constant.
    /// </summary>
    internal override void FillFromMasterFile(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile)
    {
        // The client is taken from the current session, not from either file, so a row built
        // outside a session has no client to use.
        AddColumn(Batch.Header.Client, Agresso.Foundation.AppContext.Current.Session.Client);
        AddColumn(Batch.Lines.trans_type, "41");
        // BatchID is the only value read from masterFile; the rest read from relatedMasterFile.
        AddField<string>(masterFile, "BatchID", Lines.BatchID);
        AddField<string>(relatedMasterFile, "Account", Lines.Account);
        AddField<string>(relatedMasterFile, "Accountable", Lines.Accountable);
        AddField<string>(relatedMasterFile, "Address", Lines.Address);
        AddField<int>(relatedMasterFile, "AllocationKey", Lines.AllocationKey);
        AddField<double>(relatedMasterFile, "Amount", Lines.Amount);
        AddField<int>(relatedMasterFile, "AmountSet", Lines.AmountSet);
        AddField<string>(relatedMasterFile, "AparId", Lines.AparId);
        AddField<string>(relatedMasterFile, "AparIdRef", Lines.AparIdRef);
        AddField<string>(relatedMasterFile, "AparName", Lines.AparName);
        AddField<string>(relatedMasterFile, "ArtDescr", Lines.ArtDescr);
        AddField<string>(relatedMasterFile, "Article", Lines.Article);
        AddField<string>(relatedMasterFile, "Att1Id", Lines.Att1Id);
        AddField<string>(relatedMasterFile, "Att2Id", Lines.Att2Id);
        AddField<string>(relatedMasterFile, "Att3Id", Lines.Att3Id);
        AddField<string>(relatedMasterFile, "Att4Id", Lines.Att4Id);
        AddField<string>(relatedMasterFile, "Att5Id", Lines.Att5Id);
        AddField<string>(relatedMasterFile, "Att6Id", Lines.Att6Id);
        AddField<string>(relatedMasterFile, "Att7Id", Lines.Att7Id);
        AddField<string>(relatedMasterFile, "BankAccount", Lines.BankAccount);
        AddField<string>(relatedMasterFile, "ClientRef", Lines.ClientRef);
        AddField<System.DateTime>(relatedMasterFile, "ConfirmDate", Lines.ConfirmDate);
        AddField<string>(relatedMasterFile, "ContractId", Lines.ContractId);
        AddField<string>(relatedMasterFile, "Control", Lines.Control);
        AddField<double>(relatedMasterFile, "CurAmount", Lines.CurAmount);
        AddField<string>(relatedMasterFile, "Currency", Lines.Currency);
        AddField<string>(relatedMasterFile, "DelMetDescr", Lines.DelMetDescr);
        AddField<string>(relatedMasterFile, "DelTermDescr", Lines.DelTermDescr);
        AddField<string>(relatedMasterFile, "DelivAddr", Lines.DelivAddr);
        AddField<string>(relatedMasterFile, "DelivAttention", Lines.DelivAttention);
        AddField<string>(relatedMasterFile, "DelivCountr", Lines.DelivCountr);
        AddField<System.DateTime>(relatedMasterFile, "DelivDate", Lines.DelivDate);
        AddField<string>(relatedMasterFile, "DelivMethod", Lines.DelivMethod);
        AddField<string>(relatedMasterFile, "DelivTerms", Lines.DelivTerms);
        AddField<string>(relatedMasterFile, "Dim1", Lines.Dim1);
        AddField<string>(relatedMasterFile, "Dim2", Lines.Dim2);
        AddField<string>(relatedMasterFile, "Dim3", Lines.Dim3);
        AddField<string>(relatedMasterFile, "Dim4", Lines.Dim4);
        AddField<string>(relatedMasterFile, "Dim5", Lines.Dim5);
        AddField<string>(relatedMasterFile, "Dim6", Lines.Dim6);
        AddField<string>(relatedMasterFile, "Dim7", Lines.Dim7);
        AddField<string>(relatedMasterFile, "DimValue1", Lines.DimValue1);
        AddField<string>(relatedMasterFile, "DimValue2", Lines.DimValue2);
        AddField<string>(relatedMasterFile, "DimValue3", Lines.DimValue3);
        AddField<string>(relatedMasterFile, "DimValue4", Lines.DimValue4);
        AddField<string>(relatedMasterFile, "DimValue5", Lines.DimValue5);
        AddField<string>(relatedMasterFile, "DimValue6", Lines.DimValue6);
        AddField<string>(relatedMasterFile, "DimValue7", Lines.DimValue7);
        // DiscPercent goes through AddPercentField instead of AddField<double>, so the base class
        // handles it apart from the other numeric fields.
        AddPercentField(relatedMasterFile, "DiscPercent", Lines.DiscPercent);
        AddField<string>(relatedMasterFile, "Ean", Lines.Ean);
        AddField<double>(relatedMasterFile, "ExchRate", Lines.ExchRate);
        AddField<string>(relatedMasterFile, "ExtOrdRef", Lines.ExtOrdRef);
        AddField<string>(relatedMasterFile, "ExtOrderId", Lines.ExtOrderId);
        AddField<string>(relatedMasterFile, "IntruleId", Lines.IntruleId);
        // The check is a case-sensitive substring match on the file name. For example, a name
        // containing "Header" writes 0 to line_no, while a name containing only "Lines" reads
        // LineNo from the file.
        if (relatedMasterFile.MasterFileName.Contains("Header"))
        {
            AddColumn(Lines.LineNo, 0);
        }
        else
        {
            AddField<int>(relatedMasterFile, "LineNo", Lines.LineNo);
        }
        AddField<string>(relatedMasterFile, "Location", Lines.Location);
        // LongInfo maps to the column long_info1, so the field name and the column name differ
        // here.
        AddField<string>(relatedMasterFile, "LongInfo", Lines.LongInfo);
        AddField<string>(relatedMasterFile, "LongInfo2", Lines.LongInfo2);
        AddField<string>(relatedMasterFile, "Lot", Lines.Lot);
        AddField<string>(relatedMasterFile, "MainAparId", Lines.MainAparId);
        AddField<string>(relatedMasterFile, "MarkAttention", Lines.MarkAttention);
        AddField<string>(relatedMasterFile, "MarkCtryCd", Lines.MarkCtryCd);
        AddField<string>(relatedMasterFile, "Markings", Lines.Markings);
        AddField<System.DateTime>(relatedMasterFile, "ObsDate", Lines.ObsDate);
        AddField<System.DateTime>(relatedMasterFile, "OrderDate", Lines.OrderDate);
        AddField<long>(relatedMasterFile, "OrderId", Lines.OrderId);
        AddField<string>(relatedMasterFile, "OrderType", Lines.OrderType);
        AddField<string>(relatedMasterFile, "PayMethod", Lines.PayMethod);
        AddField<string>(relatedMasterFile, "PayTemp", Lines.PayTemp);
        AddField<int>(relatedMasterFile, "Period", Lines.Period);
        AddField<string>(relatedMasterFile, "Place", Lines.Place);
        AddField<string>(relatedMasterFile, "Province", Lines.Province);
        AddField<string>(relatedMasterFile, "RelValue", Lines.RelValue);
        AddField<string>(relatedMasterFile, "Responsible", Lines.Responsible);
        AddField<string>(relatedMasterFile, "Responsible2", Lines.Responsible2);
        // Both "Header" and "Lines" names write 0 to sequence_no, so only a related file whose
        // name contains neither reads SequenceNo. With "Lines", LineNo is read above but
        // SequenceNo is still 0.
        if (relatedMasterFile.MasterFileName.Contains("Header") || relatedMasterFile.MasterFileName.Contains("Lines"))
        {
            AddColumn(Lines.SequenceNo, 0);
        }
        else
        {
            AddField<int>(relatedMasterFile, "SequenceNo", Lines.SequenceNo);
        }
        AddField<int>(relatedMasterFile, "SequenceRef", Lines.SequenceRef);
        AddField<string>(relatedMasterFile, "SerialNo", Lines.SerialNo);
        AddField<string>(relatedMasterFile, "ShortInfo", Lines.ShortInfo);
        AddField<string>(relatedMasterFile, "Status", Lines.Status);
        AddField<string>(relatedMasterFile, "SupArticle", Lines.SupArticle);
        AddField<string>(relatedMasterFile, "TaxCode", Lines.TaxCode);
        AddField<string>(relatedMasterFile, "TaxSystem", Lines.TaxSystem);
        AddField<int>(relatedMasterFile, "TemplateId", Lines.TemplateId);
        // PaymentTerms is written to the column terms_id, not to a column named after the field.
        AddField<string>(relatedMasterFile, "PaymentTerms", Lines.PaymentTerms);
        AddField<string>(relatedMasterFile, "Text1", Lines.Text1);
        AddField<string>(relatedMasterFile, "Text2", Lines.Text2);
        AddField<string>(relatedMasterFile, "Text3", Lines.Text3);
        AddField<string>(relatedMasterFile, "Text4", Lines.Text4);
        AddField<string>(relatedMasterFile, "UnitCode", Lines.UnitCode);
        AddField<string>(relatedMasterFile, "UnitDescr", Lines.UnitDescr);
        // No column constant is passed here; the helper chooses the target column and the value
        // from relatedMasterFile itself.
        AddProductValueOne(relatedMasterFile);
        AddField<long>(relatedMasterFile, "VoucherRef", Lines.VoucherRef);
        AddField<string>(relatedMasterFile, "VoucherType", Lines.VoucherType);
        AddField<string>(relatedMasterFile, "Warehouse", Lines.Warehouse);
        AddField<string>(relatedMasterFile, "ZipCode", Lines.ZipCode);
    }
}
