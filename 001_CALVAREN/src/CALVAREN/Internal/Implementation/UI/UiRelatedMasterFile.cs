namespace CALVAREN.Internal.Implementation.UI
{
    using Base;
    using Common.Interface.Structures.UI;
    using Common.Structures;

    /// <summary>
    /// A file that depends on a parent master file and takes its combined and prefix settings from
    /// that parent.
    /// </summary>
    internal sealed class UiRelatedMasterFile : UiMasterFileBase, IUiRelatedMasterFile
    {
        #region Implementation of IUiRelatedMasterFile

        /// <summary>
        /// Gets or sets the parent master file.
        /// </summary>
        /// <value>
        /// The parent master file.
        /// </value>
        public IUiMasterFile ParentMasterFile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether example values can be shown in templates.
        /// Careful: File is open. (DataRetrieve)
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow example values]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowExampleValues { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IUiRelatedMasterFile"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UiRelatedMasterFile" /> is mandatory.
        /// </summary>
        public bool Mandatory { get; set; }

        public override bool CombinedMasterFile
        {
            // False when there is no parent.
            get { return this.ParentMasterFile?.CombinedMasterFile ?? false; }
            set { throw new System.Exception("TODO: Implement"); }
        }

        public override string DisplayName
        {
            get
            {
                // When combined, it shows as "Prefix --> name", with the prefix taken from the
                // parent.
                return this.CombinedMasterFile
                    ? this.Prefix + " --> " + base.DisplayName
                    : base.DisplayName;
            }
            set { base.DisplayName = value; }
        }

        public override string Prefix
        {
            // Null when there is no parent; the setter always throws.
            get { return this.ParentMasterFile?.Prefix; }
            set { throw new System.Exception("TODO: Implement. Likely that this can't even be set."); }
        }

        #endregion
    }
}
