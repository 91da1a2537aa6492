/*
 * Checks the relation rows grouped under one parent master file, reports each problem to the log
 * report and marks the related files as failed. ValidateRelations stores the parent and a display
 * key in static fields that every other helper reads, so it must run first, and each call replaces
 * the state left by the one before. It rejects repeated line keys, then merges the parent's stored
 * relations with the incoming rows. For each related attribute left with more than one relation,
 * it checks date ranges, start-date coverage, row order and overlapping values. The first check
 * that throws for an attribute ends the checks for that attribute only.
 */
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using Operation = CALVAREN.Common.Operation;

namespace CALVAREN.Reader.Validation.Relation
{
    public sealed class RelationValidator
    {
        #region Properties

        /// <summary>
        /// Set by ValidateRelations at the start of each run. Most helpers dereference it directly;
        /// only GetAttribute uses a null-conditional.
        /// </summary>
        public static IMasterFile ParentMasterFile { get; set; }

        /// <summary>
        /// Holds the first related file's DisplayName, which every exception below reports as the
        /// related-attribute key.
        /// </summary>
        private static string _relAttrValue;

        /// <summary>
        /// Pairs a relation value with a flag. The flag is true for relations that an incoming row
        /// created or matched, and false for stored relations that no row touched.
        /// </summary>
        private sealed class Entry
        {
            private RelationValueStructure _relationValue;
            private bool _flagged;

            internal RelationValueStructure GetRelationValue()
            {
                return _relationValue;
            }

            internal void SetRelationValue(RelationValueStructure value)
            {
                _relationValue = value;
            }

            internal bool IsFlagged()
            {
                return _flagged;
            }

            internal void SetFlagged(bool value)
            {
                _flagged = value;
            }
        }

        /// <summary>
        /// Caches the last active attribute value so it is fetched again only when the parent's
        /// attribute or key changes.
        /// </summary>
        private static AttributeValueStructure _perDeclaration;

        #endregion

        #region Methods

        #region Private static methods

        private static string GetRelatedAttributeKey()
        {
            return _relAttrValue;
        }

        private static void SetRelatedAttributeKey(string text)
        {
            _relAttrValue = text;
        }
        private static string GetParentMasterFileKey()
        {
            return ParentMasterFile.Id;
        }

        private static bool IsPersonnelEmployment()
        {
            // ReSharper disable once ExceptionNotDocumentedOptional
            return ParentMasterFile.MasterFileName == "PersonnelEmployment";
        }

        private static string GetAttribute()
        {
            return ParentMasterFile?.Attribute;
        }

        private static AttributeStructure GetParentAttributeDefinition()
        {
            return CalvarenContext.AttributeDefinitions[GetAttribute()];
        }

        /// <summary>
        /// The cache is reused only while both the attribute name and the parent key match;
        /// otherwise AttributeHelper is called again and the result replaces the cache.
        /// </summary>
        private static AttributeValueStructure GetActiveParentAttributeValue()
        {
            if (_perDeclaration == null ||
                _perDeclaration.Attribute != GetAttribute() ||
                _perDeclaration.Value != GetParentMasterFileKey())
            {
                _perDeclaration = AttributeHelper.GetActiveAttributeValue(GetAttribute(), GetParentMasterFileKey());
            }

            return _perDeclaration;
        }

