/*
 * Checks employment master files for overlapping date ranges, grouped by resource and post. Each
 * group is compared both with itself and with the employments already stored in the shared
 * CalvarenContext for that resource. Any overlap flags every file in the group with HasError and
 * logs one EmploymentOverlappedDateException, keyed to the group's first file. ValidateRelations
 * separately logs a report warning for each related master file marked as a default relation.
 */
using CALVAREN.Common.Context;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Common.Context.Structure;
using System;
using System.Linq;
using CALVAREN.Common.Exceptions.Types;

internal sealed class EmploymentOverlapValidator
{
    private static void ValidateEmploymentsWithSameBasePostForOverlappedDate(CALVAREN.Definition.Structures.IMasterFile[] employmentMasterFiles)
    {
        // Cross-joins the group with itself and drops self-pairs, so each overlapping pair appears
        // in both orders. The test is strict, so ranges that only touch do not count: with A 1–10
        // and B 10–20, A.DateTo 10 > B.DateFrom 10 is false, so there is no overlap.
        var employments = employmentMasterFiles
            .SelectMany(employmentMasterFile => employmentMasterFiles, (first, second) => new { first, second })
            .Where(item => !item.first.Equals(item.second)
                           && item.first.GetDateFieldValue("DateFrom") < item.second.GetDateFieldValue("DateTo")
                           && item.first.GetDateFieldValue("DateTo") > item.second.GetDateFieldValue("DateFrom"))
            .Select(item => new
                {
                    first = item.first,
                    second = item.second
                })
            .Distinct();

        if (employments.Any())
        {
            // All files are flagged, but the report names only the first one; the final true
            // argument marks this as an overlap within the batch.
            IMasterFile firstEmployment = employmentMasterFiles.First();
            employmentMasterFiles.ToList().ForEach(o => o.HasError = true);

            Logger.Instance.LogToReport(new EmploymentOverlappedDateException(firstEmployment.Id, firstEmployment.GetFieldValue("ResourceId"),
                firstEmployment.GetFieldValue("PostId"), true));
        }
    }

    private static void ValidateEmploymentsAgressoForOverlappedDate(string employeeId, string post, IMasterFile[]
        employmentMasterFiles)
    {
        // Loads the resource's stored employments into the shared context before it is queried, so
        // the filter below sees current values for this employee.
        CalvarenContext.PersonnelEmployments.LoadValuesFromResourceId(employeeId);

        var matchingEmployments = CalvarenContext.PersonnelEmployments
            .Values.Where(o => o.Position == post && o.Resource == employeeId);

        // Pairs each incoming file with each stored employment on the same post. A stored row with
        // the same SequenceRef is the same employment, so it is skipped rather than reported as
        // overlapping itself.
        var employments = employmentMasterFiles
            .SelectMany(employmentMasterFile => matchingEmployments, (employment, structure) => new { employment, structure })
            .Where(item => item.structure.SequenceRef != item.employment.GetFieldValue("SequenceRef")
                           && item.employment.GetDateFieldValue("DateFrom") < item.structure.DateTo
                           && item.employment.GetDateFieldValue("DateTo") > item.structure.DateFrom)
            .Select(item => new
            {
                structure = item.structure,
                employment = item.employment
            })
            .Distinct();

        if (employments.Any())
        {
            IMasterFile firstEmployment = employmentMasterFiles.First();
            employmentMasterFiles.ToList().ForEach(o => o.HasError = true);

            // Uses the group key values rather than the file's fields, and passes false to mark an
            // overlap against stored employments.
            Logger.Instance.LogToReport(new EmploymentOverlappedDateException(firstEmployment.Id, employeeId,
                post, false));
        }
    }
    
    internal static void ValidateRelations(CALVAREN.Definition.Structures.IMasterFile[] masterfiles)
    {
        foreach (var masterfile in masterfiles)
        {
            foreach (var relatedMasterFile in masterfile.RelatedMasterFiles)
            {
                // Fields missing from a related file leave these empty or false, so the warning
                // text may show empty values.
                string sequence_ref = string.Empty;
                string rel_attr_id = string.Empty;
                string relationValue = string.Empty;
                bool defaultValue = false;

                foreach (var field in relatedMasterFile.Fields)
                {
                    switch (field.DatabaseName)
                    {
                        case "sequence_ref":
                            sequence_ref = field.Value;
                            break;
                        case "rel_attr_id":
                            rel_attr_id = field.Value;
                            break;
                        case "rel_value":
                            relationValue = field.Value;
                            break;
                        case "default_relation":
                            defaultValue = field.Value;
                            break;
                    }
                }
                // Only logs a warning; unlike the overlap checks, it sets no HasError flag.
                if (defaultValue)
                {
                    var warnMsg = $"Warning! - Relation sheet: Default is 'TRUE' and Relation Value is '{relationValue}' for Sequence reference '{sequence_ref}' and Related Attribute '{rel_attr_id}'. Only the default relation value defined in the ERP will be kept{Environment.NewLine}";

                    Logger.Instance.LogToReport(warnMsg);
                }
            }
        }
    }

    internal static void ValidateGroupedFiles(IMasterFile[] employmentMasterFiles)
    {
        // The anonymous key compares by value, so files with equal ResourceId and PostId share a
        // group. Each group runs both checks in turn, and each check can log its own report entry.
        var groupsMasterFile = employmentMasterFiles.GroupBy(o => new
        {
            Resource = o.GetFieldValue("ResourceId"), Position = o.GetFieldValue("PostId")
        });

        foreach (var group in groupsMasterFile)
        {
            ValidateEmploymentsWithSameBasePostForOverlappedDate(group.ToArray());
            ValidateEmploymentsAgressoForOverlappedDate(group.Key.Resource, group.Key.Position, group.ToArray());
        }
    }
}
