/*
 * Loads report XML templates either from the assembly's embedded resources or from the
 * amfltemplate table, and resolves display names. The resource manager and the list of resource
 * names are cached in static fields on first use and shared by all subclasses, so
 * LoadEmbeddedTemplate depends on GetResourceNames and GetResourceManager building that cache.
 */
using CALVAREN.Common;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using CALVAREN.Common.Context;
using CALVAREN.Common.Exceptions.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml;

internal abstract class ReportResources
{
    protected static readonly ISystemParameter systemParameter = ObjectFactory.CreateInstance<ISystemParameter>();

    private static System.Resources.ResourceManager resourceManager;

    /// <summary>
    /// Filled once from the invariant-culture resource set by GetResourceNames, then reused.
    /// </summary>
    private static readonly List<string> resourceNames = new List<string>();

    protected internal static string GetDisplayName(XmlNode node)
	{
		var displayName = node["DisplayName"]?.InnerText;
		// A numeric DisplayName is used as an index into CalvarenContext.Titles; any other value,
		// including a missing node (null), is returned unchanged.
		if (!Int32.TryParse(displayName, out int title))
		{
			return displayName;
		}
		// For example, a DisplayName of "3" returns CalvarenContext.Titles[3].
		return CalvarenContext.Titles[title];
	}

    protected internal static XmlDocument LoadEmbeddedTemplate(string name)
    {
        // A name that is not in the invariant-culture resource set raises a PopupException.
        if (!GetResourceNames().Contains(name))
        {
            throw new PopupException("Could not load '" + name + "' from the internal resources", false);
        }

        GetResourceManager().ReleaseAllResources();

        var xmlDocument = new XmlDocument();
        // A resource that is not a string leaves the document empty, and that empty document is
        // returned.
        if (GetResourceManager().GetObject(name) is string xml)
        {
            xmlDocument.LoadXml(xml);
        }

        return xmlDocument;
    }

	/// <summary>
	/// Look up a template
	/// </summary>
	protected internal static XmlDocument LoadTemplate(string name)
	{
		var xml = string.Empty;
		var sql = new Sql("SELECT xml FROM amfltemplate WHERE name = '" + (name ?? string.Empty).Replace("'", "''") + "'");

		var result = DatabaseContext.Current.ReadValue(sql, ref xml);

		// Returns null when no row is read or when the loaded document has no child nodes.
		if (!result)
		{
			return null;
	    }

	    var xmlDocument = new XmlDocument();
	    xmlDocument.LoadXml(xml);

	    if (!xmlDocument.HasChildNodes)
	    {
		    return null;
	    }

	    return xmlDocument;
	}

	protected static List<string> GetResourceNames()
	{
		// The list is filled only while it is empty, so an assembly without resources is scanned
		// again on every call.
		if (!(CollectionHelpers.ListHasItems<string>(resourceNames)))
		{
			foreach (System.Collections.DictionaryEntry resource in GetResourceManager().GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true))
			{
				resourceNames.Add((string)(resource.Key));
			}
		}

		return resourceNames;
	}

    protected static System.Resources.ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
	        // Single throws unless exactly one type in the assembly has both "CALVAREN" and
	        // "Properties.Resources" in its full name.
	        resourceManager = new ResourceManager(System.Reflection.Assembly.GetExecutingAssembly().GetTypes().Single(type => !string.IsNullOrEmpty(type.FullName) && type.FullName.Contains("CALVAREN") && type.FullName.Contains("Properties.Resources")).FullName, System.Reflection.Assembly.GetExecutingAssembly());
        }

        return resourceManager;
    }
}
