/*
 * Loads a master file in two steps that share the static CurrentMasterFileNode.
 * SetMasterFileDefinition finds and caches the XML node and adjusts the table name.
 * LoadMasterFileFields then reads fields, flexi groups and relations from that cached node. The
 * first call must come before the second for the same master file.
 */
using System.Xml;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Definition.Implementation
{
    /// <summary>
    /// Responsible for loading and filling the master file structure information  
    /// </summary>
    internal sealed class DefinitionMasterFile : FieldDefinitionLoader
    {
        #region Private variables

        private static XmlNode CurrentMasterFileNode;

        #endregion

        #region Load masterfile definition

        internal static void SetMasterFileDefinition(IMasterFile masterFile, string masterFileName)
        {
            CurrentMasterFileNode = GetMasterFileNode(masterFileName);
            SetTableInformation(masterFile);
        }

        internal static void LoadMasterFileFields(IMasterFile masterFile)
        {
            DefinitionField.SetFields(CurrentMasterFileNode, masterFile, CurrentMasterFileNode.Id());
            DefinitionFlexiGroup.FillFlexiGroupDefinitions(masterFile);
            DefinitionRelation.LoadRelatedMasterFiles(CurrentMasterFileNode, masterFile);
        }

        private static void SetTableInformation(IMasterFile masterFile)
        {
            if (masterFile.MasterFileName == "Attribute")
            {
                // For the Attribute master file, MainTable holds a format string whose placeholder
                // takes the attribute with underscores removed; for example, attribute "A_B" gives
                // "AB".
                masterFile.MainTable = string.Format(masterFile.MainTable, masterFile.Attribute.Replace("_", string.Empty));
            }
        }

        #endregion
    }
}
