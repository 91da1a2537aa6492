/*
 * Reads flexi-group worksheets into the already parsed master files. Each flexi group in the
 * definition is matched to the worksheet with its display name; that sheet is loaded into the
 * shared filler and every row becomes a flexi group.
 */
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
using OfficeOpenXml;

namespace CALVAREN.Reader.Reader.Excel
{
    internal sealed class FlexiFieldExcelParser : FlexiFieldParserBase
    {
        public FlexiFieldExcelParser(IMasterFile definition, DataFiller data) : base(definition, data)
        {
        }

        #region Public Methods
        public void ParseFlexiGroups(ExcelPackage excelPackage)
        {
            // With no master files there is nothing to attach flexi groups to.
            if (MasterFiles.Count == 0)
            {
                return;
            }

            for (var i = 0; i < Definition.FlexiGroups.Count; i++)
            {
                var flexiGroup = Definition.FlexiGroups[i];
                var worksheet = excelPackage.Workbook.Worksheets[flexiGroup.DisplayName];

                // A flexi group with no worksheet is skipped.
                if (worksheet != null)
                {
                    ((ExcelDataFiller)Data).FillValues(worksheet, flexiGroup);
                    ProcessFlexiGroup(flexiGroup);
                }
            }
        }
        #endregion

        #region Private Methods
        private void ProcessFlexiGroup(IFlexiGroup flexiGroup)
        {
            // A sheet that produced no values creates no flexi groups.
            if (!Data.HaveValues)
            {
                return;
            }

            for (var i = 0; i < Data.TotalRows; i++)
            {
                CreateFlexiGroup(flexiGroup, i);
            }
        }
        #endregion
    }
}
