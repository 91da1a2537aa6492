/*
 * Fills prepared Excel worksheets with master file data. Each sheet holds field codes in row 3
 * from column B onward, and string values are written from row 5 down. ExportMasterFiles writes
 * the main list to the sheet named by its first item's DisplayName, then sends related master
 * files and flexi groups, grouped by name, to their own sheets. For document archive exports it
 * also outlines and collapses rows per transaction, using two static fields that every instance
 * shares and that each export resets at its start.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CALVAREN.Definition.Structures;
using OfficeOpenXml;

internal sealed class MasterFileExcelExporter
{
    /// <summary>
    /// Size of the current transaction's group as read from SequenceNo; CollapseRows uses it to
    /// find the first row of the group.
    /// </summary>
    private static int _sequenceCount;
    private static string _currentTransactionId;

    #region MasterFiles

    /// <summary>
    /// The list must not be empty, since First and index 0 pick the sheet and the starting
    /// transaction.
    /// </summary>
    internal void ExportMasterFiles(ExcelWorkbook workbook, IList<IMasterFile> masterFiles)
    {
        var worksheet = workbook.Worksheets[
            masterFiles.First().DisplayName];
        // Seeds the grouping with the first row's transaction, so row 0 continues the current
        // group instead of closing one.
        _currentTransactionId = masterFiles[0].GetFieldValue("TransactionId");
        _sequenceCount = 0;

        var masterFileArray = masterFiles.ToArray();
        WriteRows(masterFileArray, worksheet);

        if (masterFiles.First().MasterFileName ==
            "TransactionDocumentArchive")
        {
            GroupDocumentArchiveRows(masterFiles,
                worksheet);
        }

        // Related master files from every master file are grouped by MasterFileName, and each
        // group is written as one block to the sheet named by its first member's DisplayName.
        foreach (var relatedMasterFiles in
                 masterFiles.SelectMany(masterFile => masterFile.RelatedMasterFiles)
                     .GroupBy(relatedMasterFile => relatedMasterFile.MasterFileName).Select(
                         group =>
                             group.ToList()))
        {
            ExportRelatedMasterFiles(workbook, relatedMasterFiles);
        }
        foreach (var flexiGroups in
                 masterFiles.SelectMany(masterFile => masterFile.FlexiGroups)
                     .GroupBy(flexiGroup => flexiGroup.DisplayName)
                     .Select(group => group.ToList()))
        {
            ExportFlexiGroups(workbook, flexiGroups);
        }
    }

    private static void GroupDocumentArchiveRows(IList<IMasterFile> masterFiles,
        ExcelWorksheet worksheet)
    {
        for (var rowIndex = 0;
             rowIndex < masterFiles.Count;
             rowIndex++)
        {
            var sequenceNo =
                Convert.ToInt32(masterFiles[rowIndex].GetFieldValue("SequenceNo"));
            var transactionId =
                masterFiles[rowIndex].GetFieldValue("TransactionId");

            // A non-zero SequenceNo within the current transaction updates the group size, so the
            // last one seen before the group ends decides how many rows collapse.
            if (sequenceNo != 0)
            {
                if (_currentTransactionId == transactionId)
                    _sequenceCount = sequenceNo;
            }

            // A row with SequenceNo 0 and a new TransactionId starts a group. The previous group,
            // which ends at the row before, is collapsed, and the counters move to the new
            // transaction.
            if (sequenceNo == 0 && _currentTransactionId != transactionId)
            {
                CollapseRows(worksheet, rowIndex - 1);
                _currentTransactionId = transactionId;
                _sequenceCount = sequenceNo;
            }

            // The final group has no following row to close it, so it is collapsed after the last
            // row.
            if (rowIndex + 1 == masterFiles.Count)
                CollapseRows(worksheet, rowIndex);
        }
    }

    private static void CollapseRows(ExcelWorksheet worksheet, int lastRowIndex)
    {
        // List index i sits on worksheet row i + 5. For example, lastRowIndex 6 with
        // _sequenceCount 3 sets rows 8 and 9 to outline level 1 and collapses them; a count of 0
        // or 1 marks no rows.
        for (var row = lastRowIndex + 5 - _sequenceCount;
             row < lastRowIndex + 5 - 1;
             row++)
        {
            worksheet.Row(row).OutlineLevel = 1;
            worksheet.Row(row).Collapsed = true;
        }
    }


    private static void ExportRelatedMasterFiles(ExcelWorkbook workbook, List<IRelatedMasterFile> relatedMasterFiles)
    {
        var worksheet = workbook.Worksheets[relatedMasterFiles.First().DisplayName];
        // Sheets not found by name are skipped.
        if (worksheet != null)
        {
            var masterFileArray = relatedMasterFiles.ToArray();
            WriteRows(masterFileArray, worksheet);
        }
    }

    private static void ExportFlexiGroups(ExcelWorkbook workbook, List<IFlexiGroup> flexiGroups)
    {
        var worksheet = workbook.Worksheets[flexiGroups.First().DisplayName];
        if (worksheet != null)
        {
            WriteRows(flexiGroups.ToArray(), worksheet);
        }
    }

    private static void WriteRows(IMasterFileBase[] masterFiles,
        ExcelWorksheet worksheet)
    {
        var rowCount = masterFiles.Length;
        // Column A is left out, so the count covers column B through the sheet's last used column.
        var columnCount = worksheet.Dimension.End.Column - 1;

        var columnCodes = GetColumnCodes(worksheet, columnCount);

        var values = new string[rowCount][];
        for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
        {
            values[rowIndex] = new string[columnCount];
            for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
                values[rowIndex][columnIndex] = masterFiles[rowIndex]
                    .GetFieldValue(columnCodes[columnIndex]);
        }

        LoadRows(worksheet, rowCount, columnCount, values);
    }

    /// <summary>
    /// Same layout as the master file overload, but values come from GetFlexiFieldValue.
    /// </summary>
    private static void WriteRows(IFlexiGroup[] flexiGroups,
        ExcelWorksheet worksheet)
    {
        var rowCount = flexiGroups.Length;
        var columnCount = worksheet.Dimension.End.Column - 1;

        var columnCodes = GetColumnCodes(worksheet, columnCount);

        var values = new string[rowCount][];
        for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
        {
            values[rowIndex] = new string[columnCount];
            for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
                values[rowIndex][columnIndex] = flexiGroups[rowIndex]
                    .GetFlexiFieldValue(columnCodes[columnIndex]);
        }

        LoadRows(worksheet, rowCount, columnCount, values);
    }

    private static void LoadRows(ExcelWorksheet worksheet, int rowCount,
        int columnCount,
        string[][] values)
    {
        // For example, 3 rows and 4 columns fill B5:E7, and rows above 5 keep their content.
        worksheet.Cells[5, 2, 5 + rowCount - 1, 2 + columnCount - 1]
            .LoadFromArrays(values);
    }

    /// <summary>
    ///     This has been made as a method to facilitate scripting metadata for flexigroup or Dynamicview
    /// </summary>
    private static string[] GetColumnCodes(ExcelWorksheet worksheet, int columnCount)
    {
        var columnCodes = new string[columnCount];
        for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
            columnCodes[columnIndex] = worksheet.Cells[3, columnIndex + 2].Value.ToString();

        return columnCodes;
    }
    #endregion
}
