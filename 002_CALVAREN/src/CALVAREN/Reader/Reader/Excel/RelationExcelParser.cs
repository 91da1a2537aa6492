/*
 * Reads relation worksheets for the parsed master files. Each related master file in the
 * definition is matched to the worksheet with its display name, the sheet is loaded into the
 * shared filler, and each row becomes a related record. All records of one type are then validated
 * together. Unlike the CSV reader, it returns early when there are no master files.
 */
using System.Collections.Generic;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
using OfficeOpenXml;

namespace CALVAREN.Reader.Reader.Excel
{
    internal sealed class RelationExcelParser : RelationParserBase
    {
        public RelationExcelParser(IMasterFile definition, DataFiller data) : base(definition, data)
        {
        }

        #region Public Methods
        public void ParseRelations(ExcelPackage excelPackage)
        {
            if (MasterFiles.Count == 0)
            {
                return;
            }

            foreach (var relatedMasterFile in Definition.RelatedMasterFiles)
            {
                var worksheet = excelPackage.Workbook.Worksheets[relatedMasterFile.DisplayName];
                // A related master file with no worksheet is skipped without error.
                if (worksheet == null)
                {
                    continue;
                }

                ((ExcelDataFiller)Data).FillValues(worksheet, relatedMasterFile);
                ProcessRelatedMasterFile(relatedMasterFile);
            }
        }
        #endregion

        #region Private Methods
        private void ProcessRelatedMasterFile(IRelatedMasterFile relatedMasterFile)
        {
            // A sheet that produced no values leads to no records and no validation call.
            if (!Data.HaveValues)
            {
                return;
            }

            var relatedMasterFilesList = new List<IRelatedMasterFile>();
            for (var row = 0; row < Data.TotalRows; row++)
            {
                CreateRelatedMasterFile(relatedMasterFile, row, relatedMasterFilesList);
            }

            // All records of this type are validated in one call, after every row has been
            // created.
            RelatedMasterFileValidator.ValidateAllRelatedMasterfilesOfSameType(relatedMasterFilesList.ToArray());
        }
        #endregion
    }
}
