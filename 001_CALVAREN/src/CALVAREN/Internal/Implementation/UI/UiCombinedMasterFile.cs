namespace CALVAREN.Internal.Implementation.UI
{
    using System.Collections.Generic;
    using Common.Interface.Structures.UI;

    using CALVAREN.Internal.Implementation.UI.FlexiField;

    /// <summary>
    /// Groups several master files under one name for display.
    /// </summary>
    internal sealed class UiCombinedMasterFile : IUiCombinedMasterFile
    {
        /// <summary>
        /// Gets or sets all <see cref="IUiMasterFile"/>s for this <see cref="UiCombinedMasterFile"/>.
        /// </summary>
        public List<IUiMasterFile> MasterFiles { get; set; } = new List<IUiMasterFile>();

        #region Implementation of IUiCombinedMasterFile

        public string CombinedMasterFileName { get; set; }

        /// <summary>
        /// Gets or sets the display name shown in the UI.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }

        #endregion

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
