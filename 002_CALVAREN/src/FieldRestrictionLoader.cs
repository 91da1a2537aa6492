using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.Restriction;

internal static class FieldRestrictionLoader
{
    internal static void LoadDataListRestriction(XmlElement typeRestriction, IField field)
    {
        // The parsed object
        var restriction = Factory.CreateObject<IDataListRestriction>();

        // The database column and table come from the field itself. Assembly, Type and Arguments
        // come from the XML and are null when their nodes are absent.
        restriction.DbField = field.DatabaseName;
        restriction.TableName = field.OwnerMasterFile.TableName;
        
        restriction.Assembly = typeRestriction.SelectSingleNode("Assembly")?.InnerText;
        restriction.Type = typeRestriction.SelectSingleNode("Type")?.InnerText;
        restriction.Arguments = typeRestriction.SelectSingleNode("Arguments")?.InnerText;

        field.Restriction = restriction;
    }

    internal static void LoadFixedRestriction(XmlElement typeRestriction, IField field)
    {
        // A fixed restriction with fixed values
        var restriction = Factory.CreateObject<IFixedRestriction>();

        // Parse and set the fixed values
        restriction.SetFixedValues(ParseFixedValues(typeRestriction.SelectNodes("Value")));

        field.Restriction = restriction;
    }

    internal static void LoadQueryRestriction(XmlElement typeRestriction, IField field)
    {
        // The restriction builder
        IQueryRestriction restriction;

        // Get the filter by client setting
        var filterByClient = typeRestriction.SelectSingleNode("FilterByClient");
        var filterByStatus = typeRestriction.SelectSingleNode("FilterByStatus");

        // Grab a query builder
        restriction = Factory.CreateObject<IQueryRestriction>();

        // Build it
        restriction.ValueCol = typeRestriction.SelectSingleNode("ValueCol")?.InnerText;
        restriction.DescriptionCol = typeRestriction.SelectSingleNode("DescriptionCol")?.InnerText;
        restriction.TableName = typeRestriction.SelectSingleNode("TableName")?.InnerText;
        // A missing FilterByClient node means false. Text that is not a boolean makes bool.Parse
        // throw.
        restriction.FilterByClient = filterByClient != null && bool.Parse(filterByClient.InnerText);
        restriction.FilterByStatus = filterByStatus != null ? filterByStatus.InnerText : null;
        // Grab the fixed filters
        restriction.Filters = ParseQueryFilters(typeRestriction.SelectNodes("Filter"));

        field.Restriction = restriction;

        // Now analyze the filters for special variables
        foreach (var filter in restriction.Filters)
        {
            filter.Value = GetSystemVariableValue(filter.Value);
        }
    }

    internal static void LoadRawQueryRestriction(XmlElement typeRestriction, IField field)
    {
        // Grab the restriction body
        var body = typeRestriction.SelectSingleNode("Query")?.InnerText;

        // Placeholders are swapped for session and context values each time the restriction is
        // loaded, so the query text follows the current client and context. The period is today's
        // year and month, for example 202403 for any day in March 2024.
        body = body?.Replace("##client##", Agresso.Foundation.AppContext.Session.Client);
        body = body?.Replace("##pay_client##", CalvarenContextAlternativeClient.SupplierClient);
        body = body?.Replace("##leg_act_cli##", CalvarenContextAlternativeClient.CustomerClient);
        body = body?.Replace("##period##", DateTime.Today.ToString("yyyyMM"));
        body = body?.Replace("##companylanguage##", CalvarenContext.CompanyLanguage);

        // Replace new lines with blankspace, hotfix for SQL/mssql study profile search
        body = body?.Trim().Replace('\r', ' ');

        var restriction = Factory.CreateObject<IRawQueryRestriction>();

        restriction.Query = body;

        // Set the restriction on the field
        field.Restriction = restriction;
    }

    internal static void LoadRelationRestriction(XmlElement typeRestriction, IField field)
    {
        var restriction = Factory.CreateObject<IRelationRestriction>();
        restriction.AttributeId = typeRestriction.SelectSingleNode("AttributeId")?.InnerText;

        // When no attribute id is given, the id of the owner master file's attribute is used
        // instead.
        if (string.IsNullOrEmpty(restriction.AttributeId))
        {
            //grab the attibute ID by the master file code name and set it as default in the restriction
            restriction.AttributeId = AttributeHelper.GetAttributeId(field.OwnerMasterFile.Attribute);
        }

        field.Restriction = restriction;
    }

