/*
 * Builds the list of related master files shown under a UI master file. One path reads them from
 * RelatedMasterFile XML child nodes; the other removes any Address, DocumentArchive and own
 * _Relation entries and regenerates them from master-file and attribute flags. Each related file
 * gets its fields from UiFieldBuilder.LoadFields after its name, flags and parent are set on the
 * object passed in. Relation entries then have their date, Value1 and Percentage fields shown or
 * hidden from the attribute definition that CalvarenContext holds under the master's Attribute
 * key.
 */
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using System.Linq;
using System.Xml;

namespace CALVAREN.Definition.Implementation
{
	internal sealed class UiDefinitionRelation : UiFieldBuilder
	{
		public static void LoadRelatedMasterFiles(XmlNode masterFile, IUiMasterFile mfItem) //#7d0b4b טוען את הקובצי התייחסויות מחוץ לקובץ הראשי
		{
			// The relative XPath matches only direct children named RelatedMasterFile, so deeper
			// nodes are ignored.
			XmlNodeList relatedNodes = masterFile.SelectNodes("RelatedMasterFile");
			if (relatedNodes == null)
			{
				return;
			}
			foreach (var item in relatedNodes)
			{
				IUiRelatedMasterFile uiRelatedMasterFile = Factory.CreateObject<IUiRelatedMasterFile>();
				XmlNode relatedNode = (XmlNode)item;
				// Missing DisplayName or Value elements leave the names null. Missing Mandatory
				// defaults to false and missing AllowRetrieve to true. bool.Parse throws on any
				// text other than true or false, ignoring case and surrounding whitespace.
				uiRelatedMasterFile.DisplayName = ((relatedNode["DisplayName"] != null) ? relatedNode["DisplayName"].InnerText : null);
				uiRelatedMasterFile.MasterFileName = (((XmlElement)relatedNode["Value"]) != null ? ((XmlElement)relatedNode["Value"]).InnerText : null);
				uiRelatedMasterFile.Mandatory = bool.Parse(((XmlElement)relatedNode["Mandatory"])?.InnerText ?? "false");
				uiRelatedMasterFile.AllowRetrieve = bool.Parse(((XmlElement)relatedNode["AllowRetrieve"])?.InnerText ?? "true");
				uiRelatedMasterFile.AllowExampleValues = true;
				uiRelatedMasterFile.ParentMasterFile = mfItem;
				if (((XmlElement)relatedNode["AllowExampleValues"]) != null)
				{
					uiRelatedMasterFile.AllowExampleValues = bool.Parse(((XmlElement)relatedNode["AllowExampleValues"]).InnerText);
				}
				// Runs only after name, flags and parent are assigned, because LoadFields receives
				// this same object.
				uiRelatedMasterFile.Fields = UiFieldBuilder.LoadFields(uiRelatedMasterFile).ToList();
				// This is a substring test, so any name containing _Relation, such as
				// Customer_Relation, gets the relation field visibility rules.
				if (uiRelatedMasterFile.MasterFileName != null && uiRelatedMasterFile.MasterFileName.Contains("_Relation"))
				{
					HideShowFieldsInRelation(CalvarenContext.AttributeDefinitions[mfItem.Attribute], uiRelatedMasterFile);
				}
				mfItem.RelatedMasterFiles.Add(uiRelatedMasterFile);
			}
		}

		public static void LoadSharedRelatedMasterfiles(IUiMasterFile uiMasterFile, IMasterFile masterFile) //#7d0b4b סינון תת קובץ פרטים #8d9038
		{
			// These removals let the method run again without duplicates. Entries it may
			// regenerate are dropped first and added back only if the flags below still call for
			// them.
			uiMasterFile.RelatedMasterFiles.RemoveAll((IUiRelatedMasterFile r) => r.MasterFileName == "Address");
			uiMasterFile.RelatedMasterFiles.RemoveAll((IUiRelatedMasterFile r) => r.MasterFileName == "DocumentArchive");
			uiMasterFile.RelatedMasterFiles.RemoveAll((IUiRelatedMasterFile r) => r.MasterFileName == uiMasterFile.MasterFileName + "_Relation");
			uiMasterFile.FlexiGroups.Clear();
			AttributeStructure attribute = CalvarenContext.AttributeDefinitions[uiMasterFile.Attribute];
			if (CollectionHelpers.ListHasItems(attribute.Relations) && masterFile.MasterFileAcceptRelations())
			{
				// A related file named for another master, such as Other_Relation, survives the
				// removal above. It also blocks this insertion, because the test is a substring
				// match.
				if (!uiMasterFile.RelatedMasterFiles.Any((IUiRelatedMasterFile r) => r.MasterFileName.Contains("_Relation")))
				{
					InsertRelationRelatedMasterFile(uiMasterFile, attribute);
				}
			}
			// Address is inserted at index 0 after the relation entry. When both are added, the
			// order becomes Address, then Relation, then the rest.
			if (masterFile.ContainAddress || ((masterFile.MasterFileName == "Attribute") && attribute.MandatoryAddress))
			{
				InsertAddressRelatedMasterFile(uiMasterFile);
			}
			if (masterFile.ContainDocArchive)
			{
				// Both flags are needed. ContainDocArchive alone adds nothing unless this is
				// TransactionDocumentArchive or the attribute has a document archive.
				if (masterFile.MasterFileName == "TransactionDocumentArchive" || attribute.HasDocumentArchive)
				{
					InsertDocArchiveRelatedMasterFile(uiMasterFile);
				}
			}
		}

