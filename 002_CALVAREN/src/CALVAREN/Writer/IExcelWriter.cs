using System;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using OfficeOpenXml;

namespace CALVAREN.Writer
{
    [Implement("CALVAREN.Writer.Implementation.ExcelWriter", "CALVAREN.Writer")]
    public interface IExcelWriter : IDisposable
    {
        /// <summary>
        /// Builds a template workbook for the master file, filled with the given records.
        /// </summary>
        ExcelPackage Write(IUiMasterFile uiMasterFile, IMasterFile masterFile, IMasterFile[] masterFilesToAdd, bool acceptedValues, bool protectWorkbook, string workbookPassword);
    }
}
