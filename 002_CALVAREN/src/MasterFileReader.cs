/*
 * Loads master file data from an Excel package. It extracts the worksheet named after the
 * definition, parses every row into MasterFiles, then passes the same Definition and Data to the
 * related-sheet writer and the flexi-group reader before running validations. The order matters
 * because the flexi-group reader does nothing when MasterFiles is empty.
 */
using System.Collections.Generic;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
using OfficeOpenXml;

internal sealed class MasterFileReader : ParserBase
{
    /// <summary>
    /// Throws PopupException when the master sheet has no rows, before any parsing is done.
    /// </summary>
    public IDictionary<IEnumerable<string>, IMasterFile> ReadMasterFiles(ExcelPackage package)
    {
        Logger.Instance.Log("Reading Excel file...");
        
        ExtractExcelMasterFileData(package);
        
        DoMasterFilesParsing();

        var customPropertiesParser = new ExcelRelatedSheetWriter(Definition, Data);
        customPropertiesParser.ProcessRelatedWorksheets(package);

        var flexiGroupsParser = new FlexiGroupReader(Definition, Data);
        flexiGroupsParser.ParseFlexiGroups(package);
        
        Logger.Instance.Log("Doing validations...");
        MasterFileValidator.DoValidations(MasterFiles, Definition);
        
        Logger.Instance.Log("Parsing Finished!");
        
        return MasterFiles;
    }

    private void ExtractExcelMasterFileData(ExcelPackage package)
    {
        // The worksheet is chosen by the definition's display name.
        var workSheet = package.Workbook.Worksheets[Definition.DisplayName];
        Data.ExtractExcelData<IMasterFile>(workSheet, Definition);

        if (Data.TotalRows == 0)
        {
            throw new PopupException("No rows to parse", false);
        }
    }

    private void DoMasterFilesParsing()
    {
        // Rows are parsed by zero-based index up to TotalRows.
        var totalRows = Data.TotalRows;

        for (var row = 0; row < totalRows; row++)
        {
            ParseMasterFileRow(row);
        }
    }
}
