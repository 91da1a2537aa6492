/*
 * Builds master-file records from a spreadsheet grid that has already been read in, and checks
 * them. All state is static and shared. FieldNames holds the column headers, Values maps (row,
 * column) to cell text, DefaultValues holds fallbacks for each column, and MasterFiles gathers the
 * finished records keyed by their key-field values. For each row, ParseMasterFileRow clones
 * Definition, fills the clone's fields from cells or defaults, checks the key columns on the first
 * row, and stores the record unless an earlier one has the same key. ClearData must run between
 * sheets, because these collections and the cached row count outlive any one instance.
 */
using CALVAREN.Common.Interface.Structures;
using OfficeOpenXml;
using Mandatory = global::MandatoryMode;
using CALVAREN.Reader.Exceptions;
using CALVAREN.Reader.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Reader.Reader.Base
{
    internal abstract class ParserBase : ValidatorBase
    {
        #region Fields

        protected static ExcelWorksheet Worksheet;
        protected static ExcelWorkbook Workbook;
        /// <summary>
        /// Row-count cache, where 0 means "not yet computed". Because of that, an empty grid is
        /// recounted on every read.
        /// </summary>
        private static int _totalRows;
        protected static readonly List<string> FieldNames = new List<string>();
        protected static readonly Dictionary<Tuple<int, int>, string> Values = new Dictionary<Tuple<int, int>, string>();
        protected static readonly List<string> DefaultValues = new List<string>();

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// The comparer lets keys match by their contents, so lookups can build a fresh list or
        /// array of key strings and still find the stored entry.
        /// </summary>
        protected static Dictionary<IEnumerable<string>, IMasterFile> MasterFiles { get; } = new Dictionary<IEnumerable<string>, IMasterFile>(new SequenceEqualityComparer<string>());

        protected static MasterFileValidator MasterFileValidator { get; } = new MasterFileValidator();

        protected static bool HaveValues => Values.Any();

        protected static int TotalRows
        {
            // Gives the highest row index plus one. For example, cells in rows 0 to 9 give 10.
            get
            {
                if (_totalRows != 0) return _totalRows;
                _totalRows = HaveValues ? Values.Max(p => p.Key.Item1) + 1 : 0;
                return _totalRows;
            }
            set => _totalRows = value;
        }

        protected static int TotalColumns => FieldNames.Count;
        public static IMasterFile Definition { protected get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Setting TotalRows to 0 clears the cache, so the next read counts the new Values.
        /// </summary>
        protected void ClearData()
        {
            TotalRows = 0;
            MasterFiles.Clear();
            FieldNames.Clear();
            Values.Clear();
            DefaultValues.Clear();
        }

        /// <summary>
        /// The key-field check runs before insertion, so a first row that lacks key columns stops
        /// parsing before anything is stored.
        /// </summary>
        protected void ParseMasterFileRow(int rowCount, int row)
        {
            ShowProgress(string.Format(Other.ExcelRowProgressBar, row), 0, 100.0f, rowCount, row);
            var masterFile = CreateMasterFile(Definition, row);
            ValidateMissingKeyFields(masterFile, row);
            InsertToMasterFileDictionary(masterFile);
        }

        /// <summary>
        /// Starts from a shallow clone of the definition and adds one cloned field for each header
        /// column that the definition knows. Columns with unknown names are skipped.
        /// </summary>
        protected T CreateMasterFile<T>(T definition, int rowIndex) where T : IMasterFileBase
        {
            var masterFile = (T)definition.ShallowClone();
            CreateAndSetSequenceNoFieldForTransDocArchive(definition, masterFile);
            for (var col = 0; col < FieldNames.Count; col++)
            {
                var value = GetFieldValue(col, rowIndex);
                var fieldName = FieldNames.ElementAt(col);
                var field = definition.Fields.FirstOrDefault(f => f.FieldName == fieldName);
                if (field == null) continue;
                // When an Add record has an empty cell for a field whose Mandatory is not the
                // default value, that field is left off the record rather than stored empty.
                if (string.IsNullOrEmpty(value) && field.Mandatory != default(Mandatory) && masterFile.Operation == OperationType.Add)
                    continue;
                var newField = field.ShallowClone();
                newField.OwnerMasterFile = masterFile;
                SetFieldValue(newField, value);
                masterFile.Fields.Add(newField);
            }

            return masterFile;
        }

        /// <summary>
        /// A record with any erroneous key field is not stored, and no error is raised here.
        /// Otherwise its key is the values of its non-null key fields, in field order.
        /// </summary>
        protected void InsertToMasterFileDictionary(IMasterFile masterFile)
        {
            try
            {
                if (!masterFile.Fields.Any(a => a.KeyField && a.HasError))
                {
                    var keys = new List<string>();
                    masterFile.Fields.Where(a => a.KeyField && !a.HasError && a.Value != null).Select(a => a.FieldName).ToList()
                        .ForEach(a => keys.Add(masterFile.GetFieldValue(a)));
                    // On a duplicate key, the earlier record stays in the dictionary. The new one
                    // is flagged HasError and logged through the catch below, not thrown to the
                    // caller.
                    if (MasterFiles.ContainsKey(keys))
                    {
                        var orphanKeyFields = masterFile.Fields.Where(a => a.KeyField).ToList();
                        throw new ArgumentListException(masterFile.Id, masterFile.DisplayName,
                            orphanKeyFields.Select(a => a.DisplayName), orphanKeyFields.Select(a => a.GetStringValue()));
                    }
                    MasterFiles.Add(keys, masterFile);
                }
            }
            catch (ArgumentListException exception)
            {
                masterFile.HasError = true;
                ErrorLogger.HandleError(exception);
            }
        }

        protected virtual void SetFieldValue(IField field, string value)
        {
            field.SetValue(value);
        }

        /// <summary>
        /// A blank cell, after trimming, falls back to that column's default, but only when any
        /// defaults were loaded at all.
        /// </summary>
        protected string GetFieldValue(int column, int row)
        {
            var value = GetValue(column, row);
            if (string.IsNullOrEmpty(value) && DefaultValues.Any())
                value = GetDefaultValue(DefaultValues, column);
            return value;
        }

        /// <summary>
        /// MasterFiles must hold at least one entry, because First throws on an empty key set.
        /// Multi-part keys are judged from the first stored key alone.
        /// </summary>
        protected IMasterFile GetParentMasterFileWithMultiKey(IRelatedMasterFile relatedMf, string relatedId)
        {
            if (MasterFiles.Keys.First().Count() > 1)
            {
                // Finds the first stored key that contains relatedId at any position, then
                // rebuilds it as relatedId followed by that key's remaining parts. For example,
                // stored key ["A","2"] with relatedId "A" looks up ["A","2"]. Stored key ["B","A"]
                // would look up ["A","A"] instead.
                var keyList = MasterFiles.Keys.FirstOrDefault(a => a.FirstOrDefault(b => b == relatedId) != null)?.ToArray();
                if (keyList != null && keyList.Length > 1)
                {
                    var list = new List<string> { relatedId };
                    list.AddRange(keyList.Skip(1));
                    if (MasterFiles.TryGetValue(list, out var parent))
                    {
                        return parent;
                    }
                }
            }

            // If no multi-part match is found, the code falls back to a key made of relatedId
            // alone.
            if (!MasterFiles.ContainsKey(new[] { relatedId }))
            {
                throw new MissingParentMasterFileException(relatedId, relatedMf.DisplayName, Definition);
            }

            return MasterFiles[new[] { relatedId }];
        }

        /// <summary>
        /// Works like the overload above, but tries the multi-part match without first checking key
        /// length, and reports a flexi-group parent error.
        /// </summary>
        protected IMasterFile GetParentMasterFileWithMultiKey(IFlexiGroup flexiGroup, string relatedId)
        {
            var keyList = MasterFiles.Keys.FirstOrDefault(a => a.FirstOrDefault(b => b == relatedId) != null)?.ToArray();
            if (keyList != null && keyList.Length > 1)
            {
                var list = new List<string> { relatedId };
                list.AddRange(keyList.Skip(1));
                if (MasterFiles.TryGetValue(list, out var parent))
                {
                    return parent;
                }
            }
            if (!MasterFiles.ContainsKey(new[] { relatedId }))
            {
                throw new MissingFlexiParentException(relatedId, flexiGroup.DisplayName);
            }

            return MasterFiles[new[] { relatedId }];
        }

        /// <summary>
        /// Acts only for row 0, so the header-driven key check happens once per sheet. A related
        /// record is checked against the related definition that has the same MasterFileName.
        /// </summary>
        protected static void ValidateMissingKeyFields(IMasterFileBase masterFile, int rowNum)
        {
            if (rowNum != 0) return;
            IMasterFileBase definition;
            if (masterFile is IMasterFile)
                definition = Definition;
            else
                definition = Definition.RelatedMasterFiles.First(a => a.MasterFileName == masterFile.MasterFileName);
            var missingKeyFields = definition.Fields.Where(a => a.KeyField && !masterFile.FieldExists(a.FieldName))
                .Select(a => a.FieldName).ToArray();
            if (missingKeyFields.Any())
                throw new ExcelWriteException(Errors.MissingKeyFieldsFromMasterFile + Environment.NewLine +
                                                   string.Join(Environment.NewLine, missingKeyFields) + Environment.NewLine +
                                                   Errors.CheckSpelling, false);
        }

        /// <summary>
        /// Marks a row when it has a null identifier cell with no default and also a non-null cell
        /// in some other column. This means data sits in the row with nothing to attach it to.
        /// </summary>
        protected static void CheckOrphanValues(string name, dynamic definition)
        {
            var rowsWithErrors = new List<string>();
            var totalRows = TotalRows;
            int row;
            for(row = 0; row < totalRows; row++)
            {
                var warningExistsInRecordFields = false;
                var orphanExistsInRecordFields = false;
                int col;
                for (col = 0; col < TotalColumns; col++)
                {
                    var fieldName = FieldNames.ElementAt(col);
                    var isRelatedIdOrMainFieldId = IsRelatedIdOrMainIdField(definition, fieldName);
                    var field = new Tuple<int, int>(row, col);
                    // DefaultValues is indexed only when the first two tests pass, so it needs an
                    // entry for each such column.
                    if (isRelatedIdOrMainFieldId && Values[field] == null && string.IsNullOrEmpty(DefaultValues[col]))
                    {
                        warningExistsInRecordFields = true;
                    }

                    if (!isRelatedIdOrMainFieldId && Values[field] != null)
                    {
                        orphanExistsInRecordFields = true;
                    }
                }

                // Rows are reported as index plus 4. For example, grid row 0 is listed as "4".
                if (warningExistsInRecordFields && orphanExistsInRecordFields)
                    rowsWithErrors.Add((row + 4).ToString());
            }

            if (rowsWithErrors.Any())
                ThrowOrphanValuesException(name, rowsWithErrors);
        }

        /// <summary>
        /// SingleOrDefault throws if a definition has two fields with the same name. A definition
        /// that is neither type yields false.
        /// </summary>
        private static bool IsRelatedIdOrMainIdField(dynamic definition, string fieldName)
        {
            IField field = null;
            if (definition is IMasterFileBase)
                field = ((IMasterFileBase)definition).Fields.SingleOrDefault(a => a.FieldName == fieldName);
            if (definition is IFlexiGroup)
                field = ((IFlexiGroup)definition).FlexiFields.SingleOrDefault(a => a.FieldName == fieldName);
            return field != null && field.IsRelatedIdOrMainIdField();
        }

        private static void ThrowOrphanValuesException(string name, List<string> rowsWithErrors)
        {
            throw new OrphanValuesException(
                Errors.OrphanValue + name + Environment.NewLine +
                Errors.InRows + string.Join(Other.Comma, rowsWithErrors) + Errors.WarningBecauseFieldIsKey +
                Environment.NewLine + Errors.OrphanValuesAddWarningNote + Environment.NewLine + Errors.CorrectStructureOrAddKey);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The indexer needs every (row, column) pair to be present in Values; a missing cell
        /// throws instead of reading as empty.
        /// </summary>
        private static string GetValue(int column, int row)
        {
            var index = new Tuple<int, int>(row, column);
            var value = Values[index];
            return string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }

        /// <summary>
        /// Columns beyond the loaded defaults, null entries and the Other.Na marker all give an
        /// empty string.
        /// </summary>
        private static string GetDefaultValue(IReadOnlyList<string> defaultValues, int column)
        {
            var defaultValue = string.Empty;
            if (defaultValues.Count > column)
            {
                var dValue = defaultValues[column];
                if (dValue != null && dValue != Other.Na)
                {
                    defaultValue = dValue;
                    defaultValue = string.IsNullOrEmpty(defaultValue) ? defaultValue : defaultValue.Trim();
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Acts only while parsing a TransDocArchive definition into a TransDocArchiveRecord. It
        /// adds the sequence-number field set to 0 before the column fields are added.
        /// </summary>
        private static void CreateAndSetSequenceNoFieldForTransDocArchive<T>(T definition, T masterFile) where T : IMasterFileBase
        {
            if (Definition.MasterFileName != MasterFileName.TransDocArchive || masterFile.MasterFileName != MasterFileName.TransDocArchiveRecord) return;
            var field = definition.Fields.First(a => a.FieldName == FieldName.TransDocArchAuditTrail_SeqNo).ShallowClone();
            field.Value = 0;
            masterFile.Fields.Add(field);
        }

        #endregion Private Methods
    }
}
