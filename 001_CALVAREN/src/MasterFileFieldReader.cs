/*
 * Builds the field definitions of a master file from its XML definition. The XML comes from the
 * database or, failing that, from a file, and each field element becomes an IField resolved from
 * the service locator and filled from its child elements. A restriction element is handed to
 * FieldFactory according to its type. For the attribute master file, the list is then fitted to
 * the named attribute: its value field is restricted to the directly related attribute, and
 * validity fields are dropped when the attribute has no period set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.Restriction;

/// <summary>
///   The Class MasterFileFieldReader provides the methods to manage the MasterFile  Xml definitions
/// </summary>
internal abstract class MasterFileFieldReader : DefinitionXmlProvider
{
  #region Master File Base methods

  /// <summary>
  ///   Returns the List of Fields with data from the masterfile definition xml
  /// </summary>
  /// <param name="pDefinition">Current MasterFile (short) definition</param>
  /// <returns>Complete List of fields as defined for the current MasterFile</returns>
  /// <exception cref="Exception">Occurs when an error occurs in the database, or when the MasterFile Definition Xml is invalid</exception>
  protected static IEnumerable<IField> ReadFields(IMasterFileBase pDefinition)
  {
    // The database copy wins when it exists, and a null result falls back to the file; any
    // exception, whether from the database, the file or the parsing, leads to one more attempt
    // with only the file, whose own exception then reaches the caller.
    try
    {
      var xmlDocument = GetMasterFileXmlFromDatabase(pDefinition.MasterFileName) ?? GetMasterFileXmlFromFile(pDefinition.MasterFileName);
      return GetFieldsFromXml(pDefinition, xmlDocument);
    }
    catch (Exception)
    {
      var xmlDocument = GetMasterFileXmlFromFile(pDefinition.MasterFileName);
      return GetFieldsFromXml(pDefinition, xmlDocument);
    }
  }

  /// <summary>
  /// Converts the provided XmlNodeList to a string List
  /// </summary>
  /// <param name="nodeList">The XmlNodeList to convert</param>
  /// <returns>IEnumerable string List with all the XmlNode InnerText's.</returns>
  protected static IEnumerable<string> SelectNodeTexts(XmlNodeList nodeList)
  {
    return nodeList.Cast<XmlNode>().Select(n => n.InnerText).ToList();
  }

  /// <summary>
  /// Retrieves the text of a given xml node.
  /// </summary>
  /// <param name="pXmlItem">The xml item to retrieve the text from.</param>
  /// <returns>Inner text.</returns>
  protected static string ReadFieldText(XmlNode pXmlItem)
  {
    if (pXmlItem["description"] == null)
      return null;

    // Only Dutch and English are handled; for any other default language, or for a description
    // without the matching child, the result is null.
    switch (AttributeRegistry.DefaultLanguage)
    {
      case DatabaseProvider.NL:
        return pXmlItem["description"]?.SelectSingleNode("dutch")?.InnerText;

      case DatabaseProvider.EN:
        return pXmlItem["description"]?.SelectSingleNode("english")?.InnerText;
    }
    return null;
  }

  private static IEnumerable<IField> GetFieldsFromXml(IMasterFileBase pMasterFile, XmlDocument pXmlDocument)
  {
    var fields = pXmlDocument.GetElementsByTagName("field")
                                .Cast<XmlNode>()
                                .Select(i => LoadField(pMasterFile, i))
                                .ToList();

    // Only the attribute master file is tailored, and only when its definition names an attribute;
    // the cast assumes that definition is an IMasterFile.
    if (pMasterFile.MasterFileName == AttributeMasterFile.AttributeFileMasterName)
    {
      var attribute = ((IMasterFile)pMasterFile).Attribute;

      if (!string.IsNullOrEmpty(attribute))
      {
        var attr = AttributeRegistry.Attributes[attribute];
        SetDirectAttributeProperties(fields, attr);
        SetPeriodFields(fields, attr);
      }
    }
    return fields;
  }

  private static void SetPeriodFields(List<IField> pFields, AttributeStructure pAttribute)
  {
    if (!pAttribute.PeriodSet)
    {
      // RemoveAt followed by i-- keeps the index on the element that slid into the removed slot,
      // so adjacent matches are all dropped: with A, ValidFrom, ValidTo, B, removing at 1 twice
      // leaves A, B. The match is a case-sensitive substring test.
      for (var i = 0; i < pFields.Count; i++)
      {
        if (!pFields[i].FieldName.Contains("Valid")) continue;
        pFields.RemoveAt(i--);
      }
    }
  }

  private static void SetDirectAttributeProperties(IList<IField> pFields, AttributeStructure pAttribute)
  {
    if (!string.IsNullOrEmpty(pAttribute.DirectRelatedAttribute))
    {
      // Single throws unless exactly one field is named AttributeValue.
      var attribute = pFields.Single(o => o.FieldName == "AttributeValue");
      attribute.Mandatory = MandatoryMode.InsertionOnly;
      IAttributeRestriction restriction = ServiceLocator.Resolve<IAttributeRestriction>();
      restriction.AttributeId = AttributeHelper.GetAttributeId(pAttribute.DirectRelatedAttribute);
      attribute.Restriction = restriction;
    }
  }

  private static IField LoadField(IMasterFileBase pMasterFile, XmlNode pXmlItem)
  {
    var xmlKeyItem = pXmlItem.SelectSingleNode("keyfield");

    IField field = ServiceLocator.Resolve<IField>();

    field.OwnerMasterFile = pMasterFile;
    // Missing elements fall back to false for acceptdefault and to true for display_all_decimals
    // and autonumber; bool.Parse throws on any text other than true or false, ignoring case.
    field.AcceptDefault = bool.Parse(pXmlItem["acceptdefault"]?.InnerText ?? "false");
    field.DisplayAllDecimals = bool.Parse(pXmlItem["display_all_decimals"]?.InnerText ?? "true");
    field.DisplayName = GetXmlText(pXmlItem);
    field.FieldName = pXmlItem["name"]?.InnerText;
    field.DefaultValue = pXmlItem["default"]?.InnerText;
    field.DatabaseName = pXmlItem["dbname"]?.InnerText;
    field.AutoNumberingKeyField = bool.Parse(pXmlItem["autonumber"]?.InnerText ?? "true");

    if (pXmlItem["mandatory"] != null)
    {
      field.Mandatory = BooleanConverter.ParseEnum<MandatoryMode>(pXmlItem["mandatory"].InnerText);
    }
    // The datatype text is a type name in the System namespace, so Int32 gives System.Int32;
    // without a datatype element, or with an unknown name, Type.GetType returns null.
    field.FieldType = Type.GetType("System." + pXmlItem["datatype"]?.InnerText);
    field.KeyField = xmlKeyItem != null && bool.Parse(xmlKeyItem.InnerText);

    if (pXmlItem["max"] != null)
    {
      field.Max = int.Parse(pXmlItem["max"].InnerText);
    }
    if (pXmlItem["min"] != null)
    {
      field.Min = int.Parse(pXmlItem["min"].InnerText);
    }
    if (pXmlItem["maxlen"] != null)
    {
      field.Length = int.Parse(pXmlItem["maxlen"].InnerText);
    }

    var xmlElement = pXmlItem["restriction"];
    if (xmlElement != null)
    {
      LoadFieldRestriction(xmlElement, field);
    }

    // This runs after the XML restriction is loaded, so a Boolean field always ends up with the
    // factory's Boolean restriction.
    if (field.FieldType == typeof(bool))
    {
      field.Restriction = FieldFactory.GetBooleanRestriction();
    }

    return field;
  }


  private static void LoadFieldRestriction(XmlElement xmlElement, IField field)
  {
    // Without a type attribute the indexer yields null and reading Value throws; an unknown type
    // matches no case, but the four reference-field loaders below still run for every restriction
    // element.
    var type = (xmlElement.Attributes["type"]).Value;

    switch (type)
    {
      case "WebMap":
        FieldFactory.LoadWebMapRestriction(xmlElement, field);
        break;

      case "Attribute":
        FieldFactory.LoadAttributeRestriction(xmlElement, field);
        break;

      case "Code":
        FieldFactory.LoadCodeRestriction(xmlElement, field);
        break;

      case "Range":
        FieldFactory.LoadRangeRestriction(xmlElement, field);
        break;

      case "Boolean":
        FieldFactory.LoadBooleanRestriction(xmlElement, field);
        break;

      case "Predefined":
        FieldFactory.LoadPredefinedRestriction(xmlElement, field);
        break;
    }

    FieldFactory.LoadRefFieldAttributeRestriction(xmlElement, field);
    FieldFactory.LoadDisplayRefFieldAttributeRestriction(xmlElement, field);
    FieldFactory.LoadRefFieldRestriction(xmlElement, field);
    FieldFactory.LoadDisplayRefFieldRestriction(xmlElement, field);
  }

  #endregion
}
