/*
 * Loads the Field elements of a master file's XML template and turns each one into an IUiField.
 * LoadFields tries LoadTemplate first, and falls back to the embedded template when that returns
 * null or when loading or parsing throws. ParseFields builds the list. For the "Attribute" master
 * file, it also assigns the list to masterFile.Fields and runs ApplyAttributeRules, which sets the
 * Hidden flags. CreateField reads each child element and uses defaults when one is absent;
 * GetDefaultValue expands date placeholders according to the date format setting.
 */
using CALVAREN.Common;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Definition.Structures.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

// ReSharper disable once CheckNamespace
internal abstract partial class UiFieldBuilder : ReportResources
{
    protected static IEnumerable<IUiField> LoadFields(IUiMasterFileBase masterFile)
    {
        // A related master file changes how key fields are flagged in CreateField and
        // IsRelatedIdOrMainIdField.
        var withRelated = masterFile is IUiRelatedMasterFile;
        XmlDocument calvarenXml;
        try
        {
            // ParseFields runs inside the try as well, so a parse failure on the loaded template
            // also leads to the embedded retry.
            var xmlParser = ReportResources.LoadTemplate(masterFile.MasterFileName) ?? ReportResources.LoadEmbeddedTemplate(masterFile.MasterFileName);
            calvarenXml = xmlParser;
            return ParseFields(masterFile, withRelated, calvarenXml);
        }
        catch (Exception)
        {
            // The retry has no handler of its own, so an exception here leaves LoadFields.
            var xmlParser = ReportResources.LoadEmbeddedTemplate(masterFile.MasterFileName);
            calvarenXml = xmlParser;
            return ParseFields(masterFile, withRelated, calvarenXml);
        }
    }

    private static IEnumerable<IUiField> ParseFields(IUiMasterFileBase masterFile, bool isRelated, XmlDocument document)
    {
        // Produces one field per Field element found anywhere in the document, in document order.
        var fields = document
        .GetElementsByTagName("Field")
        .Cast<XmlNode>()
        .Select(node => CreateField(isRelated, node))
        .ToList();

        // The attribute rules act on masterFile.Fields, so the list built here is put in place
        // first and the visibility flags land on the fields that are returned.
        if (masterFile.MasterFileName == "Attribute")
        {
            masterFile.Fields = fields;
            ApplyAttributeRules(masterFile);
        }

        return fields;
    }

    private static IUiField CreateField(bool isRelated, XmlNode node)
    {
        var field = CALVAREN.Common.Factory.CreateObject<IUiField>();

        // When the AcceptDefault element is absent, the text "true" is parsed, so the default is
        // true.
        field.AcceptDefault = bool.Parse(node["AcceptDefault"]?.InnerText ?? "true");
        field.DisplayName = ReportResources.GetDisplayName(node);
        field.FieldName = node["Name"]?.InnerText;
        field.DatabaseName = node["DBName"]?.InnerText;
        field.Type = node["Type"]?.InnerText;
        if (node["Mandatory"] != null)
        {
            // When Mandatory is absent, the value set by the factory is kept.
            field.Mandatory = node["Mandatory"].InnerText.ToEnum<Mandatory>();
        }

        field.Description = GetDescription(node);
        field.DefaultValue = GetDefaultValue(node);

        field.RelatedIdOrMainIdField = IsRelatedIdOrMainIdField(isRelated, node);
        // In a related file, the RelatedId key field is never shown in data retrieval. For
        // example, KeyField true and Name RelatedId make RelatedIdOrMainIdField true and
        // ShowInDataRetrieve false. Otherwise the element's value decides, with true as the
        // default when it is absent.
        field.ShowInDataRetrieve = (!isRelated || !field.RelatedIdOrMainIdField) && (node["ShowInDataRetrieve"] == null || bool.Parse(node["ShowInDataRetrieve"].InnerText));
        field.DefaultChecked = bool.Parse(node["DefaultChecked"]?.InnerText ?? "false");
        if (node["Length"] != null)
        {
            // Length is assigned only when the element exists; otherwise it keeps the factory
            // value.
            field.Length = int.Parse(node["Length"].InnerText);
        }

        return field;
    }

