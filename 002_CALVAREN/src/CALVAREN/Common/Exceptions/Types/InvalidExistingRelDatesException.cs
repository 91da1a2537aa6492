/*
 * Reports that a sheet's existing data already holds overlapping relation values for one
 * attribute. The user is told to correct them in the source system and then upload again.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidExistingRelDatesException : CalvarenExceptionBase
    {
        public InvalidExistingRelDatesException(string id, string mfName, string attribute)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". The said masterfile contains existing overlapped relation values in the attribute \"" + attribute + "\". Please after correcting them in UBW, proceed to upload the information again with LANLERIO CALVAREN";
        }
    }
}
