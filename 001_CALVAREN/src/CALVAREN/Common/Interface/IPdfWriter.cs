/*
 * Declares an asynchronous PDF export of a UI master file definition to a file path.
 */
using System.Threading.Tasks;
using CALVAREN.Common.Interface.Structures.UI;

namespace CALVAREN.Common.Interface
{
    [CALVARENComponent("CALVAREN.Writer.Implementation.PdfWriter", "CALVAREN.Writer")]
    public interface IPdfWriter
    {
        Task GeneratePdf(IUiMasterFile masterFile, string path);
    }
}
