/*
 * Reads each related master file's worksheet, found by display name, into the shared Data, then
 * parses every row and validates the parsed items as one batch; the read must come before
 * CreateRelatedMasterFile, which works on whatever Data holds.
 */
using System.Collections.Generic;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
using OfficeOpenXml;

internal sealed class ExcelRelatedSheetWriter : DefinitionRelations
{
	public void ProcessRelatedWorksheets(ExcelPackage xlPackage)
	{
		if (ParserBase.MasterFiles.Count == 0) return;

		foreach (var relatedMasterFile in Definition.RelatedMasterFiles)
		{
			var worksheet = xlPackage.Workbook.Worksheets[relatedMasterFile.DisplayName];
			// A related master file with no worksheet of that name is skipped and never parsed or
			// validated.
			if (worksheet == null) continue;
			((ExcelDataFiller)(object)Data).ReadWorksheetData<IRelatedMasterFile>(worksheet, relatedMasterFile);
			CreateRelatedMasterFile(relatedMasterFile);
		}
	}

	private void CreateRelatedMasterFile(IRelatedMasterFile xRelatedMasterFile)
	{
		if (Data.HaveValues)
		{
			var relatedMasterFileForValidation = new List<IRelatedMasterFile>();
			for (var iRow = 0; iRow < Data.TotalRows; iRow++)
			{
				ParseRelatedRow(xRelatedMasterFile, iRow, relatedMasterFileForValidation);
			}

			GetRelatedFileValidator().ValidateAllRelatedMasterfilesOfSameType(relatedMasterFileForValidation.ToArray());
		}
	}
}
