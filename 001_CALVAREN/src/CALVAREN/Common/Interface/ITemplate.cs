/*
 * Declares saving a UI master file with its filters as a template at a path, and loading a
 * TemplateStructure back from a path.
 */
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface.Structures.UI;
using System.Collections.Generic;

namespace CALVAREN.Common.Interface
{
    [CALVARENComponent("CALVAREN.Definition.Implementation.Template", "CALVAREN.Definition")]
    public interface ITemplate
    {
        void SaveTemplate(IUiMasterFile masterFile, IEnumerable<Filter> filters, string path);
        TemplateStructure LoadTemplate(string path);
    }
}
