using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Common.Log;
using CALVAREN.Common.Exceptions.Types;

namespace CALVAREN.Reader.Validation.Rate
{
    /// <summary>
    /// Validator for performing rates dates validation.
    /// </summary>
    internal sealed class RateValidator
    {
        #region InternalMethods

        /// <summary>
        /// If Rate Masterfile data does not have Overlapped Date, then nothing is reported.
        /// If Rate Masterfile data has Overlapped Date, then every rate of that group is marked as having an error
        /// and a RateOverlappedDateException is logged to the report.
        /// </summary>
        /// <param name="datasets">List of Masterfile.</param>
        internal static void ValidateOverlappedRateDates(IMasterFile[] datasets)
        {
            // Records are grouped on all five fields, so rates that differ only in AttributeId2 or
            // DimValue2 land in separate groups and are never compared with each other.
            foreach (var data in datasets.GroupBy(dataset => new
            {
                ValueId = dataset.GetFieldValue("ValueId"),
                AttributeId = dataset.GetFieldValue("AttributeId"),
                DimValue = dataset.GetFieldValue("DimValue"),
                AttributeId2 = dataset.GetFieldValue("AttributeId2"),
                DimValue2 = dataset.GetFieldValue("DimValue2"),
            }).Select(s => s.ToArray()))
            {
                // Every record is paired with every other one in its group. Two ranges overlap
                // when each starts before the other ends, so touching ranges (one's DateTo equal
                // to the next DateFrom) do not count. Pairs where both sides are the same record
                // are skipped, and a group of one never matches.
                if (data
                    .SelectMany(datasetCurrent => data, (datasetCurrent, datasetOrigin) => new { first = datasetCurrent, second = datasetOrigin })
                    .Where(rates => !Equals(rates.first, rates.second) 
                    && rates.first.GetDateFieldValue("DateFrom") < rates.second.GetDateFieldValue("DateTo") 
                    && rates.first.GetDateFieldValue("DateTo") > rates.second.GetDateFieldValue("DateFrom"))
                    .Select(rate => rate.second)
                    .Distinct()
                    .Any())
                {
                    // Only the first record's identifiers go into the single exception logged for
                    // the whole group.
                    var rate = data.First();
                    data.ToList().ForEach(s => s.HasError = true);

                    Logger.Instance.LogToReport(new RateOverlappedDateException(rate.GetFieldValue("ValueId"), rate.GetFieldValue("AttributeId"), rate.GetFieldValue("DimValue")));
                }
            }
        }
        #endregion
    }
}