    internal static void LoadFieldRestriction(XmlElement typeRestriction, IField field)
    {
        var restriction = Factory.CreateObject<IFieldRestriction>();
        var restrictingFieldName = typeRestriction.SelectSingleNode("FieldName")?.InnerText;

        restriction.FieldName = restrictingFieldName;

        // MasterFileName is set only when the node exists, so any value the restriction already
        // holds is otherwise kept.
        if (typeRestriction.SelectSingleNode("MasterFileName") != null)
        {
            restriction.MasterFileName = typeRestriction.SelectSingleNode("MasterFileName")?.InnerText;
        }

        field.Restriction = restriction;
    }

    internal static void LoadAttributeRestriction(XmlElement typeRestriction, IField field)
    {
        var restriction = Factory.CreateObject<IAttributeRestriction>();
        restriction.AttributeId = typeRestriction.SelectSingleNode("AttributeId")?.InnerText;

        field.Restriction = restriction;
    }

    internal static void LoadParameterRestriction(XmlElement typeRestriction, IField field)
    {
        var paramName = typeRestriction.SelectSingleNode("Parameter")?.InnerText;
        // An unknown parameter name gives null here instead of throwing.
        var param = CalvarenContext.Parameters.ContainsKey(paramName) ? CalvarenContext.Parameters[paramName] : null;

        // The parameter's value is used as an attribute id only if that id resolves to an
        // attribute. In every other case the field is limited to the single empty value.
        if (param != null && !string.IsNullOrEmpty(param.Value) &&
            !string.IsNullOrEmpty(AttributeHelper.GetAttributeById(param.Value)))
        {
            var restriction = Factory.CreateObject<IAttributeRestriction>();
            restriction.AttributeId = param.Value;

            field.Restriction = restriction;
        }
        else
        {
            var restriction = Factory.CreateObject<IFixedRestriction>();
            restriction.SetFixedValues(new[] { new ValueDescriptionStructure("", "Empty") });

            field.Restriction = restriction;
        }
    }

    internal static void LoadSystemValueRestriction(XmlElement typeRestriction, IField field)
    {
        var restriction = Factory.CreateObject<ISystemValueRestriction>();
        restriction.SystemValueParameter = typeRestriction.SelectSingleNode("Name")?.InnerText;

        field.Restriction = restriction;
    }

    /// <summary>
    /// This method generates the automatically defined restriction of each database field type.
    /// </summary>
    /// <param name="flexiField">The flexi field.</param>
    /// <returns></returns>
    internal static IRestrictionBase CreateRestrictionByType(FlexiFieldContextDefinition flexiField)
    {
        // Any exception thrown while building a type restriction is swallowed, and the method
        // falls through to return null, as it does for types it does not handle.
        try
        {
            // Depending on the data type
            if (flexiField.Type == "X" ||
                (flexiField.Type == "A" && !string.IsNullOrEmpty(flexiField.Attribute)))
            {
                return GenerateExternalDataTypeRestriction(flexiField);
            }
            if (flexiField.Type == "B")
            {
                return CreateBooleanRestriction(flexiField);
            }
            if (flexiField.Type == "H" || flexiField.Type == "G" || flexiField.Type == "R" || flexiField.Type == "T")
            {
                // H and G count as child types here. The value passed is inverted again when
                // stored on the restriction.
                return CreateParentChildRestriction(flexiField, flexiField.Type == "H" || flexiField.Type == "G");
            }
        }
        catch (Exception)
        {
        }

        // Standard restrictions now
        return null;
    }

    internal static IRestrictionBase CreateTrueFalseRestriction()
    {
        var restriction = Factory.CreateObject<IFixedRestriction>();

        restriction.SetFixedValues(new List<ValueDescriptionStructure>
        {
            new ValueDescriptionStructure("TRUE", "True Value"),
            new ValueDescriptionStructure("FALSE", "False Value")
        });

        return restriction;
    }

    /// <summary>
    /// Generates the boolean restriction.
    /// </summary>
    /// <param name="flexiField">The flexi field definition this restriction is for.</param>
    internal static IRestrictionBase CreateBooleanRestriction(FlexiFieldContextDefinition flexiField)
    {
        var restriction = CreateTrueFalseRestriction();

        if (!flexiField.Mandatory)
        {
            // Optional booleans list the empty value first, ahead of TRUE and FALSE.
            restriction.AddAcceptedValue(0, new ValueDescriptionStructure("", "Empty"));
        }

        return restriction;
    }

