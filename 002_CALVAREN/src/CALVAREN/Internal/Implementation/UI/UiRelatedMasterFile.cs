/*
 * Describes a master file related to a parent master file, with its own selection, mandatory and
 * example-value flags for the UI.
 */
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Internal.Implementation.UI.Base;

namespace CALVAREN.Internal.Implementation.UI
{
    internal sealed class UiRelatedMasterFile : UiMasterFileBase, IUiRelatedMasterFile
    {
        public IUiMasterFile ParentMasterFile { get; set; }
        public bool AllowExampleValues { get; set; }
        public bool IsSelected { get; set; }
        public bool Mandatory { get; set; }
    }
}
