/*
 * Turns an .xlsx workbook given as bytes into master file objects, using the OfficeOpenXml
 * package. Both methods require a worksheet named "_mflcontrol" and read control values from its
 * second column: row 2 is the master file the workbook was exported from, row 4 the attribute id
 * and row 5 the version. ReadControlValues only returns those values in a FileControlValues. Read
 * also checks the attribute id against CalvarenContext.AttributeDefinitions and looks up the
 * master file definition. It then hands the open package to ExcelParser with an ExcelDataFiller
 * and returns the parsed values as a list. Problems reach the caller as PopupException.
 */
using CALVAREN.Reader.Reader.Excel;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.License;

namespace CALVAREN.Reader.Implementation
{
    /// <summary>
    /// A class that reads an excel file (.xlsx) and tries
    /// to create a list of Excel Structures from its contents
    /// </summary>
    internal sealed class ExcelReader: IExcelReader
    {
        /// <summary>
        /// Created through the factory once per reader; Read uses it to find the definition for the
        /// exported-from name and the attribute.
        /// </summary>
        readonly IDefinition _definition = Common.Factory.CreateObject<IDefinition>();

        public FileControlValues ReadControlValues(byte[] excelFile)
        {
            // The workbook is opened over an in-memory copy of the bytes, and both the stream and
            // the package are disposed when the block ends.
            using (var excelFileStream = new MemoryStream(excelFile))
            using (ExcelPackage excelInstance = new ExcelPackage(excelFileStream))
            {
                var worksheets = excelInstance.Workbook.Worksheets;

                // Looking for the sheet by name first means a workbook without it gets a
                // PopupException with a readable message.
                if (worksheets.All(t => t.Name != "_mflcontrol"))
                {
                    throw new PopupException("Invalid excel file");
                }

                var worksheet = worksheets["_mflcontrol"];

                string exportedFrom = worksheet.Cells[2, 2].Value.ToString();
                string attributeId = worksheet.Cells[4, 2].Value.ToString();
                string excelVersion = worksheet.Cells[5, 2].Value.ToString();

                return new FileControlValues
                {
                    AttributeId = attributeId,
                    ExcelVersion = excelVersion,
                    MasterFile = exportedFrom
                };
            }
        }

        /// <summary>
        /// Reads and creates a list of Excel Structures from an excel file (.xlsx)
        /// </summary>
        /// <param name="excelFile">The file to convert in bytes</param>
        /// <returns>The list of excel structures</returns>
        public List<IMasterFile> Read(byte[] excelFile)
        {
            string attributeId;

            using (var excelFileStream = new MemoryStream(excelFile))
            using (ExcelPackage excelInstance = new ExcelPackage(excelFileStream))
            {
                var worksheets = excelInstance.Workbook.Worksheets;


                if (worksheets.All(t => t.Name != "_mflcontrol"))
                {
                    throw new PopupException("Invalid excel file");
                }

                var worksheet = worksheets["_mflcontrol"];

                string exportedFrom = worksheet.Cells[2, 2].Value.ToString();
                // The null-conditional read lets an empty attribute cell become null and fall into
                // the empty check below instead of failing in ToString.
                attributeId = worksheet.Cells[4, 2].Value?.ToString();
                string excelVersion = worksheet.Cells[5, 2].Value.ToString();

                if (string.IsNullOrEmpty(attributeId))
                {
                    throw new PopupException("The _control sheet does not contain the attribute id");
                }

                // Check that the attribute id exists and is active
                if (CalvarenContext.AttributeDefinitions.All(r => r.Value.AttributeId != attributeId))
                {
                    // ReSharper disable once NotResolvedInText
                    throw new PopupException("The attribute id that this sheet was created for does not exist or it is not active");
                }

                // A differing version only writes a log message; reading carries on with the
                // current definitions.
                if (excelVersion != "7.0.2.25070")
                {
                    Logger.Instance.Log("This excel was made in a different version of the CALVAREN. This can cause unexpected errors so please consider regenerating the excel with the latest version");
                }

                // A null result means no definition matches this master file name for the given
                // attribute, which is reported as a corrupt file.
                var def = _definition.GetMasterFileDefinition(exportedFrom, AttributeHelper.GetAttributeById(attributeId));

                if (def == null)
                {
                    throw new PopupException("The excel file is corrupt. Could not find the masterfile: " + exportedFrom);
                }

                // Parsing must stay inside the using block because the parser reads from
                // excelInstance, which is disposed on exit.
                try
                {
                    return
                        (from definition in
                                new ExcelParser(def, new ExcelDataFiller()).ParseMasterFiles(excelInstance)
                         select definition.Value).ToList();
                }
                catch (Exception ex)
                {
                    // A PopupException from the parser already carries a user-facing message, so
                    // it is rethrown unchanged. Any other exception is wrapped with its full text
                    // appended as details.
                    if (ex is PopupException)
                    {
                        throw;
                    }

                    throw new PopupException("Error reading the excel file (InvalidOperationException). " + Environment.NewLine +
                                             "Regenerate Excel as the structure could have changed. " + Environment.NewLine +
                                             $"Details: {Environment.NewLine}{ex}", true);
                }
            }
        }
    }
}
