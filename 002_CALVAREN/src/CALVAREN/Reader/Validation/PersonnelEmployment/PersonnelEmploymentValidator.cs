/*
 * Checks employment master files for overlapping date ranges and warns about relation rows marked
 * as default. ValidateOverlappedEmploymentDates groups files by resource and post, then runs two
 * checks on each group: one compares the files with each other, the other compares them with
 * employments already held in CalvarenContext. Either check that finds an overlap flags every file
 * in the group with HasError and logs one report entry.
 */
using System;
using System.Data;
using System.Linq;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Validation.PersonnelEmployment
{
    internal sealed class PersonnelEmploymentValidator
    {
        /// <summary>
        /// Two ranges overlap only when each starts strictly before the other ends, so ranges 1–10
        /// and 10–20 that merely touch are not reported.
        /// </summary>
        private static void ValidatePersonnelEmploymentOverlapsByPosition(IMasterFile[] masterFiles)
        {
            var personnelEmployments = masterFiles;
            // Pairs every file with every other file, so n files give n*(n-1) ordered pairs and
            // each overlap shows up twice; that does no harm, because only Any() is used.
            var employmentsGroupedByRelation = personnelEmployments
                .SelectMany(identity => personnelEmployments, 
                    (first, second) => new { first, second })
                .Where(pair => !pair.first.Equals(pair.second))
                .Where(pair => pair.first.GetDateFieldValue("DateFrom") < pair.second.GetDateFieldValue("DateTo") &&
                               pair.first.GetDateFieldValue("DateTo") > pair.second.GetDateFieldValue("DateFrom"))
            .Select(pair => new { pair.first, pair.second })
            .Distinct();

            if (employmentsGroupedByRelation.Any())
            {
                // The report names only the first file of the group, yet every file in the group
                // is flagged, including files that overlap nothing.
                var firstEmployment = personnelEmployments.First();
                personnelEmployments.ToList().ForEach(employment => employment.HasError = true);
                Logger.Instance.LogToReport(new
                    EmploymentOverlappedDateException(firstEmployment.Id,
                    firstEmployment.GetFieldValue("ResourceId"),
                    firstEmployment.GetFieldValue("PostId"), true));
            }
        }

        private static void ValidatePersonnelEmploymentOverlapsByResourceId(string resource, string position, IMasterFile[] masterFiles)
        {
            // Loading must come before the query below runs, because the query reads Values lazily
            // when Any() is called.
            CalvarenContext.PersonnelEmployments.LoadValuesFromResourceId(resource);

            var emplymentsByPosition = CalvarenContext
                .PersonnelEmployments
                .Values
                .Where(contextEmployment => contextEmployment.Position == position &&
                                            contextEmployment.Resource == resource);

            // Pairs each file in the group with each matching context employment of the same
            // resource and position.
            var employmentsGroupedByRelation = masterFiles
                .SelectMany(employment => emplymentsByPosition, 
                    (fileEmployment, contextEmployment) => new { employment = fileEmployment, structure = contextEmployment })
                .Where(pair => pair.structure.SequenceRef != pair.employment.GetFieldValue("SequenceRef") &&
                               pair.employment.GetDateFieldValue("DateFrom") < pair.structure.DateTo &&
                               pair.employment.GetDateFieldValue("DateTo") > pair.structure.DateFrom)
            .Select(pair => new { pair.structure, pair.employment })
            .Distinct();

            if (employmentsGroupedByRelation.Any())
            {
                var firstEmployment = masterFiles.First();
                masterFiles.ToList().ForEach(employment => employment.HasError = true);
                // The resource and position come from the group key instead of the file; the final
                // false marks this as the context-based check, where the other check passes true.
                Logger.Instance.LogToReport(new EmploymentOverlappedDateException(firstEmployment.Id,
                    resource,
                    position, false));
            }
        }

        internal static void ValidateDefaultValuesForEmploymentRelations(IMasterFile[] files)
        {
            string sequenceRefValue;
            string relatedAttrIdValue;

            foreach (var masterFile in files)
            {
                foreach (var relatedMasterFile in masterFile.RelatedMasterFiles)
                {
                    // Reset for each relation, so a relation that lacks a field never shows the
                    // value left over from the previous relation.
                    sequenceRefValue = string.Empty;
                    relatedAttrIdValue = string.Empty;
                    var relValue = string.Empty;
                    var defaultRelation = false;

                    foreach (var field in relatedMasterFile.Fields)
                    {
                        // Fields are matched by database column name, and any other column is
                        // ignored.
                        switch (field.DatabaseName)
                        {
                            case "sequence_ref":
                                sequenceRefValue = field.Value;
                                break;
                            case "rel_attr_id":
                                relatedAttrIdValue = field.Value;
                                break;
                            case "rel_value":
                                relValue = field.Value;
                                break;
                            case "default_relation":
                                defaultRelation = field.Value;
                                break;
                        }
                    }
                    // Only a warning: the file is not flagged with HasError.
                    if (defaultRelation)
                    {
                        var logInfo = @"Warning! - Relation sheet: Default is 'TRUE' and Relation Value is '" +
                                      relValue +
                                      "' for Sequence reference '" + sequenceRefValue +
                                      "' and Related Attribute '" + relatedAttrIdValue +
                                      "'. Only the default relation value defined in the ERP will be kept" +
                                      Environment.NewLine;
                        Logger.Instance.LogToReport(logInfo);
                    }
                }
            }
        }

        internal static void ValidateOverlappedEmploymentDates(IMasterFile[] files)
        {
            // The anonymous-type key compares by value, so files with equal ResourceId and PostId
            // strings fall into the same group.
            foreach (var filesByPostAndResource in files.GroupBy(masterFile => new { Resource = masterFile.GetFieldValue("ResourceId"),
                 Position = masterFile.GetFieldValue("PostId") }))
            {
                    // Both checks run on every group, so one group can be flagged and logged
                    // twice, once by each check.
                    ValidatePersonnelEmploymentOverlapsByPosition(filesByPostAndResource.ToArray());
                    ValidatePersonnelEmploymentOverlapsByResourceId(filesByPostAndResource.Key.Resource, filesByPostAndResource.Key.Position, filesByPostAndResource.ToArray());
            }
        }
    }
}
