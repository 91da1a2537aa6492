/*
 * Fills a master file's RelatedMasterFiles list. Up to three built-in entries are added first, in
 * the order address, document archive and relation, each decided by the master file's flags and by
 * its attribute's definition in CalvarenContext. One more entry is then added for each
 * RelatedMasterFile child element of the master file's XML node. Every entry is given its table,
 * key columns and, where needed, a select query before GetFieldDefinitions is called for it. The
 * attribute definition is kept in the static WorkingAttribute, which
 * CreateRelationRelatedMasterFile reads, so that method relies on LoadRelatedMasterFiles having
 * set it for the same master file.
 */
using System.Linq;
using System.Xml;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Definition.Implementation
{
    internal sealed class DefinitionRelation : FieldDefinitionLoader
    {
        #region Private variables

        private static AttributeStructure WorkingAttribute { get; set; }

        #endregion

        #region Load related master files

        internal static void LoadRelatedMasterFiles(XmlNode masterFileNode, IMasterFile masterFile)
        {
            WorkingAttribute = CalvarenContext.AttributeDefinitions[masterFile.Attribute];

            // The Attribute master file gets an address entry when its attribute requires an
            // address, even if the ContainAddress flag is off.
            if (masterFile.ContainAddress || (masterFile.MasterFileName == "Attribute" && WorkingAttribute.MandatoryAddress))
            {
                var addressRelatedMasterFile = CreateAddressRelatedMasterFile(masterFile);
                masterFile.RelatedMasterFiles.Add(addressRelatedMasterFile);
            }
            if (masterFile.ContainDocArchive)
            {
                // A document archive entry needs the ContainDocArchive flag and also either the
                // TransactionDocumentArchive master file or an attribute with a document archive.
                if (masterFile.MasterFileName == "TransactionDocumentArchive" || WorkingAttribute.HasDocumentArchive)
                {
                    var docArchiveRelatedMasterFile = CreateDocArchiveRelatedMasterFile(masterFile);
                    masterFile.RelatedMasterFiles.Add(docArchiveRelatedMasterFile);
                }
            }
            // The relation entry is added only when the attribute has at least one relation and
            // the master file accepts relations.
            if (CollectionHelpers.ListHasItems(WorkingAttribute.Relations) && masterFile.MasterFileAcceptRelations())
            {
                var relationRelatedMasterFile = CreateRelationRelatedMasterFile(masterFile);
                masterFile.RelatedMasterFiles.Add(relationRelatedMasterFile);

            }

            var nodeList = masterFileNode.SelectNodes("RelatedMasterFile");
            // If SelectNodes returns null, no XML entries are added, but the built-in entries
            // already added stay in the list.
            if (nodeList == null) return;
            
            // This query is lazy, so each node is turned into a related master file only when the
            // loop below reaches it.
            var relatedMasterFiles =
                from XmlNode relatedMasterFileNode in nodeList
                select CreateRelatedMasterFile(masterFile, relatedMasterFileNode);

            foreach (var relatedMasterFile in relatedMasterFiles)
            {
                masterFile.RelatedMasterFiles.Add(relatedMasterFile);
            }
        }

        private static IRelatedMasterFile CreateRelatedMasterFile(IMasterFile masterFile, XmlNode relatedMasterFileNode)
        {
            var relatedMF = Factory.CreateObject<IRelatedMasterFile>();
            relatedMF.ParentMasterFile = masterFile;
            relatedMF.DisplayName = relatedMasterFileNode["DisplayName"]?.InnerText;
            relatedMF.MasterFileName = relatedMasterFileNode["Value"]?.InnerText;
            // If the Mandatory element is missing, the value is false; if it is present, its text
            // must parse as a boolean or bool.Parse throws FormatException. The other missing
            // elements leave their properties null.
            relatedMF.Mandatory = bool.Parse(relatedMasterFileNode["Mandatory"]?.InnerText ?? "false");            
            relatedMF.TableName = relatedMasterFileNode["TableName"]?.InnerText;
            relatedMF.DataSetTableName = relatedMasterFileNode["DataSetTableName"]?.InnerText;
            // Every KeyColumn element becomes one key column, in document order, so several
            // elements give a composite key.
            relatedMF.KeyColumns = SelectInnerTexts(relatedMasterFileNode.SelectNodes("KeyColumn"));
            relatedMF.SelectQuery = GetSelectQuery(relatedMasterFileNode);
            relatedMF.Fields = GetFieldDefinitions(relatedMF).ToList();

            return relatedMF;
        }

        private static IRelatedMasterFile CreateRelationRelatedMasterFile(IMasterFile masterFile)
        {
            var relatedMF = Factory.CreateObject<IRelatedMasterFile>();
            relatedMF.ParentMasterFile = masterFile;
            relatedMF.DisplayName = "Relation";
            // The name is taken from the parent; for example, the Account master file gets
            // "Account_Relation".
            relatedMF.MasterFileName = masterFile.MasterFileName + "_Relation";
            relatedMF.TableName = masterFile.RelationTableName;
            relatedMF.KeyColumns = masterFile.RelationKeyColumns;

            var relations = WorkingAttribute.Relations;
            // The entry is mandatory as soon as any one relation is mandatory.
            relatedMF.Mandatory = relations.Any(r => r.Mandatory);

            relatedMF.Fields = GetFieldDefinitions(relatedMF).ToList();

            return relatedMF;
        }

        private static IRelatedMasterFile CreateAddressRelatedMasterFile(IMasterFile masterFile)
        {
            var relatedMF = Factory.CreateObject<IRelatedMasterFile>();
            relatedMF.ParentMasterFile = masterFile;
            relatedMF.DisplayName = "Address";
            relatedMF.MasterFileName = "Address";

            relatedMF.TableName = "agladdress";
            relatedMF.KeyColumns = new[] { "dim_value" };
            // The address entry is mandatory only when the attribute's id appears in the constant
            // list of attribute ids that require an address.
            relatedMF.Mandatory = CalvarenConstants.AttributeIdsWithMandatoryAddress.Contains(AttributeHelper.GetAttributeId(masterFile.Attribute));
            
            if (masterFile.MasterFileName == "Attribute" || masterFile.MasterFileName == "Account")
            {
                // Handles an account that has two address rows.
                relatedMF.SelectQuery = "SELECT agladdress.* FROM (SELECT agladdress.*, d.period_from FROM agladdress INNER JOIN agldimvalue d ON d.client = agladdress.client AND d.dim_value = agladdress.dim_value AND d.attribute_id = agladdress.attribute_id) agladdress";
                // The inner join adds period_from from agldimvalue, and the subquery is aliased
                // back to agladdress. Adding period_from to the key keeps apart two address rows
                // that share one dim_value.
                relatedMF.KeyColumns = new[] { "dim_value", "period_from" };
            }
            

            relatedMF.Fields = GetFieldDefinitions(relatedMF).ToList();
            // The related entry's id field takes the parent's id field display name. First throws
            // if either field list has no field that passes IsRelatedIdOrMainIdField.
            relatedMF.Fields.First(x => x.IsRelatedIdOrMainIdField()).DisplayName = masterFile.Fields.First(x => x.IsRelatedIdOrMainIdField()).DisplayName;
            
            return relatedMF;
        }
        
        private static IRelatedMasterFile CreateDocArchiveRelatedMasterFile(IMasterFile masterFile)
        {
            var relatedMF = Factory.CreateObject<IRelatedMasterFile>();
            relatedMF.ParentMasterFile = masterFile;
            relatedMF.DisplayName = "DocumentArchive";
            relatedMF.MasterFileName = "DocumentArchive";

            relatedMF.TableName = "adsrevision";
            relatedMF.KeyColumns = new[] { "dim_value" };
            // The document archive entry is never mandatory, unlike the address and relation
            // entries, whose status comes from configuration.
            relatedMF.Mandatory = false;

            relatedMF.Fields = GetFieldDefinitions(relatedMF).ToList();
            relatedMF.Fields.First(x => x.IsRelatedIdOrMainIdField()).DisplayName = masterFile.Fields.First(x => x.IsRelatedIdOrMainIdField()).DisplayName;

            return relatedMF;
        }

        #endregion
    }
}
