/*
 * Builds an "Accepted Values" worksheet that lists, for each selected restricted field, its
 * allowed values and descriptions, plus a table of the master file's relations. CreateHelpSheet
 * writes the headers in row 1. It then adds field blocks from the main fields, the related master
 * files and the selected flexi groups, each placed using the shared currentRow counter. After that
 * it adds the relations table, which resets currentRow to 4 and fills columns D to F beside the
 * blocks. For each block, the row-4 cell in the field's column on its data sheet gets a link to
 * the block, and that column gets conditional formatting that colours entries by whether they
 * match the listed values. Those data sheets must already be in the workbook, since cells are
 * found there by field name.
 */
using System;
using System.Drawing;
using System.Linq;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Settings;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Writer.Helper;
using OfficeOpenXml;

namespace CALVAREN.Writer.Excel.Handlers
{
    /// <summary>
    /// Keeps the row cursor and tab name between calls, so the fill methods depend on running in
    /// the order CreateHelpSheet calls them.
    /// </summary>
    internal sealed class HelpTabHandler
    {
        /// <summary>
        /// Definition-side master file; selected UI fields are matched to it by name to reach their
        /// restrictions and owners.
        /// </summary>
        private readonly IMasterFile currentMf;
        /// <summary>
        /// UI copy that decides which fields, related master files and flexi groups are selected or
        /// active.
        /// </summary>
        private readonly IUiMasterFile editMasterFile;
        private readonly ExcelWorkbook workBook;
        /// <summary>
        /// Row cursor shared by every fill method; after a block is written it holds that block's
        /// last written row.
        /// </summary>
        private int currentRow;
        /// <summary>
        /// Assigned in CreateHelpSheet and quoted into hyperlinks and conditional-formatting
        /// formulas, so those must run after it is set.
        /// </summary>
        private string tabName;
        internal HelpTabHandler(ExcelWorkbook workbook, IUiMasterFile editMf, IMasterFile mf)
        {
            workBook = workbook;
            editMasterFile = editMf;
            currentMf = mf;
        }

