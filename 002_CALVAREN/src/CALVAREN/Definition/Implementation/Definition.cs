using System;
using System.Linq;
using System.Xml;


using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Definition.Implementation;

    /// <summary>
    /// Builds master-file definitions from the embedded "Masterfiles" XML template.
    /// </summary>
    internal sealed class Definition : FieldDefinitionLoader, IDefinition
    {   
        public bool MasterFileExists(string masterFileName) =>  !string.IsNullOrEmpty(masterFileName) && 
                                                                StandardMasterFileExists(masterFileName);
        
        /// <summary>
        /// Returns null when no node has this Value; any parsing error is wrapped in
        /// UnhandledException with the inner exception text.
        /// </summary>
        public IMasterFile GetMasterFileDefinition(string masterFileName, string attribute = null)
        {
            try
            {
                var masterFileNode = ReportResources.LoadEmbeddedTemplate("Masterfiles")
                    .SelectSingleNode($"MasterFiles/MasterFile[Value='{masterFileName}']");
                var masterFile     = GetStandardMasterFileDefinition(attribute, masterFileNode);

                return masterFile;
            } catch (Exception ex)
            {
                throw new UnhandledException("Error parsing the xml resources. Contact with support: calvaren.support@helpdesk.example" + Environment.NewLine + Environment.NewLine +
                                                $"Info: {Environment.NewLine}{ex}");
            }
        }

        /// <summary>
        /// The working attribute. Will be set in the 'GetStandardMasterFileDefinition' method.
        /// </summary>
        private static AttributeStructure _workingAttribute;
        
        /// <summary>
        /// Gets the standard master file definition.
        /// </summary>
        /// <param name="attribute">The working attribute</param>
        /// <param name="masterFileNode">The master file node.</param>
        /// <returns>IMasterFile.</returns>
        private static IMasterFile GetStandardMasterFileDefinition(string attribute, XmlNode masterFileNode)
        {
            if (masterFileNode == null)
                return null;

            var masterFile = Factory.CreateObject<IMasterFile>();
            masterFile.DisplayName      = masterFileNode["DisplayName"]?.InnerText;
            masterFile.MasterFileName   = masterFileNode["Value"]?.InnerText;
            masterFile.DescriptionField = masterFileNode["DescriptionField"]?.InnerText;
            masterFile.TableName        = masterFileNode["TableName"]?.InnerText;
            masterFile.DataSetTableName = masterFileNode["DataSetTableName"]?.InnerText;
            masterFile.RelationTableName = masterFileNode["RelationTableName"]?.InnerText;
            // A missing element counts as false; text other than true or false, case-insensitive,
            // makes bool.Parse throw.
            masterFile.ContainFlexiGroups = bool.Parse(masterFileNode["ContainFlexiGroups"]?.InnerText ?? "false");
            masterFile.ContainAddress = bool.Parse(masterFileNode["ContainAddress"]?.InnerText ?? "false");
            masterFile.ContainDocArchive = bool.Parse(masterFileNode["ContainDocArchive"]?.InnerText ?? "false");
            masterFile.SelectQuery      = GetSelectQuery(masterFileNode);
            masterFile.KeyColumns       = SelectInnerTexts(masterFileNode.SelectNodes("KeyColumn"));
            masterFile.RelationKeyColumns = SelectInnerTexts(masterFileNode.SelectNodes("RelationKeyColumn"));
            // An explicit attribute wins; otherwise the node's AttributeId is resolved.
            masterFile.Attribute              = (string.IsNullOrEmpty(attribute)) ? AttributeHelper.GetAttributeById(masterFileNode["AttributeId"]?.InnerText) : attribute;
            // Set before GetFields, which runs after it and may depend on it.
            _workingAttribute = CalvarenContext.AttributeDefinitions[masterFile.Attribute];
            masterFile.Fields           = GetFieldDefinitions(masterFile).ToList();
            
            // Related masterfile must be specified AFTER the parent masterfile has been created.
            // Because it needs to create an object from itself.
            DefinitionRelation.LoadRelatedMasterFiles(masterFileNode, masterFile);
            
            // Flexi groups must be specified AFTER the parent masterfile has been created.
            // Because it needs to create an object from itself.
            DefinitionFlexiGroup.FillFlexiGroupDefinitions(masterFile);
            
            // Only this master file gets the extra SequenceNo on its related DocumentArchive.
            if (masterFile.MasterFileName == "TransactionDocumentArchive")
                CreateSequenceNoField(masterFile);
            
            return masterFile;
        }

        /// <summary>
        /// Standard masterfiles does not contain a SequenceNo by design
        /// This method is meant to create one on specific masterfiles - i.e. TransactionDocumentArchive - WHERE it is needed.
        /// </summary>
        /// <param name="masterFileDefinition">The masterfile definition to add the field to.</param>
        private static void CreateSequenceNoField(IMasterFile masterFileDefinition)
        {
            // Throws if there is no SequenceNo field or no DocumentArchive relation. The clone is
            // given its own owner and defaults so the parent's field stays unchanged.
            var field = masterFileDefinition.Fields.First(x => x.FieldName == "SequenceNo").ShallowClone();
            field.DefaultValue = "0";
            field.Value = 0;
            var relatedMasterFile = masterFileDefinition.RelatedMasterFiles.First(x => x.MasterFileName == "DocumentArchive");
            field.OwnerMasterFile = relatedMasterFile;
            // Index 0 places SequenceNo first in the related file's field list.
            relatedMasterFile.Fields.Insert(0, field);
        }

        /// <summary>
        /// Determines whether the masterfile exists in the source xml.
        /// </summary>
        /// <param name="masterFileName">Name of the masterfile.</param>
        /// <returns><c>true</c> if the masterfile exists; otherwise, <c>false</c>.</returns>
        private static bool StandardMasterFileExists(string masterFileName)
        {
            
            // Any failure to load or query the template counts as "does not exist" rather than an
            // error.
            try
            {
                var masterFile = ReportResources.LoadEmbeddedTemplate("Masterfiles").SelectSingleNode($"MasterFiles/MasterFile[Value='{masterFileName}']");
                var exists     = masterFile != null;
                return exists;
            }
            catch (Exception)
            {
                const bool doesNotExist = false;
                return doesNotExist;
            }
        }
    }
