/*
 * A top-level UI master file that holds its related master files and flexi groups and, unlike
 * those, stores CombinedMasterFile and Prefix itself.
 */
namespace CALVAREN.Internal.Implementation.UI
{
    using System.Collections.Generic;
    using Base;
    using Common.Interface.Structures.UI;

    using CALVAREN.Internal.Implementation.UI.FlexiField;

    internal sealed class UiMasterFile : UiMasterFileBase, IUiMasterFile
    {
        public List<IUiRelatedMasterFile> RelatedMasterFiles { get; set; } = new List<IUiRelatedMasterFile>();

        public List<IUiFlexiGroup> FlexiGroups { get; set; } = new List<IUiFlexiGroup>();
        
        #region Implementation of IUiMasterFile

        /// <summary>
        /// Gets the internal attribute name. Used for creation process.
        /// </summary>
        /// <value>
        /// The attribute.
        /// </value>
        public string Attribute { get; set; }

        /// <summary>
        /// UiRelatedMasterFile and UiFlexiGroup read this and Prefix from their parent or owner to
        /// build display names as "prefix --&gt; name".
        /// </summary>
        public override bool CombinedMasterFile { get; set; }

        public override string Prefix { get; set; }

        #endregion

    }
}
