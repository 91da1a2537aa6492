using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml;
using Agresso.Foundation;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Exceptions.Types;

namespace CALVAREN.Definition.Base
{
    internal abstract class HandlerBase
    {
        private static ResourceManager _resourceManager;
        protected static readonly Agresso.Interface.CoreServices.ISystemParameter SystemParameter = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.CoreServices.ISystemParameter>();
        private static readonly List<string> _resourcesList = new List<string>();

        protected static List<string> ResourcesList
        {
            get
            {
                // Filled once on first use; an empty resource set is scanned again on every
                // access.
                if (!_resourcesList.Any())
                {
                    foreach (var resource in ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true))
                    {
                        // Entries are DictionaryEntry values; only their keys, the template names,
                        // are kept for lookups.
                        _resourcesList.Add((string)((dynamic)resource).Key);
                    }
                }

                return _resourcesList;
            }
        }

        protected static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    // Single throws unless the assembly holds exactly one type whose full name
                    // contains both "CALVAREN" and "Properties.Resources".
                    var type = System.Reflection.Assembly.GetExecutingAssembly()
                        .GetTypes()
                        .Single(t =>
                            !string.IsNullOrEmpty(t.FullName) &&
                            t.FullName.Contains("CALVAREN") &&
                            t.FullName.Contains("Properties.Resources"));

                    _resourceManager = new ResourceManager(type.FullName, System.Reflection.Assembly.GetExecutingAssembly());
                }

                return _resourceManager;
            }
        }

        protected internal static string GetFieldDisplayName(XmlNode column)
        {
            // A numeric DisplayName is a key into the title table, e.g. "1234" gives
            // CalvarenContext.Titles[1234]; any other text is used as the display name as is, and a
            // missing one gives null.
            return int.TryParse(column["DisplayName"]?.InnerText, out int titleNumber)
                ? CalvarenContext.Titles[int.Parse(column["DisplayName"]?.InnerText ?? "40000")]
                : column["DisplayName"]?.InnerText;
        }

        /// <summary>
        /// XmlDocument for a custom template stored in the database.
        /// </summary>
        /// <param name="masterFile"></param>
        /// <returns></returns>
        protected internal static XmlDocument GetCustomXmlDocument(string masterFile)
        {
            var resultString = string.Empty;
            // Single quotes are doubled so a name containing a quote stays one SQL string literal.
            var escapedMasterFile = masterFile?.Replace("'", "''");

            // Null means no custom template row, so the caller falls back to the built-in
            // resource.
            if (!DatabaseContext.Current.ReadValue(new Sql($"SELECT xml FROM amfltemplate WHERE name = '{escapedMasterFile}'"), ref resultString))
            {
                return null;
            }

            var customXmlDocument = new XmlDocument();
            // Malformed XML throws here and is caught by the caller, which then uses the built-in
            // template.
            customXmlDocument.LoadXml(resultString);

            return customXmlDocument.HasChildNodes ? customXmlDocument : null;
        }

        /// <summary>
        /// XmlDocument for an internal file. 
        /// The document is read from the assembly's resources, from the entry named after the masterFile parameter. 
        /// </summary>
        /// <param name="masterFile">The name of the internal masterfile.</param>
        /// <returns>An XmlDocument containing the internal xml file.</returns>
        /// <exception cref="PopupException">If the file could not be found in the internal resources</exception>
        protected internal static XmlDocument GetInternalXmlDocument(string masterFile)
        {
            // Throws instead of returning null, so a master file with neither a custom nor a
            // built-in template cannot load.
            if (!ResourcesList.Contains(masterFile))
            {
                throw new PopupException($"Could not load '{masterFile}' from the internal resources", false);
            }

            // Releasing cached resource sets makes the next GetObject load them again.
            ResourceManager.ReleaseAllResources();

            var internalXmlDocument = new XmlDocument();
            var fieldsAsString = ResourceManager.GetObject(masterFile) as string;

            // A resource that is not a string yields an empty document, which gives no fields
            // rather than an error.
            if (fieldsAsString != null)
            {
                internalXmlDocument.LoadXml(fieldsAsString);
            }

            return internalXmlDocument;
        }
    }
}
