/*
 * Signals that a document type requires the named custom index to be left empty on the sheet.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.DocArchive
{
    public sealed class CustomIndexMustBeEmptyException : CalvarenExceptionBase
    {
        public CustomIndexMustBeEmptyException(string id, string sheetName, string docType, string customIndexId)
        {
            SetIdNumber(ref id);
            ExcMessage = $"Id: {id}. Sheet: {sheetName}. Doc type \"{docType}\". Custom index: \"{customIndexId}\" must be empty";
        }
    }
}
