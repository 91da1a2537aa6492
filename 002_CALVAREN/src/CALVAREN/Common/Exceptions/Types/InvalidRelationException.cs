/*
 * Reports a relation that points at a missing record, choosing the wording from the master file
 * definition. The document archive, transaction master files and all other sheets each get their
 * own text. One constructor takes a single id, and the other takes several ids that are joined
 * into one key.
 */
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidRelationException : CalvarenExceptionBase
    {
        public InvalidRelationException(string id, string mfName, IMasterFile definition)
        {
            SetIdNumber(ref id);

            // The exact name match is tested before CommonHelper.IsTransactionMasterFile, so the
            // document archive wording wins even if that helper would also match the name.
            if (definition.MasterFileName == "TransactionDocumentArchive")
                ExcMessage = "Error in Document Archive with Transaction No: \"" + id + "\". The Transaction No value must be equal to the Transaction No specified in the Transaction Document Archive sheet.";
            else if (CommonHelper.IsTransactionMasterFile(definition.MasterFileName))
                ExcMessage = "Error in transaction with BatchId: \"" + id + "\". The BatchId value must be equal to the BatchId specified in the posting sheet.";
            else
                ExcMessage = "There is a relation in sheet \"" + mfName + "\" with RelatedId: \"" + id + "\" and said master file does not exist.";

        }

        /// <summary>
        /// Only id[0] goes through SetIdNumber, and because it is passed by ref, the array element
        /// itself is replaced. All elements are then joined with commas, so {"T1","3"} gives "T1,3"
        /// when SetIdNumber leaves "T1" as is. An empty array throws at id[0].
        /// </summary>
        public InvalidRelationException(string[] id, string mfName, IMasterFile definition)
        {
            SetIdNumber(ref id[0]);

            if (definition.MasterFileName == "TransactionDocumentArchive")
                ExcMessage = "There is a transaction in sheet \"" + mfName + "\" with Transaction No and Sequence No: \"" + string.Join(",", id) + "\" and said transaction number with this sequence number does not exist.";
            else if (CommonHelper.IsTransactionMasterFile(definition.MasterFileName))
                ExcMessage = string.Format("Error in transaction with BatchId: \"{0}\". ", string.Join(",", id)) + "The BatchId value must be equal to the BatchId specified in the posting sheet.";
            else
                ExcMessage = "There is a relation in sheet \"" + mfName + "\" with Related Ids: \"" + string.Join(",", id) + "\" and said master file does not exist.";
        }
    }
}
