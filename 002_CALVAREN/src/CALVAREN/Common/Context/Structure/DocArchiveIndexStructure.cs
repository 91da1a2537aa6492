using System;

namespace CALVAREN.Common.Context.Structure
{
    /// <summary>
    /// One index field of a document archive definition, with its length, position and the document
    /// states it accepts.
    /// </summary>
    [Serializable]
    public sealed class DocArchiveIndexStructure
    {
        private string _attribute;
        private int _length;
        private int _sequenceNo;
        private bool _allowParked;
        private bool _allowClosed;
        private DocArchiveFlag _flag;

        /// <summary>
        /// Document archive attribute
        /// </summary>
        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        /// <summary>
        /// Size of the attribute of the document archive definition
        /// </summary>
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Sequence number of the document archve attribute
        /// </summary>
        public int SequenceNo
        {
            get { return _sequenceNo; }
            set { _sequenceNo = value; }
        }

        /// <summary>
        /// Allow parked document
        /// </summary>
        public bool AllowParked
        {
            get { return _allowParked; }
            set { _allowParked = value; }
        }

        /// <summary>
        /// Allow closed document
        /// </summary>
        public bool AllowClosed
        {
            get { return _allowClosed; }
            set { _allowClosed = value; }
        }

        /// <summary>
        /// Table flag
        /// </summary>
        public DocArchiveFlag Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }
    }
}
