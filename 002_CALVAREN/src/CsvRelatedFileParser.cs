#region Using Directives

using System.Collections.Generic;
using CALVAREN.Definition.Structures;

#endregion

/// <summary>
/// This class: is used to Retrieve the Relations from CSV files. It will map CSV values into
/// a MasterFile' which consists of Fields. It will do some BServer input validations on
/// these Fields.
/// </summary>
internal sealed class CsvRelatedFileParser : RelationParser
{

    #region Public Methods (1)

    public void LoadRelatedFiles(Dictionary<string, string> filesPaths)
    {
        foreach (var relatedMasterFile in Definition.RelatedMasterFiles)
        {
            // When the related name already contains the parent name it is used alone; otherwise
            // the file is named parent_related, for example "WageRule_Alternative.csv".
            var fileName = relatedMasterFile.MasterFileName.Contains(relatedMasterFile.ParentMasterFile.MasterFileName)
                ? relatedMasterFile.MasterFileName + ".csv"
                : relatedMasterFile.ParentMasterFile.MasterFileName + "_" + relatedMasterFile.MasterFileName + ".csv";
            // A related file that was not uploaded is skipped without an error.
            if (filesPaths.TryGetValue(fileName, out var csvFile))
            {
                var lines = ReadFileHelper.SplitAndValidateLines(fileName, csvFile);
                if (CollectionHelpers.ListHasItems(lines))
                {
                    ((ReadFileHelper)Data).Populate(lines, relatedMasterFile);
                    ProcessRelatedHeaderInformation(relatedMasterFile);
                }
            }
        }
    }

    private void ProcessRelatedHeaderInformation(IRelatedMasterFile masterFile)
    {
        if (!Data.HaveValues)
            return;

        var relatedMasterFiles = new List<IRelatedMasterFile>();
        // Rows are numbered from zero here, and this number is what the log shows and what each
        // masterfile is given.
        for (var i = 0; i < Data.TotalRows; i++)
        {
            ParseRelatedRow(masterFile, i, relatedMasterFiles);
        }

        // Checked only after every row of this type has been parsed, so the check can compare the
        // rows with each other.
        GetRelatedFileValidator().ValidateAllRelatedMasterfilesOfSameType(relatedMasterFiles.ToArray());
    }
    #endregion Public Methods
} // End of Class: CsvRelatedFileParser
