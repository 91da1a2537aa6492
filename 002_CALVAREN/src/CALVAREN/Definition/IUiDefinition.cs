using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Definition
{
    [Implement("CALVAREN.Definition.Implementation.UiDefinition", "CALVAREN.Definition")]
    public interface IUiDefinition
    {
        IUiMasterFile GetUiDefinition(string masterFileName);
        IEnumerable<IUiMasterFile> GetUiDefinitions();
        /// <summary>
        /// Fills relation and flexi-field data into the UI definition from the matching master file.
        /// </summary>
        void LoadRelationAndFlexiFields(IUiMasterFile uiMasterFile, IMasterFile masterFile);
    }
}