    /// <summary>
    /// Generates the local data type restriction.
    /// </summary>
    /// <param name="flexiField">The flexi field.</param>
    /// <param name="isChild">if set to <c>true</c> [is child].</param>
    /// <returns></returns>
    internal static IRestrictionBase CreateParentChildRestriction(FlexiFieldContextDefinition flexiField, bool isChild)
    {
        var isChildLocal = isChild;

        var ownerFlexiField =
            flexiField.ParentFlexiGroup.Fields.FirstOrDefault(ff => ff.FieldName == flexiField.Owner);

        // The owner needs to be defined in the context definition of the flexi group
        if (ownerFlexiField == null)
            return null;

        var restriction = Factory.CreateObject<IParentChildRestriction>();

        restriction.FlexiFieldAttribute = flexiField.Attribute;
        restriction.OwnerAttribute = ownerFlexiField.Attribute;
        // The flag is stored inverted: types H and G pass isChild true, so their restriction gets
        // IsChild false, while R and T get IsChild true.
        restriction.IsChild = !isChildLocal;
        restriction.Mandatory = flexiField.Mandatory;
        return restriction;
    }

    /// <summary>
    /// Generates the external data type restrictions.
    /// </summary>
    /// <param name="flexiField">The flexi field definition this restriction is for.</param>
    /// <returns></returns>
    private static IRestrictionBase GenerateExternalDataTypeRestriction(FlexiFieldContextDefinition flexiField)
    {
        IRestrictionBase restriction = Factory.CreateObject<IAttributeRestriction>();

        var attributeRestriction = (IAttributeRestriction)restriction;

        attributeRestriction.AttributeId = AttributeHelper.GetAttributeId(flexiField.Attribute);

        // The empty value is accepted only for optional fields. Mandatory ones must name an
        // attribute value.
        if (!flexiField.Mandatory)
        {
            // Accept empty values as well
            attributeRestriction.AddAcceptedValue(0, new ValueDescriptionStructure("", "Empty"));
        }

        return restriction;
    }

    internal static void LoadAdditionalValues(XmlElement typeRestriction, IField field)
    {
        /* Explicitly set the list of values accepted - in addition to the ones determined by the restriction */
        var additionalValuesNode = typeRestriction.SelectSingleNode("AdditionalValues");
        if (additionalValuesNode != null)
        {
            var additionalValuesCollection =
                from XmlNode valueNode in additionalValuesNode.SelectNodes("Value")
                select CreateValueDescription(valueNode);
            // The extra values are inserted at the front of the accepted values. This relies on
            // field.Restriction having been set by an earlier load call, or it throws.
            field.Restriction.AddAcceptedValues(0, additionalValuesCollection);
        }
    }

    /// <summary>
    /// Parses the empty accepted.
    /// </summary>
    /// <param name="typeRestriction">The type restriction.</param>
    /// <param name="field">The field.</param>
    internal static void LoadAcceptEmpty(XmlElement typeRestriction, IField field)
    {
        // A missing AcceptEmpty node leaves the restriction unchanged. Text that is not "true" or
        // "false" makes bool.Parse throw.
        if (typeRestriction.SelectSingleNode("AcceptEmpty") != null)
        {
            if (bool.Parse(typeRestriction.SelectSingleNode("AcceptEmpty")?.InnerText))
            {
                // Add the empty valued option
                field.Restriction.AddAcceptedValue(0, new ValueDescriptionStructure("", "Empty"));
                // The empty entry is added at index 0 so it comes first, and AcceptsEmpty is set
                // alongside it.
                field.Restriction.AcceptsEmpty = true;
            }
        }
    }

