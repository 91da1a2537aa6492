using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Context;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Validation.Common;

namespace CALVAREN.Reader.Validation.Attribute
{
    /// <summary>
    /// Class responsible for performing Mflows validation related to attribute master files
    /// </summary>
    internal sealed class AttributeValidationHandler
    {
        /// <summary>
        /// Checks whether duplicated attributes have different status or period
        /// </summary>
        /// <param name="masterFiles">Attribute master files list</param>
        internal static void ValidateRepeatedAttributes(IMasterFile[] masterFiles)
        {
            // Rows are grouped by the exact DimValue string, so values that differ only in case or
            // spacing fall into separate groups and are not treated as duplicates.
            IEnumerable<IGrouping<string, IMasterFile>> repeatedAttributes =
                masterFiles.GroupBy(x => x.GetFieldValue("DimValue"))
                .Where(grp => grp.Count() > 1);

            foreach (IGrouping<string, IMasterFile> repeatedAttribute in repeatedAttributes)
            {
                IMasterFile[] masterFilesWithSameAttribute =
                    repeatedAttribute.ToArray();

                // The warning is written only when no pair in the group overlaps in period and no
                // pair shares a status. Groups that fail either test are passed over silently here
                // and are neither logged nor rejected.
                if(CheckValidRepeatedAttribute(masterFilesWithSameAttribute) != true && CheckRepeatedAttribute(masterFilesWithSameAttribute) != true)
                    Logger.Instance.LogToReport("Attribute Value: " + repeatedAttribute.Key + ". WARNING: Duplicate value. It will be kept since it has different Period and Status.");
             }
        }

        /// <summary>
        /// Checks whether a master file's attribute already exists in environment.  
        /// </summary>
        /// <param name="masterFiles">Master files array</param>
        /// <param name="firstMasterFile">The first master file in order to apply validation</param>
        internal static void ValidateAttributeExists(IMasterFile[] masterFiles, IMasterFile firstMasterFile)
        {
            try
            {
                if (!CalvarenContext.AttributeDefinitions.ContainsKey(firstMasterFile.Attribute))
                    throw new NotExistingAttributeException(firstMasterFile.Attribute);
            }
            catch (Exception)
            {
                // Every row is marked as failed, not just the first one, because a missing
                // attribute makes the whole set unusable. The rethrow keeps the original exception
                // type for the caller.
                ValidationHelper.SetErrorToAllMasterfiles(masterFiles);
                throw;
            }
        }

        /// <summary>
        /// Checks whether has the same attribute value in all master files and the same as the first master file
        /// </summary>
        /// <param name="masterFiles">Master files array</param>
        /// <param name="firstMasterFile">The first master file in order to apply validation</param>
        internal static void ValidateAttributeIsTheSameInAllMasterFiles(IMasterFile[] masterFiles, IMasterFile firstMasterFile)
        {
            try
            {
                // A set of rows naming more than one Attribute property fails here before the
                // field-level comparison is made.
                if (masterFiles.Select(x => x.Attribute).Distinct().Count() > 1)
                    throw new InvalidAttributeException();

                CheckAttributeIsTheSame(masterFiles, firstMasterFile);
            }
            catch (Exception)
            {
                // Any mismatch invalidates all rows together, and the rethrow passes the original
                // exception to the caller unchanged.
                ValidationHelper.SetErrorToAllMasterfiles(masterFiles);
                throw;
            }
        }

        /// <summary>
        /// Verifies that the master file attribute matches the attribute name found in the overwritten master file
        /// </summary>
        /// <param name="masterFiles">All master files</param>
        /// <param name="firstMasterFile">First master file in order of overwritten period</param>
        private static void CheckAttributeIsTheSame(IMasterFile[] masterFiles, IMasterFile firstMasterFile)
        {
            // This comparison ignores case under the current culture, while the Distinct check
            // before it is case-sensitive. As a result, rows whose Attribute differs only in case
            // are rejected there before they reach this point.
            if (masterFiles.Any(
                    X => !string.Equals(X.GetFieldValue("Attribute"), firstMasterFile.Attribute, StringComparison.CurrentCultureIgnoreCase)))
            {
                IEnumerable<string> attributesDifferent =
                    masterFiles.Where(
                        X =>
                        !string.Equals(X.GetFieldValue("Attribute"), firstMasterFile.Attribute,
                                                    StringComparison.CurrentCultureIgnoreCase))
                               .Select(x => x.GetFieldValue("Attribute"))
                               .Distinct();

                throw new InvalidAttributeException(firstMasterFile.Attribute, attributesDifferent);
            }
        }

        /// <summary>
        /// Checks if there are duplicated rows whose periods overlap.
        /// </summary>
        /// <param name="masterFilesWithSameAttribute">Master files which are duplicated by Dimension Value</param>
        /// <returns>True if there are duplicated rows with overlapping periods</returns>
        private static bool CheckValidRepeatedAttribute(IMasterFile[] masterFilesWithSameAttribute)
        {
            // Pairs every row with every other row, so the work grows with the square of the group
            // size. Two rows overlap only when each starts strictly before the other ends, so From
            // 202301 To 202306 and From 202306 To 202312 do not overlap because they share only
            // the boundary value. Convert.ToInt32 returns 0 for a null field and throws for text
            // that is not a number.
            return masterFilesWithSameAttribute
                       .SelectMany(first => masterFilesWithSameAttribute, (first, second) => new { first, second })
                       .Where(pair => !Equals(pair.first, pair.second))
                       .Where(pair => Convert.ToInt32(pair.first.GetFieldValue("PeriodFrom")) < Convert.ToInt32(pair.second.GetFieldValue("PeriodTo")) && (Convert.ToInt32(pair.first.GetFieldValue("PeriodTo")) > Convert.ToInt32(pair.second.GetFieldValue("PeriodFrom"))))
                       .Select(pair => pair.second)
                       .Distinct()
                       .Any();

        }

        /// <summary>
        /// Checks if there are duplicated rows which have the same status.
        /// </summary>
        private static bool CheckRepeatedAttribute(IMasterFile[] masterFilesWithSameAttribute)
        {
            // Status values are compared with the string == operator, which is ordinal and
            // case-sensitive, so "N" and "n" count as different statuses. Any single pair with
            // equal status makes the whole group return true.
            return masterFilesWithSameAttribute
                        .SelectMany(first => masterFilesWithSameAttribute, (first, second) => new { first, second })
                        .Where(pair => !Equals(pair.first, pair.second))
                        .Where(pair => pair.first.GetFieldValue("Status") == pair.second.GetFieldValue("Status"))
                        .Select(pair => pair.second)
                        .Distinct()
                        .Any();

        }
    }
}
