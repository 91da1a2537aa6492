/*
 * Contract for writing a master file, limited to its UI field selection, as CSV bytes; the
 * Implement attribute names the class that implements it.
 */
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Writer
{
    [Implement("CALVAREN.Writer.Implementation.CsvWriter", "CALVAREN.Writer")]
    public interface ICsvWriter
    {
        byte[] Write(IUiMasterFile uiMasterFile, IMasterFile masterFile);
    }
}