        public static void ValidateRelations(IGrouping<IMasterFile, IRelatedMasterFile> relatedMasterFiles)
        {
            // When the setting is on, nothing is checked, logged or marked.
            if (SettingsManager.GetSettings().SkipAttributeValidation) return;

            // First() throws on an empty grouping, so each group must hold at least one file.
            SetRelatedAttributeKey(relatedMasterFiles.First().DisplayName);
            ParentMasterFile = relatedMasterFiles.Key;

            // A repeated line key stops the whole run here; CheckDuplicates has already logged it
            // and marked the files.
            if (!CheckDuplicates(relatedMasterFiles)) return;

            IEnumerable<Entry> relationResults = GetAllRelations(relatedMasterFiles);

            // Only attributes with two or more relations, counting stored and incoming ones
            // together, are checked; a single relation is never validated.
            foreach (IGrouping<string, Entry> repeatedRels in 
                relationResults.GroupBy(r => r.GetRelationValue().RelatedAttribute).Where(data => data.Count() > 1))
            {
                // The order matters only in that the first throwing check ends this attribute;
                // later attributes are still checked.
                try
                {
                    ValidateDateFromDateTo(repeatedRels);
                    ValidateDates(repeatedRels);
                    ValidateRelOrder(repeatedRels.ToArray());
                    ValidateRelationValues(repeatedRels.Key, repeatedRels.Select(r => r.GetRelationValue()));
                }
                catch (CalvarenExceptionBase ex)
                {
                    // One failing attribute marks every related file of the parent, not only the
                    // rows of that attribute.
                    relatedMasterFiles.ToList().ForEach(x => x.HasError = true);
                    Logger.Instance.LogToReport(ex);
                }
            }
        }

        /// <summary>
        /// Applies only when the parent is being inserted and the parent's attribute definition
        /// marks this relation as mandatory.
        /// </summary>
        private static void ValidateDates(IGrouping<string, Entry> relations)
        {
            if (ParentMasterFile.Operation != Operation.Insert) return;

            var attrStructure = GetParentAttributeDefinition().Relations.FirstOrDefault(w => w.Attribute == relations.Key);

            if (attrStructure == null || !attrStructure.Mandatory) return;

            // A parent without DateFrom is compared against 2099-12-31, so almost any dated
            // relation satisfies the check.
            var parentMasterFileDateFrom = ParentMasterFile.FieldExists("DateFrom", true) ?
                ParentMasterFile.GetDateFieldValue("DateFrom") : new DateTime(2099, 12, 31);

            // Some relation must start on or before the parent. For example, with the parent
            // starting 2020-01-01 and relations starting 2021-03-01 and 2022-01-01, this throws.
            if (!relations.Any(r => r.GetRelationValue().DateFrom != null && r.GetRelationValue().DateFrom <= parentMasterFileDateFrom))
            {
                throw new InvalidDateFromException(GetParentMasterFileKey(), GetRelatedAttributeKey(), relations.Key, parentMasterFileDateFrom.ToString(CommonHelper.GetConfigurationDateFormat()));
            }
        }

        private static void ValidateDateFromDateTo(
            IGrouping<string, Entry> relations)
        {
            // A null on either side makes the lifted comparison false, so relations missing a date
            // are never reported here.
            var invalidRelations = relations.Where(r => r.GetRelationValue().DateFrom > r.GetRelationValue().DateTo)
                .Select(r => r.GetRelationValue().Value).ToArray();
            if (CollectionHelpers.ArrayHasItems(invalidRelations))
            {
                throw new InvalidDateFromDateToException(GetParentMasterFileKey(), GetRelatedAttributeKey(),
                    relations.Key, invalidRelations);
            }
        }

        /// <summary>
        /// Without AllowDuplicates, any two relations of the attribute with overlapping dates
        /// conflict, whatever their values. With it, only relations that share a value and overlap
        /// conflict, and the first such value is reported.
        /// </summary>
        internal static void ValidateRelationValues(string attribute, IEnumerable<RelationValueStructure> relatedValues)
        {
            if (GetAllowDuplicates(attribute))
            {
                foreach (var key in relatedValues
                    .GroupBy(r => r.Value)
                    .Where(w => w.ToArray().Length > 1)
                    .ToArray())
                {
                    if (CollectionHelpers.ArrayHasItems(GetFilteredDuplicates(key.ToArray()).ToArray()))
                    {
                        throw new ConflictingRelValueException(GetParentMasterFileKey(), GetRelatedAttributeKey(),
                            attribute, new[] { key.Key });
                    }
                }
            }
            else
            {
                // relatedValues holds at least two relations, because the caller only passes
                // groups of two or more.
                var distValues = GetFilteredDuplicates(relatedValues.ToArray()).ToArray();

                if (CollectionHelpers.ArrayHasItems(distValues))
                {
                    throw new ConflictingRelValueException(GetParentMasterFileKey(), GetRelatedAttributeKey(),
                        attribute,
                        distValues.Select(x => x.Value).ToArray());
                }
            }
        }

