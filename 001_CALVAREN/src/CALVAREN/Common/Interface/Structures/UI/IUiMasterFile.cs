/*
 * Describes a master file in the UI, adding an attribute string and lists of its related master
 * files and flexi groups.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures.UI
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.UI.UiMasterFile", "CALVAREN.Internal")]
    public interface IUiMasterFile : IUiMasterFileBase
    {
        string Attribute { get; set; }
        List<IUiRelatedMasterFile> RelatedMasterFiles { get; set; }
        List<IUiFlexiGroup> FlexiGroups { get; set; }
    }
}
