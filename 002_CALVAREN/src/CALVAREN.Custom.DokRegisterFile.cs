/*
 * Checks a related record's file path and title, then attaches the file's bytes to the record as a
 * Base64 "FileContent" field. Validation failures are caught, marked on the record and logged to
 * the report instead of being thrown.
 */
using System;
using CALVAREN.Definition.Structures;
using CALVAREN.Common.Log;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types.DocArchive;
using System.IO;

internal sealed class RelatedFileAttacher
{
    public static void AttachFileContent(IRelatedMasterFile entity)
    {
        try
        {
            var title = entity.GetFieldValue("Title");
            // Each CR LF pair in the path becomes a literal backslash followed by n before any
            // check uses it.
            var coPath = entity.GetFieldValue("CoPath").Replace("\r\n", "\\n");
            // An empty title passes; a non-empty title must carry an extension.
            if (!string.IsNullOrEmpty(title) && !Path.HasExtension(title)) {
                throw new FileWithoutExtensionException(entity.Id, entity.DisplayName);
            }
     
            if (!string.IsNullOrEmpty(coPath) && !Path.HasExtension(coPath)) {
                throw new FileWithoutExtensionException(entity.Id, entity.DisplayName);
            }

            // An empty path fails here even though it passed the extension check above.
            if (string.IsNullOrEmpty(coPath) || !File.Exists(coPath)) {
                throw new FileNotExistsException(entity.Id, entity.DisplayName, coPath);
            }
            entity.Fields.Add(new CALVAREN.Internal.Implementation.Field {
                FieldName = "FileContent",
                FieldType = typeof(string),
                Value = Convert.ToBase64String(System.IO.File.ReadAllBytes(coPath))
            });
        
        }
        catch (CalvarenExceptionBase ex)
        {
            entity.HasError = true;
            Logger.Instance.LogToReport(ex);
            
        }
    }
}
