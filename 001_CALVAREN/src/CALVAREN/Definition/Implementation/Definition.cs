/*
 * Builds the client's master-file definitions from XML. DefinitionXmlProvider finds the XML: a
 * master file's fields come from its template row in amfltemplate through the connection, else
 * from NAME.xml in the definition folder, while MasterFiles.Xml and UiVersions.Xml always come
 * from the folder and are loaded from disk on each call. FieldFactory turns a field's restriction
 * element into a restriction object and adds the fields it also accepts. Definition copies a
 * master file's node, reads its fields and its related master files, adds the shared related
 * master files its attribute calls for and then its flexi groups; a combined master file joins
 * several of these with parent-child links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.Restriction;
using CALVAREN.Common.Interface.Structures.UI;

/// <summary>
/// Where the client's definitions come from: a master file's own definition stored on the server
/// (its template table, read through the connection), else the files in the client's definition
/// folder (the folder Constant.ConfigFolderName beside the program): MasterFiles.Xml lists the
/// master files, UiVersions.Xml the screens, and NAME.xml holds the fields of master file NAME.
/// </summary>
internal abstract class DefinitionXmlProvider
{
    /// <summary>The server's custom template of a master file; null when there is none or it holds none of the client's field elements (the server's own field format), so the shipped file is read.</summary>
    protected static XmlDocument GetMasterFileXmlFromDatabase(string masterFileName)
    {
        var connection = ServiceLocator.Resolve<IConnection>();
        // Single quotes in the name are doubled, so a name such as O'NEIL stays one SQL string
        // literal; the xml column is aliased Value, which arrives as the result's Code, hence
        // stored.Code below.
        var stored = connection.GetDefinitionValues("SELECT xml AS Value, name AS Description FROM amfltemplate WHERE name = '" + masterFileName?.Replace("'", "''") + "'").FirstOrDefault();
        // No row, a null xml or an empty xml all count as no custom template.
        if (string.IsNullOrEmpty(stored?.Code))
        {
            return null;
        }

        var document = new XmlDocument();
        // LoadXml throws XmlException on malformed text; CreateFieldDefinition catches any
        // exception from this path and reads the file instead.
        document.LoadXml(stored.Code);
        // A template without any field element is ignored, so the caller falls back to NAME.xml.
        return document.GetElementsByTagName("field").Count > 0 ? document : null;
    }

    protected static XmlDocument GetMasterFileXmlFromFile(string masterFileName)
    {
        return GetDefinitionXmlFromFolder(masterFileName + ".xml");
    }

    public static XmlDocument GetDefinitionXmlFromFolder(string fileName)
    {
        var document = new XmlDocument();
        // XmlDocument.Load throws when the file or folder is missing; MasterFileExists turns that
        // into false, and the other callers let it propagate.
        document.Load(Path.Combine(DefinitionFolder, fileName));
        return document;
    }

    /// <summary>The folder of the client's definition files.</summary>
    public static string DefinitionFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constant.ConfigFolderName);

    /// <summary>A field's display text in the company's language ("text" with "dutch"/"english"), else its name.</summary>
    protected static string GetXmlText(XmlNode field)
    {
        var text = field["text"];
        var translated = AttributeRegistry.DefaultLanguage == DatabaseProvider.NL ? text?.SelectSingleNode("dutch") : text?.SelectSingleNode("english");
        // Fallback order: the language child, then the whole text element (whose InnerText joins
        // every child's text), then the name element, then null. Example: in a Dutch company a
        // text element with only an english child gives that english text.
        return translated?.InnerText ?? text?.InnerText ?? field["name"]?.InnerText;
    }
}

/// <summary>The master file the attribute records are kept in.</summary>
internal static class AttributeMasterFile
{
    public static readonly string AttributeFileMasterName = "#AttributeMasterFile.AttributeFileMasterName";
}

/// <summary>
/// Builds a field's restriction from its "restriction" element (type Attribute, WebMap, Code,
/// Range, Boolean or Predefined; child elements named as the server's restriction loader reads
/// them) and adds the fields whose values it also accepts (RefField, DisplayRefField,
/// RefFieldAttribute, DisplayRefFieldAttribute: FieldName and MasterFileName).
/// </summary>
internal static class FieldFactory
{
    public static IRestrictionBase GetBooleanRestriction()
    {
        var restriction = ServiceLocator.Create<IFixedRestriction>();
        // Upper-case codes TRUE and FALSE are the only values the restriction offers.
        restriction.SetFixedValues(new[] { new ValueDescriptionStructure("TRUE", "True Value"), new ValueDescriptionStructure("FALSE", "False Value") });
        return restriction;
    }

    public static void LoadBooleanRestriction(XmlElement element, IField field)
    {
        // The element is ignored; every Boolean field gets the same two-value list.
        field.Restriction = GetBooleanRestriction();
    }

    public static void LoadAttributeRestriction(XmlElement element, IField field)
    {
        var restriction = ServiceLocator.Resolve<IAttributeRestriction>();
        // AttributeId is null when the element has no AttributeId child.
        restriction.AttributeId = element.SelectSingleNode("AttributeId")?.InnerText;
        field.Restriction = restriction;
    }

    public static void LoadWebMapRestriction(XmlElement element, IField field)
    {
        var restriction = ServiceLocator.Create<IDataListRestriction>();
        // DbField and TableName come from the field and its owner, not from the element, so
        // DatabaseName and OwnerMasterFile must be set before this runs; a field without an owner
        // gets a null table name.
        restriction.DbField = field.DatabaseName;
        restriction.TableName = field.OwnerMasterFile?.TableName;
        restriction.Assembly = element.SelectSingleNode("Assembly")?.InnerText;
        restriction.Type = element.SelectSingleNode("Type")?.InnerText;
        restriction.Arguments = element.SelectSingleNode("Arguments")?.InnerText;
        field.Restriction = restriction;
    }

    public static void LoadCodeRestriction(XmlElement element, IField field)
    {
        var restriction = ServiceLocator.Create<IQueryRestriction>();
        restriction.ValueCol = element.SelectSingleNode("ValueCol")?.InnerText;
        restriction.DescriptionCol = element.SelectSingleNode("DescriptionCol")?.InnerText;
        restriction.TableName = element.SelectSingleNode("TableName")?.InnerText;
        // A missing FilterByClient reads as false; any text other than true or false (case
        // ignored) makes bool.Parse throw FormatException.
        restriction.FilterByClient = bool.Parse(element.SelectSingleNode("FilterByClient")?.InnerText ?? "false");
        restriction.FilterByStatus = element.SelectSingleNode("FilterByStatus")?.InnerText;
        // Each Filter child adds one column and value pair, in document order.
        foreach (XmlNode node in element.SelectNodes("Filter"))
        {
            var filter = ServiceLocator.Create<IQueryFilter>();
            filter.Column = node.SelectSingleNode("Column")?.InnerText;
            filter.Value = node.SelectSingleNode("Value")?.InnerText;
            restriction.Filters.Add(filter);
        }

        field.Restriction = restriction;
    }

    /// <summary>Every whole number from Min to Max.</summary>
    public static void LoadRangeRestriction(XmlElement element, IField field)
    {
        // Missing Min or Max reads as 0; a value that is not a whole number makes int.Parse throw.
        var min = int.Parse(element.SelectSingleNode("Min")?.InnerText ?? "0");
        var max = int.Parse(element.SelectSingleNode("Max")?.InnerText ?? "0");
        var restriction = ServiceLocator.Create<IFixedRestriction>();
        // Example: Min 1 and Max 5 give count 5 and the values "1" to "5"; Min 5 and Max 1 give
        // count 0 from Math.Max and an empty list instead of ArgumentOutOfRangeException; both
        // missing give the single value "0".
        restriction.SetFixedValues(Enumerable.Range(min, Math.Max(0, max - min + 1)).Select(v => new ValueDescriptionStructure(v.ToString(), v.ToString())));
        field.Restriction = restriction;
    }

    public static void LoadPredefinedRestriction(XmlElement element, IField field)
    {
        var restriction = ServiceLocator.Create<IFixedRestriction>();
        // Each Value child gives one code and description pair; a missing Code or Description
        // child leaves that part null.
        restriction.SetFixedValues(element.SelectNodes("Value").Cast<XmlNode>()
            .Select(v => new ValueDescriptionStructure(v.SelectSingleNode("Code")?.InnerText, v.SelectSingleNode("Description")?.InnerText)).ToList());
        field.Restriction = restriction;
    }

    /// <summary>
    /// These four loaders add to whatever restriction the field already has instead of replacing
    /// it.
    /// </summary>
    public static void LoadRefFieldRestriction(XmlElement element, IField field) => AddAcceptedFields(element, "RefField", field);

    public static void LoadDisplayRefFieldRestriction(XmlElement element, IField field) => AddAcceptedFields(element, "DisplayRefField", field);

    public static void LoadRefFieldAttributeRestriction(XmlElement element, IField field) => AddAcceptedFields(element, "RefFieldAttribute", field);

    public static void LoadDisplayRefFieldAttributeRestriction(XmlElement element, IField field) => AddAcceptedFields(element, "DisplayRefFieldAttribute", field);

    private static void AddAcceptedFields(XmlElement element, string name, IField field)
    {
        // A reference without MasterFileName points to the field's own master file.
        var accepted = element.SelectNodes(name).Cast<XmlNode>()
            .Select(n => new AcceptedField(n.SelectSingleNode("FieldName")?.InnerText, n.SelectSingleNode("MasterFileName")?.InnerText ?? field.OwnerMasterFile?.MasterFileName))
            .ToList();
        // With no matching children the field is left untouched, even when its restriction is
        // null.
        if (accepted.Any())
        {
            if (field.Restriction == null)
            {
                // A field without a restriction gets an empty fixed one to carry the accepted
                // fields; a type loader that runs after this assigns a new restriction, and the
                // accepted fields are lost.
                field.Restriction = ServiceLocator.Create<IFixedRestriction>();
            }

            field.Restriction.AddAcceptedFields(accepted);
        }
    }
}

namespace CALVAREN.Definition.Implementation
{
    using IDefinition = CALVAREN.Common.Interface.IDefinition;

    /// <summary>The UI side of the definitions: the selectable fields of a master file, read from its field definition.</summary>
    internal abstract class UiDefinitionBase : DefinitionXmlProvider
    {
        protected static IEnumerable<IUiField> CreateFieldDefinition(IUiMasterFileBase masterFile)
        {
            XmlDocument document;
            try
            {
                // Any exception on the database path, such as a failed connection or bad XML,
                // falls back to the file; an error reading the file inside the catch propagates.
                document = GetMasterFileXmlFromDatabase(masterFile.MasterFileName) ?? GetMasterFileXmlFromFile(masterFile.MasterFileName);
            }
            catch (Exception)
            {
                document = GetMasterFileXmlFromFile(masterFile.MasterFileName);
            }

            var isRelated = masterFile is IUiRelatedMasterFile;
            // ToList fixes the fields once, in document order, so later enumerations do not parse
            // the XML again.
            return document.GetElementsByTagName("field").Cast<XmlNode>().Select(node => CreateUiField(node, isRelated)).ToList();
        }

        /// <summary>The pay master file's options are the related master files listed under PayOptions in UiVersions.Xml.</summary>
        protected static void LoadPayOptions(IUiMasterFile uiMasterFile)
        {
            var options = GetDefinitionXmlFromFolder("UiVersions.Xml").SelectSingleNode("//MasterFile[@Name='" + uiMasterFile.MasterFileName + "']/PayOptions");
            // Without a PayOptions element under the master file's node in UiVersions.Xml, nothing
            // is loaded.
            if (options != null)
            {
                UiDefinitionRelation.LoadRelatedMasterFiles(options, uiMasterFile);
            }
        }

        private static IUiField CreateUiField(XmlNode node, bool isRelated)
        {
            var field = ServiceLocator.Create<IUiField>();
            // keyfield is not stored on the UI field; it only feeds RelatedIdOrMainIdField below.
            var key = bool.Parse(node["keyfield"]?.InnerText ?? "false");
            field.FieldName = node["name"]?.InnerText;
            field.DisplayName = GetXmlText(node);
            field.DatabaseName = node["dbname"]?.InnerText;
            field.Type = node["datatype"]?.InnerText;
            field.AcceptDefault = bool.Parse(node["acceptdefault"]?.InnerText ?? "false");
            field.DefaultValue = node["default"]?.InnerText;
            field.Description = ReadDescription(node);
            // A missing maxlen gives length 0.
            field.Length = int.Parse(node["maxlen"]?.InnerText ?? "0");
            field.Hidden = bool.Parse(node["hidden"]?.InnerText ?? "false");
            field.DefaultChecked = bool.Parse(node["defaultchecked"]?.InnerText ?? "false");
            if (node["mandatory"] != null)
            {
                field.Mandatory = BooleanConverter.ParseEnum<MandatoryMode>(node["mandatory"].InnerText);
            }

            // As on the server: a related master file's key field RelatedId names its parent; its other key fields are retrieved.
            field.RelatedIdOrMainIdField = key && (!isRelated || field.FieldName == "RelatedId");
            // Example: in a related master file the key field RelatedId gets true and is hidden
            // from retrieval whatever showindataretrieve says; another key field there gets false
            // and is shown unless the flag is false; a main master file's key field gets true and
            // is shown by default.
            field.ShowInDataRetrieve = !(isRelated && field.RelatedIdOrMainIdField) && bool.Parse(node["showindataretrieve"]?.InnerText ?? "true");
            return field;
        }

        private static string ReadDescription(XmlNode node)
        {
            var description = node["description"];
            var translated = AttributeRegistry.DefaultLanguage == DatabaseProvider.NL ? description?.SelectSingleNode("dutch") : description?.SelectSingleNode("english");
            // The text is trimmed, and the result is an empty string when there is no description
            // element.
            return (translated?.InnerText ?? description?.InnerText ?? string.Empty).Trim();
        }
    }

    /// <summary>
    /// The master-file definitions (IDefinition): the master file's node in MasterFiles.Xml (named
    /// as in the server's list), its fields, its related master files and the flexi groups
    /// connected to its attribute.
    /// </summary>
    internal sealed class Definition : MasterFileFieldReader, IDefinition
    {
        public bool MasterFileExists(string masterFileName)
        {
            try
            {
                // Null or empty names give false without reading the file; any exception, such as
                // a missing or unreadable MasterFiles.Xml, also gives false.
                return !string.IsNullOrEmpty(masterFileName) && FindNode(masterFileName) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IMasterFile GetMasterFileDefinition(string masterFileName, string attribute)
        {
            // Unlike MasterFileExists, errors reading MasterFiles.Xml propagate from here.
            var node = FindNode(masterFileName);
            if (node == null)
            {
                return null;
            }

            var masterFile = ServiceLocator.Create<IMasterFile>();
            FillMasterFile(masterFile, node, attribute);
            masterFile.Fields = ReadFields(masterFile).ToList();
            // Each RelatedMasterFile child of the node becomes a related master file in document
            // order, with its own table, keys, query and fields.
            foreach (XmlNode relatedNode in node.SelectNodes("RelatedMasterFile"))
            {
                var related = ServiceLocator.Create<IRelatedMasterFile>();
                related.ParentMasterFile = masterFile;
                related.DisplayName = relatedNode["DisplayName"]?.InnerText;
                related.MasterFileName = relatedNode["Value"]?.InnerText;
                // Mandatory is false when the child is absent.
                related.Mandatory = bool.Parse(relatedNode["Mandatory"]?.InnerText ?? "false");
                related.TableName = relatedNode["TableName"]?.InnerText;
                related.DataSetTableName = relatedNode["DataSetTableName"]?.InnerText;
                related.KeyColumns = SelectNodeTexts(relatedNode.SelectNodes("KeyColumn"));
                related.SelectQuery = GetSelectQuery(relatedNode);
                related.Fields = ReadFields(related).ToList();
                masterFile.RelatedMasterFiles.Add(related);
            }

            // Shared related master files come after those from the node, except relation and
            // address, which are inserted at the front.
            AddSharedRelatedMasterFiles(masterFile);
            // Flexi groups come last, after the fields they take the key field's display name
            // from.
            if (masterFile.ContainFlexiGroups)
            {
                this.AddFlexiGroups(masterFile);
            }

            return masterFile;
        }

        /// <summary>
        /// The shared related master files the screen adds (UiDefinitionRelation.LoadSharedRelatedMasterfiles),
        /// under its names and conditions and in its order, with the fields of ADD.xml, NAMEREL.xml and
        /// INS.xml; table, keys and mandatory as the server's DefinitionRelation sets them. An attribute
        /// the context does not hold has none.
        /// </summary>
        private static void AddSharedRelatedMasterFiles(IMasterFile masterFile)
        {
            // A null attribute is looked up as an empty string, and an attribute not in the
            // registry gets no shared related master files.
            if (!AttributeRegistry.GetAttributes().TryGetValue(masterFile.Attribute ?? string.Empty, out var attribute))
            {
                return;
            }

            if (CollectionHelper.HasAny(attribute.Relations) && masterFile.MasterFileAcceptRelations())
            {
                // The relation entry is named after the master file plus REL (PAY gives PAYREL)
                // and is mandatory when any of the attribute's relations is. With an address as
                // well, the address is inserted at 0 afterwards, so the list starts ADD, then the
                // relation.
                masterFile.RelatedMasterFiles.Insert(0, CreateSharedRelatedMasterFile(masterFile, "Relation", masterFile.MasterFileName + "REL", attribute.Relations.Any(r => r.Mandatory), masterFile.RelationTableName, masterFile.RelationKeyColumns));
            }

            // PAY gets an address whenever its attribute requires one, even when ContainAddress is
            // false.
            if (masterFile.ContainAddress || (masterFile.MasterFileName == "PAY" && attribute.MandatoryAddress))
            {
                masterFile.RelatedMasterFiles.Insert(0, CreateSharedRelatedMasterFile(masterFile, "ADD", "ADD", attribute.MandatoryAddress, "agladdress", new[] { "dim_value" }));
            }

            // A document archive needs ContainDocArchive and, in addition, either the PAY master
            // file or an attribute with a document archive.
            if (masterFile.ContainDocArchive && (masterFile.MasterFileName == "PAY" || attribute.HasDocumentArchive))
            {
                masterFile.RelatedMasterFiles.Add(CreateSharedRelatedMasterFile(masterFile, "INS", "INS", false, "adsrevision", new[] { "dim_value" }));
            }
        }

        private static IRelatedMasterFile CreateSharedRelatedMasterFile(IMasterFile masterFile, string displayName, string name, bool mandatory, string tableName, IEnumerable<string> keyColumns)
        {
            // Shared related master files get no DataSetTableName or SelectQuery, unlike those
            // read from the node.
            var related = ServiceLocator.Create<IRelatedMasterFile>();
            related.ParentMasterFile = masterFile;
            related.DisplayName = displayName;
            related.MasterFileName = name;
            related.Mandatory = mandatory;
            related.TableName = tableName;
            related.KeyColumns = keyColumns;
            related.Fields = ReadFields(related).ToList();
            return related;
        }

        /// <summary>A combined master file lists its master files (MFile) in MasterFiles.Xml; each is read as above.</summary>
        public ICombinedMasterFile GetCombinedMasterFileDefinition(string combinedMasterFileName)
        {
            // The combined file is looked up by its Name child, while a plain master file is
            // looked up by its Value child.
            var node = GetDefinitionXmlFromFolder("MasterFiles.Xml").SelectSingleNode("//CombinedMasterFile[Name='" + combinedMasterFileName + "']");
            if (node == null)
            {
                return null;
            }

            var combined = ServiceLocator.Create<ICombinedMasterFile>();
            combined.CombinedMasterFileName = combinedMasterFileName;
            combined.DisplayName = node["DisplayName"]?.InnerText;
            foreach (XmlNode member in node.SelectNodes("MasterFile"))
            {
                // Members are read with a null attribute, so each takes its attribute from its own
                // AttributeId; a member that is not found is skipped.
                var masterFile = this.GetMasterFileDefinition(member["MFile"]?.InnerText, null);
                if (masterFile != null)
                {
                    masterFile.CombinedMasterFile = true;
                    combined.MasterFiles.Add(masterFile);
                }
            }

            foreach (XmlNode link in node.SelectNodes("Link"))
            {
                // Links are grouped by parent master file name; a link without Parent goes under
                // the empty string.
                var parent = link["Parent"]?.InnerText ?? string.Empty;
                if (!combined.Links.ContainsKey(parent))
                {
                    combined.Links[parent] = new List<MasterFileLink>();
                }

                combined.Links[parent].Add(new MasterFileLink { ChildMasterFileName = link["Child"]?.InnerText, ParentField = link["ParentField"]?.InnerText, ChildField = link["ChildField"]?.InnerText });
            }

            return combined;
        }

        private static XmlNode FindNode(string masterFileName)
        {
            // The first MasterFile element anywhere in the document with a matching Value child is
            // used, and MasterFiles.Xml is loaded again on each call.
            return GetDefinitionXmlFromFolder("MasterFiles.Xml").SelectSingleNode("//MasterFile[Value='" + masterFileName + "']");
        }

        private static void FillMasterFile(IMasterFile masterFile, XmlNode node, string attribute)
        {
            masterFile.MasterFileName = node["Value"]?.InnerText;
            masterFile.DisplayName = node["DisplayName"]?.InnerText;
            masterFile.Prefix = node["Prefix"]?.InnerText;
            masterFile.DescriptionField = node["DescriptionField"]?.InnerText;
            masterFile.TableName = node["TableName"]?.InnerText;
            masterFile.DataSetTableName = node["DataSetTableName"]?.InnerText;
            masterFile.RelationTableName = node["RelationTableName"]?.InnerText;
            masterFile.ContainFlexiGroups = bool.Parse(node["ContainFlexiGroups"]?.InnerText ?? "false");
            masterFile.ContainAddress = bool.Parse(node["ContainAddress"]?.InnerText ?? "false");
            masterFile.ContainDocArchive = bool.Parse(node["ContainDocArchive"]?.InnerText ?? "false");
            masterFile.SelectQuery = GetSelectQuery(node);
            masterFile.KeyColumns = SelectNodeTexts(node.SelectNodes("KeyColumn"));
            masterFile.RelationKeyColumns = SelectNodeTexts(node.SelectNodes("RelationKeyColumn"));
            // GroupVersion is a semicolon list: "1.0;2.1" gives two versions and no element gives
            // an empty list; each part must be a valid version string, or the Version constructor
            // throws.
            masterFile.CompatibleVersions = (node["GroupVersion"]?.InnerText.Split(';') ?? new string[0]).Select(v => new Version(v)).ToList();
            // A given attribute wins; otherwise it is found by AttributeId and is empty when no
            // attribute has that id.
            masterFile.Attribute = string.IsNullOrEmpty(attribute) ? AttributeHelper.GetAttributeById(node["AttributeId"]?.InnerText) : attribute;
        }

        /// <summary>The query for the database the service runs on (MsSql or Oracle child of SelectQuery).</summary>
        private static string GetSelectQuery(XmlNode node)
        {
            var query = node["SelectQuery"];
            // The Oracle child is used when AttributeRegistry.jrm() returns
            // DatabaseProvider.Oracle and the MsSql child otherwise; the result is null when
            // SelectQuery or the chosen child is missing.
            return (AttributeRegistry.jrm() == DatabaseProvider.Oracle ? query?["Oracle"] : query?["MsSql"])?.InnerText;
        }

        /// <summary>One flexi group per group connected to the attribute, with its owner's key field first (server: DefinitionFlexiGroup).</summary>
        private void AddFlexiGroups(IMasterFile masterFile)
        {
            // Every flexi group whose connected attributes include the master file's attribute is
            // added, in the registry's order.
            foreach (var context in AttributeRegistry.GetFlexiGroups().Where(x => x.Value.ConnectedAttributes.Contains(masterFile.Attribute)))
            {
                var group = ServiceLocator.Create<IFlexiGroup>();
                group.FlexiGroupName = context.Value.Name;
                group.OwnerMasterFile = masterFile;
                // First throws InvalidOperationException when no field is a related or main id
                // field, so a master file with flexi groups needs one; the ID key field shows that
                // field's display name.
                group.FlexiFields.Add(this.CreateFlexiField(group, CALVAREN.Common.Structures.FlexiField.ID, masterFile.Fields.First(x => x.IsRelatedIdOrMainIdField()).DisplayName, typeof(string)));
                if (context.Value.IsTable)
                {
                    // Only table groups get the Line key, so a group's rows are keyed by ID alone
                    // or by ID and line number.
                    group.FlexiFields.Add(this.CreateFlexiField(group, CALVAREN.Common.Structures.FlexiField.Line, "Line number", typeof(int)));
                }

                foreach (var definition in context.Value.Fields)
                {
                    var field = ServiceLocator.Create<IFlexiField>();
                    field.FieldName = definition.FieldName;
                    field.OwnerFlexiGroup = group;
                    field.DisplayName = definition.DisplayName;
                    field.FieldType = definition.GetNativeType();
                    field.DisplayAllDecimals = true;
                    // The definition's Mandatory flag becomes Always or Never; other modes never
                    // arise here.
                    field.Mandatory = definition.Mandatory ? MandatoryMode.Always : MandatoryMode.Never;
                    group.FlexiFields.Add(field);
                }

                masterFile.FlexiGroups.Add(group);
            }
        }

        /// <summary>
        /// The key fields built here are always mandatory, accept no default, and are marked as key
        /// fields, unlike the group's own fields.
        /// </summary>
        private IFlexiField CreateFlexiField(IFlexiGroup group, string name, string displayName, Type type)
        {
            var field = ServiceLocator.Create<IFlexiField>();
            field.FieldName = name;
            field.DisplayName = displayName;
            field.AcceptDefault = false;
            field.KeyField = true;
            field.Mandatory = MandatoryMode.Always;
            field.OwnerFlexiGroup = group;
            field.FieldType = type;
            return field;
        }
    }
}
