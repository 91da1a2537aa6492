/*
 * Reads an Excel workbook supplied as raw bytes, either into master files or into the file's
 * control values.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Implementation;

namespace CALVAREN.Reader
{
    [Implement("CALVAREN.Reader.Implementation.ExcelReader", "CALVAREN.Reader")]
    public interface IExcelReader
    {
        FileControlValues ReadControlValues(byte[] excelFile);
        List<IMasterFile> Read(byte[] excelFile);
    }
}
