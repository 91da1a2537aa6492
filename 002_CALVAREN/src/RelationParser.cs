#region Using Directives

using System.Collections.Generic;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Reader.Base;
using CALVAREN.Reader.Validation;

#endregion Using Directives

/// <summary>
/// This class: is used to Retrieve the Relations from Excel. It will map Excel Cells into
/// a MasterFile' which consists of Fields. It will do some BServer input validations on
/// these Fields.
/// </summary>
internal abstract partial class RelationParser : CALVAREN.Reader.Reader.Base.ParserBase
{
	private static readonly RelatedMasterFileValidator RelatedValidator = new RelatedMasterFileValidator();
	protected static RelatedMasterFileValidator GetRelatedFileValidator()
	{
		return RelatedValidator;
	}

	#region Protected/Internal Methods (4)


	/// <summary>
	/// Set the value of Field as indicated by the Parser.
	/// <br>These values are read from a XML file.</br>
	/// </summary>
	/// <param name="field">A Field.</param>
	/// <param name="cellContent">The value.</param>
	protected override void SetFieldValue(IField field, string cellContent)
	{
        // Only the id fields of a related row link it to its parent, and they are linked before
        // the value itself is stored.
        if(field.OwnerMasterFile is IRelatedMasterFile && field.IsRelatedIdOrMainIdField())
        {
            SetParentMasterFile((IRelatedMasterFile) field.OwnerMasterFile, cellContent);
        }
        
		base.SetFieldValue(field, cellContent);
	}


	protected void ParseRelatedRow(IRelatedMasterFile definitionMasterFile, int rowNumber, 
        List<IRelatedMasterFile> relationMasterFiles)
    {
        Logger.Instance.Log($"Parsing related masterfile: {definitionMasterFile.DisplayName} Row: {rowNumber}");
    
        var relatedMasterFile = CreateMasterFile<IRelatedMasterFile>(definitionMasterFile, rowNumber);
        
        // A row with missing key fields is still added to the list, so the later check over all
        // rows of the same type sees it as well.
        ValidateMissingKeyFields(relatedMasterFile, rowNumber);

        relationMasterFiles.Add(relatedMasterFile);        
    }

    private void SetParentMasterFile(IRelatedMasterFile relatedMasterFile, string relatedMasterFileName)
    {
        try
        {
	        IMasterFile parentMasterFile;
	        // For transaction archives, document archive rows are found by name together with the
	        // sequence number, and not through the usual parent lookup.
	        if (Definition.MasterFileName == "TransactionDocumentArchive"
	            && relatedMasterFile.MasterFileName.Contains("DocumentArchive"))
	        {
		        // Document archive rows are linked through the transaction sequence number
		        parentMasterFile = GetMultiKeyRelatedMasterFile(relatedMasterFile, relatedMasterFileName);
	        }
	        else
	        {
		        // Retrieve the parent masterfile
		        parentMasterFile = GetParentMasterFileWithMultiKey(relatedMasterFile, relatedMasterFileName);
	        }
	        
	        // A null parent leaves the row without a parent and without any error flag.
	        if (parentMasterFile != null)
	        {
		        relatedMasterFile.ParentMasterFile = parentMasterFile;
		        parentMasterFile.RelatedMasterFiles.Add(relatedMasterFile);
	        }
        }
        catch (CalvarenExceptionBase ex)
        {
	        // A lookup failure only marks this row and writes it to the report, so parsing goes on
	        // with the remaining rows.
	        relatedMasterFile.HasError = true;
	        Logger.Instance.LogToReport(ex);
        }
    }


	private IMasterFile GetMultiKeyRelatedMasterFile(IRelatedMasterFile relatedMasterFile, string relatedMasterFileName)
	{
		var sequenceNo = relatedMasterFile.GetFieldValue("SequenceNo");
		if (!string.IsNullOrEmpty(sequenceNo))
		{
			if (!string.IsNullOrEmpty(relatedMasterFileName))
			{
				// The key array holds the name first and then the sequence number, and it has to
				// match how the masterfiles were stored.
				if (!MasterFiles.ContainsKey(new[] { relatedMasterFileName, sequenceNo }))
				{
					throw new InvalidRelationException(new[] { relatedMasterFileName, sequenceNo }, relatedMasterFile.DisplayName, Definition);
				}

				return MasterFiles[new[] { relatedMasterFileName, sequenceNo }];
			}

		}

        // This is reached whenever the sequence number or the name is empty, and it reports the
        // transaction number as mandatory.
        throw new MandatoryException(relatedMasterFileName, relatedMasterFile.DisplayName, new[] { "Transaction No" });
	}
	
	#endregion Protected/Internal Methods
}   // End of Class: RelationParser
