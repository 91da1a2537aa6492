namespace CALVAREN.Internal.Implementation.UI.Base
{
    using System.Collections.Generic;
    using Common.Interface.Structures.UI;

    /// <summary>
    /// Shared screen model for master files, related files and flexi groups.
    /// </summary>
    internal abstract class UiMasterFileBase : IUiMasterFileBase
    {
        #region Implementation of IUiMasterFileBase

        /// <summary>
        /// Virtual, so that flexi groups can build it from their flexi fields.
        /// </summary>
        public virtual List<IUiField> Fields { get; set; } = new List<IUiField>();

        /// <summary>
        /// Gets or sets the display name shown in the UI.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public virtual string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the internal name for the <see cref="IUiMasterFileBase" />.
        /// </summary>
        /// <value>
        /// The name of the <see cref="IUiMasterFileBase" />.
        /// </value>
        public virtual string MasterFileName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IUiMasterFileBase" /> shows up in the <see cref="DataRetrieveControl" />.
        /// </summary>
        public bool AllowRetrieve { get; set; }

        #endregion

        #region Abstract

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UiMasterFileBase" /> is combined master file.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is combined master file]; otherwise, <c>false</c>.
        /// </value>
        public abstract bool CombinedMasterFile { get; set; }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        /// <value>
        /// The prefix.
        /// </value>
        public abstract string Prefix { get; set; }

        #endregion

        /// <summary>
        /// List and combo controls show this text.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
