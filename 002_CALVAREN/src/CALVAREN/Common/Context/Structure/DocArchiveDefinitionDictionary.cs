/*
 * Loads document archive definitions by key from the service for the current session's client,
 * caching each result.
 */
namespace CALVAREN.Common.Context.Structure
{
    public class DocArchiveDefinitionDictionary : CachedDictionary<string, DocArchiveValueStructure>
    {
        protected override void AddValuesFromService(string key)
        {
            Dictionary.Add(key, ServiceCaller.GetDocArchiveDefinition(Agresso.Foundation.AppContext.Session.Client, key));
        }
    }
}
