/*
 * A selectable UI master-file shape that holds a list of flexi fields, a table flag and a
 * reference to the master file it belongs to.
 */
using System.Collections.Generic;
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures.UI
{
    [Implement("CALVAREN.Internal.Implementation.UI.FlexiField.UiFlexiGroup", "CALVAREN.Internal")]
    public interface IUiFlexiGroup : IUiSelectableMasterFile, IUiMasterFileBase
    {
        string FlexiGroupName { get; set; }
        bool IsTable { get; set; }
        List<IUiFlexiField> FlexiFields { get; set; }
        IUiMasterFile OwnerMasterFile { get; set; }
    }
}
