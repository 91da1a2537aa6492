namespace CALVAREN.Internal.Implementation.UI.FlexiField
{
    using System.Collections.Generic;
    using System.Linq;
    using Base;
    using Common.Interface.Structures.UI;
    using Common.Structures;

    /// <summary>
    /// A group of flexi fields shown like a master file and named by FlexiGroupName.
    /// </summary>
    internal sealed class UiFlexiGroup : UiMasterFileBase, IUiFlexiGroup
    {
        public List<IUiFlexiField> FlexiFields { get; set; } = new List<IUiFlexiField>();

        #region Implementation of IUiFlexiGroup

        /// <summary>
        /// Gets the flexi group tag.
        /// </summary>
        /// <value>
        /// The flexi group tag.
        /// </value>
        public string FlexiGroupName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should be shown as a table.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is table; otherwise, <c>false</c>.
        /// </value>
        public bool IsTable { get; set; }

        /// <summary>
        /// Gets or sets the owner master file.
        /// </summary>
        /// <value>
        /// The owner master file.
        /// </value>
        public IUiMasterFile OwnerMasterFile { get; set; }

        public override bool CombinedMasterFile
        {
            // Taken from the owner; false when there is no owner.
            get { return OwnerMasterFile?.CombinedMasterFile ?? false; }
            // The setter always throws; the value can only come from the owner.
            set { throw new System.Exception("TODO: Implement!"); }
        }

        public override string Prefix
        {
            get { return OwnerMasterFile?.Prefix; }
            set { throw new System.Exception("TODO: Implement. Likely that this can't even be set. So consider refactoring."); }
        }

        #endregion

        public bool Mandatory
        {
            // Mandatory when any field other than client or status is mandatory.
            get { return FlexiFields.Any(x => BooleanConverter.ToBool(x.Mandatory) && x.FieldName != FlexiField.StatusString && x.FieldName != FlexiField.ClientString); }
            set { throw new System.Exception("TODO: Implement. Only for Association group!!!"); }
        }

        public bool IsSelected { get; set; }


        public override string MasterFileName
        {
            // Same storage as FlexiGroupName, so setting either one changes both.
            get { return this.FlexiGroupName; }
            set { this.FlexiGroupName = value; }
        }

        public override string DisplayName
        {
            get
            {
                // Example: a prefix of "INC" and a name of "Group" give "INC --> Group".
                return this.CombinedMasterFile 
                    ? this.Prefix + " --> " + base.DisplayName 
                    : base.DisplayName;
            }
            set { base.DisplayName = value; }
        }

        public override List<IUiField> Fields
        {
            // A new list on every read, so adding to it has no effect; the inherited setter stays
            // in place but is never read.
            get { return this.FlexiFields.Cast<IUiField>().ToList(); }
        }
    }
}
