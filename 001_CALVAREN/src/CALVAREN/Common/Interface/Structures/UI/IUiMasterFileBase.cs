/*
 * Declares what UI master files, related master files and flexi groups share: names, prefix, a
 * retrieve flag, the UI field list and a combined-master-file flag.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures.UI
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.UI.Base.UiMasterFileBase", "CALVAREN.Internal")]
    public interface IUiMasterFileBase
    {
        string MasterFileName { get; set; }
        string DisplayName { get; set; }
        string Prefix { get; set; }
        bool AllowRetrieve { get; set; }
        List<IUiField> Fields { get; set; }
        bool CombinedMasterFile { get; set; }
        string ToString();
    }
}
