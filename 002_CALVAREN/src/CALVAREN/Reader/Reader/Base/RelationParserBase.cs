/*
 * Parses rows of related master files and links each one to its parent master file through the key
 * in its relation field. The SetFieldValue override resolves the parent as soon as a related-id or
 * main-id field is set, before the value itself is stored. CreateRelatedMasterFile builds a row,
 * checks its key fields and appends it to the caller's list. Parent lookup normally goes through
 * GetParentMasterFileWithMultiKey. Document archives under a TransactionDocumentArchive definition
 * instead use a two-part key made of the owner key and the sequence number. Lookup errors mark the
 * related file as failed and are written to the report.
 */
using System;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Validation;

namespace CALVAREN.Reader.Reader.Base
{
    internal abstract class RelationParserBase : ParserBase
    {
        protected RelationParserBase(IMasterFile definition, DataFiller data) : base(definition, data)
        {
        }

        #region Fields

        /// <summary>
        /// A single static validator is shared by every instance of every derived parser.
        /// </summary>
        private static readonly RelatedMasterFileValidator relatedMasterFileValidator = new RelatedMasterFileValidator();

        protected static RelatedMasterFileValidator RelatedMasterFileValidator => relatedMasterFileValidator;

        #endregion

        #region Methods

        protected override void SetFieldValue(IField field, string fieldValue)
        {
            bool valueIsRelationKey = false;

            // Fields of an ordinary master file skip relation handling and go straight to the base
            // setter.
            if (field.OwnerMasterFile is IRelatedMasterFile ownerRelatedMasterFile)
            {
                valueIsRelationKey = field.IsRelatedIdOrMainIdField();

                if (valueIsRelationKey)
                {
                    SetOwnerMasterFileByRelationKey(ownerRelatedMasterFile, fieldValue);
                }
            }

            // Don't remove. Base setter must be called after setting the owner masterfile using the related id value
            base.SetFieldValue(field, fieldValue);
        }

        protected void CreateRelatedMasterFile(IRelatedMasterFile rmfDefinition, int row, System.Collections.Generic.List<IRelatedMasterFile> masterFilesToParse)
        {
            Logger.Instance.Log(string.Format("Parsing related masterfile: {0} Row: {1}", rmfDefinition.DisplayName, row));
            var relatedMasterFile = CreateMasterFile<IRelatedMasterFile>(rmfDefinition, row);

            ValidateMissingKeyFields(relatedMasterFile, row);

            // The list belongs to the caller, and this method only appends to it.
            masterFilesToParse.Add(relatedMasterFile);
        }

        private void SetOwnerMasterFileByRelationKey(IRelatedMasterFile relatedMasterFile, string multiKey)
        {
            try
            {
                IMasterFile ownerMasterFile;

                // The definition name must match exactly, but the related file only needs to
                // contain DocumentArchive in its name to take this path.
                if (Definition.MasterFileName == "TransactionDocumentArchive" &&
                    relatedMasterFile.MasterFileName.Contains("DocumentArchive"))
                {
                    ownerMasterFile = GetTransactionMasterFileForDocumentArchive(relatedMasterFile, multiKey);
                }
                else
                {
                    ownerMasterFile = GetParentMasterFileWithMultiKey(relatedMasterFile, multiKey);
                }

                // A null result leaves the related file without a parent and unregistered, and no
                // error is flagged here.
                if (ownerMasterFile != null)
                {
                    relatedMasterFile.ParentMasterFile = ownerMasterFile;
                    ownerMasterFile.RelatedMasterFiles.Add(relatedMasterFile);
                }
            }
            catch (Common.Exceptions.Base.CalvarenExceptionBase ex)
            {
                // Only CalvarenExceptionBase errors are caught, so the row is marked as failed and
                // parsing continues.
                relatedMasterFile.HasError = true;
                Logger.Instance.LogToReport(ex);
            }
        }

        private IMasterFile GetTransactionMasterFileForDocumentArchive(IRelatedMasterFile relatedMasterFile, string multiKey)
        {
            // SequenceNo is read from the related file itself, so it must already hold a value
            // when the relation key field is set; otherwise this method ends in
            // MandatoryException.
            var transactionNo = ((IMasterFileBase)relatedMasterFile).GetFieldValue("SequenceNo");

            if (!string.IsNullOrEmpty(transactionNo))
            {
                if (!string.IsNullOrEmpty(multiKey))
                {
                    // For owner key T1 and SequenceNo 5, the lookup key is [T1, 5]; if no master
                    // file is stored under that key, InvalidRelationException reports the pair.
                    var multiKeyArray = new[] { multiKey, transactionNo };

                    if (MasterFiles.ContainsKey(multiKeyArray))
                    {
                        return MasterFiles[new[] { multiKey, transactionNo }];
                    }
                    throw new InvalidRelationException(multiKeyArray, relatedMasterFile.DisplayName, Definition);
                }
            }
            // Reached when either the sequence number or the owner key is empty.
            throw new MandatoryException(multiKey, relatedMasterFile.DisplayName, new[] { "Transaction No" });
        }

        #endregion
    }
}
