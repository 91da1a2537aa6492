/*
 * Contract for rendering a UI master file's chosen fields as PDF bytes; PdfWriter below implements
 * it.
 */
using CALVAREN.Common;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Writer
{
    [Implement("CALVAREN.Writer.Implementation.PdfWriter", "CALVAREN.Writer")]
    public interface IPdfWriter
    {
        byte[] GeneratePdf(IUiMasterFile masterFile);
    }
}
