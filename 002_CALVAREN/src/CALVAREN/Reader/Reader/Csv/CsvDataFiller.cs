/*
 * Loads CSV text into the row and column table that the parsers read. ReadCsv splits the text into
 * non-empty lines and rejects the file if any line lacks a comma. FillValues clears the previous
 * contents, takes the first line as the header names and stores each later line cell by cell under
 * a (data row, column) key, where data row 0 is the first line after the header. Rows whose cell
 * count differs from the column count are rejected unless settings allow empty fields, in which
 * case short rows are padded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Settings;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Reader.Csv
{
    internal sealed class CsvDataFiller : Base.DataFiller
    {
        #region Methods

        internal void FillValues(IList<string> lines, dynamic definition)
        {
            // Clearing first lets one instance be refilled for the master sheet and then for each
            // related or flexi sheet in turn.
            TotalRows = 0;
            DefaultValues.Clear();
            FieldNames.Clear();
            Values.Clear();

            var definitionName = "";

            if (definition is IMasterFileBase masterFile)
            {
                definitionName = masterFile.MasterFileName;
            }
            else if (definition is IFlexiGroup flexiGroup)
            {
                definitionName = flexiGroup.FlexiGroupName;
            }
            // SetFieldNames also fills Values, so the values are already in place when
            // CheckOrphanValues runs.
            SetFieldNames(lines);
            CheckOrphanValues(definitionName, definition);
        }

        private void SetFieldNames(IList<string> lines)
        {
            FieldNames.AddRange(CommonHelper.ParseCsvLine(lines.First()));
            GetValues(lines);
        }

        internal static List<string> ReadCsv(string sheetName, string fileContent)
        {
            // Lines made only of commas are dropped and leading and trailing commas are trimmed,
            // so "a,b,," becomes "a,b"; trailing empty cells therefore disappear before the column
            // count is checked.
            var lines = fileContent.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries)
                                   .Where(x => Regex.IsMatch(x, @"[^,]"))
                                   .Select(x => x.Trim(new[] { ',' }))
                                   .ToList();

            // A line such as "abc" splits into one piece, and that single line fails the whole
            // file.
            if (lines.Any(x => x.Split(new[] { ',' }).Length <= 1))
            {
                throw new PopupException("File " + sheetName + " does not have a correct comma separator");
            }

            return lines;
        }

        private void GetValues(IList<string> lines)
        {
            for (var row = 1; row < lines.Count; row++)
            {
                var cells = CommonHelper.ParseCsvLine(lines[row]).ToList();

                if (cells.Count != TotalColumns)
                {
                    if (!SettingsManager.GetSettings().AllowEmptyCsvFields)
                    {
                        throw new PopupException(string.Format("Line {0} has {1} fields and it should have {2}. ", row, cells.Count, TotalColumns) +
                                                 "The same number of fields as the header row");
                    }

                    // When empty fields are allowed, a short row is padded, while a long row keeps
                    // its extra cells, which the loop below never reads.
                    while (cells.Count < TotalColumns)
                    {
                        cells.Add(string.Empty);
                    }
                }

                for (var column = 0; column < TotalColumns; column++)
                {
                    Values.Add(new Tuple<int, int>(row - 1, column), cells[column]);
                }
            }
        }
        #endregion
    }
}
