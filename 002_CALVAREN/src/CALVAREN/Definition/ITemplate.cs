using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Definition
{
    /// <summary>
    /// A field template: the selected fields of a master file with its filters, saved as bytes.
    /// </summary>
    [Implement("CALVAREN.Definition.Implementation.Template", "CALVAREN.Definition")]
    public interface ITemplate
    {
        byte[] GetTemplate(IUiMasterFile masterFile, IEnumerable<Filter> filters);
        TemplateStructure LoadTemplate(byte[] content);
    }
}
