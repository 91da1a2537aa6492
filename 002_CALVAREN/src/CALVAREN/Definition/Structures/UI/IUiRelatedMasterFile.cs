/*
 * A selectable UI master file placed under a parent master file, with a flag that allows example
 * values.
 */
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures.UI
{
    [Implement("CALVAREN.Internal.Implementation.UI.UiRelatedMasterFile", "CALVAREN.Internal")]
    public interface IUiRelatedMasterFile : IUiMasterFileBase, IUiSelectableMasterFile
    {
        IUiMasterFile ParentMasterFile { get; set; }
        bool AllowExampleValues { get; set; }
    }
}
