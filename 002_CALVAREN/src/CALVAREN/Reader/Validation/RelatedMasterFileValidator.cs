/*
 * Checks a batch of related master file entries for duplicates, grouping them by parent master
 * file and then by master file name. Each parent group is stored in ParentMasterFile before it is
 * checked, because the key-value lookup reads that parent's related files. Groups whose first name
 * contains "_Relation" go to RelationValidator; the others are checked for repeated key-field
 * values. Each duplicate is logged and its entry marked with HasError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Exceptions;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Validation.Relation;

namespace CALVAREN.Reader.Validation;

internal class RelatedMasterFileValidator
{
    internal IMasterFile? ParentMasterFile { get; set; }

    internal void ValidateAllRelatedMasterfilesOfSameType(IRelatedMasterFile[] relatedMasterFiles)
    {
        // The whole batch is skipped if any entry already has an error.
        if (!relatedMasterFiles.Any(x => x.HasError))
        {
            foreach(var mf in relatedMasterFiles.GroupBy(r => r.ParentMasterFile))
            {
                ParentMasterFile = mf.Key; 

                // Only the first entry's name decides the path for the whole parent group.
                if (mf.First().MasterFileName.Contains("_Relation"))
                {
                    RelationValidator.ValidateRelations(mf);
                }
                else
                {
                    ValidateRepeatedKeyFields(mf);
                }
            }
        }
    }

    private void ValidateRepeatedKeyFields(IEnumerable<IRelatedMasterFile> relatedMasterFiles)
    {
        foreach (var relatedMasterFile in relatedMasterFiles.GroupBy(r => r.MasterFileName))
        {
            // Built once per name group and reused for every entry in it.
            var existingKeyFieldValues = GetKeyFieldValuesFromRelatedMasterFiles(relatedMasterFile.Key)
                .ToArray();

            foreach (var relation in relatedMasterFile)
            {
                try
                {
                    var currentCompositeKeyFieldValues = GetCurrentKeyFieldValues(relation.Fields)
                        .ToArray();

                    // One match is tolerated and two or more count as repeated. For example, if
                    // two entries both have key values ["A","1"], each finds two matches and both
                    // are flagged.
                    if (existingKeyFieldValues.Count(x => x.SequenceEqual(currentCompositeKeyFieldValues)) > 1)
                    {
                        // Transaction master files report the repeat without listing the key
                        // fields and their values.
                        if (CommonHelper.IsTransactionMasterFile(ParentMasterFile.MasterFileName))
                        {
                            throw new RepeatedRelationException(ParentMasterFile.Id, relation.DisplayName);
                        }
                        var fieldsInRelation = relation.Fields.Where(f => f.KeyField).ToList();
                        throw new RepeatedRelationException(ParentMasterFile.Id, relation.DisplayName, fieldsInRelation.Select(f => f.DisplayName), fieldsInRelation.Select(f => f.GetStringValue()));
                    }
                }
                catch (RepeatedRelationException ex)
                {
                    // Catching here marks and logs only this entry, so the loop goes on checking
                    // the rest.
                    relation.HasError = true;
                    Logger.Instance.LogToReport(ex);
                }
            }
        }
    }

    private IEnumerable<List<string>> GetKeyFieldValuesFromRelatedMasterFiles(string relatedMfName)
    {
        // Key fields that have errors or null values are left out, so they never count toward a
        // match.
        return ParentMasterFile.RelatedMasterFiles
            .Where(n => n.MasterFileName == relatedMfName)
            .Select(r => r.Fields.Where(f => f.KeyField && !f.HasError && f.Value != null)
                .Select(f => (string)f.Value.ToString())
                .ToList());
    }

    private static IEnumerable<string> GetCurrentKeyFieldValues(IEnumerable<IField> fields)
    {
        return fields.Where(f => f.KeyField && f.Value != null)
            .Select(v => (string)v.Value.ToString());
    }
}
