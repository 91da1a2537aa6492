/*
 * Builds the list of UI field descriptions for a master file from an XML definition and adjusts
 * field visibility for the "Attribute" master file. Fields are read from the customised XML
 * document when one is found, and from the internal one otherwise. Each "Field" element is mapped
 * to a factory-created IUiField, with default-value tokens and description text rewritten along
 * the way. For the attribute master file, the AttributeStructure registered under the file's
 * Attribute key decides whether RelValue, Value1, PeriodFrom and PeriodTo are hidden. This happens
 * once on the newly built list, and again on an already loaded Fields collection through
 * HandleOwnerAndPeriodFieldsForAttributeMf.
 */
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Settings;
using CALVAREN.Definition.Structures.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace CALVAREN.Definition.Base
{
    internal abstract class UiDefinitionBase : HandlerBase
    {
        protected static IEnumerable<IUiField> GetUiFieldsInfo(IUiMasterFileBase masterfileUiSettings)
        {
            // A related master file changes how key fields are flagged and whether they appear in
            // data retrieval (see CreateUiFields).
            bool isRelatedMasterFile = masterfileUiSettings is IUiRelatedMasterFile;
            // Any exception while loading or parsing the chosen document retries with the internal
            // document only. An exception from that retry is not caught and reaches the caller.
            try
            {
                // Go through to find customized XML definition first
                var xmlUiDefinition = GetCustomXmlDocument(masterfileUiSettings.MasterFileName) ?? GetInternalXmlDocument(masterfileUiSettings.MasterFileName);
                return GetUiFieldsInfo(masterfileUiSettings, isRelatedMasterFile, xmlUiDefinition);
            }
            catch (Exception)
            {
                // If it failed let's fetch ui definition to an internal xml file
                var xmlUiDefinition = GetInternalXmlDocument(masterfileUiSettings.MasterFileName);
                return GetUiFieldsInfo(masterfileUiSettings, isRelatedMasterFile, xmlUiDefinition);
            }
        }

        // Required for ATTRIBUTE-MF cause the xml definition might change in case there has occurred any attribute mapping changes after update
        // Not optimal solution but simplest, will otherwise have to look up definition for each attribute mapping that's changed
        protected static void HandleOwnerAndPeriodFieldsForAttributeMf(IUiMasterFileBase masterFile)
        {
            // The cast requires the settings object to implement IUiMasterFile. An empty or null
            // Attribute leaves every field untouched.
            var attribute = ((IUiMasterFile)masterFile).Attribute;
            if (!string.IsNullOrEmpty(attribute))
            {
                AttributeStructure attributeDefinition = CalvarenContext.AttributeDefinitions[attribute];
                // These calls change the Hidden flags on masterFile.Fields, the collection already
                // held by the settings object, and build no new list.
                ViewPeriodAndOwnerField(masterFile, attributeDefinition);
                ViewValueRelationField(masterFile, attributeDefinition);
                ViewValue1Field(masterFile, attributeDefinition);
            }
        }

        private static IEnumerable<IUiField> GetUiFieldsInfo(IUiMasterFileBase masterfileUiSettings, bool isRelatedMasterFile, XmlDocument xmlUiDefinition)
        {
            // GetElementsByTagName matches "Field" elements at any depth, in document order, so
            // the returned list keeps the XML order. ToList is needed so the visibility pass below
            // edits the same objects that are returned.
            var fields = xmlUiDefinition.GetElementsByTagName("Field").Cast<XmlNode>().Select(field => CreateUiFields(isRelatedMasterFile, field)).ToList();

            // Was unable to solve this in the definition xml, since don't know of a way to parse a combobox source.
            if (masterfileUiSettings.MasterFileName == "Attribute")
            {
                // This works on the list built above, so the visibility flags land on the
                // fields that are returned.
                ApplyAttributeMfVisibility(masterfileUiSettings, fields);
            }

            return fields;
        }

        private static void ApplyAttributeMfVisibility(IUiMasterFileBase masterFile, List<IUiField> fields)
        {
            var attribute = ((IUiMasterFile)masterFile).Attribute;
            if (string.IsNullOrEmpty(attribute))
                return;
            AttributeStructure attributeDefinition = CalvarenContext.AttributeDefinitions[attribute];
            // Single throws unless exactly one field has each of these names, so the attribute XML
            // must define each of them once. RelValue stays visible when the attribute has a
            // direct related attribute or Form is set.
            fields.Single(x => x.FieldName == "RelValue").Hidden = string.IsNullOrEmpty(attributeDefinition.DirectRelatedAttribute) && !attributeDefinition.Form;
            fields.Single(x => x.FieldName == "Value1").Hidden = !attributeDefinition.Value;
            fields.Single(x => x.FieldName == "PeriodFrom").Hidden = !attributeDefinition.PeriodSet;
            fields.Single(x => x.FieldName == "PeriodTo").Hidden = !attributeDefinition.PeriodSet;
        }

        private static IUiField CreateUiFields(bool isRelatedMasterFile, XmlNode fieldInfo)
        {
            var ui = Factory.CreateObject<IUiField>();
            {
                // A missing element counts as "true". Text that is neither true nor false,
                // ignoring case, makes bool.Parse throw, and so does a bad DefaultChecked or
                // Length value.
                ui.AcceptDefault = bool.Parse(fieldInfo["AcceptDefault"]?.InnerText ?? "true");
                ui.DisplayName = GetFieldDisplayName(fieldInfo);
                ui.FieldName = fieldInfo["Name"]?.InnerText;
                ui.DatabaseName = fieldInfo["DBName"]?.InnerText;
                ui.Type = fieldInfo["Type"]?.InnerText;

                if (fieldInfo["Mandatory"] != null)
                {
                    // Mandatory keeps whatever value it already has when the element is absent.
                    ui.Mandatory = fieldInfo["Mandatory"].InnerText.ToEnum<Mandatory>();
                }

                ui.Description = GetFieldDescription(fieldInfo);
                ui.DefaultValue = GetDefaultValueForField(fieldInfo);
                ui.RelatedIdOrMainIdField = SetIsRelatedIdOrMainIdField(isRelatedMasterFile, fieldInfo);
                // Example: in a related master file, a key field named RelatedId gets
                // RelatedIdOrMainIdField true, so it is kept out of data retrieval whatever its
                // ShowInDataRetrieve element says.
                ui.ShowInDataRetrieve = (!isRelatedMasterFile || !ui.RelatedIdOrMainIdField) && (fieldInfo["ShowInDataRetrieve"] == null || bool.Parse(fieldInfo["ShowInDataRetrieve"].InnerText));
                ui.DefaultChecked = bool.Parse(fieldInfo["DefaultChecked"]?.InnerText ?? "false");

                if (fieldInfo["Length"] != null)
                {
                    ui.Length = int.Parse(fieldInfo["Length"].InnerText);
                }
            }

            return ui;
        }

        private static string GetDefaultValueForField(XmlNode fieldInfo)
        {
            {
                var defaultValue = fieldInfo["DefaultValue"]?.InnerText;
                // Only the three exact tokens are rewritten. Any other text, or null when the
                // element is missing, is returned as it is.
                switch (defaultValue)
                {
                    case "{MAXDATE}":
                        // The USA setting puts the month first. Every other date format puts the
                        // day first.
                        if (SettingsManager.GetSettings().DateFormat == Settings.DateFormat.USA)
                            return "12/31/2099";
                        return "31/12/2099";

                    case "{MINDATE}":
                        return "01/01/1900";

                    case "{TODAY}":
                        if (SettingsManager.GetSettings().DateFormat == Settings.DateFormat.USA)
                            return $"{DateTime.Today.Month:00}/{DateTime.Today.Day:00}/{DateTime.Today.Year:0000}";
                        return $"{DateTime.Today.Day:00}/{DateTime.Today.Month:00}/{DateTime.Today.Year:0000}";
                    default:
                        return defaultValue;
                }
            }
        }

        private static void ViewPeriodAndOwnerField(IUiMasterFileBase masterFileSettings, AttributeStructure attributeDefinitions)
        {
            if (!string.IsNullOrEmpty(attributeDefinitions.DirectRelatedAttribute) || attributeDefinitions.Form)
            {
                // Visibility follows the same rule that ApplyAttributeMfVisibility uses, so both
                // paths agree for the same attribute.
                masterFileSettings.Fields.Single(x => x.FieldName == "RelValue").Hidden = false;
            }
            else
            {
                masterFileSettings.Fields.Single(x => x.FieldName == "RelValue").Hidden = true;
            }
        }

        private static void ViewValue1Field(IUiMasterFileBase masterFileSettings, AttributeStructure attributeDefinitions)
        {
            if (attributeDefinitions.Value)
            {
                masterFileSettings.Fields.Single(x => x.FieldName == "Value1").Hidden = false;
            }
            else
            {
                masterFileSettings.Fields.Single(x => x.FieldName == "Value1").Hidden = true;
            }
        }

        private static void ViewValueRelationField(IUiMasterFileBase masterFileSettings, AttributeStructure attributeDefinitions)
        {
            // PeriodSet decides both period fields together, so they are always shown or hidden as
            // a pair.
            if (attributeDefinitions.PeriodSet)
            {
                masterFileSettings.Fields.Single(x => x.FieldName == "PeriodFrom").Hidden = false;
                masterFileSettings.Fields.Single(x => x.FieldName == "PeriodTo").Hidden = false;
            }
            else
            {
                masterFileSettings.Fields.Single(x => x.FieldName == "PeriodFrom").Hidden = true;
                masterFileSettings.Fields.Single(x => x.FieldName == "PeriodTo").Hidden = true;
            }
        }

        private static string GetFieldDescription(XmlNode fieldInfo)
        {
            // The whole text is trimmed first. Whitespace-only or missing text then gives an empty
            // string.
            var descriptionText = fieldInfo["Text"]?.InnerText.Trim();
            if (!string.IsNullOrEmpty(descriptionText))
            {
                // Trimming each line also removes the '\r' from "\r\n" endings. Example: " a \r\n
                // b " becomes "a" + NewLine + "b".
                var list = descriptionText?.Split('\n').Select(s => s.Trim()).ToList();
                return string.Join(Environment.NewLine, list);
            }
            return string.Empty;
        }

        private static bool SetIsRelatedIdOrMainIdField(bool isRelated, XmlNode fieldInfo)
        {
            // In a related master file only the key field named "RelatedId" qualifies. In other
            // master files every field whose KeyField is true qualifies. A missing KeyField always
            // gives false.
            return (isRelated && fieldInfo["KeyField"] != null && bool.Parse(fieldInfo["KeyField"].InnerText) && fieldInfo["Name"]?.InnerText == "RelatedId")
                || (!isRelated && fieldInfo["KeyField"] != null && bool.Parse(fieldInfo["KeyField"].InnerText));
        }
    }
}
