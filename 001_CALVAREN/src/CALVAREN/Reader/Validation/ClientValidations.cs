/*
 * Checks records, transaction lines and relations on the client before they are sent, and reports
 * each problem in one of three ways: flagging the record's HasError and logging an exception
 * through ErrorLogger, throwing to the caller after flagging, or writing a warning with
 * DatabaseCache.LogTransaction. Most checks read stored attributes, parameters, rules and matrices
 * from AttributeRegistry and AttributeHelper. ValidationErrorLogger keeps its parent record and
 * related-attribute name in static members, so ParentMasterFile must be set before
 * ValidateRelationValues runs. Each account-rule run builds a new AccountRuleCheck, whose fields
 * carry the current line, rule and dimension between its helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Exceptions.Types.DocArchive;
using CALVAREN.Common.Exceptions.Types.Transaction;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Internal.Implementation;
using DimFlag = CALVAREN.Common.Context.Account.DimFlag;

// The checks the client's validators call under these names. Each does what its twin on the
// server does (named in its summary), over the client's records and context; the errors are the
// server's exception types.
namespace CALVAREN.Reader.Validation
{
    /// <summary>Sets the error flag on every record (server: ValidationHelper.SetErrorToAllMasterfiles).</summary>
    internal static class TransactionChecker
    {
        /// <summary>
        /// ToList enumerates the sequence once, so a lazy query is run a single time. Each record
        /// is then flagged; an empty input flags nothing.
        /// </summary>
        internal static void HandleTransactionMasterfileError(IEnumerable<IMasterFile> masterFiles)
        {
            masterFiles.ToList().ForEach(masterFile => masterFile.HasError = true);
        }
    }

    /// <summary>Rates of the same value and attributes must not overlap in time (server: RateValidator.ValidateOverlappedRateDates).</summary>
    internal static class RateValidator
    {
        /// <summary>
        /// Within each group, any two distinct records whose date ranges overlap cause every record
        /// of that group to be flagged and one exception to be logged for the group.
        /// </summary>
        internal static void ValidateZone(IMasterFile[] datasets)
        {
            // The anonymous-type key compares all five field values, so two records share a group
            // only when every one of them is equal. A null value matches another null.
            foreach (var data in datasets.GroupBy(dataset => new
            {
                ValueId = dataset.GetFieldValue("ValueId"),
                AttributeId = dataset.GetFieldValue("AttributeId"),
                DimValue = dataset.GetFieldValue("DimValue"),
                AttributeId2 = dataset.GetFieldValue("AttributeId2"),
                DimValue2 = dataset.GetFieldValue("DimValue2"),
            }).Select(s => s.ToArray()))
            {
                // Every record is paired with every record of its group, itself included, and
                // Equals drops the self-pairs. The test is strict, so ranges that only touch do
                // not overlap. Example: A runs 1 Jan–1 Feb and B runs 1 Feb–1 Mar. For (A,B), 1
                // Feb > 1 Feb fails; for (B,A), 1 Feb < 1 Feb fails; so no error is raised.
                if (data.SelectMany(current => data, (current, origin) => new { first = current, second = origin })
                    .Any(rates => !Equals(rates.first, rates.second)
                                  && rates.first.GetDateFieldValue("DateFrom") < rates.second.GetDateFieldValue("DateTo")
                                  && rates.first.GetDateFieldValue("DateTo") > rates.second.GetDateFieldValue("DateFrom")))
                {
                    // The value id, attribute and dimension are grouping keys, so the first
                    // record's values stand for the whole group in the message.
                    var rate = data.First();
                    // The whole group is flagged, including records that overlap with no other
                    // record.
                    data.ToList().ForEach(s => s.HasError = true);
                    ErrorLogger.Log(new RateOverlappedDateException(rate.GetFieldValue("ValueId"), rate.GetFieldValue("AttributeId"), rate.GetFieldValue("DimValue")));
                }
            }
        }
    }

    /// <summary>With the HS_EQUAL_ID parameter set, a new personnel record's supplier must be its own id (server: PersonnelValidator.ValidateHsEqualParameter).</summary>
    internal static class PersonnelValidator
    {
        internal static void Validate(IMasterFile[] masterFiles)
        {
            // The check runs only when the parameter exists and its Flag is exactly "1". Otherwise
            // no record is looked at.
            if (AttributeRegistry.GetParameters().TryGetValue("HS_EQUAL_ID", out var parameter) && parameter.Flag == "1")
            {
                // Only inserted records are checked; updates and deletes pass untouched.
                foreach (var masterFile in masterFiles.Where(m => m.Operation == OperationType.Insert))
                {
                    var newSupplierId = masterFile.GetFieldValue("SupplierId");
                    // Plain string equality, so the comparison is case-sensitive: an id "a1" with
                    // a supplier "A1" is reported.
                    if (masterFile.Id != newSupplierId)
                    {
                        // Only the exception is logged; the record's HasError is left as it was.
                        ErrorLogger.Log(new PersonnelInvalidSupplierException(masterFile.DisplayName, masterFile.Id, newSupplierId));
                    }
                }
            }
        }
    }

    /// <summary>The existing relations of an updated value must not overlap (server: ExistingRelationValidator).</summary>
    internal static class MasterFileUpdateValidator
    {
        /// <summary>
        /// Reads the stored active value for the record's attribute and id. Its relations are
        /// grouped by related attribute, and only attributes holding two or more relations go on to
        /// the overlap check.
        /// </summary>
        internal static void Validate(IMasterFile masterFile)
        {
            try
            {
                var attributeValue = AttributeHelper.GetActiveAttributeValue(masterFile.Attribute, masterFile.Id);
                // No stored active value means there are no existing relations to compare, so the
                // record passes.
                if (attributeValue == null)
                {
                    return;
                }

                // Ordering by line number before GroupBy keeps each group's relations in line
                // order, because GroupBy preserves the order of its source.
                foreach (var attributeRelations in attributeValue.Relations.OrderBy(r => r.LineNumber).GroupBy(r => r.RelatedAttribute).Where(r => r.Count() > 1))
                {
                    try
                    {
                        // ValidateRelationValues reads the parent's id and attribute definition
                        // from this static property, so it must be set first. The value stays set
                        // after the call.
                        ValidationErrorLogger.ParentMasterFile = masterFile;
                        // Throws a ConflictingRelValueException when relations overlap. It is
                        // caught below and reported as an invalid-dates error for this related
                        // attribute.
                        ValidationErrorLogger.ValidateRelationValues(attributeRelations.Key, attributeRelations);
                    }
                    catch (CalvarenExceptionBase)
                    {
                        // The record is not flagged here. The logged exception names the related
                        // attribute whose relations clashed.
                        ErrorLogger.Log(new InvalidExistingRelDatesException(masterFile.Id, masterFile.DisplayName, attributeRelations.Key));
                    }
                }
            }
            catch (Exception)
            {
                // As on the server, an attribute whose values cannot be read is not checked.
            }
        }
    }

    /// <summary>Attribute records: the attribute exists, is the same throughout, and values are not repeated (server: AttributeValidationHandler).</summary>
    internal static class AttributeValidator
    {
        /// <summary>
        /// Only checks that the definition's attribute is registered. On failure, every record is
        /// flagged and the exception is passed on to the caller.
        /// </summary>
        internal static void ValidateCadreInsertUpdate(IMasterFile[] masterFiles, IMasterFile definition)
        {
            try
            {
                // The catch below also covers any exception from the registry lookup itself, so
                // that failure flags all records and propagates too.
                if (!AttributeRegistry.GetAttributes().ContainsKey(definition.Attribute))
                {
                    throw new NotExistingAttributeException(definition.Attribute);
                }
            }
            catch (Exception)
            {
                TransactionChecker.HandleTransactionMasterfileError(masterFiles);
                // A bare throw keeps the original exception and its stack trace after the flags
                // are set.
                throw;
            }
        }

        /// <summary>
        /// Checks that all records carry one Attribute and that each record's "Attribute" field
        /// names the definition's attribute, ignoring case. Any failure flags all records and
        /// rethrows.
        /// </summary>
        internal static void ValidateCadreDelete(IMasterFile[] masterFiles, IMasterFile definition)
        {
            try
            {
                // Example: records with attributes "A", "A" and "B" give two distinct values, so
                // the exception is thrown.
                if (masterFiles.Select(x => x.Attribute).Distinct().Count() > 1)
                {
                    throw new InvalidAttributeException();
                }

                // Example: with definition "C1" and field values "c1", "C2" and "C2", different
                // holds ["C2"]. Distinct uses the default comparer, so "C2" and "c2" would both be
                // listed.
                var different = masterFiles.Select(x => x.GetFieldValue("Attribute"))
                    .Where(a => !string.Equals(a, definition.Attribute, StringComparison.CurrentCultureIgnoreCase)).Distinct().ToList();
                if (different.Any())
                {
                    throw new InvalidAttributeException(definition.Attribute, different);
                }
            }
            catch (Exception)
            {
                TransactionChecker.HandleTransactionMasterfileError(masterFiles);
                throw;
            }
        }

        /// <summary>A repeated value is kept, with a warning, when its periods and status differ.</summary>
        internal static void ValidatePayheads(IMasterFile[] masterFiles)
        {
            // Only DimValue values given more than once are examined. Nothing is flagged or thrown
            // here; the method can only write a warning.
            foreach (var repeated in masterFiles.GroupBy(x => x.GetFieldValue("DimValue")).Where(g => g.Count() > 1))
            {
                var same = repeated.ToArray();
                // Ordered pairs of distinct records, so each two copies appear twice, once in each
                // order.
                var pairs = same.SelectMany(first => same, (first, second) => new { first, second }).Where(p => !Equals(p.first, p.second)).ToList();
                // Periods are compared as integers with a strict overlap test. Convert.ToInt32
                // gives 0 for a null string and throws FormatException for text that is not a
                // number.
                var periodsOverlap = pairs.Any(p => Convert.ToInt32(p.first.GetFieldValue("PeriodFrom")) < Convert.ToInt32(p.second.GetFieldValue("PeriodTo"))
                                                    && Convert.ToInt32(p.first.GetFieldValue("PeriodTo")) > Convert.ToInt32(p.second.GetFieldValue("PeriodFrom")));
                // True when any two copies share the same Status value.
                var statusRepeats = pairs.Any(p => p.first.GetFieldValue("Status") == p.second.GetFieldValue("Status"));
                // The warning is written only when the copies neither overlap in period nor share
                // a status. Any other combination produces no output from this method.
                if (!periodsOverlap && !statusRepeats)
                {
                    DatabaseCache.LogTransaction("Attribute Value: " + repeated.Key + ". WARNING: Duplicate value. It will be kept since it has different Period and Status.");
                }
            }
        }
    }

    /// <summary>All lines of a transaction (of a voucher, when the lines have one) are in one period (server: PeriodValidator).</summary>
    internal static class TransactionRelationsWriter
    {
        /// <summary>
        /// Delegates to the shared period check, which groups the lines by voucher when the lines
        /// have a VoucherNo field.
        /// </summary>
        internal static void HandleWalletTransactionEvents(IRelatedMasterFile[] lines)
        {
            TransactionLines.CheckSamePeriod(lines);
        }
    }

    /// <summary>The lines of each voucher are in one period (server: VoucherGroupValidator).</summary>
    internal static class TransactionRelationsPersister
    {
        /// <summary>
        /// Runs the same shared period check as the wallet handler.
        /// </summary>
        internal static void HandleCoinsTransactionEvents(IRelatedMasterFile[] lines)
        {
            TransactionLines.CheckSamePeriod(lines);
        }
    }

    /// <summary>AP and AR lines need an external invoice reference (server: ExtInvRefValidator).</summary>
    internal static class TransactionRelationsCommitter
    {
        /// <summary>
        /// Each line whose TransType is exactly "AP" or "AR" and whose ExtInvRef is null or empty
        /// is flagged, and one exception is logged per line.
        /// </summary>
        internal static void HandlePatronTransferEvents(IRelatedMasterFile[] lines)
        {
            foreach (var line in lines.Where(l => (l.GetFieldValue("TransType") == "AP" || l.GetFieldValue("TransType") == "AR") && string.IsNullOrEmpty(l.GetFieldValue("ExtInvRef"))))
            {
                line.HasError = true;
                ErrorLogger.Log(new MissingExtInvRefException(line.GetFieldValue("SequenceNo"), line.GetFieldValue("TransType")));
            }
        }
    }

    /// <summary>The ledger type and id of a line fit its transaction type (server: AparValidator).</summary>
    internal static class TransactionRelationsNotifier
    {
        /// <summary>
        /// Lines where TransType, AparType or AparId already carries a field error are skipped.
        /// Only lines whose three fields are free of errors are judged.
        /// </summary>
        internal static void HandleRegistrarTransactionEvents(IRelatedMasterFile[] lines)
        {
            foreach (var line in lines.Where(l => !(l.FieldHasError("TransType") || l.FieldHasError("AparType") || l.FieldHasError("AparId")) && IsWrongApar(l)))
            {
                line.HasError = true;
                ErrorLogger.Log(new InvalidAparException(line.GetFieldValue("SequenceNo"), line.GetFieldValue("AparId"), line.GetFieldValue("AparType"), line.GetFieldValue("TransType")));
            }
        }

        private static bool IsWrongApar(IRelatedMasterFile line)
        {
            var transType = line.GetFieldValue("TransType");
            var aparType = line.GetFieldValue("AparType");
            var aparId = line.GetFieldValue("AparId");
            // A GL line must not carry ledger type P or R. An AP line needs type P and an id, and
            // an AR line needs type R and an id. Any other transaction type always passes.
            // Example: AP, P and an empty id is wrong.
            return (transType == "GL" && !string.IsNullOrEmpty(aparType) && (aparType == "P" || aparType == "R"))
                   || (transType == "AP" && (aparType != "P" || string.IsNullOrEmpty(aparId)))
                   || (transType == "AR" && (aparType != "R" || string.IsNullOrEmpty(aparId)));
        }
    }

    internal static class TransactionLines
    {
        /// <summary>
        /// The array must hold at least one line, because First throws on an empty sequence.
        /// </summary>
        internal static void CheckSamePeriod(IRelatedMasterFile[] lines)
        {
            // Only the first line decides whether grouping by voucher applies. If that line has a
            // VoucherNo field, every line is grouped by its VoucherNo value.
            var groups = lines.First().FieldExists("VoucherNo")
                ? lines.GroupBy(x => x.GetFieldValue("VoucherNo")).Select(g => g.ToArray())
                : new[] { lines };
            foreach (var group in groups)
            {
                // The first line of each group sets the expected period. Example: periods 202401,
                // 202401 and 202402 flag the third line. If the order were 202402, 202401, 202401,
                // the last two lines would be flagged instead.
                var period = group.First().GetFieldValue("Period");
                foreach (var line in group.Where(x => x.GetFieldValue("Period") != period))
                {
                    line.HasError = true;
                    ErrorLogger.Log(new InvalidPeriodException(line.GetFieldValue("SequenceNo")));
                }
            }
        }
    }

    /// <summary>A document to archive names an existing file with an extension; its content is added (server: FileValidator).</summary>
    internal static class DocArchiveWriter
    {
        /// <summary>
        /// Checks the file name and path, then attaches the file's content as a new field. A
        /// failing check flags the record and logs the exception.
        /// </summary>
        internal static void HandleDocArchiveFile(IRelatedMasterFile relatedMasterFile)
        {
            try
            {
                var title = relatedMasterFile.GetFieldValue("Title");
                // A missing CoPath is treated as an empty path.
                var path = (relatedMasterFile.GetFieldValue("CoPath") ?? string.Empty).Replace("\r\n", "\\n");
                // A title or path that is given must have an extension. An empty title passes this
                // test.
                if ((!string.IsNullOrEmpty(title) && !Path.HasExtension(title)) || (!string.IsNullOrEmpty(path) && !Path.HasExtension(path)))
                {
                    throw new FileWithoutExtensionException(relatedMasterFile.Id, relatedMasterFile.DisplayName);
                }

                // An empty path passes the extension test above but is refused here.
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new FileNotExistsException(relatedMasterFile.Id, relatedMasterFile.DisplayName, path);
                }

                // Create makes a new field object on each call, so every document gets its own
                // content field.
                var content = ServiceLocator.Create<IField>();
                content.FieldName = "FileContent";
                content.FieldType = typeof(string);
                content.OwnerMasterFile = relatedMasterFile;
                // The whole file is read into memory and Base64-encoded. Only
                // CalvarenExceptionBase is caught below, so I/O errors from the read reach the
                // caller.
                content.Value = Convert.ToBase64String(File.ReadAllBytes(path));
                relatedMasterFile.Fields.Add(content);
            }
            catch (CalvarenExceptionBase exception)
            {
                relatedMasterFile.HasError = true;
                ErrorLogger.Log(exception);
            }
        }
    }

    /// <summary>The custom indexes of a document fit its document type's indexes (server: CustomIndexesValidator).</summary>
    internal static class DocArchiveCleaner
    {
        /// <summary>
        /// A document type with more than this many custom indexes (after the record's own
        /// attribute is removed) is refused outright.
        /// </summary>
        private const int MaxIndexes = 11;

        /// <summary>
        /// Each check throws, so the first failure ends the method. It flags the record and logs
        /// one exception; a record without a DocType is not checked.
        /// </summary>
        internal static void Handle(IRelatedMasterFile relatedMasterFile)
        {
            try
            {
                var docType = relatedMasterFile.GetFieldValue("DocType");
                if (string.IsNullOrEmpty(docType))
                {
                    return;
                }

                // An index on the record's own attribute is dropped, and the rest are sorted by
                // SequenceNo. The i-th remaining index then governs field CustomIndex(i+1).
                var indexes = AttributeRegistry.GetDocArchives()[docType].Indexes
                    .Where(index => index.Attribute != relatedMasterFile.Attribute).OrderBy(index => index.SequenceNo).ToArray();
                if (indexes.Length > MaxIndexes)
                {
                    throw new TooManyCustomIndexesException(relatedMasterFile.Id, relatedMasterFile.DisplayName, docType);
                }

                // A value in an index past the last defined one is refused (CustomIndex1 with no
                // index, CustomIndex2 with at most one, ... CustomIndex10 with at most nine).
                for (var number = 1; number <= 10; number++)
                {
                    if (indexes.Length < number && !string.IsNullOrEmpty(relatedMasterFile.GetFieldValue("CustomIndex" + number)))
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterFile.Id, relatedMasterFile.DisplayName, docType, "CustomIndex" + number);
                    }
                }

                for (var i = 0; i < indexes.Length; i++)
                {
                    var index = indexes[i];
                    var fieldName = "CustomIndex" + (i + 1);
                    // An index with no attribute leaves its field unchecked, even when the index
                    // is mandatory.
                    if (string.IsNullOrEmpty(index.Attribute))
                    {
                        continue;
                    }

                    var value = relatedMasterFile.GetFieldValue(fieldName);
                    // A mandatory index with an empty value fails. A field that is missing from
                    // the record and a field that is present but empty raise different exceptions.
                    if (string.IsNullOrEmpty(value) && index.Flag == DocArchiveFlag.Mandatory)
                    {
                        if (!relatedMasterFile.FieldExists(fieldName))
                        {
                            throw new CustomIndexNotIncludedException(relatedMasterFile.Id, relatedMasterFile.DisplayName, docType, fieldName);
                        }

                        throw new MandatoryException(relatedMasterFile.Id, relatedMasterFile.DisplayName, fieldName);
                    }

                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    // Example: a value of 12 characters against an index length of 10 throws with
                    // both lengths.
                    if (value.Length > index.Length)
                    {
                        throw new InvalidLengthException(relatedMasterFile.Id, relatedMasterFile.DisplayName, fieldName, value.Length, index.Length);
                    }

                    // The lookup ignores status. The value must exist; a closed value ("C") needs
                    // AllowClosed and a parked value ("P") needs AllowParked, while any other
                    // status passes.
                    var attributeValue = AttributeHelper.GetStatusIndependentAttributeValue(index.Attribute, value);
                    if (attributeValue == null || (attributeValue.Status == "C" && !index.AllowClosed) || (attributeValue.Status == "P" && !index.AllowParked))
                    {
                        throw new InvalidValueException(relatedMasterFile.Id, relatedMasterFile.DisplayName, fieldName, value);
                    }
                }
            }
            catch (CalvarenExceptionBase exception)
            {
                relatedMasterFile.HasError = true;
                ErrorLogger.Log(exception);
            }
        }
    }
}

namespace CALVAREN.Reader.Validation
{
    /// <summary>
    /// The relations of one parent record (server: RelationValidator): no line given twice, dates
    /// in order, mandatory relations starting by the parent's start, lines in date order, and no
    /// value repeated within overlapping dates unless the relation allows duplicates.
    /// </summary>
    internal static class ValidationErrorLogger
    {
        /// <summary>
        /// The master-file name that switches the duplicate key to the record's id and sequence,
        /// and takes existing relations from the personnel employment registry.
        /// </summary>
        private const string PersonnelEmployment = "PersonnelEmployment";

        /// <summary>
        /// Shared static state. Every check below reads it, and each entry point sets it before
        /// running its checks.
        /// </summary>
        internal static IMasterFile ParentMasterFile { get; set; }

        /// <summary>
        /// Set from the first related record's display name at the start of each grouped run, and
        /// passed into every exception the checks raise.
        /// </summary>
        private static string relatedAttributeKey;

        /// <summary>
        /// A relation paired with whether this run's input touched it. Entries read only from
        /// storage stay unflagged.
        /// </summary>
        private sealed class Entry
        {
            internal RelationValueStructure Relation { get; set; }

            internal bool Flagged { get; set; }
        }

        private static string ParentKey => ParentMasterFile.Id;

        private static bool IsPersonnelEmployment => ParentMasterFile.MasterFileName == PersonnelEmployment;

        /// <summary>
        /// The parent attribute's definition is looked up again from the registry on every use.
        /// </summary>
        private static AttributeStructure ParentAttributeDefinition => AttributeRegistry.GetAttributes()[ParentMasterFile?.Attribute];

        /// <summary>
        /// Stops after logging if any line key repeats. Otherwise it merges stored and incoming
        /// relations, and for each related attribute holding two or more relations runs four checks
        /// in order. The first failure in a group flags every related record of the parent, and the
        /// remaining groups are still checked.
        /// </summary>
        internal static void ValidateNotificationNumberInNOTFRelatedMasterFile(IGrouping<IMasterFile, IRelatedMasterFile> relatedMasterFiles)
        {
            relatedAttributeKey = relatedMasterFiles.First().DisplayName;
            ParentMasterFile = relatedMasterFiles.Key;
            // CheckDuplicates flags and logs the repeats itself, so the caller only needs its
            // result.
            if (!CheckDuplicates(relatedMasterFiles))
            {
                return;
            }

            foreach (var repeated in GetAllRelations(relatedMasterFiles).GroupBy(r => r.Relation.RelatedAttribute).Where(g => g.Count() > 1))
            {
                try
                {
                    ValidateDateFromDateTo(repeated);
                    ValidateDates(repeated);
                    ValidateRelOrder(repeated.ToArray());
                    ValidateRelationValues(repeated.Key, repeated.Select(r => r.Relation));
                }
                catch (CalvarenExceptionBase exception)
                {
                    // Every related record of this parent is flagged, not only the lines of the
                    // failing group.
                    relatedMasterFiles.ToList().ForEach(x => x.HasError = true);
                    ErrorLogger.Log(exception);
                }
            }
        }

        /// <summary>
        /// When the relation allows duplicates, only the same value given in overlapping periods
        /// conflicts. Otherwise any overlap between relations of the attribute conflicts, whatever
        /// the values. Example: X for 2020–2021 and Y for 2021–2022 conflict only when duplicates
        /// are not allowed.
        /// </summary>
        internal static void ValidateRelationValues(string attribute, IEnumerable<RelationValueStructure> relatedValues)
        {
            // A related attribute with no definition is treated as not allowing duplicates.
            var definition = ParentAttributeDefinition.Relations.FirstOrDefault(r => r.Attribute == attribute);
            if (definition != null && definition.AllowDuplicates)
            {
                foreach (var key in relatedValues.GroupBy(r => r.Value).Where(w => w.Count() > 1))
                {
                    if (GetFilteredDuplicates(key.ToArray()).Any())
                    {
                        throw new ConflictingRelValueException(ParentKey, relatedAttributeKey, attribute, new[] { key.Key });
                    }
                }
            }
            else
            {
                var values = GetFilteredDuplicates(relatedValues.ToArray()).ToArray();
                if (values.Any())
                {
                    throw new ConflictingRelValueException(ParentKey, relatedAttributeKey, attribute, values.Select(x => x.Value).ToArray());
                }
            }
        }

        /// <summary>
        /// Applies only to inserted parents and mandatory relations: some relation must start on or
        /// before the parent's DateFrom.
        /// </summary>
        private static void ValidateDates(IGrouping<string, Entry> relations)
        {
            if (ParentMasterFile.Operation != OperationType.Insert)
            {
                return;
            }

            var definition = ParentAttributeDefinition.Relations.FirstOrDefault(w => w.Attribute == relations.Key);
            if (definition == null || !definition.Mandatory)
            {
                return;
            }

            // A parent without a DateFrom field is compared against 31 Dec 2099, so any relation
            // that starts by then passes.
            var parentDateFrom = ParentMasterFile.FieldExists("DateFrom") ? ParentMasterFile.GetDateFieldValue("DateFrom") : new DateTime(2099, 12, 31);
            // A relation with no DateFrom never satisfies the test. Incoming lines without a
            // DateFrom were already given 1 Jan 1900 when the relations were merged.
            if (!relations.Any(r => r.Relation.DateFrom != null && r.Relation.DateFrom <= parentDateFrom))
            {
                throw new InvalidDateFromException(ParentKey, relatedAttributeKey, relations.Key, parentDateFrom.ToString(MasterFileRules.GetDateTimeFormat()));
            }
        }

        private static void ValidateDateFromDateTo(IGrouping<string, Entry> relations)
        {
            // Lifted comparison of nullable dates gives false when either date is null, so a
            // relation missing a date is not reported here.
            var invalid = relations.Where(r => r.Relation.DateFrom > r.Relation.DateTo).Select(r => r.Relation.Value).ToArray();
            if (invalid.Any())
            {
                throw new InvalidDateFromDateToException(ParentKey, relatedAttributeKey, relations.Key, invalid);
            }
        }

        private static void ValidateRelOrder(Entry[] entries)
        {
            var relations = entries.Where(e => e.Flagged).Select(e => e.Relation).ToArray();
            var ordered = relations.OrderBy(w => w.DateFrom).ThenBy(r => r.Value).ToArray();
            if (!ordered.Select(o => o.LineNumber).SequenceEqual(relations.Select(r => r.LineNumber).OrderBy(n => n)))
            {
                // The last argument tells the exception whether any of the relations carries a
                // date.
                throw new InvalidRelationOrderException(ParentKey, relatedAttributeKey, relations.Select(r => r.Value), ordered.Any(o => o.DateFrom != null || o.DateTo != null));
            }
        }

        /// <summary>
        /// The key is (RelAttr, LineNo), or (Id, SequenceNo) for personnel employment. Each
        /// repeated key flags its records and logs one exception. The method returns true only when
        /// no key repeats.
        /// </summary>
        private static bool CheckDuplicates(IEnumerable<IRelatedMasterFile> relatedMasterFiles)
        {
            var duplicates = relatedMasterFiles
                .GroupBy(k => new
                {
                    key1 = !IsPersonnelEmployment ? k.GetFieldValue("RelAttr") : k.Id,
                    key2 = !IsPersonnelEmployment ? k.GetFieldValue("LineNo") : k.GetFieldValue("SequenceNo")
                })
                .Where(data => data.Count() > 1)
                .ToArray();
            foreach (var duplication in duplicates)
            {
                duplication.ToList().ForEach(y => y.HasError = true);
                ErrorLogger.Log(IsPersonnelEmployment
                    ? (Exception)new RepeatedEmploymentRelValueException(ParentKey, relatedAttributeKey, duplication.Key.key1)
                    : new RepeatedRelValueException(ParentKey, relatedAttributeKey, duplication.Key.key1));
            }

            return !duplicates.Any();
        }

        /// <summary>
        /// If any relation lacks a start or end date, all of them are returned as conflicting.
        /// Otherwise it returns each relation that strictly overlaps another. Example: A for 2020,
        /// B from June 2020 to June 2021 and C from 2022 give A and B.
        /// </summary>
        private static IEnumerable<RelationValueStructure> GetFilteredDuplicates(RelationValueStructure[] relations)
        {
            if (relations.Any(w => w.DateFrom == null || w.DateTo == null))
            {
                return relations;
            }

            // Both orders of each pair are produced, so Distinct keeps one copy of each relation
            // that appears in several pairs.
            return relations.SelectMany(relationFrom => relations, (first, second) => new { first, second })
                .Where(w => !Equals(w.first, w.second) && w.first.DateFrom < w.second.DateTo && w.first.DateTo > w.second.DateFrom)
                .Select(s => s.second)
                .Distinct();
        }

        /// <summary>
        /// Stored relations come first, wrapped as unflagged entries. Each incoming record either
        /// updates the entry with the same line number and related attribute, or is added with its
        /// dates defaulting to 1 Jan 1900 and 31 Dec 2099. Either way, the entry it touches is
        /// flagged.
        /// </summary>
        private static IEnumerable<Entry> GetAllRelations(IEnumerable<IRelatedMasterFile> relatedMasterFiles)
        {
            IEnumerable<RelationValueStructure> existing;
            if (IsPersonnelEmployment)
            {
                existing = AttributeRegistry.GetPersonnelEmployments().ContainsKey(ParentKey)
                    ? AttributeRegistry.GetPersonnelEmployments()[ParentKey].Relations
                    : Enumerable.Empty<RelationValueStructure>();
            }
            else
            {
                existing = AttributeHelper.GetActiveAttributeValue(ParentMasterFile.Attribute, ParentKey)?.Relations.OrderBy(o => o.LineNumber)
                           ?? Enumerable.Empty<RelationValueStructure>();
            }

            // Stored relations are wrapped through Clone before the edits below write dates and
            // values into the entries.
            var ranges = existing.Select(r => new Entry { Relation = (RelationValueStructure)r.Clone() }).ToList();
            foreach (var item in relatedMasterFiles)
            {
                // int.Parse throws FormatException on an empty or non-numeric line number. That
                // exception is not a CalvarenExceptionBase, so the caller's catch does not handle
                // it.
                var lineNumber = int.Parse(IsPersonnelEmployment ? item.GetFieldValue("SequenceNo") : item.GetFieldValue("LineNo"));
                var relAttr = item.GetFieldValue("RelAttr");
                // An incoming record matches an entry only when both the line number and RelAttr
                // are equal.
                var found = ranges.FirstOrDefault(r => r.Relation.LineNumber == lineNumber && r.Relation.RelatedAttribute == relAttr);
                if (found == null)
                {
                    ranges.Add(new Entry
                    {
                        Flagged = true,
                        Relation = new RelationValueStructure
                        {
                            LineNumber = lineNumber,
                            DateFrom = !string.IsNullOrEmpty(item.GetFieldValue("DateFrom")) ? item.GetDateFieldValue("DateFrom") : new DateTime(1900, 1, 1),
                            DateTo = !string.IsNullOrEmpty(item.GetFieldValue("DateTo")) ? item.GetDateFieldValue("DateTo") : new DateTime(2099, 12, 31),
                            RelatedAttribute = relAttr,
                            Value = item.GetFieldValue("RelValue")
                        }
                    });
                }
                else
                {
                    // When the incoming record lacks a date field, the code reads the date from
                    // the list element at position lineNumber instead of keeping the matched
                    // entry's own date.
                    found.Flagged = true;
                    found.Relation.DateFrom = item.FieldExists("DateFrom") ? item.GetDateFieldValue("DateFrom") : ranges[lineNumber].Relation.DateFrom;
                    found.Relation.DateTo = item.FieldExists("DateTo") ? item.GetDateFieldValue("DateTo") : ranges[lineNumber].Relation.DateTo;
                    found.Relation.Value = item.GetFieldValue("RelValue");
                }
            }

            return ranges;
        }
    }

    internal static class MasterFileNameExtensions
    {
        /// <summary>Whether the parent of a repeated relation is a transaction (its report then names no key fields).</summary>
        internal static bool IsCharacteristicValuation(this string masterFileName) => MasterFileRules.IsTransaction(masterFileName);
    }
}

namespace CALVAREN.Reader.Validation
{
    /// <summary>
    /// The account rules of transaction and amendment lines (server: AccountRuleValidationHandler):
    /// one rule for the account and period, the transaction type of the rule, and for each of the
    /// seven dimensions a value the rule's flag, relation, matrix and default allow.
    /// </summary>
    internal static class RelatedFileProcessor
    {
        /// <summary>
        /// Transaction lines are checked against the rule's transaction type as well as its
        /// dimensions.
        /// </summary>
        internal static void HandleAccountTransactionEvents(IRelatedMasterFile[] lines)
        {
            new AccountRuleCheck().Validate(lines, true);
        }

        /// <summary>
        /// Amendment lines skip the transaction-type check and need no TransType to be checked.
        /// </summary>
        internal static void DoAmendmentValidations(IEnumerable<IRelatedMasterFile> lines)
        {
            new AccountRuleCheck().Validate(lines, false);
        }

        /// <summary>
        /// A fresh instance is made per call. Its fields carry the current line, rule, dimension
        /// and value so that the helpers, including nested checks of other dimensions, share them
        /// without parameters.
        /// </summary>
        private sealed class AccountRuleCheck
        {
            /// <summary>
            /// Dimensions are numbered Dim1 to Dim7 in field names and 0 to 6 in rule.Dim.
            /// </summary>
            private const int MaxAccountDimNumber = 7;
            /// <summary>
            /// MatrixId 0 means no matrix, and 1 to 7 points at another dimension of the same rule.
            /// Values of 10 and above name a registry matrix; values of 8 and 9 yield no values.
            /// </summary>
            private const int MinMatrixId = 10;
            /// <summary>
            /// Attributes with more active values than this skip the combination check, and a log
            /// entry says so.
            /// </summary>
            private const int MaxComboAttributeValues = 50000;
            private const string ActiveStatus = "N";
            private const string OptionalMaintenance = "O";

            /// <summary>
            /// Dimensions already checked through a nested call, which the loop in ValidateDims
            /// then skips.
            /// </summary>
            private readonly List<int> validatedDims = new List<int>();
            private IRelatedMasterFile line;
            private string fieldName;
            private string dimFieldName;
            private string sequenceNo;
            private string currentValue;
            private AccountDimRule dimRule;
            private int currentPeriod;
            private AccountRuleStructure rule;

            /// <summary>
            /// Each line needs exactly one rule covering its period before its type and dimensions
            /// are checked. Errors on one line never stop the others.
            /// </summary>
            internal void Validate(IEnumerable<IRelatedMasterFile> lines, bool checkTransType)
            {
                var rules = AttributeRegistry.GetAccountRules();
                foreach (var current in lines)
                {
                    this.line = current;
                    this.sequenceNo = current.GetFieldValue("SequenceNo");
                    var account = current.GetFieldValue("Account");
                    var period = current.GetFieldValue("Period");
                    var transType = current.GetFieldValue("TransType");
                    // Lines missing a sequence number, account, period, or (for transactions) type
                    // are skipped without any error.
                    if (string.IsNullOrEmpty(this.sequenceNo) || string.IsNullOrEmpty(account) || string.IsNullOrEmpty(period) || (checkTransType && string.IsNullOrEmpty(transType)))
                    {
                        continue;
                    }

                    // The period must be an integer; int.Parse throws outside any Guard otherwise.
                    this.currentPeriod = int.Parse(period);
                    if (!rules.ContainsKey(account))
                    {
                        continue;
                    }

                    // Both period bounds are inclusive. Example: a rule for 202401–202412 covers a
                    // line in period 202412.
                    var possible = rules[account].Where(ar => ar.PeriodFrom <= this.currentPeriod && this.currentPeriod <= ar.PeriodTo).ToArray();
                    if (this.ValidateRuleNumber(possible))
                    {
                        this.rule = possible.First();
                        if (checkTransType)
                        {
                            // A type mismatch is logged and flags the line, but the dimensions are
                            // still checked afterwards.
                            this.Guard(() =>
                            {
                                if (transType != this.rule.Type)
                                {
                                    throw new InvalidAccountTypeException(this.sequenceNo, this.rule.Type, transType);
                                }
                            });
                        }

                        this.ValidateDims();
                    }
                }
            }

            /// <summary>
            /// Only CalvarenExceptionBase is caught: the line is flagged and the exception logged.
            /// Any other exception, such as an unknown dimension flag, leaves Validate.
            /// </summary>
            private void Guard(Action check)
            {
                try
                {
                    check();
                }
                catch (CalvarenExceptionBase exception)
                {
                    this.line.HasError = true;
                    ErrorLogger.Log(exception);
                }
            }

            /// <summary>
            /// valid is set before each throw because the throw leaves the lambda. Guard catches
            /// it, and the method returns false so the line's dimensions are not checked.
            /// </summary>
            private bool ValidateRuleNumber(AccountRuleStructure[] rules)
            {
                var valid = true;
                this.Guard(() =>
                {
                    if (!rules.Any())
                    {
                        valid = false;
                        throw new InvalidAccRuleValueException(this.sequenceNo, "No rules defined for this period");
                    }

                    if (rules.Length > 1)
                    {
                        valid = false;
                        throw new InvalidAccRuleValueException(this.sequenceNo, "Overlapping rules defined for this period");
                    }
                });
                return valid;
            }

            /// <summary>
            /// Each dimension runs under its own Guard, so one failing dimension still lets the
            /// rest be checked. Dimensions checked earlier through recursion are skipped.
            /// </summary>
            private void ValidateDims()
            {
                this.validatedDims.Clear();
                for (var dimIndex = 0; dimIndex < MaxAccountDimNumber; dimIndex++)
                {
                    if (!this.validatedDims.Contains(dimIndex))
                    {
                        // The loop variable of a for statement is one variable for all iterations,
                        // so the lambda captures a per-iteration copy instead.
                        var index = dimIndex;
                        this.Guard(() => this.ValidateDim(index));
                    }
                }
            }

            private void ValidateDim(int dimIndex)
            {
                this.dimFieldName = "Dim" + (dimIndex + 1);
                // A dimension whose field already has an error is not judged again.
                if (this.line.FieldHasError(this.dimFieldName))
                {
                    return;
                }

                this.currentValue = this.line.GetFieldValue(this.dimFieldName);
                // Rule slots may be null. A null slot, like one without an attribute, means the
                // dimension must stay empty.
                this.dimRule = this.rule.Dim[dimIndex];
                this.fieldName = this.dimFieldName + " (" + (string.IsNullOrEmpty(this.dimRule?.Attribute) ? "NO ATTRIBUTE" : this.dimRule.Attribute) + ")";
                if (string.IsNullOrEmpty(this.dimRule?.Attribute))
                {
                    if (!string.IsNullOrEmpty(this.currentValue))
                    {
                        throw new InvalidAccRuleValueException(this.sequenceNo, this.fieldName + " does not accept values");
                    }

                    return;
                }

                switch (this.dimRule.Flag)
                {
                    case DimFlag.Mandatory:
                        if (string.IsNullOrEmpty(this.currentValue))
                        {
                            // An empty mandatory value is only warned about when the rule can
                            // still supply one through a matrix, related attribute or default. The
                            // break skips the combination check and fills in nothing.
                            if (this.dimRule.MatrixId != 0 || !string.IsNullOrEmpty(this.dimRule.RelatedAttribute) || !string.IsNullOrEmpty(this.dimRule.DefaultValue))
                            {
                                DatabaseCache.LogTransaction("Transaction SeqNo: " + this.sequenceNo + ". WARNING: No value defined for mandatory " + this.fieldName + ". Default value will be used if defined in the rule");
                                break;
                            }

                            throw new InvalidAccRuleValueException(this.sequenceNo, this.fieldName + " must have a value.");
                        }

                        this.ValidateDimCombination();
                        break;
                    case DimFlag.Optional:
                        // An optional dimension with neither a value nor a default is accepted as
                        // it is.
                        if (string.IsNullOrEmpty(this.currentValue) && string.IsNullOrEmpty(this.dimRule.DefaultValue))
                        {
                            break;
                        }

                        // Attributes whose Maintenance is "O" are not checked for optional
                        // dimensions.
                        if (AttributeRegistry.GetAttributes().TryGetValue(this.dimRule.Attribute, out var attribute) && attribute.Maintenance == OptionalMaintenance)
                        {
                            break;
                        }

                        this.ValidateDimCombination();
                        break;
                    case DimFlag.Fixed:
                        // Fixed dimensions are always checked, even when empty, because the check
                        // may fill in their value.
                        this.ValidateDimCombination();
                        break;
                    case DimFlag.NoCheck:
                        break;
                    default:
                        // This exception is not a CalvarenExceptionBase, so it passes through
                        // Guard and out of Validate.
                        throw new ArgumentOutOfRangeException("Dim rule flag " + this.dimRule.Flag + " not defined");
                }
            }

            private void ValidateDimCombination()
            {
                // An attribute missing from the registry counts as zero values and is still
                // checked, but attribute stays null for the wildcard lookup below.
                var totalValues = AttributeRegistry.GetAttributes().TryGetValue(this.dimRule.Attribute, out var attribute) ? attribute.ActiveValuesCount : 0;
                if (totalValues > MaxComboAttributeValues)
                {
                    DatabaseCache.LogTransaction("Account rule validation against " + this.dimRule.Attribute + " will be run by the ERP since its defined values (" + totalValues + ") are higher than maximum allowed (" + MaxComboAttributeValues + ")");
                    return;
                }

                // With a related attribute, the candidates are values linked to the related
                // dimension or field. Otherwise they are all values of the attribute, whatever
                // their status.
                var possible = !string.IsNullOrEmpty(this.dimRule.RelatedAttribute)
                    ? this.GetRelatedDimAllowedValues()
                    : AttributeHelper.GetStatusIndependentAttributeValues(this.dimRule.Attribute).ToArray();
                if (this.dimRule.Flag == DimFlag.Fixed)
                {
                    // For fixed dimensions, the candidates narrow to active values whose period
                    // range includes the line's period.
                    possible = possible.Where(ad => ad.Status == ActiveStatus && ad.PeriodFrom <= this.currentPeriod && this.currentPeriod <= ad.PeriodTo).ToArray();
                    if (this.dimRule.MatrixId != 0)
                    {
                        // A matrix result replaces the narrowed list entirely; it holds zero or
                        // one value.
                        possible = this.GetFixedDimValue();
                        if (possible.Length > 1)
                        {
                            throw new InvalidAccRuleValueException(this.sequenceNo, "Invalid " + this.fieldName + " flag. It can't be fixed as there are multiple possible values");
                        }
                    }

                    if (string.IsNullOrEmpty(this.currentValue) && possible.Any())
                    {
                        // An empty fixed dimension takes the first candidate. SetDim also updates
                        // currentValue, so the final check judges the filled value.
                        this.SetDim(possible[0].Code);
                    }

                    if (!possible.Any())
                    {
                        throw new InvalidAccRuleValueException(this.sequenceNo, this.fieldName + " was expected to have a fixed value but related rules failed to retrieve an accepted one");
                    }
                }

                if (!string.IsNullOrEmpty(this.dimRule.RelatedAttribute))
                {
                    var allowWildcard = attribute?.Relations.FirstOrDefault(r => r.Attribute == this.dimRule.RelatedAttribute)?.AllowWildcard;
                    // A relation that allows wildcards accepts any value when no linked candidates
                    // exist. A null attribute gives null here, which is not true.
                    if (possible.Length == 0 && allowWildcard == true)
                    {
                        return;
                    }
                }

                this.FinalValidation(possible);
            }

            private void SetDim(string value)
            {
                // The line's field is written only if it exists, but currentValue is always
                // updated.
                this.line.Fields.FirstOrDefault(f => f.FieldName == this.dimFieldName)?.SetValue(value);
                this.currentValue = value;
            }

            /// <summary>
            /// Finds the related value in another dimension holding the related attribute, or else
            /// in a line field chosen by RelatedAttributeId. It returns this attribute's values
            /// linked to that value; an empty related value gives no candidates.
            /// </summary>
            private AttributeValueStructure[] GetRelatedDimAllowedValues()
            {
                var relatedValue = string.Empty;
                var relatedRule = this.rule.Dim.FirstOrDefault(dr => dr?.Attribute == this.dimRule.RelatedAttribute);
                if (relatedRule != null)
                {
                    var index = Array.IndexOf(this.rule.Dim, relatedRule);
                    relatedValue = this.line.GetFieldValue("Dim" + (index + 1));
                    // An empty fixed related dimension is checked first so that it can be filled,
                    // then its value is read again.
                    if (relatedRule.Flag == DimFlag.Fixed && string.IsNullOrEmpty(relatedValue))
                    {
                        this.RecursivelyValidateDim(index);
                        relatedValue = this.line.GetFieldValue("Dim" + (index + 1));
                    }
                }
                else
                {
                    // A RelatedAttributeId outside these four cases leaves the related value
                    // empty, so there are no candidates.
                    switch (this.dimRule.RelatedAttributeId)
                    {
                        case "A0":
                            relatedValue = this.line.GetFieldValue("Account");
                            break;
                        case "A2":
                            relatedValue = this.line.GetFieldValue("Currency");
                            break;
                        case "A1":
                            relatedValue = this.line.GetFieldValue("TaxCode");
                            break;
                        case "GK":
                            relatedValue = this.line.GetFieldValue("TaxSystem");
                            break;
                    }
                }

                return string.IsNullOrEmpty(relatedValue)
                    ? new AttributeValueStructure[0]
                    : AttributeHelper.GetStatusIndependentAttributeValues(this.dimRule.Attribute)
                        .Where(d => d.Relations.Any(r => r.RelatedAttribute == this.dimRule.RelatedAttribute && r.Value == relatedValue)).ToArray();
            }

            /// <summary>
            /// Saves the four fields for the current dimension, checks the other dimension, then
            /// restores them. An exception from the other dimension passes up to the Guard of the
            /// dimension being checked, which logs it and flags the line.
            /// </summary>
            private void RecursivelyValidateDim(int dimIndex)
            {
                var savedDimFieldName = this.dimFieldName;
                var savedFieldName = this.fieldName;
                var savedValue = this.currentValue;
                var savedRule = this.dimRule;
                try
                {
                    this.ValidateDim(dimIndex);
                }
                finally
                {
                    // Marked in finally so that ValidateDims never checks that dimension a second
                    // time, even after it failed.
                    this.validatedDims.Add(dimIndex);
                }

                this.dimFieldName = savedDimFieldName;
                this.fieldName = savedFieldName;
                this.currentValue = savedValue;
                this.dimRule = savedRule;
            }

            /// <summary>
            /// For MatrixId 1 to 7, reads the pointed-to dimension's code and follows its
            /// DirectRelationValue to this attribute. For 10 and above, it asks the matrix with the
            /// codes of up to four dimensions. No match gives an empty array.
            /// </summary>
            private AttributeValueStructure[] GetFixedDimValue()
            {
                if (this.dimRule.MatrixId <= MaxAccountDimNumber)
                {
                    // Example: MatrixId 3 reads rule.Dim[2] and field Dim3.
                    var relatedRule = this.rule.Dim[this.dimRule.MatrixId - 1];
                    if (relatedRule.Flag == DimFlag.Fixed)
                    {
                        this.RecursivelyValidateDim(this.dimRule.MatrixId - 1);
                    }

                    var relatedCode = this.line.GetFieldValue("Dim" + this.dimRule.MatrixId);
                    if (!string.IsNullOrEmpty(relatedCode) && !string.IsNullOrEmpty(relatedRule.Attribute))
                    {
                        var relatedValue = AttributeHelper.GetStatusIndependentAttributeValue(relatedRule.Attribute, relatedCode);
                        var found = relatedValue == null ? null : AttributeHelper.GetStatusIndependentAttributeValue(this.dimRule.Attribute, relatedValue.DirectRelationValue);
                        if (found != null)
                        {
                            return new[] { found };
                        }
                    }
                }
                else if (this.dimRule.MatrixId >= MinMatrixId)
                {
                    var matrix = AttributeRegistry.GetMatrices()[this.dimRule.MatrixId];
                    // The matrix must produce values for this dimension's own attribute, or the
                    // rule's matrix setup is reported as an error.
                    if (matrix.DimAttribute != this.dimRule.Attribute)
                    {
                        throw new InvalidAccRuleValueException(this.sequenceNo, this.fieldName + " has an error on it's matrix definition");
                    }

                    var values = matrix.GetDimValues(this.GetRelatedDimCode(matrix.Attribute1), this.GetRelatedDimCode(matrix.Attribute2), this.GetRelatedDimCode(matrix.Attribute3), this.GetRelatedDimCode(matrix.Attribute4));
                    // Only the first matrix value is used. A code that is not among the stored
                    // attribute values gives no candidate.
                    var found = values.Any() ? AttributeHelper.GetStatusIndependentAttributeValue(this.dimRule.Attribute, values.First()) : null;
                    if (found != null)
                    {
                        return new[] { found };
                    }
                }

                return new AttributeValueStructure[0];
            }

            private string GetRelatedDimCode(string matrixAttribute)
            {
                // Matrices may use fewer than four attributes. An unused slot passes null as its
                // code.
                if (string.IsNullOrEmpty(matrixAttribute))
                {
                    return null;
                }

                var related = this.rule.Dim.FirstOrDefault(ad => ad?.Attribute == matrixAttribute);
                return this.line.GetFieldValue("Dim" + (Array.IndexOf(this.rule.Dim, related) + 1));
            }

            private void FinalValidation(AttributeValueStructure[] possible)
            {
                // A default is applied only when the value is empty and the rule has no related
                // attribute. The default must be a candidate that is active and in period; once
                // applied, no further checks run.
                if (string.IsNullOrEmpty(this.currentValue) && string.IsNullOrEmpty(this.dimRule.RelatedAttribute) && !string.IsNullOrEmpty(this.dimRule.DefaultValue))
                {
                    var defaultDim = possible.FirstOrDefault(ad => ad.Code == this.dimRule.DefaultValue);
                    if (defaultDim != null && defaultDim.Status == ActiveStatus && defaultDim.PeriodFrom <= this.currentPeriod && this.currentPeriod <= defaultDim.PeriodTo)
                    {
                        this.SetDim(this.dimRule.DefaultValue);
                        return;
                    }
                }

                // A value that is given when nothing is allowed fails. An empty value with no
                // candidates falls through and is accepted below.
                if (!possible.Any() && !string.IsNullOrEmpty(this.currentValue))
                {
                    throw new InvalidAccRuleValueException(this.sequenceNo, "No values found for " + this.fieldName + ".");
                }

                // Codes are compared exactly. An empty value left after the default step matches
                // nothing and fails when candidates exist.
                var matching = possible.Where(dv => dv.Code == this.currentValue).ToArray();
                if (!matching.Any())
                {
                    if (possible.Any())
                    {
                        throw new InvalidAccRuleValueException(this.sequenceNo, this.fieldName, this.currentValue, this.rule.Name, string.Empty, this.dimRule.RelatedAttribute);
                    }

                    return;
                }

                var active = matching.Where(dv => dv.Status == ActiveStatus).ToArray();
                // Only active values count. A value that exists but is closed or parked fails here
                // with "Incorrect status".
                if (!active.Any())
                {
                    throw new InvalidAccRuleValueException(this.sequenceNo, this.fieldName, this.currentValue, this.rule.Name, "Incorrect status", this.dimRule.RelatedAttribute);
                }

                // At least one active match must have a period range that includes the line's
                // period, bounds included.
                if (!active.Any(d => d.PeriodFrom <= this.currentPeriod && this.currentPeriod <= d.PeriodTo))
                {
                    throw new InvalidAccRuleValueException(this.sequenceNo, this.fieldName, this.currentValue, this.rule.Name, "Incorrect period", this.dimRule.RelatedAttribute);
                }
            }
        }
    }
}
