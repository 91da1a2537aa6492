/*
 * Declares lookups of UI definitions for single and combined master files, by name or as a full
 * set, and loading of relation and flexi field definitions into a UI definition from its data
 * master file.
 */
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;
using System.Collections.Generic;

namespace CALVAREN.Common.Interface
{
    [CALVARENComponent("CALVAREN.Definition.Implementation.UiDefinition", "CALVAREN.Definition")]
    public interface IUiDefinition
    {
        IUiMasterFile GetUiDefinition(string masterFileName);
        IEnumerable<IUiMasterFile> GetUiDefinitions();
        IUiCombinedMasterFile GetCombinedUiDefinition(string masterFileName);
        IEnumerable<IUiCombinedMasterFile> GetCombinedUiDefinitions();
        /// <summary>
        /// Each overload pairs a UI type with its data counterpart: IUiMasterFile with IMasterFile,
        /// IUiCombinedMasterFile with ICombinedMasterFile.
        /// </summary>
        void LoadRelationAndFlexiFields(IUiMasterFile uiMasterFile, IMasterFile masterFile);
        void LoadRelationAndFlexiFields(IUiCombinedMasterFile uiCombinedMasterFile, ICombinedMasterFile combinedMasterFile);
    }
}