		private static void HideShowFieldsInRelation(AttributeStructure enteredAttribute, IUiRelatedMasterFile relatedMfItem)
		{
			// SingleOrDefault throws if two fields share the name. A missing field is simply
			// skipped.
			IUiField uiField = relatedMfItem.Fields.SingleOrDefault((IUiField f) => f.FieldName == "DateFrom");
			if (uiField != null)
			{
				// Hidden is set both ways, so fields hidden earlier become visible again when the
				// attribute has dates in relations.
				uiField.Hidden = !enteredAttribute.HasDatesInRelations;
			}
			uiField = relatedMfItem.Fields.SingleOrDefault((IUiField f) => f.FieldName == "DateTo");
			if (uiField != null)
			{
				uiField.Hidden = !enteredAttribute.HasDatesInRelations;
			}
			uiField = relatedMfItem.Fields.SingleOrDefault((IUiField f) => f.FieldName == "Value1");
			if (uiField != null)
			{
				// Value1 stays visible if at least one relation allows a value.
				uiField.Hidden = !enteredAttribute.Relations.Any((RelationStructure r) => r.AllowValue);
			}
		}

		private static void InsertAddressRelatedMasterFile(IUiMasterFile masterFile) //#5d6332 עטיפה #7d0b4b מיקמנו בתחילת המערך  #3e176f - pcVVintAddr.doConstructAddress
		{
			IUiRelatedMasterFile uiRelatedMasterfile = Factory.CreateObject<IUiRelatedMasterFile>();
			uiRelatedMasterfile.DisplayName = "Address";
			uiRelatedMasterfile.MasterFileName = "Address";
			uiRelatedMasterfile.Mandatory = true;
			uiRelatedMasterfile.AllowExampleValues = true;
			uiRelatedMasterfile.AllowRetrieve = true;
			uiRelatedMasterfile.ParentMasterFile = masterFile;
			uiRelatedMasterfile.Fields = UiFieldBuilder.LoadFields(uiRelatedMasterfile).ToList();
			// First throws unless both this file and its parent have an id field. The parent's
			// label is copied in. For example, a description "Id of @" with parent label
			// "Customer" becomes "Id of Customer".
			IUiField uiField = uiRelatedMasterfile.Fields.First((IUiField f) => f.RelatedIdOrMainIdField);
			IUiField uiField2 = masterFile.Fields.First((IUiField f) => f.RelatedIdOrMainIdField);
			uiField.DisplayName = uiField2.DisplayName;
			uiField.Description = uiField.Description.Replace("@", uiField2.DisplayName);
			masterFile.RelatedMasterFiles.Insert(0, uiRelatedMasterfile);
		}

		private static void InsertDocArchiveRelatedMasterFile(IUiMasterFile masterFile)
		{
			IUiRelatedMasterFile uiRelatedMasterfile = Factory.CreateObject<IUiRelatedMasterFile>();
			uiRelatedMasterfile.DisplayName = "DocumentArchive";
			uiRelatedMasterfile.MasterFileName = "DocumentArchive";
			uiRelatedMasterfile.Mandatory = false;
			uiRelatedMasterfile.AllowExampleValues = true;
			uiRelatedMasterfile.AllowRetrieve = true;
			uiRelatedMasterfile.ParentMasterFile = masterFile;
			uiRelatedMasterfile.Fields = UiFieldBuilder.LoadFields(uiRelatedMasterfile).ToList();
			IUiField uiField = uiRelatedMasterfile.Fields.First((IUiField f) => f.RelatedIdOrMainIdField);
			IUiField uiField2 = masterFile.Fields.First((IUiField f) => f.RelatedIdOrMainIdField);
			uiField.DisplayName = uiField2.DisplayName;
			uiField.Description = uiField.Description.Replace("@", uiField2.DisplayName);
			// Unlike Address and Relation, the archive is appended at the end of the list.
			masterFile.RelatedMasterFiles.Add(uiRelatedMasterfile);
		}

		private static void InsertRelationRelatedMasterFile(IUiMasterFile masterFile, AttributeStructure enteredAttribute) //#eefc5e
		{
			IUiRelatedMasterFile uiRelatedMasterfile = Factory.CreateObject<IUiRelatedMasterFile>();
			uiRelatedMasterfile.DisplayName = "Relation";
			uiRelatedMasterfile.MasterFileName = masterFile.MasterFileName + "_Relation";
			// The relation file is mandatory if any single relation is mandatory.
			uiRelatedMasterfile.Mandatory = enteredAttribute.Relations.Any((RelationStructure r) => r.Mandatory);
			uiRelatedMasterfile.AllowExampleValues = true;
			uiRelatedMasterfile.AllowRetrieve = true;
			uiRelatedMasterfile.ParentMasterFile = masterFile;
			uiRelatedMasterfile.Fields = UiFieldBuilder.LoadFields(uiRelatedMasterfile).ToList();
			if (!enteredAttribute.Relations.Any((RelationStructure x) => x.AllowPercentage))
			{
				IUiField uiField = uiRelatedMasterfile.Fields.SingleOrDefault((IUiField f) => f.FieldName == "Percentage");
				if (uiField != null)
				{
					uiField.Hidden = true;
				}
			}
			// Value1 is set again by HideShowFieldsInRelation below, which also unhides it when
			// allowed. Only the date fields and Percentage depend on this method alone.
			if (!enteredAttribute.Relations.Any((RelationStructure x) => x.AllowValue))
			{
				IUiField uiField2 = uiRelatedMasterfile.Fields.SingleOrDefault((IUiField f) => f.FieldName == "Value1");
				if (uiField2 != null)
				{
					uiField2.Hidden = true;
				}
			}
			HideShowFieldsInRelation(enteredAttribute, uiRelatedMasterfile);
			masterFile.RelatedMasterFiles.Insert(0, uiRelatedMasterfile);
		}
	}
}
