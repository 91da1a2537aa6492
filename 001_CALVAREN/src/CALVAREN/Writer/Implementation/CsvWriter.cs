/*
 * Builds a zip of header-only CSV files in the background for a master file and its selected or
 * mandatory related files and flexi groups. Write stores the master file and a fresh temporary
 * directory in fields, which GetCorrectPath reads while each file is named. It then adds a
 * structure file, replaces the target zip and removes the temporary directory.
 */
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;
using CALVAREN.Writer.Implementation.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace CALVAREN.Writer.Implementation
{
    using ICsvWriter = CALVAREN.Common.Interface.ICsvWriter;

    internal sealed class CsvWriter : ICsvWriter
    {
        private IMasterFile _masterFile;
        private DirectoryInfo _csvPath;

        public Task Write(IUiMasterFile uiMasterFile, IMasterFile masterFile, string path)
        {
            // The task is created unstarted and started just before it is returned, so callers get
            // a task that is already running.
            var task = new Task(() =>
            {
                _masterFile = masterFile;
                // A new GUID-named folder under the temp path keeps one export's files apart from
                // another's.
                _csvPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
                try
                {
                    CreateFile(masterFile.MasterFileName, FieldListHelper.ToFieldList<IUiField>(uiMasterFile.Fields));
                    foreach (var relatedMf in uiMasterFile.RelatedMasterFiles.Where(x => x.IsSelected || x.Mandatory))
                    {
                        CreateFile(relatedMf.MasterFileName, FieldListHelper.ToFieldList<IUiField>(relatedMf.Fields));
                    }

                    foreach (var fg in uiMasterFile.FlexiGroups.Where(x => x.IsSelected || x.Mandatory))
                    {
                        CreateFile(fg.FlexiGroupName, FieldListHelper.ToFieldList<IUiField>(fg.Fields));
                    }


                    new CsvDirectoryWriter(_csvPath.FullName).WriteStructureFileForCsv(uiMasterFile, masterFile);
                }
                catch (Exception ex)
                {
                    // This message text comes from LINQ First or Single finding no match. It is
                    // turned into a user-facing hint about displaying all fields.
                    if (ex.Message.Contains("Sequence contains no matching element"))
                    {
                        throw new Exception("CSV file requires all master file fields to be displayed. Please ensure all master physical fields are maximised before running extract.");
                    }
                    throw new ExcelWriteException(ex.Message, true);


                }
                // ZipFile.CreateFromDirectory fails if the target exists, so any earlier zip at
                // this path is removed first.
                File.Delete(path);
                ZipFile.CreateFromDirectory(_csvPath.FullName, path);
                _csvPath.Delete(true);
            });
            task.Start();
            return task;
        }

        private void CreateFile(string masterFileName, List<IUiField> fields)
        {
            var path = GetCorrectPath(masterFileName);
            // Only a header line is written, with field names joined by semicolons and no trailing
            // newline.
            var newLine = String.Join(";", fields.Select(f => f.FieldName));
            File.WriteAllText(path, newLine);
        }

        private string GetCorrectPath(string masterFileName)
        {
            // For master file "MF", the master itself becomes "MF.<attribute id>.txt" and a
            // related file "REL" becomes "MF.REL.txt". A name already containing "MF", such as
            // "MF_EXT", stays "MF_EXT.txt". Flexi group names follow the same rules.
            var path = masterFileName == _masterFile.MasterFileName ?
                Path.Combine(_csvPath.FullName, _masterFile.MasterFileName + "." + AttributeHelper.GetAttributeId((_masterFile.Attribute)) + ".txt") :
                !masterFileName.Contains(_masterFile.MasterFileName) ?
                Path.Combine(_csvPath.FullName, _masterFile.MasterFileName + "." + masterFileName + ".txt") :
                Path.Combine(_csvPath.FullName, masterFileName + ".txt");

            return path;
        }
    }
}
