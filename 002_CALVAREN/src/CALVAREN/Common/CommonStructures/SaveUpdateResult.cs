/*
 * Collects error strings, message strings and a SaveUpdateStructure of master file keys. Each
 * starts as a new empty object, so callers can add to it without a null check.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.CommonStructures
{
    public class SaveUpdateResult
    {
        private List<string> _errors = new List<string>();
        private List<string> _messages = new List<string>();
        private SaveUpdateStructure _masterFilesids = new SaveUpdateStructure();

        public List<string> Errors
        {
            get { return _errors; }
            set { _errors = value; }
        }

        public List<string> Messages
        {
            get { return _messages; }
            set { _messages = value; }
        }

        /// <summary>
        /// Treats a null Errors list as an error; otherwise it is true only when at least one error
        /// was added. Messages never affect it.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (Errors == null)
                    return true;
                else
                    return Errors.Count > 0 ? true : false;
            }
        }

        public SaveUpdateStructure MasterFilesIds
        {
            get { return _masterFilesids; }
            set { _masterFilesids = value; }
        }
    }
}
