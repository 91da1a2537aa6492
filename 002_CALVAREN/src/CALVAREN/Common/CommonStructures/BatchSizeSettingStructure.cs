using System;

namespace CALVAREN.Common.CommonStructures
{
    /// <summary>
    /// Marked Serializable so settings can be persisted or passed across boundaries by the binary
    /// formatter.
    /// </summary>
    [Serializable]
    public sealed class BatchSizeSettingStructure
    {
        string _name;
        /// <summary>
        /// A new setting defaults to a batch size of 1000 rows and is unlocked until told
        /// otherwise.
        /// </summary>
        int _batchSize=1000;
        bool _lockBatchSize=false;

        /// <summary>
        /// The parameterless constructor keeps the type usable by serializers that create an
        /// instance before filling the properties.
        /// </summary>
        public BatchSizeSettingStructure()
        { 
        }

        /// <summary>
        /// Name of the setting, i.e record name in the setting database table
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Batch size to use when loading a (growing) data set from a Web presentation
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
        /// Indicates that the user is not allowed to change the batch size, by overriding a User setting.
        /// A systemsetting normally doesn't have this attribute.
        /// </summary>
        public bool LockBatchSize
        {
            get { return _lockBatchSize; }
            set { _lockBatchSize = value; }
        }

    }
}
