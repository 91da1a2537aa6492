/*
 * Reports an invalid value in an accounting-rule check for one transaction.
 */
using System;
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidAccRuleValueException : CalvarenExceptionBase
    {
        /// <summary>
        /// An empty value is shown as "(empty)". The relation text and the reason are appended only
        /// when given, in that order, and the rule name always comes last.
        /// </summary>
        public InvalidAccRuleValueException(string id, string dim, string value, string ruleName, string reason = "", string relatedAttr = "")
        {
            SetIdNumber(ref id);

            if (string.IsNullOrEmpty(value))
                value = "(empty)";

            ExcMessage = $"Transaction SeqNo: {id}. Field: \"{dim}\". Invalid value: \"{value}\"";

            if (!String.IsNullOrEmpty(relatedAttr))
                ExcMessage += $" Based on the relation with \"{relatedAttr}\"";

            if (!String.IsNullOrEmpty(reason))
                ExcMessage += $" ({reason})";

            ExcMessage += $". AccRule: {ruleName}";
        }

		/// <summary>
		/// Takes a ready message and only adds the transaction prefix.
		/// </summary>
		public InvalidAccRuleValueException(string id, string message)
		{
			SetIdNumber(ref id);
			ExcMessage = $"Transaction SeqNo: {id}. {message}";
		}
	}
}
