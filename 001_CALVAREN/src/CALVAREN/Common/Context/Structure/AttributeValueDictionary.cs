/*
 * Lazy cache of attribute values keyed by attribute id plus dimension value. The indexer and
 * ContainsKey first call the inherited BringAttributeValueFromDb and only then read the inner
 * Dictionary. AddValuesFromService fetches one data set for the key, turns each row of its first
 * table into a value and attaches relations taken from its second table. Keys reports
 * SearchedKeys, and Clear empties both SearchedKeys and the stored values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using CALVAREN.Common.Helpers;

namespace CALVAREN.Common.Context.Structure
{
    public class AttributeValueDictionary : CachedDictionary<AttributeValueKey, List<AttributeValueStructure>>
    {
        public AttributeValueDictionary()
        {}

        /// <summary>
        /// Parses with the invariant culture, so "12.5" gives 12.5 in any locale; null or empty
        /// gives null, and other non-numeric text throws.
        /// </summary>
        private static double? GetRelationPercentageValue(string percentage)
        {
            if (!String.IsNullOrEmpty(percentage))
                return double.Parse(percentage, CultureInfo.InvariantCulture);
            return null;
        }

        protected override void AddValuesFromService(AttributeValueKey key)
        {
            // Requests every value for this attribute and dimension value in one call, from 0 up
            // to int.MaxValue; the data set is disposed as soon as its rows are read.
            using (var dataSet = ServiceCaller.GetAttributeValues(AttributeHelper.GetAttributeId(key.AttributeId), key.DimValue, 0, int.MaxValue))
                ReadDataSetRow(key, dataSet);
            // A key for which the service returned no rows still maps to an empty list, so the
            // indexer returns an empty list for it instead of throwing.
            if (!Dictionary.ContainsKey(key))
                Dictionary.Add(key, new List<AttributeValueStructure>());
        }

        /// <summary>
        /// Each row of table 0 becomes one value; the period columns must hold integers or
        /// int.Parse throws, and a null DIRECTREL_VALUE becomes an empty string.
        /// </summary>
        private void ReadDataSetRow(AttributeValueKey key, DataSet dataSet)
        {
            for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
            {
                var row = dataSet.Tables[0].Rows[i];
                var newValue = new AttributeValueStructure
                {
                    Attribute = row["ITM_CODE"].ToString(),
                    Code = row["IVL_CODE"].ToString(),
                    Status = row["IVL_SYSTAT"].ToString()
                };
                newValue.SetDescription(row["DESCRIPTION"].ToString());
                newValue.PeriodFrom = int.Parse(row["IVP_PERFROM"].ToString());
                newValue.PeriodTo = int.Parse(row["IVP_PERTO"].ToString());
                newValue.DirectRelationValue = row.IsNull("DIRECTREL_VALUE") ? string.Empty : row["DIRECTREL_VALUE"].ToString();

                var relations = GetRelations(newValue.Code, dataSet.Tables[1]);

                newValue.Relations.AddRange(relations);

                if (!Dictionary.ContainsKey(key))
                    Dictionary.Add(key, new List<AttributeValueStructure>());

                Dictionary[key].Add(newValue);
            }
        }

        private static IEnumerable<RelationValueStructure> GetRelations(string dimValue, DataTable table)
        {
            var relationsPerAttribute = new List<RelationValueStructure>();
            foreach (var relationsValues in table.Select("IVL_CODE = '" + dimValue?.Replace("'", "''") + "'")
                                                .OrderBy(r => int.Parse(r["RAL_LINENR"].ToString()))
                                                .GroupBy(r => r["RELATED_ATTRID"].ToString()))
            {
                var relation = relationsValues.Select((childRow, index) => new RelationValueStructure
                {
                    Value = childRow["DIRECTREL_VALUE"].ToString(),
                    Percentage = childRow.IsNull("RRL_PATR")
                        ? null
                        : GetRelationPercentageValue(childRow["RRL_PATR"].ToString()),
                    RelatedAttribute = childRow["RELATED_ATTRID"].ToString(),
                    LineNumber = index,
                    Description = childRow["DESCRIPTION"].ToString(),
                    DateFrom = childRow.IsNull("RRL_PEDAFR") ? null : (DateTime?)DateTime.ParseExact(childRow["RRL_PEDAFR"].ToString(), STATIC.LANGUAGE_CULTURE_DATE_FORMAT, CultureInfo.InvariantCulture),
                    DateTo = childRow.IsNull("RRL_PEDATO") ? null : (DateTime?)DateTime.ParseExact(childRow["RRL_PEDATO"].ToString(), STATIC.LANGUAGE_CULTURE_DATE_FORMAT, CultureInfo.InvariantCulture)
                });
                relationsPerAttribute.AddRange(relation);
            }
            return relationsPerAttribute;
        }

        public override void Clear()
        {
            SearchedKeys.Clear();
            Dictionary.Clear();
        }

        public override List<AttributeValueStructure> this[AttributeValueKey key]
        {
            get
            {
                BringAttributeValueFromDb(key);
                return Dictionary[key];
            }
            // Assigning goes straight to the base indexer with no service call.
            set { base[key] = value; }
        }

        /// <summary>
        /// Exposes the searched keys rather than the inner Dictionary's own keys.
        /// </summary>
        public override ICollection<AttributeValueKey> Keys => SearchedKeys;

        public override bool ContainsKey(AttributeValueKey key)
        {
            BringAttributeValueFromDb(key);
            return Dictionary.ContainsKey(key);
        }
    }
}
