/*
 * Parses CSV input into master files. The first key/value pair carries the master file content,
 * which is split into validated lines and loaded into the shared Data against Definition. Each row
 * is then parsed into MasterFiles, and the remaining pairs drive related-file loading and
 * flexi-group import before validation runs. Any failure surfaces as a PopupException.
 */
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.ErrorHandling;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader;
using CALVAREN.Reader.Reader.Base;
using System;
using System.Collections.Generic;
using CALVAREN.Common.Log;
using System.Linq;
using CALVAREN.Common;

internal sealed class CsvMasterFileParser : ParserBase
{
    public IDictionary<IEnumerable<string>, IMasterFile> ParseCsv(KeyValuePair<string, string>[] amb)
    {
        try
        {
            Logger.Instance.Log("Reading CSV file...");

            // Only the first pair is master file content; an empty array throws here and is
            // reported through the wrapping catch below.
            var mfLines = CsvData.SplitAndValidateLines(amb[0].Key, amb[0].Value);

            if (!CollectionHelpers.ListHasItems(mfLines))
            {
                return MasterFiles;
            }

            Data.Populate(mfLines, Definition);

            if (Data.HaveValues)
            {
                for (int i = 0; i < Data.TotalRows; i++)
                {
                    this.ParseMasterFileRow(i);
                }

                // Pairs after the first become a lookup; a repeated key makes ToDictionary throw,
                // which is also wrapped below.
                var mfPrimaryKeysDic = amb.Skip(1).ToDictionary(dmp => dmp.Key, dmp => dmp.Value);

                new CsvRelatedFileParser(Definition, Data).LoadRelatedFiles(mfPrimaryKeysDic);

                new FlexiGroupCsvImporter(Definition, Data).ImportFlexiGroups(mfPrimaryKeysDic);

                Logger.Instance.Log("Doing validations...");

                MasterFileValidator.DoValidations(MasterFiles, Definition);
            }

            Logger.Instance.Log("Parsing Finished!");
        }
        catch (Exception ex)
        {
            // An existing PopupException passes through unchanged so its message is not wrapped a
            // second time.
            if (ex is PopupException)
                throw;

            throw new PopupException(string.Format("Error while parsing CSV. Details: {0}", ex), false);
        }

        return MasterFiles;
    }
}
