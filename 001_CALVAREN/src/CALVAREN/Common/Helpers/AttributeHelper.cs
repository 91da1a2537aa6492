using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Structure;

namespace CALVAREN.Common.Helpers
{
    /// <summary>
    /// Attribute lookups of the client, over the definitions the context loaded (the server's
    /// AttributeHelper does the same over its own context).
    /// </summary>
    public static class AttributeHelper
    {
        /// <summary>The values of each attribute the client has read, by attribute.</summary>
        public static Dictionary<string, List<AttributeValueStructure>> Values { get; } = new Dictionary<string, List<AttributeValueStructure>>();

        /// <summary>Attributes with more values than the limit are looked up value by value.</summary>
        public static bool AttributeValueListShouldBeUsed(string attribute)
        {
            return AttributeRegistry.GetAttributes().TryGetValue(attribute, out var definition) && definition.ValuesCount > AppSettings.Instance.ValueLimit;
        }

        public static IEnumerable<AttributeValueStructure> GetStatusIndependentAttributeValues(string attribute)
        {
            return Values.TryGetValue(attribute, out var values) ? values : new List<AttributeValueStructure>();
        }

        public static AttributeValueStructure GetStatusIndependentAttributeValue(string attribute, string value)
        {
            return GetStatusIndependentAttributeValues(attribute).FirstOrDefault(v => v.Code == value);
        }

        public static IEnumerable<ValueDescriptionStructure> GetActiveAttributeValues(string attribute)
        {
            return GetStatusIndependentAttributeValues(attribute).Where(v => v.Status == "N");
        }

        public static AttributeValueStructure GetAttributeValueById(string attribute, string value)
        {
            return GetStatusIndependentAttributeValue(attribute, value);
        }

        public static bool ActiveValueExists(string attribute, string value)
        {
            return GetActiveAttributeValues(attribute).Any(v => v.Code == value);
        }

        public static bool AttributeIsAsset(string attribute)
        {
            return AttributeRegistry.GetAssetAttributes().ContainsKey(attribute);
        }

        public static string GetAttributeId(string attribute)
        {
            if (!AttributeRegistry.GetAttributes().ContainsKey(attribute))
            {
                throw new Exception("Attribute: " + attribute + " does not exist or is closed");
            }

            return AttributeRegistry.GetAttributes()[attribute].AttributeId;
        }

        public static string GetAttributeById(string attributeId)
        {
            var attribute = AttributeRegistry.GetAttributes().Values.FirstOrDefault(x => x.AttributeId == attributeId);
            return attribute == null ? string.Empty : attribute.Attribute;
        }
    }
}
