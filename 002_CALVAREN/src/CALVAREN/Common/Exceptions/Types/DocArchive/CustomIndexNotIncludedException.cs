/*
 * Signals that a document type requires the named custom index field to be present on the sheet
 * and filled with a value.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.DocArchive
{
    public sealed class CustomIndexNotIncludedException : CalvarenExceptionBase
    {
        public CustomIndexNotIncludedException(string id, string sheetName, string docType, string customIndexId)
        {
            SetIdNumber(ref id);
            ExcMessage = $"Id: {id}. Sheet: {sheetName}. Doc type \"{docType}\". Requires that you add the custom-index-field: \"{customIndexId}\" to the sheet and fill it with a value";
        }
    }
}
