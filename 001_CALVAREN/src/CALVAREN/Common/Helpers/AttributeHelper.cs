/*
 * Answers questions about attributes and their values from AttributeRegistry: whether an attribute
 * exists, is an asset, or has too many values to load at once, and which of its values exist or
 * are active. Value lookups go through the registry's value dictionary, keyed by attribute and
 * value. Active means status "N", and the active lookups filter the status-independent ones.
 */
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
        /// <summary>Attributes with more values than the limit are looked up value by value.</summary>
        public static bool AttributeValueListShouldBeUsed(string attribute)
        {
            // Example: with ValueLimit 100, an attribute with 150 values gives true and one with
            // 80 gives false; an attribute the registry does not know gives false.
            return AttributeRegistry.GetAttributes().TryGetValue(attribute, out var definition) && definition.ValuesCount > AppSettings.Instance.ValueLimit;
        }

        /// <summary>All values of the attribute, whatever their status.</summary>
        public static IEnumerable<AttributeValueStructure> GetStatusIndependentAttributeValues(string attribute)
        {
            // A key with a null value stands for the whole attribute rather than a single value.
            return AttributeRegistry.GetAttributeValues()[new AttributeValueKey(attribute, null)];
        }

        public static AttributeValueStructure GetStatusIndependentAttributeValue(string attribute, string value)
        {
            // The entry for the key is searched again by Code; FirstOrDefault gives null when no
            // value has that code.
            return AttributeRegistry.GetAttributeValues()[new AttributeValueKey(attribute, value)].FirstOrDefault(v => v.Code == value);
        }

        public static AttributeValueStructure GetActiveAttributeValue(string attribute, string value)
        {
            var found = GetStatusIndependentAttributeValue(attribute, value);
            // A value that exists but has any status other than "N" is treated as not found.
            return found != null && found.Status == ActiveStatus ? found : null;
        }

        public static IEnumerable<ValueDescriptionStructure> GetActiveAttributeValues(string attribute)
        {
            return GetStatusIndependentAttributeValues(attribute).Where(v => v.Status == ActiveStatus);
        }

        public static AttributeValueStructure GetAttributeValueById(string attribute, string value)
        {
            return GetStatusIndependentAttributeValue(attribute, value);
        }

        public static bool ActiveValueExists(string attribute, string value)
        {
            return GetActiveAttributeValue(attribute, value) != null;
        }

        /// <summary>The status the ERP gives an active value.</summary>
        private const string ActiveStatus = "N";

        public static bool AttributeIsAsset(string attribute)
        {
            return AttributeRegistry.GetAssetAttributes().ContainsKey(attribute);
        }

        public static string GetAttributeId(string attribute)
        {
            if (!AttributeRegistry.GetAttributes().ContainsKey(attribute))
            {
                // Unknown attributes throw instead of returning null; GetAttributeById below
                // returns an empty string instead.
                throw new Exception("Attribute: " + attribute + " does not exist or is closed");
            }

            return AttributeRegistry.GetAttributes()[attribute].AttributeId;
        }

        public static string GetAttributeById(string attributeId)
        {
            // Attributes are scanned linearly by id; when none matches, the result is an empty
            // string rather than null.
            var attribute = AttributeRegistry.GetAttributes().Values.FirstOrDefault(x => x.AttributeId == attributeId);
            return attribute == null ? string.Empty : attribute.Attribute;
        }
    }
}
