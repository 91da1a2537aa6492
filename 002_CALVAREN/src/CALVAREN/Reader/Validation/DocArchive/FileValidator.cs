/*
 * Checks the Title and CoPath fields of one related master file. When they pass, it reads the file
 * named by CoPath from disk and appends its bytes, Base64-encoded, as a new string field named
 * FileContent. A failed check throws a CalvarenExceptionBase subtype, which the catch turns into
 * HasError plus a report entry. Other exceptions, such as I/O errors from reading the file,
 * propagate to the caller.
 */
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types.DocArchive;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Internal.Implementation;
using System;
using System.IO;

namespace CALVAREN.Reader.Validation.DocArchive
{
    #region FileValidator (Class)
    /// <summary>
    /// Validates the files of the document archive process.
    /// </summary>
    internal sealed class FileValidator
    {
        #region Static Functions

        public static void ValidateFiles(IRelatedMasterFile relatedMasterfile)
        {
            string titleValue = null, coPathValue = null;

            try
            {
                titleValue = relatedMasterfile.GetFieldValue("Title");
                // CRLF pairs in the path become the two characters backslash and n before the path
                // is tested or opened.
                coPathValue = relatedMasterfile.GetFieldValue("CoPath").Replace("\r\n", "\\n");

                // Each name is checked for an extension only when it is non-empty. An empty Title
                // or CoPath does not fail here.
                if ((!String.IsNullOrEmpty(titleValue) && !Path.HasExtension(titleValue)) || (!String.IsNullOrEmpty(coPathValue) && !Path.HasExtension(coPathValue)))
                {
                    throw new FileWithoutExtensionException(relatedMasterfile.Id, relatedMasterfile.DisplayName);
                }

                // An empty CoPath fails here even though it passed the extension check.
                if (String.IsNullOrEmpty(coPathValue) || !File.Exists(coPathValue))
                {
                    throw new FileNotExistsException(relatedMasterfile.Id, relatedMasterfile.DisplayName, coPathValue);
                }

                // FileContent is only added after both checks pass, so records in error never
                // carry file content.
                relatedMasterfile.Fields.Add(
                    new Field()
                    {
                        FieldName = "FileContent",
                        FieldType = typeof(string),
                        Value = Convert.ToBase64String(File.ReadAllBytes(coPathValue))
                    });
            }
            catch (CalvarenExceptionBase exc)
            {
                //Set error
                relatedMasterfile.HasError = true;

                //Log the exception
                Logger.Instance.LogToReport(exc);
            }
        }
        #endregion Static Functions
    }
    #endregion FileValidator (Class)
}
