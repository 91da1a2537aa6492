/*
 * A top-level UI master file that holds related master files and flexi groups; both of those types
 * carry a property of this type for their parent.
 */
using System.Collections.Generic;
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures.UI
{
    [Implement("CALVAREN.Internal.Implementation.UI.UiMasterFile", "CALVAREN.Internal")]
    public interface IUiMasterFile : IUiMasterFileBase
    {
        string Attribute { get; set; }
        List<IUiRelatedMasterFile> RelatedMasterFiles { get; set; }
        List<IUiFlexiGroup> FlexiGroups { get; set; }
    }
}