        private static void ValidateRelOrder(IEnumerable<Entry> entries)
        {
            // Only flagged entries count, so stored relations that no incoming row touched cannot
            // cause an order error.
            var relations = entries
                .Where(e => e.IsFlagged())
                .Select(e => e.GetRelationValue())
                .ToArray();

            // Entries are sorted by start date, with the value as the tie-breaker; their line
            // numbers must then ascend.
            var ordered = relations
                .OrderBy(w => w.DateFrom)
                .ThenBy(r => r.Value)
                .ToArray();

            if (!ordered.Select(o => o.LineNumber).SequenceEqual(relations.Select(r => r.LineNumber).OrderBy(n => n)))
            {
                throw new InvalidRelationOrderException(GetParentMasterFileKey(), GetRelatedAttributeKey(),
                    relations.Select(r => r.Value),
                    ordered.Any(o => o.DateFrom != null || o.DateTo != null));
            }
        }

        /// <summary>
        /// Returns true when no key repeats. Every file in a repeated group is marked, and each
        /// group is reported once with its first key part.
        /// </summary>
        private static bool CheckDuplicates(
            IEnumerable<IRelatedMasterFile> relatedMasterFiles)
        {
            // The anonymous-type key compares by value. Most parents use (RelAttr, LineNo);
            // PersonnelEmployment parents use (Id, SequenceNo).
            var duplicates = relatedMasterFiles
                .GroupBy(k => new
                {
                    key1 = !IsPersonnelEmployment() ?
                                ((IMasterFileBase)k).GetFieldValue("RelAttr") : k.Id,
                    key2 = !IsPersonnelEmployment() ?
                                ((IMasterFileBase)k).GetFieldValue("LineNo") : ((IMasterFileBase)k).GetFieldValue("SequenceNo")
                })
                .Where(data => data.Count() > 1)
                .ToArray();

            foreach (var duplication in duplicates)
            {
                duplication.ToList().ForEach(y => y.HasError = true);

                if (IsPersonnelEmployment())
                {
                    Logger.Instance.LogToReport(new RepeatedEmploymentRelValueException(GetParentMasterFileKey(),
                        GetRelatedAttributeKey(), duplication.Key.key1));
                }
                else
                {
                    Logger.Instance.LogToReport(new RepeatedRelValueException(GetParentMasterFileKey(),
                        GetRelatedAttributeKey(), duplication.Key.key1));
                }
            }

            return !CollectionHelpers.ArrayHasItems(duplicates);
        }

        private static bool GetAllowDuplicates(string attribute)
        {
            var detailRelations = GetParentAttributeDefinition().Relations.FirstOrDefault(r => r.Attribute == attribute);

            return detailRelations != null && detailRelations.AllowDuplicates;
        }

        /// <summary>
        /// Returns the relations that overlap another relation in the array, or the whole array if
        /// any relation lacks a date.
        /// </summary>
        private static IEnumerable<RelationValueStructure> GetFilteredDuplicates(RelationValueStructure[] relations)
        {
            if (relations.Any(w => w.DateFrom == null || w.DateTo == null))
            {
                return relations;
            }

            // Ranges overlap only strictly. For example, Jan–Jun against May–Dec overlaps, but a
            // range ending 2020-06-30 and one starting 2020-06-30 do not. Pairs for which Equals
            // reports the same item are skipped, and Distinct removes repeats from the result.
            return relations
                .SelectMany(relationFrom => relations, (first, second) => new
                {
                    first,
                    second
                })
                .Where(w => !Equals(w.first, w.second))
                .Where(w => 
                    w.first.DateFrom < w.second.DateTo && w.first.DateTo > w.second.DateFrom)
                .Select(s => s.second)
                .Distinct();
        }

