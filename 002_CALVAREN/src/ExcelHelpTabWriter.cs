/*
 * Builds an "Accepted Values" worksheet in an EPPlus workbook. For each field returned by
 * UiFieldHelper.GetRequiredVisibleFields that has a restriction, it lists the accepted values and
 * descriptions in columns A and B. It also lists the master file attribute's relations in columns
 * D to F. Field blocks are written for the main fields first, then for selected related master
 * files, then for selected flexi groups, and each block advances the shared _relRow cursor. Each
 * block also links the field's header cell on its data sheet to the block and colours that sheet
 * column's entries against the block's value list.
 */
using System;
using System.Drawing;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Definition.Structures.Restriction;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.ConditionalFormatting.Contracts;
using CommonHelper = CALVAREN.Common.Helpers.CommonHelper;

// This class generates the Help tab on the excel file
// It lists the accepted values of every field with a restriction and places hyperlinks between fields
// and references.
// (Related tables to the current table will be included).
// USES: FieldRestriction, MasterFile, Field, UiMasterFile, UiField, UiRelatedMasterFile 
internal sealed class ExcelHelpTabWriter
{
    private readonly IMasterFile _masterFile;
    private readonly IUiMasterFile _uiMasterFile;

    private readonly ExcelWorkbook _excelWorkbook;
    /// <summary>
    /// Row cursor on the help sheet, read and moved by every writer. Each field block header lands
    /// three rows after the previous block's last row, and setupRelations resets it to 4.
    /// </summary>
    private int _relRow;
    /// <summary>
    /// Set when the help sheet is created. Hyperlinks and conditional formatting formulas quote
    /// this name, so CreateHelpSheet must assign it before any of them run.
    /// </summary>
    private string _sheetName;

    internal ExcelHelpTabWriter(ExcelWorkbook excelWorkbook, IUiMasterFile uiMasterFile, IMasterFile masterFile)
    {
        _excelWorkbook = excelWorkbook;
        _uiMasterFile = uiMasterFile;
        _masterFile = masterFile;
    }

    internal void CreateHelpSheet(Color tabColour)
    {
        try
        {
            // Add excels help tab
            ExcelWorksheet help = _excelWorkbook.Worksheets.Add(_sheetName = "Accepted Values");
            // Color.Empty means no colour was requested, so the tab keeps Excel's default.
            if (tabColour != Color.Empty) help.TabColor = tabColour;
            // Locked only has an effect once sheet protection is on. The "@" text format keeps
            // values such as leading zeros exactly as written.
            help.Cells.Style.Locked = true;
            help.Cells.Style.Numberformat.Format = "@";

            // Initial rows 
            _relRow = 1;
            // Add title Values and Descriptions
            help.Cells[_relRow, 1].Value = "Value";
            help.Cells[_relRow, 2].Value = "Description";
            help.Cells[_relRow, 4].Value = "Mandatory/Not mandatory";
            help.Cells[_relRow, 5].Value = "Accept duplicates";
            help.Cells[_relRow, 6].Value = "Relation attribute";
            // The title row spans A1:F1, and column C gets no title.
            ExcelRange rows = help.Cells[_relRow, 1, _relRow, 6];
            rows.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            rows.Style.Font.Bold = true;

            // Order matters because each call continues from the _relRow left by the previous one.
            // Starting from 1, the first block header lands on row 4.
            AddClassInfoHelpTab(help);
            AddAttributeRelations(help);
            AddClassAcceptedValues(help);

            // Set columns to autofit
            help.Cells["A:A"].AutoFitColumns();
            help.Column(CommonHelper.GetColumnNumberEquivalent("B")).Width = 50;

            // Must run after all field blocks, because it resets _relRow to 4 and writes beside
            // the first blocks in columns D to F.
            setupRelations(help);

            // Add relation columns
            help.Column(CommonHelper.GetColumnNumberEquivalent("D")).Width = 50;
            help.Column(CommonHelper.GetColumnNumberEquivalent("D")).AutoFit();
            help.Column(CommonHelper.GetColumnNumberEquivalent("E")).Width = 50;
            help.Column(CommonHelper.GetColumnNumberEquivalent("E")).AutoFit();
            help.Column(CommonHelper.GetColumnNumberEquivalent("F")).Width = 50;
            help.Column(CommonHelper.GetColumnNumberEquivalent("F")).AutoFit();
        }
        catch (Exception ex)
        {
            // Any failure while building the sheet is rethrown as a PopupException that carries
            // the original exception text.
            throw new PopupException("Error generating Excel help tab. Contact with support: helpdesk@support.example" +
                Environment.NewLine + string.Format("Info:{0}{1}", Environment.NewLine, ex), true);
        }
    }

