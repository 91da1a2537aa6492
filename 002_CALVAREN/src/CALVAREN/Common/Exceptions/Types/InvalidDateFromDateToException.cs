/*
 * Date-order validation errors for sheets and their relation values.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidDateFromDateToException : CalvarenExceptionBase
	{
        /// <summary>
        /// Used when a record's own "Date from" is later than its "Date to".
        /// </summary>
        public InvalidDateFromDateToException(string id, string mfName)
        {
            SetIdNumber(ref id);
            ExcMessage = $"Id: {id}, Sheet: {mfName}. \"Date from\" cannot be greater than \"Date to\"";
        }

		/// <summary>
		/// The relation variant also names the relation attribute and its values, joined with
		/// commas.
		/// </summary>
		public InvalidDateFromDateToException(string id, string mfName, string relAttr, IEnumerable<string> relValues)
		{
			SetIdNumber(ref id);
            var val = string.Join(",", relValues);
            ExcMessage = $"Id: {id}, Sheet: {mfName}. Rel atribute: {relAttr}. Rel values: {val}. \"Date from\" cannot be greater than \"Date to\"";
		}
    }

    /// <summary>
    /// Used when a relation starts earlier than the masterfile it belongs to. The masterfile's
    /// "Date from" is passed in as text and quoted in the message.
    /// </summary>
    public sealed class InvalidDateFromException : CalvarenExceptionBase
    {
        public InvalidDateFromException(string id, string mfName, string relAttr, string dateFrom)
        {
            SetIdNumber(ref id);
            ExcMessage = $"Id: {id}, Sheet: {mfName}. Rel atribute: {relAttr}." +
                $"\"Date from\" must be equal or lower than the \"Date from\" of the masterfile ({dateFrom})";
        }
    }
}
