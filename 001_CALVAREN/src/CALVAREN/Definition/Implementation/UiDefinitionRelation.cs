/*
 * Adds related master-file entries to a UI master file. LoadRelatedMasterFiles reads the
 * RelatedMasterFile children from XML when a master file is first built.
 * LoadSharedRelatedMasterfiles later removes any ADD, INS and own-name-plus-REL entries and
 * re-adds them from the IMasterFile flags and the attribute's settings in AttributeRegistry, so a
 * repeated call rebuilds these entries rather than duplicating them. The relation entry is
 * inserted at index 0. The address entry is then inserted at index 0 ahead of it, and the
 * document-archive entry is appended. Relation field visibility follows the attribute's relation
 * settings.
 */
using System;

using CALVAREN.Common.Interface.Structures;
using System.Linq;
using CALVAREN.Common.Interface.Structures.UI;
using System.Xml;
using CALVAREN.Common.Context.Structure;

namespace CALVAREN.Definition.Implementation
{
    sealed internal class UiDefinitionRelation : UiDefinitionBase
    {
        public static void LoadRelatedMasterFiles(XmlNode masterFile, IUiMasterFile mfItem)
        {
            // Selects only direct RelatedMasterFile children. Mandatory defaults to false, and
            // AllowRetrieve and AllowExampleValues default to true when their elements are absent.
            XmlNodeList relatedMasterFiles = masterFile.SelectNodes("RelatedMasterFile");

            if (relatedMasterFiles != null)
            {
                foreach (XmlNode relatedMasterFileNode in relatedMasterFiles)
                {
                    IUiRelatedMasterFile relatedMfItem = ServiceLocator.Create<IUiRelatedMasterFile>();

                    relatedMfItem.DisplayName = relatedMasterFileNode["Desc"]?.InnerText;
                    relatedMfItem.MasterFileName = relatedMasterFileNode["Name"]?.InnerText;
                    relatedMfItem.Mandatory = Boolean.Parse(relatedMasterFileNode["Mandatory"]?.InnerText ?? "False");
                    relatedMfItem.AllowRetrieve= Boolean.Parse(relatedMasterFileNode["AllowRetrieve"]?.InnerText ?? "True");
                    relatedMfItem.AllowExampleValues = true;
                    relatedMfItem.ParentMasterFile = mfItem;

                    if(relatedMasterFileNode["AllowExampleValues"] != null)
                    {
                        relatedMfItem.AllowExampleValues = Boolean.Parse(relatedMasterFileNode["AllowExampleValues"].InnerText);
                    }

                    relatedMfItem.Fields = CreateFieldDefinition(relatedMfItem).ToList();

                    // Any name containing "REL" counts, e.g. "PAYREL"; its SD, ED and VALUE_WD
                    // fields are shown or hidden from the master file's attribute.
                    if (relatedMfItem.MasterFileName != null && relatedMfItem.MasterFileName.Contains("REL"))
                    {
                        HideShowFieldsInRelation(AttributeRegistry.GetAttributes()[mfItem.Attribute], relatedMfItem);
                    }

                    mfItem.RelatedMasterFiles.Add(relatedMfItem);
                }
            }
        }

        /// <summary>
        /// Loads the shared related masterfiles e.g relation / address/ document archive
        /// </summary>
        /// <param name="uiMasterFile"></param>
        /// <param name="masterFile"></param>
        public static void LoadSharedRelatedMasterfiles(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            // These removals undo earlier results of this method so they can be rebuilt. Any REL
            // entry whose name differs from the master file's name plus "REL" is kept.
            uiMasterFile.RelatedMasterFiles.RemoveAll(r => r.MasterFileName == "ADD");
            uiMasterFile.RelatedMasterFiles.RemoveAll(r => r.MasterFileName == "INS");
            uiMasterFile.RelatedMasterFiles.RemoveAll(r => r.MasterFileName == uiMasterFile.MasterFileName + "REL");
            // Clearing FlexiGroups here is why LoadFlexiGroups has to be called after this method.
            uiMasterFile.FlexiGroups.Clear();

            var enteredAttribute = AttributeRegistry.GetAttributes()[uiMasterFile.Attribute];

            if (CollectionHelper.HasAny(enteredAttribute.Relations) && masterFile.MasterFileAcceptRelations())
            {
                // The relation entry is skipped if any remaining entry's name contains "REL", such
                // as one declared in XML.
                if (!uiMasterFile.RelatedMasterFiles.Any(r => r.MasterFileName.Contains("REL")))
                {
                    InsertRelationRelatedMasterFile(uiMasterFile, enteredAttribute);
                }
            }

            // The address entry is added when the master file declares addresses, or, for PAY
            // only, when the attribute requires an address.
            if (masterFile.ContainAddress || (masterFile.MasterFileName == "PAY" && enteredAttribute.MandatoryAddress))
            {
                InsertAddressRelatedMasterFile(uiMasterFile);
            }

            if (masterFile.ContainDocArchive)
            {
                // Both conditions must hold: the master file declares a document archive, and it
                // is either PAY or its attribute has one.
                if (masterFile.MasterFileName == "PAY" || enteredAttribute.HasDocumentArchive)
                {
                    InsertDocArchiveRelatedMasterFile(uiMasterFile);
                }
            }
        }

