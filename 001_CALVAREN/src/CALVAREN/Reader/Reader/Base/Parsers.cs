/*
 * Turns a filled template workbook or a CSV set into master-file records. The text of one sheet or
 * file is first loaded into the shared DefaultValues, FieldNames and Values tables. It is then
 * read row by row into main records, related records hung on their parent, or flexi groups hung on
 * their owner. Because the static Fill clears those tables, each sheet or file overwrites the
 * previous one and must be parsed before the next is loaded. Main rows come first, since related
 * and flexi rows look up their parents among MasterFiles and are skipped when it is empty;
 * MasterFileValidator then checks the whole set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Reader.Exceptions;
using CALVAREN.Reader.Validation;
using OfficeOpenXml;

// The client's workbook and CSV-set parsers, which the readers create; the server parses the same
// layouts with its ExcelParser/CsvParser, RelationExcelParser/RelationCsvParser and
// FlexiFieldExcelParser/FlexiFieldCsvParser. A template sheet has defaults in row 1, field names
// in row 3 and data from row 5, from column 2; a CSV file has its field names in the first line.
namespace CALVAREN.Reader.Reader.Base
{
    /// <summary>The parsing steps the workbook and the CSV set share.</summary>
    internal abstract class LayoutParser : ParserBase
    {
        /// <summary>
        /// One validator instance serves every related sheet; ParseRelatedRows hands it all records
        /// of one related type at once.
        /// </summary>
        private static readonly RelatedMasterFileValidator RelatedValidator = new RelatedMasterFileValidator();

        /// <summary>Reads the rows of the main master file from the values filled in.</summary>
        protected void ParseMasterFileRows()
        {
            if (!HaveValues)
            {
                return;
            }

            for (var row = 0; row < TotalRows; row++)
            {
                this.ParseMasterFileRow(TotalRows, row);
            }
        }

        /// <summary>Reads the rows of a related master file and hangs each on the record its key names.</summary>
        protected void ParseRelatedRows(IRelatedMasterFile definition)
        {
            if (!HaveValues)
            {
                return;
            }

            var records = new List<IRelatedMasterFile>();
            for (var row = 0; row < TotalRows; row++)
            {
                this.ShowProgress(definition.DisplayName, 0, 100.0f, TotalRows, row);
                var record = this.CreateMasterFile(definition, row);
                // Missing key fields are checked before the key is read, since the key value is
                // what links the row to its parent.
                ValidateMissingKeyFields(record, row);
                // The first field that is a related-id or main-id field carries the link to the
                // parent; if there is none, a null key is passed to the lookup.
                var key = record.Fields.FirstOrDefault(f => f.IsRelatedIdOrMainIdField());
                // A row whose parent cannot be found is marked as an error and logged instead of
                // stopping the parse, and it is still added to the records below; any other
                // exception escapes the loop.
                try
                {
                    var parent = this.GetParentMasterFileWithMultiKey(record, key?.GetStringValue());
                    record.ParentMasterFile = parent;
                    parent.RelatedMasterFiles.Add(record);
                }
                catch (MissingParentMasterFileException exception)
                {
                    record.HasError = true;
                    ErrorLogger.Log(exception);
                }

                records.Add(record);
            }

            // Validation of the type runs only after every row is read, so the validator receives
            // the whole sheet at once, including rows marked as errors.
            RelatedValidator.ValidateAllRelatedMasterfilesOfSameType(records.ToArray());
        }

        /// <summary>Reads the rows of a flexi group; the first column holds the owner's key.</summary>
        protected void ParseFlexiRows(IFlexiGroup definition)
        {
            if (!HaveValues)
            {
                return;
            }

            for (var row = 0; row < TotalRows; row++)
            {
                this.ShowProgress(definition.DisplayName, 0, 100.0f, TotalRows, row);
                // Each row gets its own shallow copy of the group definition, and that copy is
                // what gets hung on the owner.
                var group = definition.ShallowClone();
                try
                {
                    // Column 0 holds the owner's key, so it is read before any field; the loop
                    // below starts at column 0 too, so the same cell is also handled as an
                    // ordinary field.
                    var owner = this.GetParentMasterFileWithMultiKey(group, this.GetFieldValue(0, row));
                    group.OwnerMasterFile = owner;
                    owner.FlexiGroups.Add(group);
                }
                catch (MissingFlexiParentException exception)
                {
                    // A row whose owner is missing is logged, marked and skipped entirely: no
                    // fields are read for it and its validations do not run.
                    group.HasError = true;
                    ErrorLogger.Log(exception);
                    continue;
                }

                for (var column = 0; column < FieldNames.Count; column++)
                {
                    var value = this.GetFieldValue(column, row);
                    // On an Update, an empty cell adds no field to the group; on other operations
                    // the field is added with an empty value. Example: the Update row ["K1", "",
                    // "5"] yields fields for columns 0 and 2 only.
                    if (string.IsNullOrEmpty(value) && group.Operation == OperationType.Update)
                    {
                        continue;
                    }

                    // Every column name must match a flexi field of the definition; one unknown
                    // name aborts the whole parse with #FlexiFieldStructureChanged instead of
                    // marking the row.
                    var fieldDefinition = definition.FlexiFields.FirstOrDefault(x => x.FieldName == FieldNames[column]);
                    if (fieldDefinition == null)
                    {
                        throw new ExcelWriteException("#FlexiFieldStructureChanged: " + definition.DisplayName, false);
                    }

                    // The field is copied from the definition and tied to this row's group before
                    // its value is set.
                    var flexiField = (IFlexiField)fieldDefinition.ShallowClone();
                    flexiField.OwnerFlexiGroup = group;
                    flexiField.SetValue(value);
                    group.FlexiFields.Add(flexiField);
                }

                // Both group validations run once per row, after all its fields are added.
                group.ValidateRelatedMasterFileNotRepeated();
                group.ValidateParentChildRelations();
            }
        }

        /// <summary>
        /// Rebuilds the shared tables from scratch, discarding whatever the previous sheet or file
        /// left, and resets TotalRows to zero. Values gets an entry for every (row, column) pair,
        /// so a short row is padded with nulls and cells past the last name are dropped. Example:
        /// names [Code, Name, Price] and the row ["A1"] give (0,0)="A1", (0,1)=null and (0,2)=null.
        /// </summary>
        protected static void Fill(IList<string> defaults, IList<string> names, IList<IList<string>> rows)
        {
            TotalRows = 0;
            DefaultValues.Clear();
            FieldNames.Clear();
            Values.Clear();
            DefaultValues.AddRange(defaults);
            FieldNames.AddRange(names);
            for (var row = 0; row < rows.Count; row++)
            {
                for (var column = 0; column < FieldNames.Count; column++)
                {
                    Values.Add(new Tuple<int, int>(row, column), column < rows[row].Count ? rows[row][column] : null);
                }
            }
        }
    }

    /// <summary>Parses a filled template workbook; SynonymParser reads its related sheets, MappingsParser its flexi sheets.</summary>
    internal sealed class ExcelParser : LayoutParser
    {
        /// <summary>
        /// Both nested parsers are made once per ExcelParser and reuse the static tables, so each
        /// one refills them with its own sheet.
        /// </summary>
        public ExcelParser()
        {
            this.SynonymParser = new RelatedSheetParser();
            this.MappingsParser = new FlexiSheetParser();
        }

        public RelatedSheetParser SynonymParser { get; }

        public FlexiSheetParser MappingsParser { get; }

        public IDictionary<IEnumerable<string>, IMasterFile> ParseMasterFileLayout(string path)
        {
            this.ClearData();
            // The workbook is open only inside this block, so the related and flexi sheets must be
            // read here; the validation after it works on the parsed records alone.
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                Workbook = package.Workbook;
                // The main sheet is found by the definition's display name; a workbook without it
                // is rejected as an invalid format.
                Worksheet = Workbook.Worksheets[Definition.DisplayName];
                if (Worksheet == null)
                {
                    throw new ExcelWriteException(CalvarenFaultType.InvalidMasterFileFormat, false);
                }

                FillFromSheet(Worksheet, Definition);
                this.ParseMasterFileRows();
                // Related sheets are read before flexi sheets, and both after the main rows, since
                // each looks up its parent among MasterFiles.
                this.SynonymParser.Parse();
                this.MappingsParser.Parse();
            }

            MasterFileValidator.DoValidations(MasterFiles, Definition);
            return MasterFiles;
        }

        internal static void FillFromSheet(ExcelWorksheet sheet, dynamic definition)
        {
            // An empty sheet has no Dimension, so lastColumn falls back to 1, which gives no field
            // names and no rows.
            var lastColumn = sheet.Dimension?.End.Column ?? 1;
            // Field names are read from row 3, column 2 on, and stop at the first empty name. With
            // B3=Code, C3=Name, D3 empty and E3=Price, only Code and Name are fields.
            var names = Enumerable.Range(2, Math.Max(0, lastColumn - 1)).Select(c => sheet.Cells[3, c].Text).TakeWhile(n => !string.IsNullOrEmpty(n)).ToList();
            // Row 1 holds one default per field, and a blank cell gives an empty string.
            var defaults = names.Select((n, i) => sheet.Cells[1, i + 2].Value?.ToString() ?? string.Empty).ToList();
            var rows = new List<IList<string>>();
            var lastRow = sheet.Dimension?.End.Row ?? 0;
            // Data starts at row 5, and a row with every field cell empty is dropped. Later rows
            // therefore shift up, so Values indices count kept rows, not sheet rows.
            for (var row = 5; row <= lastRow; row++)
            {
                var cells = names.Select((n, i) => sheet.Cells[row, i + 2].Value?.ToString()).ToList();
                if (cells.Any(c => !string.IsNullOrEmpty(c)))
                {
                    rows.Add(cells);
                }
            }

            Fill(defaults, names, rows);
            // CheckOrphanValues runs on the tables just filled, under the sheet's name.
            CheckOrphanValues(sheet.Name, definition);
        }

        internal sealed class RelatedSheetParser : LayoutParser
        {
            internal void Parse()
            {
                // Without any main record there is no parent to attach to, so related sheets are
                // not read.
                if (MasterFiles.Count == 0)
                {
                    return;
                }

                foreach (var related in Definition.RelatedMasterFiles)
                {
                    var sheet = Workbook.Worksheets[related.DisplayName];
                    // A related sheet is looked up by display name; a sheet that is not there is
                    // skipped without error.
                    if (sheet != null)
                    {
                        FillFromSheet(sheet, related);
                        this.ParseRelatedRows(related);
                    }
                }
            }
        }

        internal sealed class FlexiSheetParser : LayoutParser
        {
            internal void Parse()
            {
                if (MasterFiles.Count == 0)
                {
                    return;
                }

                foreach (var group in Definition.FlexiGroups)
                {
                    var sheet = Workbook.Worksheets[group.DisplayName];
                    // As with related sheets, a flexi group without a sheet of its display name is
                    // skipped.
                    if (sheet != null)
                    {
                        FillFromSheet(sheet, group);
                        this.ParseFlexiRows(group);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses a CSV set: the main file (Master_AttributeId_Counter.csv) and, beside it, one file
    /// per related master file (Master_Related.csv) and flexi group (Master_Group.csv), each with
    /// its field names in the first line, separated as the CSV writer writes them.
    /// </summary>
    internal sealed class CsvParser : LayoutParser
    {
        /// <summary>
        /// Splits on a semicolon only when an even number of double quotes follows it to the end of
        /// the line, that is, outside quoted text: a;"b;c";d gives a, "b;c" and d.
        /// </summary>
        private static readonly Regex Separator = new Regex(";(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");

        public IDictionary<IEnumerable<string>, IMasterFile> ParseCsvMasterFileLayout(string path)
        {
            this.ClearData();
            // If the main file is missing or holds only blank lines, nothing is parsed or
            // validated, and MasterFiles is returned as ClearData left it.
            if (FillFromFile(path, Definition))
            {
                this.ParseMasterFileRows();
                // The other files are looked up in the main file's folder; an empty folder name
                // makes their paths relative.
                var folder = Path.GetDirectoryName(path) ?? string.Empty;
                foreach (var related in Definition.RelatedMasterFiles)
                {
                    // A related name that already contains the master file name is used as it is;
                    // otherwise it is prefixed. With master ITEM, related PRICE reads
                    // ITEM_PRICE.csv, and related ITEM_PRICE reads ITEM_PRICE.csv as well.
                    var name = related.MasterFileName.Contains(Definition.MasterFileName) ? related.MasterFileName : Definition.MasterFileName + "_" + related.MasterFileName;
                    // The main-record check comes first, so no file is read when there are no
                    // parents; a missing related file is skipped.
                    if (MasterFiles.Count > 0 && FillFromFile(Path.Combine(folder, name + ".csv"), related))
                    {
                        this.ParseRelatedRows(related);
                    }
                }

                foreach (var group in Definition.FlexiGroups)
                {
                    // Flexi group files are always prefixed with the master file name and an
                    // underscore, whatever the group name contains.
                    if (MasterFiles.Count > 0 && FillFromFile(Path.Combine(folder, Definition.MasterFileName + "_" + group.FlexiGroupName + ".csv"), group))
                    {
                        this.ParseFlexiRows(group);
                    }
                }

                MasterFileValidator.DoValidations(MasterFiles, Definition);
            }

            return MasterFiles;
        }

        private static bool FillFromFile(string path, dynamic definition)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            // Blank lines are dropped before splitting, so they neither end the file nor become
            // empty records.
            var lines = File.ReadAllLines(path).Where(l => !string.IsNullOrWhiteSpace(l)).Select(Split).ToList();
            if (!lines.Any())
            {
                return false;
            }

            var names = lines.First();
            // The first line supplies the field names; a CSV has no default row, so every default
            // is an empty string, one per name.
            Fill(names.Select(n => string.Empty).ToList(), names, lines.Skip(1).ToList());
            CheckOrphanValues(Path.GetFileNameWithoutExtension(path), definition);
            return true;
        }

        private static IList<string> Split(string line)
        {
            // Trimming removes NUL characters, spaces and double quotes from both ends of each
            // field only, so quotes inside a value stay.
            return Separator.Split(line).Select(f => f.Trim('\0', ' ', '"')).ToList();
        }
    }
}