    private void setupRelations(ExcelWorksheet excelWorksheet)
    {
        try
        {
            // The "Relations" header is merged over D4:F4, with one row per relation below it.
            _relRow = 4;
            // Add header 
            ExcelRange relationhHeader = excelWorksheet.Cells[_relRow, 4, _relRow, 6];
            relationhHeader.Merge = true;
            relationhHeader.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            relationhHeader.Style.Fill.PatternType = ExcelFillStyle.Solid;
            relationhHeader.Style.Fill.BackgroundColor.SetColor(Color.Yellow);
            relationhHeader.Style.Font.Bold = true;
            relationhHeader.Value = "Relations";
            // "Relation table", "Add duplicates" and "Related attribute" with format

            foreach (var relation in CalvarenContext.AttributeDefinitions[_masterFile.Attribute].Relations)
            {
                _relRow += 1;
                excelWorksheet.Cells[_relRow, 4].Value = relation.Mandatory ? "Mandatory" : "Not mandatory";
                excelWorksheet.Cells[_relRow, 5].Value = relation.AllowDuplicates ? "YES" : "NO";
                excelWorksheet.Cells[_relRow, 6].Value = relation.Attribute;
            }

            ExcelSheetFormatter.FormatRange(excelWorksheet.Cells[4, 4, _relRow, 6]);
        }
        catch (Exception)
        {
        }
    }

    private void AddClassAcceptedValues(ExcelWorksheet excelWorksheet)
    {
        // Find valid flexigroup
        var flexiGroups = _uiMasterFile.FlexiGroups.Where(x => x.IsSelected);

        foreach (var flexiGroup in flexiGroups)
        {
            foreach (var uiField in UiFieldHelper.GetRequiredVisibleFields(flexiGroup.FlexiFields))
            {
                // Exclude flexi fields with no restrictions
                var field = _masterFile.FlexiGroups.Single(x => x.DisplayName == flexiGroup.FlexiGroupName)
                    .FlexiFields.Single(x => x.FieldName == uiField.FieldName);

                // Here only a null restriction is skipped; the IFieldRestriction check used for
                // the other two lists is not applied.
                if (field.Restriction == null) continue;

                // Moving 3 rows past the last written row leaves two blank rows before the new
                // block header.
                _relRow += 3;
                AddSingleFieldHelpTab(excelWorksheet, uiField, field);
            }
        }
    }

    // Adds UiFields and its restriction 
    private void AddAttributeRelations(ExcelWorksheet excelWorksheet)
    {
        var relatedMasterFiles = _uiMasterFile.RelatedMasterFiles.Where(x => x.IsSelected);

        foreach (var relatedMasterFile in relatedMasterFiles)
        {
            foreach (var uiField in UiFieldHelper.GetRequiredVisibleFields(relatedMasterFile.Fields))
            {
                // Exclude fields with no restrictions
                var field = _masterFile.RelatedMasterFiles.Single(x => x.MasterFileName == relatedMasterFile.MasterFileName)
                    .Fields.Single(x => x.FieldName == uiField.FieldName);

                // Fields whose restriction's runtime type implements IFieldRestriction are
                // skipped, as are fields without a restriction.
                if (field.Restriction == null || field.Restriction.GetType().GetInterfaces().Contains(typeof(IFieldRestriction))) continue;

                _relRow += 3;
                AddSingleFieldHelpTab(excelWorksheet, uiField, field);
            }
        }
    }

    // Adds DefinitionFields and its restriction 
    private void AddClassInfoHelpTab(ExcelWorksheet excelWorksheet)
    {
        foreach (var uiField in UiFieldHelper.GetRequiredVisibleFields(_uiMasterFile.Fields))
        {
            // Exclude fields with no restrictions
            var field = _masterFile.Fields.Single(x => x.FieldName == uiField.FieldName);

            if (field.Restriction == null || field.Restriction.GetType().GetInterfaces().Contains(typeof(IFieldRestriction))) continue;

            _relRow += 3;
            AddSingleFieldHelpTab(excelWorksheet, uiField, field);
        }
    }

