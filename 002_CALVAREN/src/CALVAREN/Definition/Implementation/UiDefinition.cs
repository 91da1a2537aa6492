/*
 * Builds UI master-file definitions from the embedded "Masterfiles" XML resource and then fills a
 * chosen definition with related master files and flexi-field groups. GetUiDefinitions creates one
 * IUiMasterFile per MasterFile element and sorts them by display name, while GetUiDefinition looks
 * a single one up by its Value element. LoadRelationAndFlexiFields is a separate second step that
 * pairs a UI definition with an IMasterFile. It applies attribute rules, shared relations and
 * flexi groups in that order. UiDefinitionFlexiGroup turns the CalvarenContext flexi-field groups
 * connected to the master file's attribute into IUiFlexiGroup entries, and collects them in a
 * static list shared by all calls.
 */
namespace CALVAREN.Definition.Implementation
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using CALVAREN.Common;
    using CALVAREN.Common.Context;
    using CALVAREN.Common.Helpers;
    using CALVAREN.Definition.Structures;
    using CALVAREN.Definition.Structures.UI;

    #endregion

    internal sealed class UiDefinition : UiFieldBuilder, IUiDefinition
    {
        #region Methods

        /// <summary>
        ///     Creates the user-interface definitions.
        /// </summary>
        public IEnumerable<IUiMasterFile> GetUiDefinitions()
        {
            var uiDefinitions = new List<IUiMasterFile>();
            // The resource is loaded and parsed again on every call. The list is filled eagerly,
            // but the OrderBy on the return is deferred, so each enumeration of the result sorts
            // it again.
            foreach (XmlNode masterFileNode in ReportResources.LoadEmbeddedTemplate("Masterfiles")
                         .GetElementsByTagName("MasterFile"))
                uiDefinitions.Add(CreateMasterFileFromNode(masterFileNode));
            return uiDefinitions.OrderBy(x => x.DisplayName);
        }

        public IUiMasterFile GetUiDefinition(string masterFileName)
        {
            XmlDocument masterFilesDocument = ReportResources.LoadEmbeddedTemplate("Masterfiles");
            // The XPath matches the MasterFile whose Value child equals the name. With no match,
            // SelectSingleNode gives null and CreateMasterFileFromNode throws a
            // NullReferenceException on its first element lookup.
            return CreateMasterFileFromNode(
                masterFilesDocument.SelectSingleNode("MasterFiles/MasterFile[Value='" + masterFileName + "']"));
        }

        /// <summary>
        ///     Loads the relation and flexi fields.
        /// </summary>
        /// <param name="uiMasterFile">The UI master file.</param>
        /// <param name="masterFile">The master file.</param>
        public void LoadRelationAndFlexiFields(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            // Attribute rules apply only to the master file named "Attribute", and they run before
            // relations and flexi groups are loaded.
            if (uiMasterFile.MasterFileName == "Attribute") UiFieldBuilder.ApplyAttributeRules(uiMasterFile);
            UiDefinitionRelation.LoadSharedRelatedMasterfiles(uiMasterFile, masterFile);
            UiDefinitionFlexiGroup.LoadFlexiGroups(uiMasterFile, masterFile);
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Creates the master file from node.
        /// </summary>
        /// <param name="masterFileNode">The master file node.</param>
        private static IUiMasterFile CreateMasterFileFromNode(XmlNode masterFileNode)
        {
            var masterFile = Factory.CreateObject<IUiMasterFile>();
            // An AttributeId element with empty text gives an empty attribute. A missing element
            // passes null to GetAttributeById, because null is not equal to the empty string.
            masterFile.Attribute = masterFileNode["AttributeId"]?.InnerText != ""
                ? AttributeHelper.GetAttributeById(masterFileNode["AttributeId"]?.InnerText)
                : "";
            masterFile.DisplayName = masterFileNode["DisplayName"]?.InnerText;
            masterFile.MasterFileName = masterFileNode["Value"]?.InnerText;
            // AllowRetrieve defaults to true when the element is missing. Text that bool.Parse
            // does not accept throws a FormatException.
            masterFile.AllowRetrieve = bool.Parse(masterFileNode["AllowRetrieve"]?.InnerText ?? "true");
            // Fields and relations are loaded last, on an object whose name, display name and
            // attribute are already set.
            masterFile.Fields = UiFieldBuilder.LoadFields(masterFile).ToList();
            UiDefinitionRelation.LoadRelatedMasterFiles(masterFileNode, masterFile);

            return masterFile;
        }

        #endregion [Private Methods]
    }

    internal sealed class UiDefinitionFlexiGroup
    {
        #region Fields

        /// <summary>
        /// Shared by every call and every master file. It is cleared only when a master file with
        /// flexi groups is loaded, then copied into that file's FlexiGroups.
        /// </summary>
        private static readonly List<IUiFlexiGroup> FlexiGroups = [];

        #endregion

        #region Methods

        /// <summary>
        ///     Loads the flexi groups.
        /// </summary>
        /// <param name="uiMasterFile">The UI master file.</param>
        /// <param name="masterFile">The master file.</param>
        internal static void LoadFlexiGroups(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            // The UI list is always emptied, so a master file without flexi groups ends with none.
            // In that case the early return leaves the static list as it was.
            uiMasterFile.FlexiGroups.Clear();
            if (!masterFile.ContainFlexiGroups)
                return;
            FlexiGroups.Clear();

            // Keeps only the context entries whose group lists this master file's attribute among
            // its connected attributes.
            var flexiFieldGroups = CalvarenContext.FlexiFields
                .Where(x => x.Value.ConnectedAttributes.Contains(uiMasterFile.Attribute));

            foreach (var flexiFieldGroup in flexiFieldGroups)
            {
                var ffgDefinition = Factory.CreateObject<IUiFlexiGroup>();
                ffgDefinition.FlexiGroupName = flexiFieldGroup.Value.Name;
                ffgDefinition.DisplayName = flexiFieldGroup.Value.Description;
                ffgDefinition.AllowRetrieve = true;
                ffgDefinition.IsTable = flexiFieldGroup.Value.IsTable;
                ffgDefinition.OwnerMasterFile = uiMasterFile;

                //Set field default values
                var ffg = Factory.CreateObject<IUiFlexiField>();
                // First throws InvalidOperationException if no field of the master file has
                // RelatedIdOrMainIdField set. The generated field reuses that field's display name
                // and takes Order 1.
                ffg.DisplayName = uiMasterFile.Fields.First(x => x.RelatedIdOrMainIdField).DisplayName;
                ffg.FieldName = "@$$##RelatedId##$$@";
                ffg.Mandatory = Mandatory.Always;
                ffg.AcceptDefault = false;
                // For example, a main id field displayed as "Supplier Code" gives "The supplier
                // code specified in the first sheet".
                ffg.Description = "The " + uiMasterFile.Fields.First(x => x.RelatedIdOrMainIdField).DisplayName
                                         .ToLower() + " specified in the first sheet";
                ffg.OwnerFlexiGroup = ffgDefinition;
                ffg.RelatedIdOrMainIdField = true;
                ffg.Order = 1;
                ffg.ShowInDataRetrieve = false;
                ffg.Type = "String";
                ffgDefinition.FlexiFields.Add(ffg);

                // Only table groups get the generated line number field, which the description
                // text below explains row by row.
                if (ffgDefinition.IsTable)
                {
                    var flexiField = Factory.CreateObject<IUiFlexiField>();
                    flexiField.DisplayName = "Line number";
                    flexiField.FieldName = "@$$##LineNumber##$$@";
                    flexiField.Mandatory = Mandatory.Always;
                    flexiField.AcceptDefault = false;
                    flexiField.Description = GetLineNumberDescriptionText();
                    flexiField.OwnerFlexiGroup = ffgDefinition;
                    flexiField.Length = 3;
                    // The OrderBy below sorts only the group's own fields, so the list order
                    // stays: related id, then line number, then own fields by Order.
                    flexiField.Order = int.MaxValue;
                    flexiField.ShowInDataRetrieve = false;
                    flexiField.Type = "Int32";
                    ffgDefinition.FlexiFields.Add(flexiField);
                }

                ffgDefinition.FlexiFields.AddRange(flexiFieldGroup.Value.Fields.Select(ff =>
                {
                    var ffn = Factory.CreateObject<IUiFlexiField>();
                    ffn.DisplayName = ff.DisplayName;
                    ffn.FieldName = ff.FieldName;
                    ffn.OwnerFlexiGroup = ffgDefinition;
                    // The source flag is a bool, so own fields are only ever Always or Never
                    // mandatory.
                    ffn.Mandatory = ff.Mandatory ? Mandatory.Always : Mandatory.Never;
                    ffn.Order = ff.Order;
                    ffn.Length = ff.Length;
                    // Removes every "System." from the type name: for example, System.Decimal with
                    // length 10 gives type "Decimal" and the description "Flexifield. Type:
                    // Decimal Length: 10".
                    ffn.Type = ff.GetNativeType().ToString().Replace("System.", "");
                    ffn.Description = $"Flexifield. Type: {ffn.Type} Length: {ff.Length}";
                    ffn.ShowInDataRetrieve = true;

                    return ffn;
                }).OrderBy(x => x.Order));
                FlexiGroups.Add(ffgDefinition);
            }

            // Copies all groups collected in this call into the UI master file.
            uiMasterFile.FlexiGroups.AddRange(FlexiGroups);
        }

        /// <summary>
        /// Fixed help text, joined with Environment.NewLine, explaining that line numbers restart
        /// at 0 for each attribute value and rise by one per extra row, with a small example table.
        /// </summary>
        private static string GetLineNumberDescriptionText()
        {
            return "Row number in the flexi field table (first must be 0). Length= 3" + Environment.NewLine +
                   "Starting from 0, each attribute value will have it linked." + Environment.NewLine +
                   "If more than 1 row is inserted per Attribute Value, line number must be incremented." + Environment.NewLine +
                   "Example:" + Environment.NewLine +
                   "Attribute Value      Line Number     Flexi Field1" + Environment.NewLine +
                   " =======================================================" + Environment.NewLine +
                   "Supp 1                 0                     FF1" + Environment.NewLine +
                   "Supp 1                 1                     FF2" + Environment.NewLine +
                   "Supp 2                 0                     FF3";
        }

        #endregion
    }
}
