/*
 * Reads the UiVersions.Xml definition document and builds UI master-file and combined master-file
 * descriptions from its MasterFile and CombinedMasterFile elements. A node is used only when its
 * GroupVersion text, split on ';' into versions, contains the current version from
 * AttributeRegistry. The list methods then keep only names that LicenceState returns and sort by
 * DisplayName; the single lookups skip the licence filter. A combined file is assembled by
 * resolving each member name through GetUiDefinition. The LoadRelationAndFlexiFields overloads run
 * as a later step, once an IMasterFile is available, to add the shared related master files and
 * then the flexi groups.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Xml;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;

namespace CALVAREN.Definition.Implementation
{
    using IUiDefinition = CALVAREN.Common.Interface.IUiDefinition;

    sealed internal class UiDefinition : UiDefinitionBase ,  IUiDefinition
    {
        /// <summary>
        /// Returns a deferred LINQ query, so the licence filter and the sort by DisplayName run
        /// when the caller enumerates the result, not when this method returns.
        /// </summary>
        public IEnumerable<IUiMasterFile> GetUiDefinitions()
        {
            var masterFiles = new List<IUiMasterFile>();

            var definitionXml = DefinitionXmlProvider.GetDefinitionXmlFromFolder("UiVersions.Xml");

            // GetElementsByTagName matches MasterFile elements at any depth, which includes member
            // entries nested inside a CombinedMasterFile; such an entry is used only if it has a
            // GroupVersion child containing the current version.
            var nodeList = definitionXml.GetElementsByTagName("MasterFile");

            foreach (XmlNode masterFile in nodeList)
            {
                // For example, GroupVersion "1.2;1.3" yields versions 1.2 and 1.3. A missing
                // GroupVersion yields null and the node is skipped. Select is lazy, so an entry
                // that is not a valid version (including the empty entry left by a trailing ';')
                // throws from the Contains call below.
                IEnumerable<Version> versionsList = masterFile["GroupVersion"]?.InnerText.Split(';').Select(v => new Version(v));

                // Version equality compares every component, so a listed "1.2" does not match a
                // current version of 1.2.0.
                if (versionsList != null && versionsList.Contains(BooleanConverter.ToVersion(AttributeRegistry.GetCurrentVersion())))
                {
                    masterFiles.Add(CreateMasterFileFromNode(masterFile));
                }
            }

            // LicenceState.GetMasterFiles() is called again for each candidate while the result is
            // enumerated.
            return masterFiles.Where(m => LicenceState.GetMasterFiles().Contains(m.MasterFileName)).OrderBy(x => x.DisplayName);
        }

        /// <summary>
        /// Returns null when no element has that Name attribute, when it has no GroupVersion, or
        /// when the current version is not listed; no licence check is made here.
        /// </summary>
        public IUiMasterFile GetUiDefinition(string masterFileName)
        {
            // SelectSingleNode returns the first match in document order, and the leading // lets
            // it match a MasterFile at any depth.
            var masterFile = DefinitionXmlProvider.GetDefinitionXmlFromFolder("UiVersions.Xml").SelectSingleNode("//MasterFile[@Name='" + masterFileName + "']");

            IEnumerable<Version> versionsList = masterFile?["GroupVersion"]?.InnerText.Split(';').Select(v => new Version(v));

            if (versionsList == null || !versionsList.Contains(BooleanConverter.ToVersion(AttributeRegistry.GetCurrentVersion())))
            {
                return null;
            }

            return CreateMasterFileFromNode(masterFile);
        }

        /// <summary>
        /// Looks up the node by the CombinedMasterFile element name, matched the same way as in
        /// GetUiDefinition.
        /// </summary>
        public IUiCombinedMasterFile GetCombinedUiDefinition(string masterFileName)
        {
            // Uses the same version gate as GetUiDefinition and returns null in the same cases,
            // with no licence check.
            var combinedMasterFile = DefinitionXmlProvider.GetDefinitionXmlFromFolder("UiVersions.Xml").SelectSingleNode("//CombinedMasterFile[@Name='" + masterFileName + "']");

            IEnumerable<Version> versionsList = combinedMasterFile?["GroupVersion"]?.InnerText.Split(';').Select(v => new Version(v));

            if (versionsList == null || !versionsList.Contains(BooleanConverter.ToVersion(AttributeRegistry.GetCurrentVersion())))
            {
                return null;
            }

            return CreateCombinedMasterFileFromNode(combinedMasterFile);
        }

        public IEnumerable<IUiCombinedMasterFile> GetCombinedUiDefinitions()
        {
            var definitionXml = DefinitionXmlProvider.GetDefinitionXmlFromFolder("UiVersions.Xml");

            var combinedMasterFiles = new List<IUiCombinedMasterFile>();

            var combinedNodeList = definitionXml.GetElementsByTagName("CombinedMasterFile");

            foreach (XmlNode combinedMasterFile in combinedNodeList)
            {
                IEnumerable<Version> versionsList = combinedMasterFile?["GroupVersion"]?.InnerText.Split(';').Select(v => new Version(v));

                if (versionsList != null && versionsList.Contains(BooleanConverter.ToVersion(AttributeRegistry.GetCurrentVersion())))
                {
                    combinedMasterFiles.Add(CreateCombinedMasterFileFromNode(combinedMasterFile));
                }
            }

            // Here the licence list is matched against CombinedMasterFileName rather than
            // MasterFileName.
            return combinedMasterFiles.Where(m => LicenceState.GetMasterFiles().Contains(m.CombinedMasterFileName)).OrderBy(x => x.DisplayName);

        }

        /// <summary>
        /// Pairs members by position, so combinedMasterFile.MasterFiles must hold at least as many
        /// entries as the UI side, in the same order. Unlike the single-file overload, this one
        /// does not call LoadPayOptions.
        /// </summary>
        public void LoadRelationAndFlexiFields(IUiCombinedMasterFile uiCombinedMasterFile, ICombinedMasterFile combinedMasterFile)
        {
            for (int i=0; i < uiCombinedMasterFile.MasterFiles.Count; i++)
            { 
                // The call order matters: LoadSharedRelatedMasterfiles clears FlexiGroups, so
                // loading flexi groups first would have them wiped.
                UiDefinitionRelation.LoadSharedRelatedMasterfiles(uiCombinedMasterFile.MasterFiles[i], combinedMasterFile.MasterFiles[i]);
                UiDefinitionFlexiGroup.LoadFlexiGroups(uiCombinedMasterFile.MasterFiles[i], combinedMasterFile.MasterFiles[i]);
            }
        }


        /// <summary>
        /// Loads the flexi and relations to a master file
        /// </summary>
        /// <param name="uiMasterFile"></param>
        /// <param name="masterFile"></param>
        public void LoadRelationAndFlexiFields(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            // PAY options are added before the shared related master files are rebuilt.
            if (uiMasterFile.MasterFileName == "PAY")  // Check if we need to add PAY options
            {
                LoadPayOptions(uiMasterFile);
            }

            UiDefinitionRelation.LoadSharedRelatedMasterfiles(uiMasterFile, masterFile);
            UiDefinitionFlexiGroup.LoadFlexiGroups(uiMasterFile, masterFile);
        }

                #region Privates

        /// <summary>
        /// Creates a '<see cref="IUiCombinedMasterFile" />' from the combined master file node in xml.
        /// </summary>
        /// <param name="combinedMasterFileNode">The combined master file node.</param>
        /// <returns>Combined master file.</returns>
        private  IUiCombinedMasterFile CreateCombinedMasterFileFromNode(XmlNode combinedMasterFileNode)
        {
            var combinedMasterFile = ServiceLocator.Create<IUiCombinedMasterFile>();
            combinedMasterFile.DisplayName = combinedMasterFileNode["Desc"]?.InnerText;
            combinedMasterFile.CombinedMasterFileName = combinedMasterFileNode["Name"]?.InnerText;
            // SelectNodes with a relative name returns only direct MasterFile children of the
            // combined node.
            XmlNodeList masterFiles = combinedMasterFileNode.SelectNodes("MasterFile");
            if (masterFiles == null) { throw new Exception("Unable to load combined master file definition"); }

            foreach (XmlNode masterFileNode in masterFiles.Cast<XmlNode>())
            {
                // Each member name from MFile goes through the full lookup, so it is version-gated
                // and built again from the definition XML; it is then flagged as part of a
                // combined file.
                IUiMasterFile masterFile = GetUiDefinition(masterFileNode["MFile"].InnerText);
                masterFile.CombinedMasterFile = true;
                combinedMasterFile.MasterFiles.Add(masterFile);
            }

            return combinedMasterFile;
        }



        /// <summary>
        /// Creates a '<see cref="IUiMasterFile" />' from the master file node in xml.
        /// </summary>
        /// <param name="masterFileNode">The master file node.</param>
        /// <returns>Master file.</returns>
        private static IUiMasterFile CreateMasterFileFromNode(XmlNode masterFileNode)
        {
            var masterFile = ServiceLocator.Create<IUiMasterFile>();
            // An empty AttributeType gives an empty Attribute. A missing element gives a null
            // InnerText, which is not equal to string.Empty, so GetAttributeById is called with
            // null.
            masterFile.Attribute = masterFileNode["AttributeType"]?.InnerText != string.Empty ? AttributeHelper.GetAttributeById(masterFileNode["AttributeType"]?.InnerText) : string.Empty;
            masterFile.DisplayName = masterFileNode["Desc"]?.InnerText;
            masterFile.Prefix = masterFileNode["Prefix"]?.InnerText;
            masterFile.MasterFileName = masterFileNode["Name"]?.InnerText;
            // AllowRetrieve defaults to true when the element is absent. Boolean.Parse accepts
            // "true"/"false" in any case and throws FormatException on other text.
            masterFile.AllowRetrieve = Boolean.Parse(masterFileNode["AllowRetrieve"]?.InnerText ?? "True");
            // ToList materialises the fields; later steps look fields up by RelatedIdOrMainIdField
            // and read their display names.
            masterFile.Fields = CreateFieldDefinition(masterFile).ToList();

            // Only the RelatedMasterFile children declared in XML are added here; the address,
            // document-archive and relation entries come later through LoadRelationAndFlexiFields.
            UiDefinitionRelation.LoadRelatedMasterFiles(masterFileNode, masterFile);

            return masterFile;
        }

        #endregion
    }
}
