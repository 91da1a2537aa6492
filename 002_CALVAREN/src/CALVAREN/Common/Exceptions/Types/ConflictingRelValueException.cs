/*
 * Signals that a relation attribute overlaps with the listed relation values on a sheet.
 */
using System.Collections.Generic;
using CALVAREN.Common.Exceptions.Base;


namespace CALVAREN.Common.Exceptions.Types
{  
    public sealed class ConflictingRelValueException : CalvarenExceptionBase
    {
        public ConflictingRelValueException(string id, string mfName, string relationAttribute, IEnumerable<string> relValues)
        {
            SetIdNumber(ref id);
            // Values are joined with plain commas, unlike the base class's "and" formatting.
            var val = string.Join(",", relValues);
            ExcMessage = $"Id: {id}, Sheet: {mfName}. Rel attribute \"{relationAttribute}\" is overlapped with relation values \"{val}\". Check Rel.value/date in the file and UBW";
        }

    }
}