    internal  static void LoadAcceptEverything(XmlElement typeRestriction, IField field)
    {
        if (typeRestriction.SelectSingleNode("AcceptEverything") != null)
        {
            string type = typeRestriction.SelectSingleNode("AcceptEverything").InnerText;
            switch (type)
            {
                // "#" stands for any value. Numerical clears alphanumeric acceptance, while
                // Alphanumerical accepts both kinds. Any other text is ignored without error.
                case "Numerical":
                    field.Restriction.AcceptsNumerical = true;
                    field.Restriction.AcceptsAlphanumerical = false;
                    field.Restriction.AddAcceptedValue(0, new ValueDescriptionStructure("#", "Every number value"));
                    break;

                case "Alphanumerical":
                    field.Restriction.AcceptsNumerical = true;
                    field.Restriction.AcceptsAlphanumerical = true;
                    field.Restriction.AddAcceptedValue(0, new ValueDescriptionStructure("#", "Every alphanumerical value"));
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Checks node for accepted fields, splits each node value into the restricting field and the key value and adds them to the restriction
    /// </summary>
    /// <param name="typeRestriction"></param>
    /// <param name="field"></param>
    internal static void LoadAcceptFields(XmlElement typeRestriction, IField field)
    {
        var acceptedFieldlist = new List<AcceptedField>();
        foreach (var allowedFieldNode in typeRestriction.SelectNodes("AcceptField").Cast<XmlNode>().Where(n => n != null).Select(c=>c.InnerText))
        {
            // Each entry must have the form "field;key" with at least one semicolon, or indexing
            // element 1 throws. Anything after a second semicolon is ignored.
            var allowedField = new AcceptedField(allowedFieldNode.Split(';')[0], allowedFieldNode.Split(';')[1]);
            acceptedFieldlist.Add(allowedField);
        }
        // The restriction is left untouched when no AcceptField node exists.
        if (acceptedFieldlist.Count > 0)
            field.Restriction.AddAcceptedFields(acceptedFieldlist);
    }

    /// <summary>
    /// Parses the fixed values.
    /// </summary>
    /// <param name="listNodes">The <see cref="XmlNodeList"/> with the newly defined valid values.</param>
    private static IEnumerable<ValueDescriptionStructure> ParseFixedValues(XmlNodeList listNodes)
    {
        var listValidElements =
                from XmlNode valueNode in listNodes
                select CreateValueDescription(valueNode);
        // ToList evaluates the values immediately, so system variables are resolved at load time
        // and not each time the list is enumerated.
        return listValidElements.ToList();
    }

    /// <summary>
    /// Creates a value description from the code and description of a value node.
    /// </summary>
    /// <param name="valueNode">The value node.</param>
    private static ValueDescriptionStructure CreateValueDescription(XmlNode valueNode)
    {
        // Only the code is checked for a system variable; the description is used as it is. A
        // missing Code or Description node gives null.
        return new ValueDescriptionStructure(
            GetSystemVariableValue(valueNode.SelectSingleNode("Code")?.InnerText),
            valueNode.SelectSingleNode("Description")?.InnerText);
    }

    /// <summary>
    /// Parses the query filters.
    /// </summary>
    /// <param name="filterNodes">The <see cref="XmlNodeList"/> with the filters.</param>
    /// <returns>The filters.</returns>
    private static List<IQueryFilter> ParseQueryFilters(XmlNodeList filterNodes)
    {
        var validFilters =
            from XmlNode node in filterNodes
            select new { node, value = node.SelectSingleNode("Value")?.InnerText } into
            allNodes
            select ParseSingleFilter(allNodes.node, allNodes.value);

        // As with fixed values, ToList resolves the filters once here.
        return validFilters.ToList();
    }

    /// <summary>
    /// Parses the single filter and creates a <see cref="IQueryFilter"/>
    /// </summary>
    /// <param name="filterNode">The filter node.</param>
    /// <returns>A valid <see cref="IQueryFilter"/></returns>
    private static IQueryFilter ParseSingleFilter(XmlNode filterNode, string theValue)
    {
        var filter = Factory.CreateObject<IQueryFilter>();

        filter.Column = filterNode.SelectSingleNode("Column")?.InnerText;
        filter.Value = GetSystemVariableValue(theValue);
        return filter;
    }

    /// <summary>
    /// Gets the system variable value.
    /// </summary>
    /// <param name="variableName">Name of the variable.</param>
    /// <returns></returns>
    private static string GetSystemVariableValue(string variableName)
    {
        // Only an exact, whole-string match is replaced; a variable embedded inside longer text is
        // left as it is. Null or any other value is returned unchanged.
        switch (variableName)
        {
            case "#parameter$sys_setup_code$parameter#":
                return CalvarenContext.SystemSetupCode;

            case "#parameter$client$parameter#":
                return Agresso.Foundation.AppContext.Session.Client;

            default:
                return variableName;
        }
    }
}
