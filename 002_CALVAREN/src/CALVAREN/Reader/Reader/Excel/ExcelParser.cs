/*
 * Reads one master file from an Excel workbook. The main worksheet, named by the definition's
 * display name, is loaded into the shared filler, and each row is parsed into MasterFiles. The
 * relation and flexi-group sheets are then processed and validation runs over the result. Main
 * rows must be parsed first: the relation and flexi parsers skip their work when MasterFiles is
 * empty, and they overwrite the shared filler.
 */
using System.Collections.Generic;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
using OfficeOpenXml;

namespace CALVAREN.Reader.Reader.Excel
{
    internal sealed class ExcelParser : ParserBase
    {
        public ExcelParser(IMasterFile definition, DataFiller data) : base(definition, data)
        {
        }

        #region Public Methods
        public IDictionary<IEnumerable<string>, IMasterFile> ParseMasterFiles(ExcelPackage excelPackage)
        {
            // The rows of an earlier load are dropped, so each load returns only its own rows.
            MasterFiles.Clear();
            Logger.Instance.Log("Reading Excel file...");
            ParseMasterFileData(excelPackage);
            ParseMasterFileValues();
            new RelationExcelParser(Definition, Data).ParseRelations(excelPackage);
            new FlexiFieldExcelParser(Definition, Data).ParseFlexiGroups(excelPackage);
            Logger.Instance.Log("Doing validations...");
            // Validation sees the master files together with the relations and flexi groups added
            // by the two parsers above.
            MasterFileValidator.DoValidations(MasterFiles, Definition);

            Logger.Instance.Log("Parsing Finished!");
            return MasterFiles;
        }
        #endregion

        #region Private Methods
        private void ParseMasterFileData(ExcelPackage excelPackage)
        {
            var worksheet = excelPackage.Workbook.Worksheets[Definition.DisplayName];
            ((ExcelDataFiller)Data).FillValues(worksheet, Definition);

            if (Data.TotalRows == 0)
            {
                // An empty main sheet stops the whole load, so relation and flexi sheets are never
                // read.
                throw new PopupException("No rows to parse", false);
            }
        }

        private void ParseMasterFileValues()
        {
            // The row count is read once, before any row is parsed.
            var total = Data.TotalRows;
            for (var currentRow = 0; currentRow < total; currentRow++)
            {
                ParseMasterFileRow(currentRow);
            }
        }
        #endregion
    }
}
