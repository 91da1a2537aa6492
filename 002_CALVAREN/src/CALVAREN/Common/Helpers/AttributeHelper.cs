/*
 * Reads attribute values and their relations from per-attribute temp tables and maps the rows into
 * value structures. Each public lookup first makes sure the attribute has a pair of temp table
 * names in a static cache: one table for values and one for relations. On first use it creates
 * them through the shared service and temp table context, then builds SQL against those tables.
 * Multi-row reads go through readBulkAttributes, which loads the value and relation result sets
 * and attaches to each value its relation rows, ordered and grouped by getRelationValues. Init
 * starts a fresh temp table context and Clear disposes it, and both empty the cache. Attribute ids
 * and existence checks come from the CalvarenContext definitions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Foundation;
using Agresso.Types;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Service;

namespace CALVAREN.Common.Helpers
{
    public static class AttributeHelper
    {
        public const int MaxValuesInMemory = 1000000;

        /// <summary>
        /// A single service instance shared by every call; calvarenService() returns it.
        /// </summary>
        private static readonly CALVARENService _calvarenService = new CALVARENService();
        /// <summary>
        /// Maps an attribute name to the names of its values temp table and relations temp table.
        /// Each lookup fills it lazily on first use of that attribute, and keys use the default
        /// case-sensitive string comparer.
        /// </summary>
        private static readonly Dictionary<string, (string dimValTt, string relValTT)> _activeAttValTables =
            new Dictionary<string, (string dimValTt, string relValTT)>();
        /// <summary>
        /// The temp tables named in the cache are created under this context, so the two are reset
        /// together by Init and Clear.
        /// </summary>
        private static TempTableContext _tempTableContext = new TempTableContext();

        private static CALVARENService calvarenService()
        {
            return _calvarenService;
        }

        /// <summary>
        /// Replaces the context and empties the cache, so later lookups create their temp tables
        /// again under the new context instead of reusing names made under the previous one.
        /// </summary>
        public static void Init()
        {
            _tempTableContext = new TempTableContext();
            _activeAttValTables.Clear();
        }

        /// <summary>
        /// Disposes the current context and empties the cache; the null-conditional call tolerates
        /// a null context.
        /// </summary>
        public static void Clear()
        {
            _tempTableContext?.Dispose();
            _activeAttValTables.Clear();
        }

        public static bool AttributeIsAsset(string attribute)
        {
            // Membership follows the comparer of the AssetAttributes dictionary.
            return CalvarenContext.AssetAttributes.ContainsKey(attribute);
        }

        /// <summary>
        /// If an attribute does not have any values it is not of interest for CALVAREN
        /// Validate that an attribute has values
        /// </summary>
        /// <param name="attribute">The attribute to check</param>
        /// <returns>True if the attribute has values, else false</returns>
        public static bool ValidateAttributeHasValues(string attribute)
        {
            // An attribute missing from the definitions counts as having no values rather than
            // throwing, unlike GetAttributeId.
            if (CalvarenContext.AttributeDefinitions.ContainsKey(attribute))
            {
                return CalvarenContext.AttributeDefinitions[attribute].ActiveValuesCount > 0;
            }

            return false;
        }

        /// <summary>
        /// Get all active attribute values for the specified attribute
        /// </summary>
        public static IEnumerable<ValueDescriptionStructure> GetActiveAttributeValues(string attribute)
        {
            // Because this method is an iterator, none of its body runs until the caller starts
            // enumerating, including this temp table creation. The nested connection stays open
            // until enumeration ends or the enumerator is disposed.
            if (!_activeAttValTables.ContainsKey(attribute))
            {
                _activeAttValTables.Add(attribute,
                    calvarenService().GetAttributeValuesTempTable(_tempTableContext, GetAttributeId(attribute)));
            }

            using (var db = DatabaseContext.CreateNestedConnection())
            {
                // Only rows whose status is 'N' are read, and only their value and description
                // columns are mapped.
                var sql = $"SELECT * FROM {_activeAttValTables[attribute].dimValTt} WHERE status = 'N'";

                using (var dataSet = new DataSet())
                {
                    using (var dt = new DataTable())
                    {
                        db.Read(sql, dt);
                        dataSet.Tables.Add(dt);
                    }

                    // The whole result set is loaded before the first item is yielded, so a caller
                    // that stops early has still read every row.
                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        DataRow row = dataSet.Tables[0].Rows[i];
                        yield return new ValueDescriptionStructure
                        {
                            Value = row["value"].ToString(),
                            Description = row["description"].ToString()
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Get all attribute values for the specified attribute and return relations
        /// </summary>
        public static IEnumerable<AttributeValueStructure> GetStatusIndependentAttributeValues(string attribute)
        {
            if (!_activeAttValTables.ContainsKey(attribute))
            {
                _activeAttValTables.Add(attribute,
                    calvarenService().GetAttributeValuesTempTable(_tempTableContext, GetAttributeId(attribute)));
            }

            // No status filter applies here: every row of both temp tables is read, and relations
            // are matched in memory, so the whole attribute is loaded at once.
            var sql = $"SELECT * FROM {_activeAttValTables[attribute].dimValTt}";
            var relSql = $"SELECT * FROM {_activeAttValTables[attribute].relValTT}";

            return readBulkAttributes(sql, relSql);
        }

        /// <summary>
        /// Get all attribute values by relation. Filter by related dimension value if supplied
        /// </summary>
        public static List<AttributeValueStructure> GetAttributeValuesByRelation(string attribute,
            string relatedAttribute, string relatedDimValue = null)
        {
            if (!_activeAttValTables.ContainsKey(attribute))
            {
                _activeAttValTables.Add(attribute,
                    calvarenService().GetAttributeValuesTempTable(_tempTableContext, GetAttributeId(attribute)));
            }

            // A subquery on value keeps only value rows that have a matching relation row, each once.
            // Without relatedDimValue, every value related to any value of relatedAttribute is
            // returned.
            var sql =
                $"SELECT m.* FROM {_activeAttValTables[attribute].dimValTt} m WHERE m.value IN (SELECT d.value FROM {_activeAttValTables[attribute].relValTT} d WHERE d.relation_attribute = '{escapeSqlValue(relatedAttribute)}'";

            // An empty relatedDimValue is treated like null, so no relation_value filter is added.
            if (!string.IsNullOrEmpty(relatedDimValue))
            {
                sql += $" AND d.relation_value = '{escapeSqlValue(relatedDimValue)}'";
            }

            // The IN subquery is left open above so the optional filter lands inside it. With
            // relatedAttribute "X" and relatedDimValue "A", the text ends "WHERE
            // d.relation_attribute = 'X' AND d.relation_value = 'A')".
            sql += ")";

            // The relation query applies the same filters as the value query, so both
            // result sets cover the same values.
            var relSql =
                $"SELECT d.* FROM {_activeAttValTables[attribute].relValTT} d INNER JOIN {_activeAttValTables[attribute].dimValTt} m ON m.value = d.value WHERE d.relation_attribute = '{escapeSqlValue(relatedAttribute)}'";

            if (!string.IsNullOrEmpty(relatedDimValue))
            {
                relSql += $" AND d.relation_value = '{escapeSqlValue(relatedDimValue)}'";
            }

            // readBulkAttributes attaches only the filtered relation rows, so each returned
            // value's Relations holds just its relations to relatedAttribute, and to
            // relatedDimValue if one was given.
            return readBulkAttributes(sql, relSql);
        }

        public static AttributeValueStructure GetStatusIndependentAttributeValue(string attribute, string dimValue)
        {
            if (!_activeAttValTables.ContainsKey(attribute))
            {
                _activeAttValTables.Add(attribute,
                    calvarenService().GetAttributeValuesTempTable(_tempTableContext, GetAttributeId(attribute)));
            }

            var sql = $"SELECT * FROM {_activeAttValTables[attribute].dimValTt} WHERE value = '{escapeSqlValue(dimValue)}'";
            // Relations are filtered by the same value, so readBulkAttributes only scans the
            // relation rows of this one value.
            var relSql = $"SELECT * FROM {_activeAttValTables[attribute].relValTT} WHERE value = '{escapeSqlValue(dimValue)}'";

            // If the table holds several rows for the value, only the first one read is taken.
            return CollectionHelpers.ListFirstOrDefault(readBulkAttributes(sql, relSql));
        }

        public static AttributeValueStructure GetActiveAttributeValue(string attribute, string dimValue)
        {
            if (!_activeAttValTables.ContainsKey(attribute))
            {
                _activeAttValTables.Add(attribute,
                    calvarenService().GetAttributeValuesTempTable(_tempTableContext, GetAttributeId(attribute)));
            }

            // The status filter applies only to the value row. Relation rows are read whatever
            // their status and are kept only when the value row itself is returned.
            var sql = $"SELECT * FROM {_activeAttValTables[attribute].dimValTt} WHERE value = '{escapeSqlValue(dimValue)}' AND status = 'N'";
            var relSql = $"SELECT * FROM {_activeAttValTables[attribute].relValTT} WHERE value = '{escapeSqlValue(dimValue)}'";

            return CollectionHelpers.ListFirstOrDefault(readBulkAttributes(sql, relSql));
        }

        public static bool ActiveValueExists(string attribute, string dimValue)
        {
            if (!_activeAttValTables.ContainsKey(attribute))
            {
                _activeAttValTables.Add(attribute,
                    calvarenService().GetAttributeValuesTempTable(_tempTableContext, GetAttributeId(attribute)));
            }

            using (var db = DatabaseContext.CreateNestedConnection())
            {
                TCounter rows = TCounter.ZeroCounter();
                db.ReadValue(new Sql($"SELECT COUNT(*) FROM {_activeAttValTables[attribute].dimValTt} WHERE value = '{escapeSqlValue(dimValue)}' AND status = 'N'"),
                    ref rows);

                // The result is true when GetActiveAttributeValue returns a row for this value
                // with status 'N'.
                return GetActiveAttributeValue(attribute, dimValue) != null;
            }
        }

        public static string GetAttributeId(string attribute)
        {
            if (!CalvarenContext.AttributeDefinitions.ContainsKey(attribute))
            {
                // Every lookup that has to create temp tables passes through here, so an unknown
                // attribute fails with this exception before any SQL is built.
                throw new Exception("Attribute: " + attribute + " does not exist or is closed");
            }

            return CalvarenContext.AttributeDefinitions[attribute].AttributeId;
        }

        public static string GetAttributeById(string attributeId)
        {
            // Returns an empty string when no definition has the id. Single below throws
            // InvalidOperationException if more than one definition shares it.
            if (!CalvarenContext.AttributeDefinitions.Values.Any(x => x.AttributeId == attributeId))
                return string.Empty;
            return CalvarenContext.AttributeDefinitions.Values.Single(x => x.AttributeId == attributeId).Attribute;
        }

        private static List<AttributeValueStructure> readBulkAttributes(string sql, string relSql)
        {
            using (var db = DatabaseContext.CreateNestedConnection())
            {
                using (var dataSet = new DataSet())
                {
                    using (var attDt = new DataTable())
                    {
                        // Both queries run on the same nested connection with the value query
                        // first, so Tables[0] holds values and Tables[1] holds relations.
                        db.Read(sql, attDt);
                        dataSet.Tables.Add(attDt);
                    }

                    using (var relDt = new DataTable())
                    {
                        db.Read(relSql, relDt);
                        dataSet.Tables.Add(relDt);
                    }

                    var attributes = new List<AttributeValueStructure>();

                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        var row = dataSet.Tables[0].Rows[i];

                        // period_from and period_to must hold integer text. A database null turns
                        // into an empty string through ToString and makes int.Parse throw a
                        // FormatException, whereas a null direct_relation_value becomes an empty
                        // string.
                        var attribute = new AttributeValueStructure
                        {
                            Attribute = row["attribute"].ToString(),
                            Value = row["value"].ToString(),
                            Status = row["status"].ToString(),
                            Description = row["description"].ToString(),
                            PeriodFrom = int.Parse(row["period_from"].ToString()),
                            PeriodTo = int.Parse(row["period_to"].ToString()),
                            DirectRelationValue = row.IsNull("direct_relation_value")
                                ? string.Empty
                                : row["direct_relation_value"].ToString()
                        };

                        //Add relations
                        var relations = getRelationValues(attribute.Value, dataSet.Tables[1]);
                        // Each value row runs its own filter over the whole relation table, so the
                        // cost grows with the number of values times the number of relation rows.
                        attribute.Relations.AddRange(relations);

                        attributes.Add(attribute);
                    }

                    return attributes;
                }
            }
        }

        private static IEnumerable<RelationValueStructure> getRelationValues(string dimValue, DataTable relDimValuesDt)
        {
            var relationValues = new List<RelationValueStructure>();
            // The filter uses DataTable expression syntax, which also escapes a single quote by
            // doubling it, so escapeSqlValue works here too. relation_sort_order must parse as an
            // int. OrderBy is stable, and GroupBy keeps groups in order of first appearance: rows
            // (A, 3), (B, 2), (A, 1) become group A [1, 3] and then group B [2].
            var relationDimValueRows = relDimValuesDt.Select("value = '" + escapeSqlValue(dimValue) + "'").OrderBy(x => int.Parse(x["relation_sort_order"].ToString())).GroupBy(x => x["relation_attribute"].ToString());

            foreach (var relationDimValueRow in relationDimValueRows)
            {
                // LineNumber is the zero-based position inside the related attribute's group after
                // sorting, so in the example above A gets 0 and 1 and B gets 0. A date that is a
                // database null or has empty text becomes null; any other date is unboxed as
                // DateTime.
                var relValues = relationDimValueRow.Select((relDimValue, i) => new RelationValueStructure
                {
                    Value = relDimValue["relation_value"].ToString(),
                    Percentage = relDimValue.IsNull("relation_percentage")
                        ? (double?)null
                        : ParseDouble(relDimValue["relation_percentage"].ToString()),
                    RelatedAttribute = relDimValue["relation_attribute"].ToString(),
                    LineNumber = i,
                    Description = relDimValue["relation_description"].ToString(),
                    DateFrom = !relDimValue.IsNull("relation_date_from")
                        ? !string.IsNullOrEmpty(relDimValue["relation_date_from"].ToString())
                            ? (DateTime?)relDimValue["relation_date_from"]
                            : null
                        : null,
                    DateTo = !relDimValue.IsNull("relation_date_to")
                        ? !string.IsNullOrEmpty(relDimValue["relation_date_to"].ToString())
                            ? (DateTime?)relDimValue["relation_date_to"]
                            : null
                        : null
                });

                // AddRange enumerates the lazy projection right away, so every row is converted
                // before the loop moves on.
                relationValues.AddRange(relValues);
            }

            return relationValues;
        }

        internal static double? ParseDouble(string input)
        {
            // Invariant culture makes "12.5" parse as 12.5 whatever the server locale. Null or
            // empty input gives null, and other non-numeric text throws a FormatException.
            return !string.IsNullOrEmpty(input) ? double.Parse(input, System.Globalization.CultureInfo.InvariantCulture) : (double?)null;
        }

        private static string escapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal: "it's"
            // becomes "it''s". Null stays null, and interpolating null into the SQL produces the
            // empty literal ''.
            return value?.Replace("'", "''");
        }
    }
}
