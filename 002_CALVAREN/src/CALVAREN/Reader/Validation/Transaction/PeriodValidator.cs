/*
 * Flags records whose Period differs from the Period of the first record in their VoucherNo group,
 * or of the first record overall when that first record has no VoucherNo field. Each flagged
 * record gets HasError set, and an InvalidPeriodException carrying its SequenceNo is logged to the
 * report.
 */
using System.Linq;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Validation.Transaction
{
    internal sealed class PeriodValidator
    {
        /// <summary>
        /// Needs at least one record, since First throws on an empty array. Only the first record
        /// decides whether VoucherNo grouping is used.
        /// </summary>
        public static void ValidatePeriods(IRelatedMasterFile[] fileDetails)
        {
            if (fileDetails.First().FieldExists("VoucherNo"))
            {
                // GroupBy keeps the order in which each VoucherNo first appears, so a group's
                // reference record is its earliest one. For example, periods 3, 3, 4 under one
                // voucher flag only the third record.
                foreach (var group in fileDetails.GroupBy(x => x.GetFieldValue("VoucherNo")).Select(y => y.ToArray()).ToList())
                {
                    ValidateGroupPeriods(group);
                }
            }
            else
            {
                ValidateGroupPeriods(fileDetails);
            }
        }

        private static void ValidateGroupPeriods(IRelatedMasterFile[] fileDetails)
        {
            var period = fileDetails.First().GetFieldValue("Period");

            // all subsequent records with different period are invalid
            foreach (var file in fileDetails.Where(x => x.GetFieldValue("Period") != period))
            {
                file.HasError = true;
                Logger.Instance.LogToReport(new InvalidPeriodException(file.GetFieldValue("SequenceNo")));
                
            }
        }
    }
}