        /// <summary>
        /// HideShows the fields in relation.
        /// </summary>
        /// <param name="enteredAttribute">The entered attribute.</param>
        /// <param name="relatedMfItem">The related mf item.</param>
        private static void HideShowFieldsInRelation(AttributeStructure enteredAttribute, IUiRelatedMasterFile relatedMfItem)
        {
            // SingleOrDefault throws if two fields share the name. Unlike the hiding in
            // InsertRelationRelatedMasterFile, these assignments can also make a field visible
            // again. For example, HasDatesInRelations false hides both SD and ED.
            var sdField = relatedMfItem.Fields.SingleOrDefault(f => f.FieldName == "SD");
            if (sdField != null)
            {
                sdField.Hidden = !enteredAttribute.HasDatesInRelations;
            }

            var edField = relatedMfItem.Fields.SingleOrDefault(f => f.FieldName == "ED");
            if (edField != null)
            {
                edField.Hidden = !enteredAttribute.HasDatesInRelations;
            }

            var valueField = relatedMfItem.Fields.SingleOrDefault(f => f.FieldName == "VALUE_WD");
            if (valueField != null)
            {
                // When no relation allows a value, VALUE_WD is hidden; an empty Relations
                // collection therefore also hides it.
                valueField.Hidden = !enteredAttribute.Relations.Any(r => r.AllowValue);
            }
        }

        /// <summary>
        /// Inserts the address related master file.
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        private static void InsertAddressRelatedMasterFile(IUiMasterFile masterFile)
        {
            var addressMappings = ServiceLocator.Create<IUiRelatedMasterFile>();
            addressMappings.DisplayName = "ADD";
            addressMappings.MasterFileName = "ADD";
            addressMappings.Mandatory = true;
            addressMappings.AllowExampleValues = true;
            addressMappings.AllowRetrieve = true;
            addressMappings.ParentMasterFile = masterFile;
            addressMappings.Fields = CreateFieldDefinition(addressMappings).ToList();

            // First throws if either the address fields or the master file's fields lack a
            // RelatedIdOrMainIdField entry.
            var addressField = addressMappings.Fields.First(f => f.RelatedIdOrMainIdField);
            var masterFileField = masterFile.Fields.First(f => f.RelatedIdOrMainIdField);

            addressField.DisplayName = masterFileField.DisplayName;
            // For example, with an id field shown as "Account Number", the placeholder in the
            // address id description becomes "Account Number".
            addressField.Description = addressField.Description.Replace("<DISPLAY MAIN RELATION ID NAME>", masterFileField.DisplayName);

            // Index 0 places the address entry ahead of the relation entry inserted earlier in
            // LoadSharedRelatedMasterfiles.
            masterFile.RelatedMasterFiles.Insert(0, addressMappings);
        }

        /// <summary>
        /// Inserts the doc archive related master file.
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        private static void InsertDocArchiveRelatedMasterFile(IUiMasterFile masterFile)
        {
            // Uses the same pattern as the address entry, except that it is optional and is
            // appended after all other entries.
            var docArchiveMappings = ServiceLocator.Create<IUiRelatedMasterFile>();
            docArchiveMappings.DisplayName = "INS";
            docArchiveMappings.MasterFileName = "INS";
            docArchiveMappings.Mandatory = false;
            docArchiveMappings.AllowExampleValues = true;
            docArchiveMappings.AllowRetrieve = true;
            docArchiveMappings.ParentMasterFile = masterFile;
            docArchiveMappings.Fields = CreateFieldDefinition(docArchiveMappings).ToList();

            var docArchiveField = docArchiveMappings.Fields.First(f => f.RelatedIdOrMainIdField);
            var masterFileField2 = masterFile.Fields.First(f => f.RelatedIdOrMainIdField);

            docArchiveField.DisplayName = masterFileField2.DisplayName;
            docArchiveField.Description = docArchiveField.Description.Replace("<DISPLAY MAIN RELATION ID NAME>", masterFileField2.DisplayName);

            masterFile.RelatedMasterFiles.Add(docArchiveMappings);
        }

        /// <summary>
        /// Inserts the relation related master file.
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        /// <param name="enteredAttribute">The entered attribute.</param>
        private static void InsertRelationRelatedMasterFile(IUiMasterFile masterFile, AttributeStructure enteredAttribute)
        {
            var mapping = ServiceLocator.Create<IUiRelatedMasterFile>();
            mapping.DisplayName = "Relation";
            // For example, master file "PAY" gets the relation entry "PAYREL". It is mandatory
            // when any of the attribute's relations is mandatory.
            mapping.MasterFileName = masterFile.MasterFileName + "REL";
            mapping.Mandatory = enteredAttribute.Relations.Any(r => r.Mandatory);
            mapping.AllowExampleValues = true;
            mapping.AllowRetrieve = true;
            mapping.ParentMasterFile = masterFile;
            mapping.Fields = CreateFieldDefinition(mapping).ToList();

            // PERCENTAGE is only ever hidden here, never shown again, and only when no relation
            // allows a percentage.
            if (enteredAttribute.Relations.Any(x => x.AllowPercentage) == false)
            {
                var percentageField = mapping.Fields.SingleOrDefault(f => f.FieldName == "PERCENTAGE");
                if (percentageField != null)
                {
                    percentageField.Hidden = true;
                }
            }

            // HideShowFieldsInRelation below applies the same VALUE_WD condition again.
            if (enteredAttribute.Relations.Any(x => x.AllowValue) == false)
            {
                var valueField = mapping.Fields.SingleOrDefault(f => f.FieldName == "VALUE_WD");
                if (valueField != null)
                {
                    valueField.Hidden = true;
                }
            }

            // Also sets SD and ED visibility from HasDatesInRelations.
            HideShowFieldsInRelation(enteredAttribute, mapping);

            masterFile.RelatedMasterFiles.Insert(0, mapping);
        }
    }
}
