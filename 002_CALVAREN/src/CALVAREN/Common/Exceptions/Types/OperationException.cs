/*
 * Reports that the chosen load type does not fit whether the id already exists.
 */
using CALVAREN.Common;
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public class OperationException : CalvarenExceptionBase
    {
        public OperationException(string id)
        {
            SetIdNumber(ref id);
            // The wording follows the configured operation. Insert means the id already exists,
            // and any other value is treated as the update case where the id is missing.
            ExcMessage = ((CalvarenOperation)SettingsManager.GetSettings().CalvarenOperation == CalvarenOperation.Insert) ? "Id: " + id + ", exists in UBW. Check if LANLERIO CALVAREN load type 'Insert' is correct for your operation." : "Id: " + id + ", not exists in UBW. Check if LANLERIO CALVAREN load type 'Update' is correct for your operation.";
        }
    }
}
