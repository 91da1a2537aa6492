/*
 * Shared base for master file UI definitions, holding names, a retrieve flag and a field list that
 * starts empty; ToString shows the display name.
 */
using System.Collections.Generic;

using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Internal.Implementation.UI.Base;

internal abstract class UiMasterFileBase : IUiMasterFileBase
{
    public virtual string DisplayName { get; set; }
    public virtual string MasterFileName { get; set; }
    public bool AllowRetrieve { get; set; }
    public virtual List<IUiField> Fields { get; set; } = new();

    public override string ToString()
    {
        return DisplayName;
    }
}
