/*
 * Describes the UI side of a combined master file: its name, display name and the UI master files
 * it groups.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures.UI
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.UI.UiCombinedMasterFile", "CALVAREN.Internal")]
    public interface IUiCombinedMasterFile 
    {
        string CombinedMasterFileName { get; set; }
        string DisplayName { get; set; }
        List<IUiMasterFile> MasterFiles { get; set; }
    }
}
