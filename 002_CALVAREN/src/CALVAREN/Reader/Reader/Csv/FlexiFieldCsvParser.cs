/*
 * Reads the CSV for each flexi group, when one is supplied, and turns its rows into flexi groups.
 * The expected file name is the owner master file name, an underscore, the group name and .csv, so
 * owner Item and group Colors give Item_Colors.csv. Groups without a matching file are skipped,
 * and each file that is found refills the shared data filler before its rows are parsed.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;

namespace CALVAREN.Reader.Reader.Csv
{
    internal class FlexiFieldCsvParser : FlexiFieldParserBase
    {
        public FlexiFieldCsvParser(IMasterFile definition, DataFiller data) : base(definition, data)
        {
        }

        #region Methods

        public void ParseFlexiGroups(Dictionary<string, string> fileNameAndContentDictionary)
        {
            for (int i = 0; i < Definition.FlexiGroups.Count; i++)
            {
                var fileName = Definition.FlexiGroups[i].OwnerMasterFile.MasterFileName + "_" + Definition.FlexiGroups[i].FlexiGroupName + ".csv";

                // The lookup is case-sensitive, because the dictionary is built without a custom
                // comparer.
                if (fileNameAndContentDictionary.TryGetValue(fileName, out var fileContent))
                {
                    var lines = CsvDataFiller.ReadCsv(fileName, fileContent);
                    if (lines.Any<string>())
                    {
                        IFlexiGroup flexiGroup = Definition.FlexiGroups[i];
                        ((CsvDataFiller)Data).FillValues(lines, flexiGroup);
                        ParseFlexiGroup(flexiGroup as IFlexiGroup);
                    }
                }
            }
        }

        private void ParseFlexiGroup(IFlexiGroup flexiGroupDefinition)
        {
            if (Data.HaveValues)
            {
                // Rows are numbered from 0, matching the filler's (row, column) keys, where row 0
                // is the first line after the header.
                for (var row = 0; row < Data.TotalRows; row++)
                {
                    CreateFlexiGroup(flexiGroupDefinition, row);
                }
            }
        }

        #endregion
    }
}
