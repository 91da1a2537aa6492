/*
 * Builds the field definitions of a master file from an XML template: each Field element becomes
 * an IField whose type, limits, flags and restriction are read from its child elements. The
 * deployment template is tried first. The embedded copy is used when the deployment template is
 * missing, or when loading or building throws. For the Attribute master file the list is then
 * adjusted from the named attribute definition: RelValue is restricted and period fields are
 * dropped. GetSelectQuery separately picks the provider-specific select statement from a field
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.Restriction;

internal abstract class FieldDefinitionLoader: ReportResources
{
    /// <summary>
    /// Get fieldDefinitions from either deployment or core CALVAREN
    /// </summary>
    /// <param name="masterFile">Masterfile</param>
    /// <returns>Returns fields</returns>
    protected static IEnumerable<IField> GetFieldDefinitions(IMasterFileBase masterFile)
    {
        // The null-coalescing covers a template that LoadTemplate returns as null. The catch
        // covers any exception thrown while loading or while building the fields, and then
        // rebuilds everything from the embedded template.
        try
        {
            var xmlDocument = LoadTemplate(masterFile.MasterFileName)
                              ?? LoadEmbeddedTemplate(masterFile.MasterFileName);
            
            return GetFieldDefinitions(masterFile, xmlDocument);
        }
        catch (Exception)
        {
            // Sometimes techdefinitions is not regenerated so we need to fallback to core CALVAREN
            var fallbackDocument= LoadEmbeddedTemplate(masterFile.MasterFileName);
            return GetFieldDefinitions(masterFile, fallbackDocument);
        }
    }

    /// <summary>
    /// Select the inner text of each node
    /// </summary>
    /// <param name="xmlNodes">Nodes to convert</param>
    /// <returns>Returns the inner texts</returns>
    protected static IEnumerable<string> SelectInnerTexts(XmlNodeList xmlNodes)
	{
		// ToList reads all the texts at once rather than deferring enumeration of the live
		// XmlNodeList.
		return xmlNodes.Cast<XmlNode>().Select(n => n.InnerText).ToList();
	}

    /// <summary>
    /// Returns the inner text of the MsSql or Oracle child of SelectQuery, chosen by the current
    /// database provider. It returns null when SelectQuery or that child is absent, or for any
    /// other provider.
    /// </summary>
    protected static string GetSelectQuery(XmlNode fieldCollection)
    {
        if (fieldCollection["SelectQuery"] != null)
        {
            switch (CalvarenContext.DataBaseProvider)
            {
                case DbProvider.MsSqlServer:
                    var selectQueryNode = fieldCollection["SelectQuery"] as XmlElement;

                    if (selectQueryNode == null) { return null; }

                    var mssqlQuery = selectQueryNode
                        .SelectSingleNode("MsSql");

                    return mssqlQuery != null ? mssqlQuery.InnerText : null;

                case DbProvider.Oracle:
                    return fieldCollection["SelectQuery"]?.SelectSingleNode("Oracle")?.InnerText;
            }
        }

        return null;
    }

    private static IEnumerable<IField> GetFieldDefinitions(IMasterFileBase masterFile, XmlDocument xmlDocument)
    {
        var structure = new
        {
            masterFile,
        };

        // GetElementsByTagName finds Field elements at any depth, in document order. ToList gives
        // a mutable List that the two adjusters below change in place.
        var fields = xmlDocument.GetElementsByTagName("Field").Cast<XmlNode>().Select(fieldCollection =>
            GetFieldDefinition(structure.masterFile, fieldCollection)).ToList();

        // Only the Attribute master file is adjusted. It is cast to IMasterFile to read its
        // Attribute name, and nothing changes when that name is null or empty.
        if (structure.masterFile.MasterFileName == "Attribute")
        {
            var attributeName = ((IMasterFile)structure.masterFile).Attribute;
            if (!String.IsNullOrEmpty(attributeName))
            {
                var attribute = CalvarenContext.AttributeDefinitions[attributeName];

                AddAttributeIdOnRelValue(fields, attribute);
                RemovePeriodField(fields, attribute);
            }
        }

        return fields;
    }

    private static void RemovePeriodField(List<IField> fields, CALVAREN.Common.Context.Structure.AttributeStructure attribute)
    {
        // Fields are removed only when the attribute has no period set. The loop runs backwards so
        // RemoveAt does not shift items not yet visited. The match is a case-sensitive substring,
        // so a name like "FromPeriod" is removed too.
        if (!attribute.PeriodSet)
        {
            for (var i = fields.Count - 1; i >= 0; i--)
            {
                if (fields[i].FieldName.Contains("Period"))
                {
                    fields.RemoveAt(i);
                }
            }
        }
    }

    private static void AddAttributeIdOnRelValue(IList<IField> fields, CALVAREN.Common.Context.Structure.AttributeStructure attribute)
    {
        if (!string.IsNullOrEmpty(attribute.DirectRelatedAttribute))
        {
            // Single requires exactly one field named RelValue and throws when there is none or
            // more than one. Its template restriction is replaced by one pointing to the directly
            // related attribute's id.
            var relValue = fields.Single(f => f.FieldName == "RelValue");
            relValue.Mandatory = Mandatory.InsertionOnly;
            var restriction = Factory.CreateObject<IAttributeRestriction>();
            restriction.AttributeId = AttributeHelper.GetAttributeId(attribute.DirectRelatedAttribute);
            relValue.Restriction = restriction;
        }
    }

    private static IField GetFieldDefinition(IMasterFileBase masterFile, XmlNode fieldCollection)
    {
        var keyNode = fieldCollection.SelectSingleNode("KeyField");

        var fieldDefinition = Factory.CreateObject<IField>();
            fieldDefinition.OwnerMasterFile = masterFile;
            // Absent elements fall back to defaults: AcceptDefault is true, and DisplayAllDecimals
            // and AutoNumberingKeyField are false. Present text goes through bool.Parse, which
            // throws for anything but true or false.
            fieldDefinition.AcceptDefault = bool.Parse(fieldCollection["AcceptDefault"]?.InnerText ?? "true");
            fieldDefinition.DisplayAllDecimals = bool.Parse(fieldCollection["DisplayAllDecimals"]?.InnerText ?? "false");
            fieldDefinition.DisplayName = GetDisplayName(fieldCollection);
            fieldDefinition.FieldName = fieldCollection["Name"]?.InnerText;
            fieldDefinition.DefaultValue = fieldCollection["DefaultValue"]?.InnerText;
            fieldDefinition.DatabaseName = fieldCollection["DBName"]?.InnerText;
            fieldDefinition.AutoNumberingKeyField = bool.Parse(fieldCollection["AutonumberingKeyField"]?.InnerText ?? "false");

        if (fieldCollection["Mandatory"] != null)
        {
            fieldDefinition.Mandatory = fieldCollection["Mandatory"].InnerText.ToEnum<Mandatory>();
        }

        // The type name gets the System namespace as a prefix, so "Int32" gives System.Int32 and
        // "Boolean" gives bool. An unknown name leaves FieldType null.
        fieldDefinition.FieldType = Type.GetType("System." + fieldCollection["Type"]?.InnerText);
        fieldDefinition.KeyField = keyNode != null && bool.Parse(keyNode.InnerText);

        // Max, Min and Length are set only when present, and int.Parse throws on non-integer text.
        if (fieldCollection["Max"] != null)
        {
            fieldDefinition.Max = int.Parse(fieldCollection["Max"].InnerText);
        }

        if (fieldCollection["Min"] != null)
        {
            fieldDefinition.Min = int.Parse(fieldCollection["Min"].InnerText);
        }

        if (fieldCollection["Length"] != null)
        {
            fieldDefinition.Length = int.Parse(fieldCollection["Length"].InnerText);
        }

        var restrictionNode = fieldCollection["Restriction"];

        if (restrictionNode != null)
        {
            FetchRestrictionOnSource(restrictionNode, fieldDefinition);
        }

        // This runs after any template restriction is loaded, so a bool field always ends with the
        // true/false restriction, overriding the one from XML.
        if (fieldDefinition.FieldType == typeof(bool))
        {
            // Mandatory any and not mandatory any must be handled different
            // Set dummy restriction to make it possible to get generated any-value
            fieldDefinition.Restriction = FieldRestrictionLoader.CreateTrueFalseRestriction();
        }

        return fieldDefinition;
    }

    private static void FetchRestrictionOnSource(XmlElement restrictionNode, IField field)
    {
        // The source attribute selects one loader, and an unrecognised source loads no primary
        // restriction.
        var restrictionSource = restrictionNode.Attributes["source"].Value;

        if (restrictionSource != null)
        {
            switch (restrictionSource)
            {
                case "attribute":
                    FieldRestrictionLoader.LoadAttributeRestriction(restrictionNode, field);
                    break;

                case "dataList":
                    FieldRestrictionLoader.LoadDataListRestriction(restrictionNode, field);
                    break;

                case "field":
                    FieldRestrictionLoader.LoadFieldRestriction(restrictionNode, field);
                    break;

                case "fixed":
                    FieldRestrictionLoader.LoadFixedRestriction(restrictionNode, field);
                    break;

                case "parameter":
                    FieldRestrictionLoader.LoadParameterRestriction(restrictionNode, field);
                    break;

                case "query":
                    FieldRestrictionLoader.LoadQueryRestriction(restrictionNode, field);
                    break;

                case "rawQuery":
                    FieldRestrictionLoader.LoadRawQueryRestriction(restrictionNode, field);
                    break;

                case "relation":
                    FieldRestrictionLoader.LoadRelationRestriction(restrictionNode, field);
                    break;
                case "value":
                    FieldRestrictionLoader.LoadSystemValueRestriction(restrictionNode, field);
                    break;
            }
        }

        // These four loaders run for every source, including unrecognised ones, after the primary
        // restriction is set.
        FieldRestrictionLoader.LoadAdditionalValues(restrictionNode, field);
        FieldRestrictionLoader.LoadAcceptEmpty(restrictionNode, field);
        FieldRestrictionLoader.LoadAcceptFields(restrictionNode, field);
        FieldRestrictionLoader.LoadAcceptEverything(restrictionNode, field);
    }
}
