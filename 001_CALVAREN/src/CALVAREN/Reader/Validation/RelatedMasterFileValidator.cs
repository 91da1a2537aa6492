/*
 * Checks related master file rows for duplicate key field values and records every duplicate as an
 * error. ValidateAllRelatedMasterfilesOfSameType groups rows by their parent and stores each
 * parent in ParentMasterFile before the helpers run, because those helpers read their comparison
 * set from it. Notification task type groups go to a separate notification number check. Every
 * other group is compared row by row against the parent's full list of related files with the same
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Exceptions;
using System.Windows;

namespace CALVAREN.Reader.Validation
{
    internal class RelatedMasterFileValidator : ValidatorBase
    {
        #region Properties
        /// <summary>
        /// Set once per parent group by ValidateAllRelatedMasterfilesOfSameType and read by the
        /// helpers, so they only give correct results inside that loop.
        /// </summary>
        internal IMasterFile ParentMasterFile { get; set; }
        #endregion Properties

        internal void ValidateAllRelatedMasterfilesOfSameType(IRelatedMasterFile[] relatedMasterFiles)
        {

            // A single row already in error stops validation of the whole batch.
            if (relatedMasterFiles.Any(a => a.HasError))
            {

                return;
            }
            var groupedItems = relatedMasterFiles.GroupBy(a => a.ParentMasterFile);
            foreach (var relatedMasterFileGroup in groupedItems)
            {
                ParentMasterFile = relatedMasterFileGroup.Key;
                // The group's type is judged from its first row only.
                if (relatedMasterFileGroup.First().MasterFileName.Contains(Constants.MasterFile.NotificationTaskType))
                {
                    ValidationErrorLogger.ValidateNotificationNumberInNOTFRelatedMasterFile(relatedMasterFileGroup);
                    continue;
                }
                ValidateRepeatedKeyFields(relatedMasterFileGroup);
            }

        }

        private void ValidateRepeatedKeyFields(IEnumerable<IRelatedMasterFile> relatedMasterFiles)
        {
            foreach (var groupRelatedMasterFile in relatedMasterFiles.GroupBy(a => a.MasterFileName))
            {
                var existingKeyFieldValueCollection = GetKeyFieldValuesFromRelatedMasterFiles(groupRelatedMasterFile.Key).ToArray();

                foreach (var relatedMasterFile in groupRelatedMasterFile)
                {
                    try
                    {
                        var currentKeyFieldValues = GetCurrentKeyFieldValues(relatedMasterFile.Fields).ToArray();


                        // The existing collection includes the current row, so one match is the
                        // row itself. Matching is order-sensitive on stringified values: with keys
                        // ["A","1"], ["A","1"], ["B","2"], each of the first two counts 2 and both
                        // rows are flagged.
                        if (existingKeyFieldValueCollection.Count(a => a.SequenceEqual(currentKeyFieldValues)) <= 1)
                        {

                            continue;
                        }
                        // For characteristic valuation parents, the error names only the parent
                        // and the row, without key field names and values.
                        if (ParentMasterFile.MasterFileName.IsCharacteristicValuation())
                        {
                            // Each exception here is caught just below, so the row is marked and
                            // logged and the loop goes on to the next row.
                            throw new ArgumentListException(ParentMasterFile.Id, relatedMasterFile.DisplayName);
                        }
                        var keyFields = relatedMasterFile.Fields.Where(a => a.KeyField).ToList();
                        throw new ArgumentListException(ParentMasterFile.Id, relatedMasterFile.DisplayName, keyFields.Select(a => a.DisplayName), keyFields.Select(a => a.GetStringValue()));
                    }
                    catch (ArgumentListException rrme)
                    {
                        relatedMasterFile.HasError = true;
                        rrme.LogException();
                    }

                }
            }
        }

        private IEnumerable<List<string>> GetKeyFieldValuesFromRelatedMasterFiles(string relatedMfName)
        {
            // Key fields that already have an error or have a null value are left out, so those
            // rows compare on fewer values.
            return ParentMasterFile.RelatedMasterFiles.Where(a => a.MasterFileName == relatedMfName)
                                                      .Select(a => a.Fields.Where(b => b.KeyField && !b.HasError && b.Value != null)
                                                                                    .Select(b => (string)b.Value.ToString())
                                                                                    .ToList());
        }

        private static IEnumerable<string> GetCurrentKeyFieldValues(IEnumerable<IField> fields)
        {
            return fields.Where(a => a.KeyField && a.Value != null)
                                        .Select(b => (string)b.Value.ToString());
        }
    }
}
