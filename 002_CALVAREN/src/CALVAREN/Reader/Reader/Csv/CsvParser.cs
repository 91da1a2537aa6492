/*
 * Parses a set of CSV files into master files keyed by their key values. The first file holds the
 * master rows, and the remaining files are passed by file name to the relation and flexi-field
 * parsers. All of these parsers share the same data filler, so the master rows must be parsed
 * before those sheets refill it. Validation runs once, after all three passes have finished.
 */
using System.Linq;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Validation;

namespace CALVAREN.Reader.Reader.Csv
{
    internal class CsvParser : Base.ParserBase
    {
        public CsvParser(IMasterFile definition, Base.DataFiller data) : base(definition, data)
        {
        }

        #region Methods

        public System.Collections.Generic.IDictionary<System.Collections.Generic.IEnumerable<string>, IMasterFile> ParseMasterFiles(System.Collections.Generic.KeyValuePair<string, string>[] files)
        {
            try
            {
                // The rows of an earlier load are dropped, so each load returns only its own rows.
                MasterFiles.Clear();
                Logger.Instance.Log("Reading CSV file...");
                // Only the first file is read here; an empty files array makes First throw, and
                // that exception is wrapped below.
                var lines = CsvDataFiller.ReadCsv(files.First().Key, files.First().Value);
                if (lines.Any<string>())
                {
                    ((CsvDataFiller)Data).FillValues(lines, Definition);
                    // The related and flexi sheets are skipped entirely when the master sheet has
                    // no data rows.
                    if (Data.HaveValues)
                    {
                        for (int index = 0; index < Data.TotalRows; ++index)
                            ParseMasterFileRow(index);
                        // ToDictionary throws when two files share a name, and that error also
                        // ends up as a PopupException.
                        var fileNameAndContentDictionary = files.Skip(1).ToDictionary(f => f.Key, p => p.Value);
                        new RelationCsvParser(Definition, Data).ParseRelations(fileNameAndContentDictionary);
                        new FlexiFieldCsvParser(Definition, Data).ParseFlexiGroups(fileNameAndContentDictionary);
                        Logger.Instance.Log("Doing validations...");
                        MasterFileValidator.DoValidations(MasterFiles, Definition);
                    }
                }
                Logger.Instance.Log("Parsing Finished!");
            }
            catch (System.Exception ex)
            {
                // PopupException passes through unchanged, while anything else is wrapped with its
                // full text so callers only ever see one exception type.
                if (ex is PopupException)
                    throw;
                else
                    throw new PopupException(string.Format("Error while parsing CSV. Details: {0}", ex));
            }
            return MasterFiles;
        }
        #endregion
    }
}
