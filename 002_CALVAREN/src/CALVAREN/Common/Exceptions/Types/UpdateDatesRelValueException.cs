/*
 * Reports that dates cannot be updated for a given relation attribute and value on an id in a
 * sheet. The id passes through SetIdNumber first.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class UpdateDatesRelValueException : CalvarenExceptionBase
    {
        public UpdateDatesRelValueException(string id, string mfName, string relationAttribute, string relationValue)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Rel attribute \"" + relationAttribute + "\". Relation Value \"" + relationValue + "\". It is not possible to update the dates.";
        }
    }
}
