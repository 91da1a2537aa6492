/*
 * Checks that master files belonging to one voucher share a Period. If the first file has a
 * VoucherNo field, files are grouped by voucher number and each group is checked separately;
 * otherwise the whole batch counts as one group.
 */
using System.Linq;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

internal sealed class VoucherGroupValidator
{
    public static void ValidateVoucherGroups(IRelatedMasterFile[] masterFiles)
    {
        // The array must not be empty, because First throws otherwise. Only the first file's
        // fields decide whether grouping applies.
        if (masterFiles.First().FieldExists("VoucherNo", true))
        {
            var voucherGroups = masterFiles
                .GroupBy(masterFile => masterFile.GetFieldValue("VoucherNo"))
                .Select(group => group.ToArray())
                .ToList();

            foreach (IRelatedMasterFile[] voucherGroup in voucherGroups)
            {
                ValidatePeriod(voucherGroup);
            }
        }
        else
        {
            ValidatePeriod(masterFiles);
        }
    }

    private static void ValidatePeriod(IRelatedMasterFile[] masterFiles)
    {
        // The group's first file sets the reference period. For example, periods P1, P1, P2 flag
        // only the third file, which is reported by its SequenceNo.
        string period = masterFiles.First().GetFieldValue("Period");
        foreach (IRelatedMasterFile masterFile in masterFiles.Where(item => item.GetFieldValue("Period") != period))
        {
            masterFile.HasError = true;
            Logger.Instance.LogToReport(new InvalidPeriodException(masterFile.GetFieldValue("SequenceNo")));
        }
    }
}