        /// <summary>
        /// Starts from the parent's stored relations, passed through Clone and left unflagged. Each
        /// incoming row then either updates the stored relation with the same line number and
        /// RelAttr, or is added as a new one; both are flagged.
        /// </summary>
        private static IEnumerable<Entry> GetAllRelations(IEnumerable<IRelatedMasterFile> relMasterFiles)
        {
            List<Entry> existingRanges;

            if (IsPersonnelEmployment())
            {
                // Stored PersonnelEmployment relations keep their stored order; the others are
                // ordered by line number.
                existingRanges = !CalvarenContext.PersonnelEmployments.ContainsKey(GetParentMasterFileKey()) ?
                    new List<Entry>() :
                    CalvarenContext.PersonnelEmployments[GetParentMasterFileKey()].Relations
                    .Select(CloneRelationResult)
                    .ToList();
            }
            else
            {
                existingRanges = GetActiveParentAttributeValue()?.Relations
                    .OrderBy(o => o.LineNumber)
                    .Select(CloneRelationResult)
                    .ToList() ?? new List<Entry>();
            }
            foreach (IRelatedMasterFile item in relMasterFiles)
            {
                // int.Parse throws a FormatException on a non-numeric value. This happens outside
                // the try in ValidateRelations, so it is not caught there.
                var lineNumber = IsPersonnelEmployment() ? int.Parse(item.GetFieldValue("SequenceNo")) : int.Parse(item.GetFieldValue("LineNo"));
                var relAttr = item.GetFieldValue("RelAttr");

                var valueExists = existingRanges.FirstOrDefault(r =>
                                r.GetRelationValue().LineNumber == lineNumber &&
                                r.GetRelationValue().RelatedAttribute == relAttr);
                if (valueExists == null)
                {
                    var entry = new Entry();
                    // Missing dates become 1900-01-01 and 2099-12-31, which keeps new relations
                    // from taking the all-conflicting null path in GetFilteredDuplicates.
                    entry.SetRelationValue(new RelationValueStructure
                    {
                        LineNumber = lineNumber,
                        DateFrom = !string.IsNullOrEmpty(item.GetFieldValue("DateFrom")) ?
                        item.GetDateFieldValue("DateFrom") : DateTime.Parse("1900-01-01"),
                        DateTo = !string.IsNullOrEmpty(item.GetFieldValue("DateTo")) ?
                            item.GetDateFieldValue("DateTo") : DateTime.Parse("2099-12-31"),
                        RelatedAttribute = item.GetFieldValue("RelAttr"),
                        Value = item.GetFieldValue("RelValue")
                    });
                    entry.SetFlagged(true);
                    existingRanges.Add(entry);
                }
                else
                {
                    // Dates are replaced only when the row supplies them, but the value is always
                    // replaced.
                    valueExists.SetFlagged(true);
                    valueExists.GetRelationValue().DateFrom = item.FieldExists("DateFrom", true) ? item.GetDateFieldValue("DateFrom") : valueExists.GetRelationValue().DateFrom;
                    valueExists.GetRelationValue().DateTo = item.FieldExists("DateTo", true) ? item.GetDateFieldValue("DateTo") : valueExists.GetRelationValue().DateTo;
                    valueExists.GetRelationValue().Value = item.GetFieldValue("RelValue");
                }
            }

            return existingRanges;
        }

        private static Entry CloneRelationResult(RelationValueStructure original)
        {
            var entry = new Entry();
            entry.SetFlagged(false);
            entry.SetRelationValue((RelationValueStructure)original.Clone());
            return entry;
        }

        #endregion
        #endregion
    }
}
