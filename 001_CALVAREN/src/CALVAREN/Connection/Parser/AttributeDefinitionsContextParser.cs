/*
 * Turns attribute-definition data rows into relation descriptions. For one current row, it picks
 * every row with the same AttributeId and a non-empty RelationType, and maps each match to a
 * RelationStructure.
 */
namespace CALVAREN.Connection.Parser
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using CALVAREN.Common.Context.Structure;

    /// <summary>
    /// The attribute definitions context parser.
    /// </summary>
    internal static class AttributeDefinitionsContextParser
    {
        /// <summary>
        /// Get relations.
        /// </summary>
        /// <param name="rows">
        /// The rows.
        /// </param>
        /// <param name="currentRow">
        /// The current row.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        internal static IEnumerable<RelationStructure> GetRelations(IEnumerable<DataRow> rows, DataRow currentRow)
        {
            // The query is lazy, so the rows are scanned again each time the result is enumerated.
            // Each column is cast straight to string, so every column read must hold a string, not
            // DBNull. A flag is true only for the exact text "1", so "0" or "Y" gives false. A
            // PeriodId holding the text "null" becomes an empty string.
            return rows.Where(row => (string)row["AttributeId"] == (string)currentRow["AttributeId"] && !string.IsNullOrEmpty((string)row["RelationType"]))
                .Select(r => new RelationStructure
                {
                    Attribute = (string)r["RelationAttributeId"],

                    Mandatory = (string)r["IsMandatory"] == "1",

                    AllowWildcard = (string)r["AllowWildcard"] == "1",

                    AllowPercentage = (string)r["AllowPercentage"] == "1",

                    AllowDuplicates = (string)r["AllowDuplicates"] == "1",

                    PeriodId = (string)r["PeriodId"] == "null" ? string.Empty : (string)r["PeriodId"],

                    AllowValue = (string)r["AllowValue"] == "1"
                });
        }
    }
}