    // Adds link between field and restriction help 
    private void AddExcelHyperlink(IField field)
    {
        var range = GetExcelRange(field);

        if (range == null) return;
        range.Style.Font.UnderLine = true;
        range.Style.Font.Color.SetColor(Color.Blue);
        // At this point _relRow is still the block header row, because AddSingleFieldHelpTab calls
        // this method before AddFieldRestrictions moves it.
        range.Hyperlink = new Uri(string.Format("#'{0}'!A{1}", _sheetName, _relRow), UriKind.Relative);
    }

    private ExcelRange GetExcelRange(IField field)
    {
        var excelWorksheet = GetWorksheet(field);
        try
        {
            // Takes the first cell on the data sheet whose value equals the field name, then
            // returns row 4 of that column. If no cell matches, the null access throws and is
            // rewrapped below.
            var headerRange = excelWorksheet.Cells.FirstOrDefault(range => (string)range.Value == field.FieldName);

            // Below headerRange
            // Range: column headerRange.Start.Column row 4
            var exceRange = excelWorksheet.Cells[4, headerRange.Start.Column];

            return field.FieldName == headerRange.Value.ToString() ? exceRange : null;
        }
        catch (Exception ex)
        {
            throw new PopupException("Error generating Excel help tab. Contact with support: helpdesk@support.example" +
                Environment.NewLine + string.Format("Info:{0}{1}", Environment.NewLine, ex), true);
        }
    }

    private ExcelWorksheet GetWorksheet(IField field)
    {
        // Flexi fields live on the sheet named after their flexi group's display name. All other
        // fields live on the sheet named after their master file's display name.
        var flexiField = field as IFlexiField;
        if (flexiField != null)
        {
            return _excelWorkbook.Worksheets.FirstOrDefault(
                worksheet => worksheet.Name == flexiField.OwnerFlexiGroup.DisplayName);
        }

        return _excelWorkbook.Worksheets.FirstOrDefault(worksheet => worksheet.Name == field.OwnerMasterFile.DisplayName);
    }

    private void AddSingleFieldHelpTab(ExcelWorksheet excelWorksheet, IUiField uiField, IField field)
    {
        try
        {
            // from is the block header row, so the value rows start at from + 1.
            var from = _relRow;
            AddAttributeHeader(excelWorksheet, uiField);
            AddHeader(excelWorksheet);
            AddExcelHyperlink(field);
            AddFieldRestrictions(excelWorksheet, field);
            // Both arguments are help sheet row numbers, not columns.
            GenerateConditionalFormattingOnExcel(field, from + 1, _relRow);
            SetBold(excelWorksheet, from, _relRow);
        }
        catch (Exception)
        {
            throw;
        }
    }

    private static string GetRequestedConditionalFormattingColumn(int firstCol, int lastCol)
    {
        return firstCol == lastCol
            ? string.Format("$A${0}:$A${1}", firstCol, firstCol + 1)
            : string.Format("$A${0}:$A${1}", firstCol, lastCol);
    }

