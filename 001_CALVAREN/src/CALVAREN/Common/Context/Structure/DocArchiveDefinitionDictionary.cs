/*
 * Lazily caches one document-archive definition per key, each fetched by a single service call; a
 * second constructor seeds the cache from an existing dictionary.
 */
using System.Collections.Generic;
using CALVAREN.Common.Helpers;

namespace CALVAREN.Common.Context.Structure
{
    public class DocArchiveDefinitionDictionary : CachedDictionary<string, DocArchiveValueStructure>
    {
        public DocArchiveDefinitionDictionary() : base()
        {
        }

        protected override void AddValuesFromService(string key)
        {
            // Dictionary.Add throws if the key is already stored.
            Dictionary.Add(key, ServiceCaller.GetDocArchiveStructure(key));
        }

        public DocArchiveDefinitionDictionary(IDictionary<string, DocArchiveValueStructure> dictionary) : base(dictionary)
        {
        }
    }
}
