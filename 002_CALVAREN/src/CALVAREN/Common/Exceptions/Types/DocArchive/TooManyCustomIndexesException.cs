/*
 * Signals that a document type on a sheet uses more custom indexes than the maximum of three
 * stated in the message.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.DocArchive
{
    public sealed class TooManyCustomIndexesException : CalvarenExceptionBase
    {
        public TooManyCustomIndexesException(string id, string sheetName, string docType)
        {
            SetIdNumber(ref id);
            ExcMessage =
                $"Id: {id}. Sheet: {sheetName}. Doctype: \"{docType}\". CALVAREN only supports a maximum of 3 custom indexes for the document archive.";
        }
    }
}
