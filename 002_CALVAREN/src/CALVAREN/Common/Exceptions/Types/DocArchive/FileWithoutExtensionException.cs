/*
 * Signals that a sheet row has a FileName or FullPath value without an extension.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.DocArchive
{
    public sealed class FileWithoutExtensionException : CalvarenExceptionBase
    {
        public FileWithoutExtensionException(string id, string sheetName)
        {
            SetIdNumber(ref id);
            ExcMessage = $"Id: {id}. Sheet: {sheetName}. Both FileName and FullPath fields must have an extension";
        }
    }
}
