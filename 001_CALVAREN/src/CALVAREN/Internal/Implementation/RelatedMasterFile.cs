/*
 * Models a master file nested under a parent IMasterFile. Id, CombinedMasterFile, Prefix,
 * Attribute and Operation are all read from ParentMasterFile, and their setters throw, so these
 * values can be changed only on the parent. When the parent is combined, DisplayName gains the
 * parent's prefix.
 */
#region

using System;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Internal.Implementation.Base;

#endregion

namespace CALVAREN.Internal.Implementation
{
    /// <summary>
    /// Represents a related master file.
    /// </summary>
    internal sealed class RelatedMasterFile : MasterFileBase, IRelatedMasterFile
    {
        /// <summary>
        /// Unlike the other inherited properties, this one has no null-conditional, so reading Id
        /// before ParentMasterFile is set throws NullReferenceException.
        /// </summary>
        protected internal override string Id => ParentMasterFile.Id;

        public override bool CombinedMasterFile
        {
            get => ParentMasterFile?.CombinedMasterFile ?? false;
            set => throw new Exception("You can't modify CombinedMasterFile of an inner master file!");
        }

        public override string DisplayName
        {
            // For example, Prefix P and stored name Contacts yield "P - Contacts".
            get => CombinedMasterFile ? Prefix + " - " + base.DisplayName : base.DisplayName;
            set => base.DisplayName = value;
        }

        public override string Prefix
        {
            get => ParentMasterFile?.Prefix;
            set => throw new Exception("You can't modify prefix of an inner master file!");
        }

        public override string Attribute
        {
            get => ParentMasterFile?.Attribute;
            set => throw new Exception("You can't modify attribute of an inner master file!");
        }

        public IMasterFile ParentMasterFile { get; set; }

        /// <summary>
        /// Operation the master file is used by.
        /// </summary>
        public override OperationType? Operation
        {
            get => ParentMasterFile?.Operation;
            set => throw new Exception("You can't modify the operation of an inner master file!");
        }

        /// <summary>
        /// Shows that the master file is mandatory. (At least one record should exist in the master file)
        /// </summary>
        public bool Mandatory { get; set; }

        /// <summary>
        /// The clone has no parent until one is assigned, so reading Id on it throws until then. It
        /// takes base.DisplayName so the prefix is not added twice.
        /// </summary>
        public override IMasterFileBase ShallowClone() => new RelatedMasterFile
        {
            ParentMasterFile = null,
            MasterFileName = MasterFileName,
            DisplayName = base.DisplayName,
            Mandatory = Mandatory,
            KeyColumns = KeyColumns,
            SelectQuery = SelectQuery,
            TableName = TableName
        };
    }
}
