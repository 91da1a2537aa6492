/*
 * Signals that the file at the given path, referenced from a sheet row, could not be found.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types.DocArchive
{
    public sealed class FileNotExistsException : CalvarenExceptionBase
    {
        public FileNotExistsException(string id, string sheetName, string path)
        {
            SetIdNumber(ref id);
            ExcMessage = $"Id: {id}. Sheet: {sheetName}. Could not find file: {path}";
        }
    }
}
