namespace CALVAREN.Common.CommonStructures
{
    public sealed class ModuleStructure
    {
        string _name;
        string _displayName;
        /// <summary>
        /// Unlike BatchSizeSettingStructure, this starts at 0 rather than 1000 when not assigned.
        /// </summary>
        int _batchSize;
        bool _lockBatchSize;


        /// <summary>
        /// Batch size to use when loading a (growing) data set from a Web presentation.
        /// 
        /// This only affects loading rows in an existing open master file
        /// The master file is first loaded, then batches of child rows can be loaded as needed
        /// 
        /// New functions are not affected, you should generally create child rows after the new parent row
        /// has been saved to the database, so the child rows will then be loaded as a batch from the web service.
        /// </summary>
        public int BatchSize
        {
            get { return _batchSize; }
            set { _batchSize = value; }
        }

        /// <summary>
        /// Indicates that the user is not allowed to change the batch size, by overriding the System setting.
        /// </summary>
        public bool LockBatchSize
        {
            get { return _lockBatchSize; }
            set { _lockBatchSize = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
    }
}
