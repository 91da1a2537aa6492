/*
 * Builds an in-memory zip of header-only CSV files: one for the master file, then one for each
 * related master file and each flexi group that is mandatory or selected. Write stores the master
 * file in a field that GetFileName reads to name every entry, so that field is set before any
 * entry is created. Each CSV holds one line of comma-separated active field names, and failures
 * while building entries are rethrown as user-facing exceptions.
 */
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Collections.Generic;
using CALVAREN.Common.Helpers;
using CALVAREN.Writer.Helper;
using CALVAREN.Definition.Structures;
using System.Text;
using CALVAREN.Definition.Structures.UI;
using System;
using CALVAREN.Common.Exceptions.Types;

namespace CALVAREN.Writer.Implementation
{
    internal sealed class CsvWriter : ICsvWriter
    {
        private IMasterFile _masterFile;
        private DirectoryInfo _csvPath;

        public byte[] Write(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            _masterFile = masterFile;

            var zipFileGuid = Guid.NewGuid();
            _csvPath =
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(),
                    zipFileGuid.ToString()));

            using (var memoryStream = new MemoryStream())
            {
                // leaveOpen is true so memoryStream survives the zip's disposal, and disposing the
                // zip writes the archive directory, so the bytes are read only after this block
                // ends.
                using (var zip = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    try
                    {
                        var mainCsv = zip.CreateEntry(GetFileName(masterFile.MasterFileName),
                            CompressionLevel.Optimal);

                        WriteContents(uiMasterFile.Fields, mainCsv);

                        var selectedRelatedFiles = uiMasterFile.RelatedMasterFiles.Where(x =>
                                                   x.Mandatory || x.IsSelected);

                        foreach (var relatedMasterFile in selectedRelatedFiles)
                        {
                            var csv = zip.CreateEntry(GetFileName(relatedMasterFile.MasterFileName),
                                CompressionLevel.Optimal);
                            WriteContents(relatedMasterFile.Fields, csv);
                        }

                        var selectedFlexiGroups = uiMasterFile.FlexiGroups.Where(x =>
                                                  x.Mandatory || x.IsSelected);

                        foreach (var uiFlexiGroup in selectedFlexiGroups)
                        {
                            var csv = zip.CreateEntry(GetFileName(uiFlexiGroup.FlexiGroupName),
                                CompressionLevel.Optimal);
                            WriteContents(uiFlexiGroup.Fields, csv);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A message containing "Cannot access" becomes a plain exception asking
                        // the user to close the workbook; any other failure becomes a
                        // PopupException carrying the original message.
                        if(ex.Message.Contains("Cannot access"))
                            throw new Exception("This workbook is currently open. Close it first");
                        throw new PopupException(ex.Message, true);
                    }
                }

                memoryStream.Position = 0;

                return memoryStream.ToArray();
            }
        }

        private static void WriteContents(IEnumerable<IUiField> fields, ZipArchiveEntry file)
        {
            // Encoding.UTF8.GetBytes writes no byte-order mark, so the entry starts directly with
            // the header text.
            using (var memStream = new MemoryStream(Encoding.UTF8.GetBytes(GetContents(WriterHelper.GetActiveFields(fields)))))
            {
                // The entry stream is disposed before the next entry is created, because Create
                // mode allows only one entry to be open at a time.
                using (var entryStream = file.Open())
                {
                    //write content in to the CSV
                    entryStream.Flush();
                    memStream.CopyTo(entryStream);
                    memStream.Flush();
                }
            }
        }

        private static string GetContents(IEnumerable<IUiField> fields)
        {
            var seperator = ",";
            // Field names are joined as they are, without quoting; an empty field list yields an
            // empty file.
            return string.Join(seperator, fields.Select(f => f.FieldName));
        }

        private string GetFileName(string masterFileName)
        {
            // The master file itself gets the attribute id suffix, so Customer becomes
            // Customer_<attribute id>.csv.
            if (masterFileName == _masterFile.MasterFileName)
                return $"{_masterFile.MasterFileName}_{AttributeHelper.GetAttributeId(_masterFile.Attribute)}.csv";

            // Other names that contain the master name are kept alone (CustomerAddress becomes
            // CustomerAddress.csv), while the rest get it as a prefix (Address becomes
            // Customer_Address.csv). The comparison is case-sensitive.
            return masterFileName.Contains(_masterFile.MasterFileName)
                ? $"{masterFileName}.csv"
                : $"{_masterFile.MasterFileName}_{masterFileName}.csv";
        }
    }
}
