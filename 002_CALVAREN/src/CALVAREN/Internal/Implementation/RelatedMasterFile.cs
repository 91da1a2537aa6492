using CALVAREN.Common;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Internal.Implementation
{
    /// <summary>
    /// <see cref="IRelatedMasterFile"/>
    /// </summary>
    internal sealed class RelatedMasterFile : Base.MasterFileBase, IRelatedMasterFile
    {
        private IMasterFile _parentMasterFile;
        private bool _mandatory;

        /// <summary>
        /// The id is always the parent's, so this throws if no parent has been set yet.
        /// </summary>
        protected internal override string Id { get { return ParentMasterFile.Id; } }

        /// <summary>
        /// The attribute of a related Master File is the attribute of it's parent
        /// </summary>
        public override string Attribute
        {
            // Null while there is no parent; the attribute can only be set on the parent.
            get { return ParentMasterFile != null ? ParentMasterFile.Attribute : null; }
            set { throw new System.Exception("Can't set Attribute on a Related MF"); }
        }

        /// <summary>
        /// <see cref="IRelatedMasterFile.ParentMasterFile"/>
        /// </summary>
        public IMasterFile ParentMasterFile { get { return _parentMasterFile; } set { _parentMasterFile = value; } }

        /// <summary>
        /// <see cref="MasterFileBase.Operation"/>
        /// </summary>
        public override Operation? Operation
        {
            // Related files never carry their own operation; it follows the parent, or null
            // without one.
            get { return ParentMasterFile != null ? ParentMasterFile.Operation : null; }
            set { throw new System.Exception("Can't set the operation here"); ; }
        }

        /// <summary>
        /// <see cref="IRelatedMasterFile.Mandatory"/>
        /// </summary>
        public bool Mandatory { get { return _mandatory; } set { _mandatory = value; } }

        /// <summary>
        /// Creates a new instance of a RelatedMasterFile with all it's properties cloned. 
        /// </summary>
        public override IMasterFileBase ShallowClone()
        {
            // The parent is left null on purpose, so the clone must be attached to a parent before
            // Id is read.
            var masterFile = new RelatedMasterFile
                                 {
                                     ParentMasterFile = null,
                                     MasterFileName = MasterFileName,
                                     DisplayName = DisplayName,
                                     Mandatory = Mandatory,
                                     KeyColumns = KeyColumns,
                                     SelectQuery = SelectQuery,
                                     TableName = TableName
                                 };
            return masterFile;

        }
    }
}
