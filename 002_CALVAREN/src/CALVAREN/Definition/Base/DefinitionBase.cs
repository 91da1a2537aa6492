/*
 * Builds the field definitions of a master file from an XML template. A custom template stored in
 * the database is preferred, and the internal resource template is used when no custom template
 * exists or when reading it throws. Each Field node becomes an IField with its flags, limits, type
 * and restriction. For the "Attribute" master file, the list is then adjusted to the named
 * attribute's definition. Restrictions are built by RestrictionHandler, chosen by the restriction
 * node's source attribute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Handlers;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.Restriction;

namespace CALVAREN.Definition.Base
{
    internal abstract class DefinitionBase : HandlerBase
    {
        protected static IEnumerable<IField> GetFieldsInfo(IMasterFileBase masterFile)
        {
            XmlDocument xmlDocument;

            try
            {
                // GetCustomXmlDocument returns null when there is no template row or the loaded
                // document is empty, so the internal template is used then.
                xmlDocument = GetCustomXmlDocument(masterFile.MasterFileName) ?? GetInternalXmlDocument(masterFile.MasterFileName);

                return GetFieldsInfo(masterFile, xmlDocument);
            }
            catch (Exception exception)
            {
                // Any exception while loading the custom template or parsing its fields leads to a
                // second attempt with the internal template. An exception from that attempt is not
                // caught here.
                var internalXmlDocument = GetInternalXmlDocument(masterFile.MasterFileName);

                return GetFieldsInfo(masterFile, internalXmlDocument);
            }
        }

        /// <summary>
        /// Returns each node's inner text in list order, or an empty list for an empty node list.
        /// </summary>
        protected static IEnumerable<string> GetKeyColumns(XmlNodeList keyColumns)
            => keyColumns.Cast<XmlNode>().Select(xmlNode => xmlNode.InnerText).ToList();

        /// <summary>
        /// Skilar gagnagrunns fyrirspurn ef hún er til staðar í xml skjali, fyrir þann gagnagrunn sem er í notkun.
        /// </summary>
        /// <param name="xmlDocument">XML skjal sem inniheldur gagnagrunns fyrirspurn</param>
        /// <returns><code>null</code> ef ekkert SelectQuery finnst.</returns>
        protected static string GetSelectQuery(XmlNode xmlDocument)
        {
            // The indexer finds the first child element named SelectQuery; without one, no
            // provider lookup is done.
            if (xmlDocument["SelectQuery"] == null)
            {
                return null;
            }

            // Picks the child element named after the active provider, so a template missing that
            // provider's element, or any other provider, gives null.
            switch (CalvarenContext.DataBaseProvider)
            {
                case DbProvider.MsSqlServer:
                    return xmlDocument["SelectQuery"]?.SelectSingleNode("MsSql")?.InnerText;
                case DbProvider.Oracle:
                    return xmlDocument["SelectQuery"]?.SelectSingleNode("Oracle")?.InnerText;
                default:
                    return null;
            }
        }

        private static IEnumerable<IField> GetFieldsInfo(IMasterFileBase masterFileBase, XmlDocument xmlDocument)
        {
            var fieldList = xmlDocument
                .GetElementsByTagName("Field")
                .Cast<XmlNode>()
                .Select(xmlNode => ReadXmlForField(masterFileBase, xmlNode))
                .ToList();

            // Only the "Attribute" master file is adjusted; every other master file gets the
            // fields exactly as parsed.
            switch (masterFileBase.MasterFileName)
            {
                case "Attribute":
                    // The cast requires an "Attribute" master file to implement IMasterFile. An
                    // empty attribute name leaves the list untouched.
                    var name = ((IMasterFile)masterFileBase).Attribute;

                    if (!string.IsNullOrEmpty(name))
                    {
                        var currentAttribute = CalvarenContext.AttributeDefinitions[name];
                        CheckForDirectRelatedAttribute(fieldList, currentAttribute);
                        RemovePeriod(fieldList, currentAttribute);
                    }

                    break;
            }

            return fieldList;
        }

        /// <summary>
        /// Fjarlægir alla reiti sem heita period úr xml fyrir attributes sem hafa ekki period.
        /// </summary>
        /// <param name="fieldList"></param>
        /// <param name="attributeRecord"></param>
        private static void RemovePeriod(IList<IField> fieldList, AttributeStructure attributeRecord)
        {
            if (attributeRecord.PeriodSet)
            {
                return;
            }

            // Matching is a case-sensitive substring test, so names such as "PeriodTo" are removed
            // too. For [A, Period, PeriodTo, B], removing index 1 shifts PeriodTo into slot 1, and
            // index-- makes the loop check that slot again, leaving [A, B].
            for (var index = 0; index < fieldList.Count; index++)
            {
                if (fieldList[index].FieldName.Contains("Period"))
                {
                    fieldList.RemoveAt(index);
                    index--;
                }
            }
        }

        private static void CheckForDirectRelatedAttribute(IList<IField> fieldsList, AttributeStructure attribute)
        {
            if (string.IsNullOrEmpty(attribute.DirectRelatedAttribute))
            {
                return;
            }

            // Single throws unless exactly one field is named RelValue, so a direct related
            // attribute needs that field in the template.
            var attributeField = fieldsList.Single(field => field.FieldName == "RelValue");
            // RelValue becomes mandatory on insertion only and is restricted to values of the
            // related attribute, identified by its id.
            attributeField.Mandatory = Mandatory.InsertionOnly;
            var restriction = Factory.CreateObject<IAttributeRestriction>();
            restriction.AttributeId = AttributeHelper.GetAttributeId(attribute.DirectRelatedAttribute);
            attributeField.Restriction = restriction;
        }

        /// <summary>
        /// Les inn úr xml field hnútanum, endurvarpar í hlut <seealso cref="IField"/>.
        /// </summary>
        /// <param name="masterFile">Kvikmiði sem reiturinn tilheyrir.</param>
        /// <param name="xmlNode">Lestrarhnútur xml skráarinnar.</param>
        /// <returns></returns>
        private static IField ReadXmlForField(IMasterFileBase masterFile, XmlNode xmlNode)
        {
            var field = Factory.CreateObject<IField>();

            var keyField = xmlNode.SelectSingleNode("KeyField");

            field.OwnerMasterFile = masterFile;
            // Missing elements give AcceptDefault true and DisplayAllDecimals false. bool.Parse
            // throws on any text other than true or false, ignoring case.
            field.AcceptDefault = bool.Parse(xmlNode["AcceptDefault"]?.InnerText ?? "true");
            field.DisplayAllDecimals = bool.Parse(xmlNode["DisplayAllDecimals"]?.InnerText ?? "false");
            field.DisplayName = GetFieldDisplayName(xmlNode);
            field.FieldName = xmlNode["Name"]?.InnerText;
            field.DefaultValue = xmlNode["DefaultValue"]?.InnerText;
            field.DatabaseName = xmlNode["DBName"]?.InnerText;
            field.AutoNumberingKeyField = bool.Parse(xmlNode["AutonumberingKeyField"]?.InnerText ?? "false");

            if (xmlNode["Mandatory"] != null)
            {
                // Mandatory is only set when the element exists, so otherwise the factory's
                // default stays.
                field.Mandatory = xmlNode["Mandatory"].InnerText.ToEnum<Mandatory>();
            }

            // The Type text names a System type, e.g. "Int32" gives System.Int32. A missing or
            // unknown name makes the type lookup return null.
            field.FieldType = Type.GetType("System." + xmlNode["Type"]?.InnerText);

            // A missing KeyField element means the field is not a key.
            field.KeyField = keyField != null && bool.Parse(keyField.InnerText);

            // Max, Min and Length are set only when their element exists; int.Parse throws on text
            // that is not an integer.
            if (xmlNode["Max"] != null)
            {
                field.Max = int.Parse(xmlNode["Max"].InnerText);
            }

            if (xmlNode["Min"] != null)
            {
                field.Min = int.Parse(xmlNode["Min"].InnerText);
            }

            if (xmlNode["Length"] != null)
            {
                field.Length = int.Parse(xmlNode["Length"].InnerText);
            }

            var restrictionNode = xmlNode["Restriction"];
            if (restrictionNode != null)
            {
                HandleRestrictionForField(restrictionNode, field);
            }

            // A bool field always ends with the boolean restriction, replacing any restriction
            // built from its Restriction node.
            if (field.FieldType == typeof(bool))
            {
                field.Restriction = RestrictionHandler.CreateBooleanRestriction();
            }

            return field;
        }

        /// <summary>
        /// Býr til skilyrði fyrir reitinn út frá source eigindi skilyrðis hnútsins.
        /// </summary>
        /// <param name="xmlRestrictionNode"></param>
        /// <param name="field"></param>
        private static void HandleRestrictionForField(XmlElement xmlRestrictionNode, IField field)
        {
            // The Restriction element must carry a source attribute. A source value not listed
            // below creates no restriction, but the insert steps after the switch still run.
            var restrictionChild = xmlRestrictionNode.Attributes["source"].Value;

            switch (restrictionChild)
            {
                case "attribute":
                    RestrictionHandler.CreateAttributeRestriction(xmlRestrictionNode, field);
                    break;
                case "dataList":
                    RestrictionHandler.CreateDataListRestriction(xmlRestrictionNode, field);
                    break;
                case "fixed":
                    RestrictionHandler.CreateFixedRestriction(xmlRestrictionNode, field);
                    break;
                case "parameter":
                    RestrictionHandler.CreateParameterRestriction(xmlRestrictionNode, field);
                    break;
                case "rawQuery":
                    RestrictionHandler.CreateRawQueryRestriction(xmlRestrictionNode, field);
                    break;
                case "field":
                    RestrictionHandler.CreateFieldRestriction(xmlRestrictionNode, field);
                    break;
                case "query":
                    RestrictionHandler.CreateQueryRestriction(xmlRestrictionNode, field);
                    break;
                case "relation":
                    RestrictionHandler.CreateRelationRestriction(xmlRestrictionNode, field);
                    break;
                case "value":
                    RestrictionHandler.CreateSystemValueRestriction(xmlRestrictionNode, field);
                    break;
            }

            // These four steps run after the source-specific restriction is created, for every
            // source value, and each reads the same restriction node.
            RestrictionHandler.InsertAdditionalValuesToRestriction(xmlRestrictionNode, field);
            RestrictionHandler.InsertEmptyValueToRestriction(xmlRestrictionNode, field);
            RestrictionHandler.InsertAcceptedFieldValueToRestriction(xmlRestrictionNode, field);
            RestrictionHandler.InsertAcceptEverythingToRestriction(xmlRestrictionNode, field);
        }
    }
}
