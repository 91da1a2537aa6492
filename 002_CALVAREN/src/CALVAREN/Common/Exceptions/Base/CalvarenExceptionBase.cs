/*
 * Base for the loader's validation exceptions. Subclasses call SetIdNumber on their id argument
 * and then build ExcMessage. That text is what Message, ToString and the service interface all
 * return, and the interface exposes Id as an int.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.Exceptions.Base
{
    public abstract class CalvarenExceptionBase : Exception, CALVAREN.Service.Base.Exceptions.Interface.ICalvarenException
    {
        #region Members

        #region ExceptionStream

        private string _ExceptionMessage;

        /// <summary>
        /// Overrides Exception.Message, so the base constructor's message is never shown; only
        /// ExcMessage is.
        /// </summary>
        public override string Message
		{
			get { return ExcMessage; }
		}

		public string ExcMessage
        {
            get { return _ExceptionMessage; }
            set { _ExceptionMessage = value; }
        }

        #endregion

        private string _IdNumber;

        public string Id
        {
			get { return _IdNumber; }
            set { _IdNumber = value; }
        }

        /// <summary>
        /// A numeric id is stored normalized, e.g. "007" becomes "7", and a non-numeric id becomes
        /// "0". When the id is null or empty, only the caller's variable is changed, to "ID ERROR",
        /// and Id keeps its previous value.
        /// </summary>
        protected void SetIdNumber(ref string id)
        {
            if (!String.IsNullOrEmpty(id))
            {
                int idNumber;
                Id = !Int32.TryParse(id, out idNumber) ? "0" : idNumber.ToString();

            }
            else
                id = "ID ERROR";
        }

        /// <summary>
        /// Joins the values with commas, then turns the last comma into " and ": {"a","b","c"}
        /// becomes "a,b and c". A single value has no comma, so it is returned unchanged.
        /// </summary>
        protected string ParseValuesIntoString(IEnumerable<string> values)
        {
            var val = string.Join(",", values);
            var lastTrueIndex = val.LastIndexOf(",", StringComparison.Ordinal);

            if(lastTrueIndex > 0)
            {
                val = val.Remove(lastTrueIndex, 1);
                val = val.Insert(lastTrueIndex, " and ");
            }

            return val;
        }

        #endregion


        string CALVAREN.Service.Base.Exceptions.Interface.ICalvarenException.Message
        {
            get => ExcMessage;
            set => ExcMessage = value;
        }

        /// <summary>
        /// Any Id that does not parse as an int, including null, is reported as 0.
        /// </summary>
        int CALVAREN.Service.Base.Exceptions.Interface.ICalvarenException.Id
        {
            get => int.TryParse(Id, out var id) ? id : 0;
            set => Id = value.ToString();
        }

        public override string ToString()
        {
            return ExcMessage;
        }
    }
}