    private static string GetDefaultValue(XmlNode node)
    {
        var defaultValue = node["DefaultValue"]?.InnerText;
        // Only the three placeholders are rewritten. Any other text, including null, is returned
        // unchanged.
        switch (defaultValue)
        {
            case "{MINDATE}":
                return "01/01/1900";
            case "{MAXDATE}":
                // A nonzero DateFormat means month-first and zero means day-first, so {MAXDATE}
                // with DateFormat 0 gives "31/12/2099".
                return SettingsManager.GetSettings().DateFormat != 0
                    ? "12/31/2099"
                    : "31/12/2099";
            case "{TODAY}":
                if (SettingsManager.GetSettings().DateFormat != 0)
                {
                    // Builds a zero-padded month/day/four-digit-year string; the branch below
                    // swaps day and month.
                    return DateTime.Today.Month.ToString("00") + "/" + DateTime.Today.Day.ToString("00") + "/" +
                           DateTime.Today.Year.ToString("0000");
                }
                return DateTime.Today.Day.ToString("00") + "/" + DateTime.Today.Month.ToString("00") + "/" +
                       DateTime.Today.Year.ToString("0000");
        }

        return defaultValue;
    }

    private static void ApplyRelValueVisibility(IUiMasterFileBase masterFile, AttributeStructure attribute)
    {
        // RelValue is hidden only when there is no direct related attribute and Form is false.
        // Single requires exactly one RelValue field.
        if (string.IsNullOrEmpty(attribute.DirectRelatedAttribute) && !attribute.Form)
        {
            masterFile.Fields
            .Single(field => field.FieldName == "RelValue").Hidden = true;
        }
        else
        {
            masterFile.Fields
            .Single(field => field.FieldName == "RelValue").Hidden = false;
        }
    }

    private static void ApplyValueVisibility(IUiMasterFileBase masterFile, AttributeStructure attribute)
    {
        // Value1 is shown exactly when the attribute's Value flag is set.
        if (!attribute.Value)
        {
            masterFile.Fields
            .Single(field => field.FieldName == "Value1").Hidden = true;
        }
        else
        {
            masterFile.Fields
            .Single(field => field.FieldName == "Value1").Hidden = false;
        }
    }

    private static void ApplyPeriodVisibility(IUiMasterFileBase masterFile, AttributeStructure attribute)
    {
        // PeriodFrom and PeriodTo are always hidden or shown together, following PeriodSet.
        if (!attribute.PeriodSet)
        {
            masterFile.Fields.Single(field => field.FieldName == "PeriodFrom").Hidden =
                true;

            masterFile.Fields.Single(field => field.FieldName == "PeriodTo").Hidden =
                true;
        }
        else
        {
            masterFile.Fields.Single(field => field.FieldName == "PeriodFrom").Hidden =
                false;

            masterFile.Fields.Single(field => field.FieldName == "PeriodTo").Hidden =
                false;
        }
    }

    private static string GetDescription(XmlNode node)
    {
        var text = node["Text"]?.InnerText.Trim();
        if (!string.IsNullOrEmpty(text))
        {
            // Each line is trimmed and the lines are rejoined with Environment.NewLine; for
            // example "a \n  b" becomes "a", a newline, then "b".
            var textSplit = text?.Split('\n').Select(line => line.Trim()).ToList();

            var result = string.Join(Environment.NewLine, textSplit);

            return result;
        }

        return string.Empty;
    }

    private static bool IsRelatedIdOrMainIdField(bool isRelated, XmlNode node)
    {
        // In a related file, only a key field named RelatedId counts. Otherwise any field with
        // KeyField true qualifies.
        if (isRelated)
        {
            return node["KeyField"] != null && bool.Parse(node["KeyField"].InnerText) && node["Name"]?.InnerText == "RelatedId";
        }

        return node["KeyField"] != null && bool.Parse(node["KeyField"].InnerText);
    }
}
