/*
 * Describes a master file for the UI, with its attribute text and the related master files and
 * flexi groups attached to it; both lists start empty.
 */
using System.Collections.Generic;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Internal.Implementation.UI.Base;

namespace CALVAREN.Internal.Implementation.UI
{
    internal sealed class UiMasterFile : UiMasterFileBase, IUiMasterFile
    {
        public string Attribute { get; set; }
        public List<IUiRelatedMasterFile> RelatedMasterFiles { get; set; } = new List<IUiRelatedMasterFile>();
        public List<IUiFlexiGroup> FlexiGroups { get; set; } = new List<IUiFlexiGroup>();
    }
}
