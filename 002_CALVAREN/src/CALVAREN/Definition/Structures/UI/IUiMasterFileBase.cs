/*
 * Members shared by the UI master-file shapes: their names, a retrieve flag and their list of
 * fields.
 */
using System.Collections.Generic;
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures.UI
{
    public interface IUiMasterFileBase
    {
        string MasterFileName { get; set; }
        string DisplayName { get; set; }
        bool AllowRetrieve { get; set; }
        List<IUiField> Fields { get; set; }
        string ToString();
    }
}
