/*
 * Turns rows held in a DataFiller into master file objects shaped by a definition, and registers
 * each one in a static dictionary keyed by the sequence of its key field values. A row goes
 * through ParseMasterFileRow in three steps. CreateMasterFile clones the definition and fills it
 * field by field from trimmed cell values or column defaults. ValidateMissingKeyFields checks the
 * columns, but only on row 0. InsertToMasterFileDictionary then registers the result. The
 * GetParentMasterFileWithMultiKey overloads later resolve parents from that same shared
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Equality;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Internal.Implementation;
using CALVAREN.Reader.Validation;

namespace CALVAREN.Reader.Reader.Base
{
    internal abstract class ParserBase
    {
        #region Attributes

        private readonly IMasterFile _definition;
        private readonly DataFiller _data;
        private readonly MasterFileValidator _masterFileValidator = new MasterFileValidator();

        #endregion

        #region Properties

        /// <summary>
        /// Static, so entries accumulate across every row and every parser instance; nothing here
        /// removes them. Lookups below pass freshly built lists and arrays as keys, so they depend
        /// on the SequenceComparer&lt;string&gt; supplied here for key equality.
        /// </summary>
        protected static Dictionary<IEnumerable<string>, IMasterFile> MasterFiles { get; } =
            new Dictionary<IEnumerable<string>, IMasterFile>(new SequenceComparer<string>());

        protected MasterFileValidator MasterFileValidator => _masterFileValidator;

        public IMasterFile Definition => _definition;

        public DataFiller Data => _data;

        #endregion

        #region Construtor

        protected ParserBase(IMasterFile definition, DataFiller data)
        {
            _definition = definition;
            _data = data;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The order matters: key columns are checked before the row is registered, so a file
        /// missing key columns fails on row 0 before anything is inserted.
        /// </summary>
        protected void ParseMasterFileRow(int row)
        {
            var masterFile = CreateMasterFile(Definition, row);

            ValidateMissingKeyFields(masterFile, row);

            InsertToMasterFileDictionary(masterFile);
        }

        /// <summary>
        /// Columns are matched to definition fields by name, and columns with no matching field are
        /// skipped. Each kept field is cloned and pointed back at the new master file before its
        /// value is set.
        /// </summary>
        protected T CreateMasterFile<T>(T definition, int rowIndex) where T : IMasterFileBase
        {
            T masterFile = (T)definition.ShallowClone();
            CreateAndSetSequenceNoFieldForTransDocArchive(definition, masterFile);

            for (var index = 0; index < Data.FieldNames.Count; index++)
            {
                var name = Data.FieldNames.ElementAt(index);

                var value = GetFieldValue(index, rowIndex);

                var field = definition.Fields.FirstOrDefault(x => x.FieldName == name);

                if (field != null)
                {
                    // For an Update, an empty mandatory cell leaves the field out entirely rather
                    // than adding it empty. Example: Operation.Update with a blank mandatory
                    // "Name" cell gives a master file with no "Name" field.
                    if ((string.IsNullOrEmpty(value) && field.Mandatory.IsMandatory()) && masterFile.Operation == Operation.Update)
                    {
                        continue;
                    }

                    IField newField = field.ShallowClone();
                    newField.OwnerMasterFile = masterFile;
                    SetFieldValue(newField, value);
                    masterFile.Fields.Add(newField);
                }
            }

            // Relation master files get an extra RelAttrId field, computed from the value of their
            // "RelAttr" field.
            if (definition.MasterFileName.Contains("_Relation"))
            {
                masterFile.Fields.Add(new Field
                {
                    FieldName = "RelAttrId",
                    FieldType = typeof(string),
                    Value = AttributeHelper.GetAttributeId(masterFile.GetFieldValue<string>("RelAttr"))
                });
            }

            return masterFile;
        }

        /// <summary>
        /// The dictionary key is the list of key field values in field order. Key fields whose
        /// Value is null are left out, so such a row gets a shorter key.
        /// </summary>
        protected void InsertToMasterFileDictionary(IMasterFile masterFile)
        {
            try
            {
                // If any key field failed to parse, the row is not registered. The master file is
                // not marked in error on this path.
                if (masterFile.Fields.Any(x => x.KeyField && x.HasError))
                {
                    return;
                }

                var keyFields = new List<string>();

                masterFile.Fields
                    .Where(x => x.KeyField && !x.HasError && x.Value != null)
                    .Select(x => x.FieldName)
                    .ToList()
                    .ForEach(x => keyFields.Add(masterFile.GetFieldValue(x)));

                if (MasterFiles.ContainsKey(keyFields))
                {
                    var relatedKeyFields = masterFile.Fields.Where(x => x.KeyField).ToList();

                    throw new RepeatedRelationException(masterFile.Id,
                        masterFile.DisplayName,
                        relatedKeyFields.Select(x => x.DisplayName),
                        relatedKeyFields.Select(x => x.GetStringValue()));
                }

                // Any CalvarenExceptionBase raised in this block is logged to the report, and the
                // master file is flagged in error; the parse does not stop.
                MasterFiles.Add(keyFields, masterFile);
            }
            catch (CalvarenExceptionBase ex)
            {
                masterFile.HasError = true;

                Logger.Instance.LogToReport(ex);
            }
        }

        /// <summary>
        /// Hook for derived parsers to change how a raw string becomes a field value.
        /// </summary>
        protected virtual void SetFieldValue(IField field, string value)
        {
            field.SetValue(value);
        }

        /// <summary>
        /// A trimmed cell value is returned when present. An empty cell falls back to the column's
        /// default, and yields empty if no defaults are loaded.
        /// </summary>
        protected string GetFieldValue(int column, int row)
        {
            string value = GetValue(column, row);

            if (string.IsNullOrEmpty(value))
            {
                if (CollectionHelpers.ListHasItems(Data.DefaultValues))
                {
                    value = GetDefaultValue(Data.DefaultValues, column);
                }
            }

            return value;
        }

        protected IMasterFile GetParentMasterFileWithMultiKey(IRelatedMasterFile relatedMf, string relatedId)
        {
            // The first key's length is taken as the length of every key; with more than one
            // value, the parent is found by the first key containing relatedId, then looked up
            // again with relatedId followed by the rest of that key. With no parsed rows the
            // multi-part lookup is skipped.
            if (MasterFiles.Count > 0 && MasterFiles.First().Key.Count() > 1)
            {
                // Takes the first key that contains relatedId at any position, then rebuilds it
                // with relatedId in front. Example: stored key ["A","B"] and relatedId "A" give
                // lookup ["A","B"]; stored key ["X","A"] gives lookup ["A","A"].
                var keys = MasterFiles.Keys.FirstOrDefault(x => x.FirstOrDefault(y => y == relatedId) != null)?.ToArray();

                if (keys != null && keys.Length > 1)
                {
                    var list = new List<string> { relatedId };
                    list.AddRange(keys.Skip(1));
                    IMasterFile parent;
                    if (MasterFiles.TryGetValue(list, out parent))
                    {
                        return parent;
                    }
                }
            }

            // Falls back to a single-value key. If no entry has exactly [relatedId], an
            // InvalidRelationException is thrown.
            if (!MasterFiles.ContainsKey(new[] { relatedId }))
            {
                throw new InvalidRelationException(relatedId, relatedMf.DisplayName, Definition);
            }

            return MasterFiles[new[] { relatedId }];
        }

        /// <summary>
        /// Same lookup as the overload above, but without the first-key length check. An empty
        /// dictionary simply yields no keys and goes to the fallback.
        /// </summary>
        protected IMasterFile GetParentMasterFileWithMultiKey(IFlexiGroup flexiGroup, string relatedId)
        {
            var keys = MasterFiles.Keys.FirstOrDefault(x => x.FirstOrDefault(y => y == relatedId) != null)?.ToArray();

            if (keys != null && keys.Length > 1)
            {
                var list = new List<string> { relatedId };
                list.AddRange(keys.Skip(1));
                IMasterFile parent;
                if (MasterFiles.TryGetValue(list, out parent))
                {
                    return parent;
                }
            }

            if (!MasterFiles.ContainsKey(new[] { relatedId }))
            {
                throw new InvalidFlexiGroupException(relatedId, flexiGroup.DisplayName);
            }

            return MasterFiles[new[] { relatedId }];
        }

        protected void ValidateMissingKeyFields(IMasterFileBase masterFile, int rowNum)
        {
            /* In order to only verify once */
            if (rowNum != 0)
            {
                return;
            }

            // The master's own definition is used for the master itself. Otherwise the related
            // definition with the same name is used, and First throws if there is none.
            IMasterFileBase definition = masterFile is IMasterFile

                ? (IMasterFileBase)Definition

                : Definition.RelatedMasterFiles.First(x => x.MasterFileName == masterFile.MasterFileName);

            /* The Keyfield of the master may not be present in the file to parse */
            var missingKeyFields = (from keyField in definition.Fields
                                    where keyField.KeyField
                                    where !masterFile.FieldExists(keyField.FieldName, false)
                                    select keyField.FieldName).ToArray();

            if (CollectionHelpers.ArrayHasItems(missingKeyFields))
            {
                if (definition.MasterFileName == "Project_Connection")
                {
                    // Project_Connection is accepted when exactly one of WorkOrder and Activity is
                    // missing, even if other key fields are missing too. Example: missing
                    // {WorkOrder} passes, missing {WorkOrder, Other} passes, and missing
                    // {WorkOrder, Activity} throws.
                    if (missingKeyFields.Contains("WorkOrder") && !missingKeyFields.Contains("Activity") ||
                        !missingKeyFields.Contains("WorkOrder") && missingKeyFields.Contains("Activity"))
                    {
                        return;
                    }
                }

                // The message lists each missing key field on its own line.
                throw new PopupException("The file parsed has the following missing"
                    + " keyfields: " + Environment.NewLine + string.Join(Environment.NewLine, missingKeyFields)
                    + Environment.NewLine
                    + "Please regenerate it and be sure that all key fields exist.", false);
            }
        }

        private string GetValue(int column, int row)
        {
            // Values are keyed with the row first and the column second.
            var index = new Tuple<int, int>(row, column);

            var toReturn = Data.Values[index];

            // Null and empty cells both become string.Empty; other values are trimmed.
            return string.IsNullOrEmpty(toReturn) ? string.Empty : toReturn.Trim();
        }

        private string GetDefaultValue(IReadOnlyList<string> defaultValues, int column)
        {
            string toReturn = String.Empty;

            // A column past the end of the defaults list has no default and yields an empty
            // string.
            if (defaultValues.Count > column)
            {
                var defaultValue = defaultValues[column];

                // A null entry or the "*#NODEFAULT#*" marker means the column has no default.
                if (defaultValue != null && defaultValue != "*#NODEFAULT#*")
                {
                    toReturn = defaultValue;

                    toReturn = string.IsNullOrEmpty(toReturn) ? toReturn : toReturn.Trim();
                }
            }

            return toReturn;
        }

        #region AGRTST7247
        /// <summary>
        /// Runs before the column loop, so SequenceNo is the first field this method adds. It
        /// applies only when the parser's definition is TransactionDocumentArchive and the row's
        /// master file is DocumentArchive.
        /// </summary>
        private void CreateAndSetSequenceNoFieldForTransDocArchive<T>(T definition, T masterFile) where T : IMasterFileBase
        {
            /* Create new field sequenceNo for Trans_DocArchive table */
            if (Definition.MasterFileName == "TransactionDocumentArchive"
                && masterFile.MasterFileName == "DocumentArchive")
            {
                // First throws if the DocumentArchive definition has no SequenceNo field. The
                // clone starts at 0 whatever the definition holds.
                IField field = definition.Fields.First(x => x.FieldName == "SequenceNo").ShallowClone();
                field.Value = 0;
                masterFile.Fields.Add(field);
            }
        }
        #endregion

        #endregion
    }
}
