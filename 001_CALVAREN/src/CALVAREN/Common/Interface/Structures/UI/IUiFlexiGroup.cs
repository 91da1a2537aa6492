/*
 * Describes a flexi group in the UI as a selectable master-file-like node with its own flexi
 * fields, a table flag and its owning UI master file.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures.UI
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.UI.FlexiField.UiFlexiGroup", "CALVAREN.Internal")]
    public interface IUiFlexiGroup : IUiSelectableMasterFile, IUiMasterFileBase
    {
        string FlexiGroupName { get; set; }
        bool IsTable { get; set; }
        List<IUiFlexiField> FlexiFields { get; set; }
        IUiMasterFile OwnerMasterFile { get; set; }
    }
}
