/*
 * Holds one archive index attribute as plain settable properties, without any logic or validation.
 * Every value except SequenceNo is kept as a string, and nothing here links one field to another.
 * Unlike the contract types alongside it, it has no DataContract attributes.
 */
namespace CALVAREN.Service.Base.Types.OtherStructures
{
    public sealed class DocumentArchiveIndexes
    {
        private string _DocKey;
        private string _DocKeyId;
        private string _AttributeId;
        private string _DefaultValue;
        /// <summary>
        /// Length arrives as text and is never parsed here, so any numeric check falls to whoever
        /// reads it.
        /// </summary>
        private string _DataLenght;
        private string _DataType;
        private string _DocType;
        private string _Description;
        private int _SequenceNo;

        public string DocKey
        {
            get { return _DocKey; }
            set { _DocKey = value; }
        }

        public string DocKeyId
        {
            get { return _DocKeyId; }
            set { _DocKeyId = value; }
        }

        public string AttributeId
        {
            get { return _AttributeId; }
            set { _AttributeId = value; }
        }

        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }

        /// <summary>
        /// Code that binds to this property must use the name DataLenght exactly as written.
        /// </summary>
        public string DataLenght
        {
            get { return _DataLenght; }
            set { _DataLenght = value; }
        }

        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        public string DocType
        {
            get { return _DocType; }
            set { _DocType = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Unless it is set, SequenceNo keeps the int default of 0.
        /// </summary>
        public int SequenceNo
        {
            get { return _SequenceNo; }
            set { _SequenceNo = value; }
        }
    }
}
