/*
 * Reports required fields left blank, either one field by name or several at once.
 */
using CALVAREN.Common.Exceptions.Base;
using System.Collections.Generic;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class MandatoryException : CalvarenExceptionBase
    {
        public MandatoryException(string id, string mfName, string fieldName)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Field \"" + fieldName + "\" is mandatory";
        }

        /// <summary>
        /// Field names are joined with ", ". An empty sequence still builds a message, with nothing
        /// between the quotes.
        /// </summary>
        public MandatoryException(string id, string mfName, IEnumerable<string> fields)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Fields \"" + string.Join(", ", fields) + "\" are mandatory";
        }
    }
}
