/*
 * Imports CSV files into the template data, one flexi group at a time. For each group in the
 * definition it builds the expected file name from the owning master file name and the group name,
 * then looks it up among the supplied files. If the file yields lines, it loads them into the
 * shared Data object and parses every row. Populate must run before ProcessFlexis, because
 * ProcessFlexis reads the rows Populate just stored.
 */
using CALVAREN.Common.Constants;
using CALVAREN.Definition.Collections.V2;
using CALVAREN.Definition.Structures;
using CALVAREN.Exceptions;

using OfficeOpenXml;
using Newtonsoft.Json;

using CALVAREN.Common.Helpers;
using CALVAREN.Parsers.Excel;
using System.Collections.Generic;

internal sealed class FlexiGroupCsvImporter : ExcelTemplateParser
{
    public void ImportFlexiGroups(Dictionary<string, string> csvFileList)
    {
        for (int listIndex = 0; listIndex < Definition.FlexiGroups.Count; listIndex++)
        {
            // attempt to find the file within the generated files list of changed files.
            var fileName = Definition.FlexiGroups[listIndex].OwnerMasterFile.MasterFileName
                                    + "_" + Definition.FlexiGroups[listIndex].FlexiGroupName + ".csv";

            // The lookup is by bare file name, for example "Master_Group.csv", and a group with no
            // matching file is skipped.
            if (csvFileList.TryGetValue(fileName, out string csvFullPath))
            {
                // when a match is found in the list, launch the import of its rows.
                List<string> lines = ExcelTemplateData.SplitAndValidateLines(fileName, csvFullPath);
                if (CollectionHelpers.ListHasItems<string>(lines))
                {
                    IFlexiGroup flexiGroup = Definition.FlexiGroups[listIndex];
                    this.Data.Populate(lines, flexiGroup);
                    this.ProcessFlexis(flexiGroup);
                }
            }
        }
    }
    
    private void ProcessFlexis(IFlexiGroup flexigroup)
    {
        if (this.Data.HaveValues)
        {
            // TotalRows here is the count Populate just set for this group.
            for (int row = 0; row < Data.TotalRows; row++)
            {
                this.ParseFlexiGroupRow(flexigroup, row);
            }
        }
    }
}
