/*
 * Checks employment master files grouped by their Resource and Position values. Within a group, a
 * finding marks every file in the group with HasError and sends one ErrorRecord to
 * ErrorLogger.agar. A finding is either two files with overlapping dates or a file overlapping an
 * AttributeRegistry structure that has another SequenceRef. A separate entry point scans related
 * master files and passes a text line to DatabaseCache.aivg for each one whose fourth matched
 * field sets flagged.
 */
using CALVAREN.Common;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;

internal sealed class PersonnelEmploymentValidator {
    public PersonnelEmploymentValidator() {}

    /// <summary>
    /// Pairs each file with every other file not equal under object.Equals and compares with strict
    /// inequalities, so touching ranges pass. For example, files covering days 1 to 10 and 10 to 20
    /// give 10 &gt; 10, which is false. An overlap needs two files, so First never sees an empty
    /// group.
    /// </summary>
    private static void FlagOverlappingFiles(CALVAREN.Common.Interface.Structures.IMasterFile[] files) {
        var groupFiles = files;
        if (groupFiles.SelectMany(x => groupFiles, (first, second) => new { first, second }).Where(d => !object.Equals(d.first, d.second)).Where(e => e.first.GetDateFieldValue("DateFrom") < e.second.GetDateFieldValue("DateTo") && e.first.GetDateFieldValue("DateTo") > e.second.GetDateFieldValue("DateFrom")).Select(f => f.second).Distinct().Any()) {
            var firstFile = groupFiles.First();
            groupFiles.ToList().ForEach(i => i.HasError = true);
            var errorRecord = new ErrorRecord(firstFile.Id, firstFile.GetFieldValue("Resource"), firstFile.GetFieldValue("Position"), true);
            ErrorLogger.agar(errorRecord);
        }
    }

    private static void FlagStructureConflicts(string resource, string position, CALVAREN.Common.Interface.Structures.IMasterFile[] files) {
        var employmentPosition = position;
        var employmentResource = resource;
        // The registry is loaded for this resource first; the Where below is deferred and reads
        // Values only when Any enumerates it.
        AttributeRegistry.jsg().LoadValuesFromResourceId(employmentResource);
        var structures = AttributeRegistry.jsg().Values.Where(i => i.Position == employmentPosition && i.Resource == employmentResource);
        // A structure for this Position and Resource is a conflict when its SequenceRef differs
        // from the file's and its dates strictly overlap the file's. The record then passes false
        // where the overlap check passes true.
        if (files.SelectMany(k => structures, (employment, structure) => new { employment, structure })
            .Where(l => l.structure.SequenceRef != l.employment.GetFieldValue("SequenceRef"))
            .Where(m => m.employment.GetDateFieldValue("DateFrom") < m.structure.DateTo && m.employment.GetDateFieldValue("DateTo") > m.structure.DateFrom)
            .Select(o => o.structure).Distinct().Any()) {
            var firstFile = files.First();
            files.ToList().ForEach(p => p.HasError = true);
            var errorRecord = new ErrorRecord(firstFile.Id, employmentResource, employmentPosition, false);
            ErrorLogger.agar(errorRecord);
        }
    }

    internal static void LogFlaggedRelatedFiles(CALVAREN.Common.Interface.Structures.IMasterFile[] files) {
        foreach (var masterFile in files) {
            foreach (var relatedFile in masterFile.RelatedMasterFiles) {
                // These values are reset for each related file; for a repeated field name the last
                // value wins, and field names outside the four cases are skipped.
                var firstValue = string.Empty;
                var secondValue = string.Empty;
                var thirdValue = string.Empty;
                var flagged = false;
                foreach (var field in relatedFile.Fields) {
                    switch (field.DatabaseName) {
                        case "mLPb4xoT8s2jrXu0qh":
                            firstValue = field.Value;
                            continue;
                        case "mGCiuW4QAkadYKRry0":
                            secondValue = field.Value;
                            continue;
                        case "mdzQ9H8qT1ANGwK4Jy":
                            thirdValue = field.Value;
                            continue;
                        case "mDwo7KoIS3CKqjSa6k":
                            flagged = field.Value;
                            continue;
                    }
                }
                if (flagged) {
                    DatabaseCache.aivg(ResourceStrings.hjs(-994947236) + thirdValue + ResourceStrings.hjs(-994947309) + firstValue + ResourceStrings.hjs(-994947280) + secondValue + ResourceStrings.hjs(-994948912) + Environment.NewLine);
                }
            }
        }
    }

    internal static void ValidateGroupedFiles(CALVAREN.Common.Interface.Structures.IMasterFile[] files) {
        // Anonymous-type keys compare by value, so files with equal Resource and Position strings
        // share a group; one group can be logged by both checks.
        foreach (var group in files.GroupBy(m => new { Resource = m.GetFieldValue("Resource"), Position = m.GetFieldValue("Position") })) {
            PersonnelEmploymentValidator.FlagOverlappingFiles(group.ToArray());
            PersonnelEmploymentValidator.FlagStructureConflicts(group.Key.Resource, group.Key.Position, group.ToArray());
        }
    }
}