    private void GenerateConditionalFormattingOnExcel(IField field, int firstCol, int lastCol)
    {
        // Column letter of the field's header cell on its data sheet.
        string firstColumner = CommonHelper.GetColumnNameEquivalent(GetExcelRange(field).Start.Column);

        // The rules cover that column from row 5 down to 1048576, the last row an Excel sheet has.
        ExcelRange excelCells = GetWorksheet(field).Cells[string.Format("{0}5:{1}{2}", firstColumner,
            firstColumner, 1048576)];

        // Blank cells match this first rule, and StopIfTrue prevents the colouring rules from
        // applying to them.
        IExcelConditionalFormattingExpression conditionalIfNotNumberExpression = excelCells.ConditionalFormatting.AddExpression();
        conditionalIfNotNumberExpression.Formula = "ISBLANK(" + firstColumner + "5)";
        conditionalIfNotNumberExpression.StopIfTrue = true;

        IExcelConditionalFormattingExpression conditionalIfNotExistsFormula =
            excelCells.ConditionalFormatting.AddExpression();
        // EXACT compares the cell case-sensitively against every value row of the block.
        // MATCH(TRUE,…,0) finds any hit, and a hit colours the cell light green.
        conditionalIfNotExistsFormula.Formula = "NOT(ISERROR(MATCH(TRUE,EXACT(" + firstColumner + "5,'" + _sheetName + "'!" +
            GetRequestedConditionalFormattingColumn(firstCol, lastCol) + "),0)))";
        conditionalIfNotExistsFormula.Style.Fill.PatternType = ExcelFillStyle.Solid;
        conditionalIfNotExistsFormula.Style.Fill.BackgroundColor.Color = Color.LightGreen;
        conditionalIfNotExistsFormula.StopIfTrue = true;

        // The light coral rule for values not in the list is added only for a closed list: not
        // alphanumerical, not numerical, no accepted fields, and short enough to be listed.
        if (!field.Restriction.AcceptsAlphanumerical && !field.Restriction.AcceptsNumerical &&
            !field.Restriction.AcceptedFields.Any() &&
            field.Restriction.Count < SettingsManager.GetSettings().MaxHelpTabItems)
        {
            IExcelConditionalFormattingExpression conditionalIfExistsFormula =
                excelCells.ConditionalFormatting.AddExpression();
            conditionalIfExistsFormula.Formula = "ISERROR(MATCH(TRUE,EXACT(" + firstColumner + "5,'" + _sheetName + "'!" +
                GetRequestedConditionalFormattingColumn(firstCol, lastCol) + "),0))";
            conditionalIfExistsFormula.Style.Fill.PatternType = ExcelFillStyle.Solid;
            conditionalIfExistsFormula.Style.Fill.BackgroundColor.Color = Color.LightCoral;
            conditionalIfExistsFormula.StopIfTrue = true;
        }
    }

    // Set name of the filter and valid values for the filter
    private void AddAttributeHeader(ExcelWorksheet excelWorksheet, IUiField uiField)
    {
        excelWorksheet.Cells[_relRow, 1].Value = uiField.DisplayName;
    }

    private static void SetBold(ExcelWorksheet excelWorksheet, int from, int to)
    {
        // Applies ExcelSheetFormatter.FormatRange to columns A and B, from the block header row
        // through the block's last row.
        ExcelSheetFormatter.FormatRange(excelWorksheet.Cells[from, 1, to, 2]);
    }

    // Sets in excel the name and data of the field restrictions.
    private void AddFieldRestrictions(ExcelWorksheet excelWorksheet, IField field)
    {
        // A value set at or above the MaxHelpTabItems setting is replaced by a message row instead
        // of being listed.
        var count = field.Restriction.Count;

        // Check CALVAREN Valueset is not too big 
        if (count < SettingsManager.GetSettings().MaxHelpTabItems)
        {
            _relRow += 1;
            // Copies each accepted value into a [Value, Description] pair, and LoadFromArrays
            // writes these pairs into columns A and B starting at the current row.
            var fieldArray = field.Restriction.AcceptedValues.ToArray();
            var array = new string[fieldArray.Length][];
            for (var i = 0; i < fieldArray.Length; i++)
            {
                array[i] = new string[2];
                array[i][0] = fieldArray[i].Value;
                array[i][1] = fieldArray[i].Description;
            }
            var range = excelWorksheet.Cells[_relRow, 1];
            // Offset because headers are filled
            range.Offset(count > 0 ? count : 1, 2);
            range.LoadFromArrays(array);
            // The _relRow has to be increment to have a free visual cell
            _relRow += (fieldArray.Length - 1);
        }

        else
        {
            // Writes the limit message on the single row below the block header, merged across A
            // and B.
            _relRow += 1;
            excelWorksheet.Cells[_relRow, 1].Value = string.Format("Too many values. Maximum is: {0}", SettingsManager.GetSettings().MaxHelpTabItems);
            ExcelRange maximumMessage = excelWorksheet.Cells[_relRow, 1, _relRow, 2];
            maximumMessage.Merge = true;
            maximumMessage.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
        }
    }

    private void AddHeader(ExcelWorksheet excelWorksheet)
    {
        // The display name is already in column A of this row, and merging A:B keeps it as the
        // block's yellow header.
        var rangeTitle = excelWorksheet.Cells[_relRow, 1, _relRow, 2];
        rangeTitle.Merge = true;
        rangeTitle.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

        rangeTitle.Style.Fill.PatternType = ExcelFillStyle.Solid;
        rangeTitle.Style.Fill.BackgroundColor.SetColor(Color.Yellow);
        rangeTitle.Style.Font.Bold = true;
    }
}
