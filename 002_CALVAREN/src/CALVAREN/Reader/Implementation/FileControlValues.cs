/*
 * Plain holder for the master file name, attribute id and version read from a workbook's control
 * sheet.
 */
namespace CALVAREN.Reader.Implementation
{
    public class FileControlValues
    {
        public string MasterFile { get; set; }
        public string AttributeId { get; set; }
        public string ExcelVersion { get; set; }
    }
}