        /// <summary>
        /// Any exception from building the sheet is caught here and dropped, so the workbook can
        /// end up with a partly filled or missing help sheet and no error shown; only the popup
        /// meant for the user is passed on.
        /// </summary>
        internal void CreateHelpSheet(Color color)
        {
            ExcelWorksheet workSheet = null;

            try
            {
                tabName = "Accepted Values";
                workSheet = workBook.Worksheets.Add(tabName);

                // Color.Empty leaves the tab colour unchanged.
                if (color != Color.Empty)
                {
                    workSheet.TabColor = color;
                }
                // Text format "@" keeps typed values such as leading-zero codes as text rather
                // than numbers.
                workSheet.Cells.Style.Locked = true;
                workSheet.Cells.Style.Numberformat.Format = "@";

                //Headers
                currentRow = 1;
                // Column C gets no header and stays empty as a gap between the field blocks in A:B
                // and the relations in D:F.
                workSheet.Cells[currentRow, 1].Value = "Value";
                workSheet.Cells[currentRow, 2].Value = "Description";
                workSheet.Cells[currentRow, 4].Value = "Mandatory/Not mandatory";
                workSheet.Cells[currentRow, 5].Value = "Accept duplicates";
                workSheet.Cells[currentRow, 6].Value = "Relation attribute";
                var headerRange = workSheet.Cells[currentRow, 1, currentRow, 6];
                headerRange.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                headerRange.Style.Font.Bold = true;
                

                // Contents
                FillFields(workSheet);
                // These fill calls share currentRow, so blocks stack down column A: main fields
                // first, then related master file fields, then flexi group fields.
                FillRelatedFields(workSheet);
                FillFlexiGroups(workSheet);

                workSheet.Cells["A:A"].AutoFitColumns();
                workSheet.Column(CommonHelper.GetColumnNumberEquivalent("B")).Width = 50;

                // Runs after the field blocks because it overwrites currentRow with 4; columns D
                // to F are then given a width and auto-fitted to the relations text.
                FillRelations(workSheet);

                workSheet.Column(CommonHelper.GetColumnNumberEquivalent("D")).Width = 50;
                workSheet.Column(CommonHelper.GetColumnNumberEquivalent("D")).AutoFit();
                workSheet.Column(CommonHelper.GetColumnNumberEquivalent("E")).Width = 50;
                workSheet.Column(CommonHelper.GetColumnNumberEquivalent("E")).AutoFit();
                workSheet.Column(CommonHelper.GetColumnNumberEquivalent("F")).Width = 50;
                workSheet.Column(CommonHelper.GetColumnNumberEquivalent("F")).AutoFit();
            }
            catch (PopupException)
            {
                throw;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes a yellow "Relations" title merged across D4:F4, one row per relation of the
        /// master file's attribute definition below it, and a border from D4 down to the last
        /// relation row. With no relations, the border surrounds only the title row. Any exception
        /// is swallowed and leaves whatever was already written.
        /// </summary>
        void FillRelations(ExcelWorksheet worksheet)
        {
            try
            {
                currentRow = 4;
                var merge = worksheet.Cells[currentRow, 4, currentRow, 6];
                merge.Merge = true;
                merge.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                merge.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                merge.Style.Fill.BackgroundColor.SetColor(Color.Yellow);
                merge.Style.Font.Bold = true;
                merge.Value = "Relations";
                foreach (RelationStructure relation in CalvarenContext.AttributeDefinitions[currentMf.Attribute].Relations)
                {
                    currentRow++;
                    worksheet.Cells[currentRow, 4].Value = relation.Mandatory
                                                                ? "Mandatory"
                                                                : "Not mandatory";
                    worksheet.Cells[currentRow, 5].Value = relation.AllowDuplicates
                                                                ? "YES"
                                                                : "NO";
                    worksheet.Cells[currentRow, 6].Value = relation.Attribute;
                }

                DecorationHandler.BorderAround(worksheet.Cells[4, 4, currentRow, 6]);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Unlike the other two fill methods, any non-null restriction qualifies here, with no
        /// IFieldRestriction filter. Groups are matched by DisplayName against the UI's
        /// FlexiGroupName. Single throws on zero or several matches, which ends the whole build
        /// through CreateHelpSheet's catch.
        /// </summary>
        void FillFlexiGroups(ExcelWorksheet worksheet)
        {
            foreach (var editFlexiGroup in editMasterFile.FlexiGroups.Where(x => (x.IsSelected)))
            {

                foreach (var editFlexiField in WriterHelper.GetActiveFields(editFlexiGroup.FlexiFields))
                {
                    var currentGroup = currentMf.FlexiGroups.Single(flexiGroup => flexiGroup.DisplayName == editFlexiGroup.FlexiGroupName);
                    var currentField =
                        currentGroup.FlexiFields.Single(flexiField => flexiField.FieldName == editFlexiField.FieldName);

                    if (currentField.Restriction != null)
                    {
                        // Same three-row step as the other fill methods.
                        currentRow += 3;
                        FillField(worksheet, editFlexiField, currentField);
                    }
                }
            }
        }

        /// <summary>
        /// Matches each selected related master file by MasterFileName and each of its active
        /// fields by FieldName; Single throws when a name has no match or several.
        /// </summary>
        void FillRelatedFields(ExcelWorksheet worksheet)
        {
            foreach (var editField in editMasterFile.RelatedMasterFiles.Where(item => item.IsSelected))
            {
                var currentRelation = currentMf.RelatedMasterFiles.Single(relation => relation.MasterFileName == editField.MasterFileName);

                foreach (var editRelatedField in WriterHelper.GetActiveFields(editField.Fields))
                {
                    var currentRelatedField =
                        currentRelation.Fields.Single(field => field.FieldName == editRelatedField.FieldName);

                    // Restrictions whose runtime type implements IFieldRestriction are kept off
                    // the help sheet, as in FillFields.
                    if (currentRelatedField.Restriction != null &&
                        !currentRelatedField.Restriction.GetType().GetInterfaces().Contains(typeof(IFieldRestriction)))
                    {
                        currentRow += 3;
                        FillField(worksheet, editRelatedField, currentRelatedField);
                    }
                }

            }
        }

        /// <summary>
        /// Lists the main master file's active fields whose restriction is set and does not
        /// implement IFieldRestriction.
        /// </summary>
        void FillFields(ExcelWorksheet worksheet)
        {
            foreach (var field in WriterHelper.GetActiveFields(editMasterFile.Fields))
            {
                var currentField = currentMf.Fields.Single(item => item.FieldName == field.FieldName);

                if (currentField.Restriction == null)
                    continue;

                if (!currentField.Restriction.GetType().GetInterfaces().Contains(typeof(IFieldRestriction)))
                {
                    // Stepping three rows past the previous block's last row leaves two blank rows
                    // between blocks; from header row 1, the first block overall lands on row 4.
                    currentRow += 3;
                    FillField(worksheet, field, currentField);
                }
            }
        }

        /// <summary>
        /// Turns the field's row-4 cell on its data sheet into a blue, underlined in-workbook link
        /// to column A of the current row here. FillField calls it while currentRow still equals
        /// the block's title row. For example, a block titled at row 10 gives the link #'Accepted
        /// Values'!A10.
        /// </summary>
        private void HyperLinkField(IField currentField)
        {
            var cell = GetFieldCell(currentField);
            if (cell == null)
                return;

            cell.Style.Font.UnderLine = true;
            cell.Style.Font.Color.SetColor(Color.Blue);
            cell.Hyperlink = new Uri(string.Format("#'{0}'!A{1}", tabName, currentRow), UriKind.Relative);
        }

        /// <summary>
        /// Scans the cells of the field's data sheet for the first whose value is the string
        /// FieldName and returns the row-4 cell of that column, whichever row the name was found
        /// on. A missing sheet, no matching cell, or a non-string value met during the scan ends up
        /// as a PopupException carrying the underlying exception text, and FillField and
        /// CreateHelpSheet pass it on.
        /// </summary>
        private ExcelRange GetFieldCell(IField currentField)
        {
            var fieldWorkSheet = GetFieldWorkSheet(currentField);
            try
            {
                var element = fieldWorkSheet.Cells.FirstOrDefault(cell => (string)cell.Value == currentField.FieldName);
                var returnValue = fieldWorkSheet.Cells[4, element.Start.Column];
                return currentField.FieldName == element.Value.ToString()
                           ? returnValue
                           : null;
            }
            catch (Exception exception)
            {   
                throw new PopupException("Error generating Excel help tab. Contact with support: support@toolvendor.example" + Environment.NewLine + string.Format("Info:{0}{1}", Environment.NewLine, exception), true);
            }
            
        }

        /// <summary>
        /// Flexi fields are looked up on the sheet named after their owning flexi group, other
        /// fields on the sheet named after their owner master file; null when no sheet has that
        /// name.
        /// </summary>
        private ExcelWorksheet GetFieldWorkSheet(IField currentField)
        {
            var flexiField = currentField as IFlexiField;
            return flexiField != null
                       ? workBook.Worksheets.FirstOrDefault(sheet => sheet.Name == flexiField.OwnerFlexiGroup.DisplayName)
                       : workBook.Worksheets.FirstOrDefault(sheet => sheet.Name == currentField.OwnerMasterFile.DisplayName);
        }

        /// <summary>
        /// Builds one block: a title row with the display name, the values below it, the link and
        /// formatting on the data sheet, and a border. top is the title row, and the values run
        /// from top + 1 to the final currentRow, which is the range the formatting rules test
        /// against. For example, a title at row 4 with three values gives values in rows 5 to 7 and
        /// a border around A4:B7.
        /// </summary>
        private void FillField(ExcelWorksheet worksheet, IUiField editField, IField currentField)
        {
            try
            {
                var top = currentRow;
                FillFieldDescription(worksheet, editField);
                FillHelpTabHeader(worksheet);
                HyperLinkField(currentField);
                FillField(worksheet, currentField);
                FillFieldWhiteSpaces(currentField, top + 1, currentRow);
                var bottom = currentRow;
                FillHelpTab(worksheet, top, bottom);
            }
            catch (PopupException)
            {
                // The popup GetFieldCell raises is meant for the user.
                throw;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the absolute column-A range the formulas match against. When top equals bottom,
        /// as with a single value, the range grows by one row: top 5 and bottom 5 gives $A$5:$A$6,
        /// while top 5 and bottom 7 gives $A$5:$A$7.
        /// </summary>
        private static string GetAddress(int top, int bottom)
        {
            return top == bottom
                       ? string.Format("$A${0}:$A${1}", top, top + 1)
                       : string.Format("$A${0}:$A${1}", top, bottom);
        }

        /// <summary>
        /// Adds conditional formatting to the field's column on its data sheet, from row 5 down to
        /// 1048576, the last row of an xlsx sheet. Rules are added in order with StopIfTrue. A
        /// blank cell stops evaluation with no formatting, and an exact case-sensitive match
        /// against the listed values turns light green.
        /// </summary>
        private void FillFieldWhiteSpaces(IField currentField, int top, int bottom)
        {
            var worksheet = GetFieldWorkSheet(currentField);
            var columnLetter = CommonHelper.GetColumnNameEquivalent(GetFieldCell(currentField).Start.Column);
            var expr = columnLetter;
            var range = worksheet.Cells[string.Format("{0}5:{1}{2}", expr, expr, 1048576)];
            var restriction = range.ConditionalFormatting.AddExpression();
            // The formulas name row 5, the top of the range, so Excel shifts the reference for
            // each cell below it.
            restriction.Formula = "ISBLANK(" + columnLetter + "5)";
            restriction.StopIfTrue = true;

            var validityCondition = range.ConditionalFormatting.AddExpression();
            // EXACT over the range yields an array of TRUE/FALSE and MATCH finds the first TRUE,
            // so case matters; the sheet name is quoted because it contains a space.
            validityCondition.Formula = "NOT(ISERROR(MATCH(TRUE,EXACT(" + columnLetter + "5,'" + tabName + "'!" + GetAddress(top, bottom) + "),0)))";
            validityCondition.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
            validityCondition.Style.Fill.BackgroundColor.Color = Color.LightGreen;
            validityCondition.StopIfTrue = true;
            
            // A value missing from the list turns light coral only when the full list was written
            // and the restriction accepts no alphanumerical, numerical or field-based input.
            if (currentField.Restriction.Count < SettingsManager.GetSettings().MaxHelpTabItems &&
                !(currentField.Restriction.AcceptsAlphanumerical || currentField.Restriction.AcceptsNumerical || currentField.Restriction.AcceptedFields.Any()))
            {
                var invalidCondition = range.ConditionalFormatting.AddExpression();
                invalidCondition.Formula = "ISERROR(MATCH(TRUE,EXACT(" + columnLetter + "5,'" + tabName + "'!" + GetAddress(top, bottom) + "),0))";
                invalidCondition.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                invalidCondition.Style.Fill.BackgroundColor.Color = Color.LightCoral;
                invalidCondition.StopIfTrue = true;    
            }
        }

        private void FillFieldDescription(ExcelWorksheet worksheet, IUiField editField)
        {
           worksheet.Cells[currentRow, 1].Value = editField.DisplayName;
        }

        private static void FillHelpTab(ExcelWorksheet worksheet, int top, int bottom)
        {
            DecorationHandler.BorderAround(worksheet.Cells[top, 1, bottom, 2]);
        }

        /// <summary>
        /// Writes the accepted values as Value/Description pairs in columns A and B, starting one
        /// row below the title, and leaves currentRow on the last written row. When the
        /// restriction's Count reaches MaxHelpTabItems, one merged message row replaces the list.
        /// </summary>
        private void FillField(ExcelWorksheet worksheet, IField currentField)
        {
            var totalCount = currentField.Restriction.Count;

            if (totalCount < SettingsManager.GetSettings().MaxHelpTabItems)
            {
                currentRow++;
                var fieldValues = currentField.Restriction.AcceptedValues.ToArray();
                var valuesData = new string[fieldValues.Length][];
                for (int i = 0; i < fieldValues.Length; i++)
                {
                    valuesData[i] = new string[2];
                    valuesData[i][0] = fieldValues[i].Value;
                    valuesData[i][1] = fieldValues[i].Description;
                }

                var firstRange = worksheet.Cells[currentRow, 1];
                firstRange.Offset(totalCount > 0 ? totalCount : 1, 2);
                firstRange.LoadFromArrays(valuesData);
                // For example, loading three entries from row 5 gives 5 + 3 - 1 = 7.
                currentRow = currentRow + valuesData.Length - 1;
            }
            else
            {
                // The message is then the block's only row, so GetAddress widens the matched range
                // to two rows.
                currentRow++;
                worksheet.Cells[currentRow, 1].Value = String.Format("Too many values. Maximum is: {0}", SettingsManager.GetSettings().MaxHelpTabItems);
                var cell = worksheet.Cells[currentRow, 1, currentRow, 2];
                cell.Merge = true;
                cell.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Styles the block's title row yellow and bold across A:B; FillFieldDescription has
        /// already put the display name in column A, the top-left cell of the merge.
        /// </summary>
        private void FillHelpTabHeader(ExcelWorksheet worksheet)
        {
            var displayNameRange = worksheet.Cells[currentRow, 1, currentRow, 2];
            displayNameRange.Merge = true;
            displayNameRange.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
            displayNameRange.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
            displayNameRange.Style.Fill.BackgroundColor.SetColor(Color.Yellow);
            displayNameRange.Style.Font.Bold = true;
        }
    }
}
