/*
 * Loads related master files from CSV files: for each related master file in the definition it
 * works out the expected CSV name, looks that name up in the available-files map and reads the
 * matching file. It loads the lines into the shared data filler and turns each row into a related
 * record. All records of one type are then validated together. The shared filler is overwritten on
 * each pass, so each load is processed right away, before the next one.
 */
using System.Linq;
using System.Collections.Generic;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;

namespace CALVAREN.Reader.Reader.Csv
{
    internal class RelationCsvParser : RelationParserBase
    {
        public RelationCsvParser(IMasterFile definition, DataFiller data) : base(definition, data)
        {
        }

        #region Public Methods
        /// <summary>
        /// The keys of availableFiles are the computed CSV names; each value is the real file name
        /// that is passed on to the reader.
        /// </summary>
        public void ParseRelations(Dictionary<string, string> availableFiles)
        {
            foreach (var relatedMasterFile in Definition.RelatedMasterFiles)
            {
                string fileName = string.Empty;
                // Example: parent "Customer" with related "Address" gives "Customer_Address.csv",
                // while related "CustomerAddress" gives "CustomerAddress.csv". The Contains test
                // is case-sensitive.
                if (relatedMasterFile.MasterFileName.Contains(relatedMasterFile.ParentMasterFile.MasterFileName))
                {
                    // when the name already contains the parent master file's name, don't prepend it second time.
                    fileName = relatedMasterFile.MasterFileName + ".csv";
                }
                else
                {
                    fileName = $"{relatedMasterFile.ParentMasterFile.MasterFileName}_{relatedMasterFile.MasterFileName}.csv";
                }

                // A related master file with no matching CSV is skipped without error.
                if (!availableFiles.TryGetValue(fileName, out var realFileName))
                {
                    continue;
                }

                var lines = CsvDataFiller.ReadCsv(fileName, realFileName);

                // An empty CSV leaves the filler untouched and creates no records for that type.
                if (lines.Any())
                {
                    ((CsvDataFiller)Data).FillValues(lines, relatedMasterFile);
                    ProcessRelatedMasterFile(relatedMasterFile);
                }
            }
        }
        #endregion

        #region Private Methods
        private void ProcessRelatedMasterFile(IRelatedMasterFile relatedMasterFile)
        {
            // Stops when the load produced no values, so no empty list goes to validation.
            if (!Data.HaveValues)
            {
                return;
            }

            var relatedMasterFilesList = new List<IRelatedMasterFile>();
            for (var row = 0; row < Data.TotalRows; row++)
            {
                CreateRelatedMasterFile(relatedMasterFile, row, relatedMasterFilesList);
            }

            // Validation runs once over the whole list, so rules that span several records of the
            // same type can see all of them.
            RelatedMasterFileValidator.ValidateAllRelatedMasterfilesOfSameType(relatedMasterFilesList.ToArray());
        }
        #endregion
    }
}
