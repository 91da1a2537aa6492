/*
 * Parses each flexi group defined in Definition whose worksheet exists in the package. The shared
 * Data object is re-extracted for each group before that group's rows are parsed.
 */
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
using OfficeOpenXml;

internal sealed partial class FlexiGroupReader : CustomBaseParser
{
    public void ParseFlexiGroups(ExcelPackage package)
    {
        // No master files have been parsed, so no flexi groups are read.
        if (ParserBase.MasterFiles.Count == 0)
        {
            return;
        }

        for (var idx = 0; idx < Definition.FlexiGroups.Count; ++idx)
        {
            var group = Definition.FlexiGroups[idx];

            var workSheet = package.Workbook.Worksheets[group.DisplayName];

            // A group without a matching worksheet is skipped silently.
            if (workSheet == null)
            {
                continue;
            }

            Data.ExtractExcelData(workSheet, group);
            ParseFlexiGroup(group);
        }
    }

    private void ParseFlexiGroup(IFlexiGroup flexiGroup)
    {
        // Returns early when the extraction produced no values.
        if (!Data.HaveValues)
        {
            return;
        }
        
        for (var row = 0; row < Data.TotalRows; row++)
        {
            ParseFlexiGroupRow(flexiGroup, row);
        }
    }
}
