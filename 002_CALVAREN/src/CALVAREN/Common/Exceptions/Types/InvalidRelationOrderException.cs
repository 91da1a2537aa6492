/*
 * Reports relation values listed in the wrong order. The values are joined with commas, and the
 * message tells the user how to renumber the line numbers.
 */
using CALVAREN.Common.Exceptions.Base;
using System.Collections.Generic;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidRelationOrderException : CalvarenExceptionBase
    {
        public InvalidRelationOrderException(string id, string mfName, IEnumerable<string> relValues, bool haveDates)
        {
            SetIdNumber(ref id);

            var vals = string.Join(",", relValues);
            // The message breaks onto a new line before the instruction. With haveDates true it
            // asks for Date From ascending first, and otherwise only for alphabetical order by
            // Rel.value.
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". The relation values \"" + vals + "\" are in wrong order. " +
                System.Environment.NewLine + " Please modify the \"Line number\" field so the relations are ordered " +
                (haveDates ? "by \"Date From\" ascending and then " : "") + "alphabetically by \"Rel.value\" (as it's done in UBW)";
        }
    }
}
