/*
 * Checks that related transaction rows net to zero when amount validation is enabled in settings.
 * Rows are split into groups: by VoucherNo value when any row has that field, otherwise all rows
 * form one group. Each group goes to MarkRelatesAsFailed, which checks it only when every row has
 * TaxCode "0". An unbalanced group has all rows flagged and gets one report entry.
 */
using System;
using System.Linq;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Common.Settings;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Validation.Transaction;

internal sealed class AmountValidationHandler
{
    public static void ValidateAmounts(IRelatedMasterFile[] relatedMasters)
    {
        if (!SettingsManager.GetSettings().ValidateAmount)
        {
            return;
        }
        // If any row has a VoucherNo error, no rows are checked at all.
        if (!relatedMasters.Any((IRelatedMasterFile rel) => rel.FieldHasError("VoucherNo")))
        {
            if (relatedMasters.Any((IRelatedMasterFile rel) => ((IMasterFileBase)rel).FieldExists("VoucherNo", true)))
            {
                // Each distinct VoucherNo value forms one group, so rows with vouchers A, A, B are
                // checked as two separate groups.
                relatedMasters.GroupBy((IRelatedMasterFile rel) => ((IMasterFileBase)rel).GetFieldValue("VoucherNo")).Select((IGrouping<string, IRelatedMasterFile> g) => g.ToArray()).ToList().ForEach(MarkRelatesAsFailed);
            }
            else
            {
                MarkRelatesAsFailed(relatedMasters);
            }
        }
    }

    private static void MarkRelatesAsFailed(IRelatedMasterFile[] relatedMasters)
    {
        if (!relatedMasters.All((IRelatedMasterFile relGroup) => ((IMasterFileBase)relGroup).GetFieldValue("TaxCode") == "0"))
        {
            return;
        }
        // Empty amounts count as 0. For example, 100 and -99.5 sum to 0.5, which is outside the
        // 0.0001 tolerance below, so the group is flagged.
        double totalAmount = relatedMasters.Sum((IRelatedMasterFile rel) => string.IsNullOrEmpty(((IMasterFileBase)rel).GetFieldValue("Amount")) ? 0.0 : double.Parse(((IMasterFileBase)rel).GetFieldValue("Amount")));
        if (Math.Abs(totalAmount) >= 0.0001)
        {
            // Sequence numbers that fail to parse count as 0 in this min/max range, which is what
            // the report entry shows.
            int firstSeqNo = relatedMasters.Min(delegate(IRelatedMasterFile rel)
            {
                int.TryParse(((IMasterFileBase)rel).GetFieldValue("SequenceNo"), out var result);
                return result;
            });
            int lastSeqNo = relatedMasters.Max(delegate(IRelatedMasterFile rel)
            {
                int.TryParse(((IMasterFileBase)rel).GetFieldValue("SequenceNo"), out var result2);
                return result2;
            });
            relatedMasters.ToList().ForEach(delegate(IRelatedMasterFile rel)
            {
                rel.HasError = true;
            });
            Logger.Instance.LogToReport(new InvalidAmountSumException($"{firstSeqNo}", $"{lastSeqNo}", totalAmount));
        }
    }
}
