/*
 * Builds the SQL text for the document archive lookups and runs the personnel, master file,
 * document type and system list reads against DatabaseContext.Current. The query builders put the
 * client and other arguments straight into literal SQL after EscapeSqlValue doubles their single
 * quotes. The static methods return either SQL text or a DatabaseQueryWrapper that pairs a value
 * query with a relation query. The instance methods run the SQL and shape the rows into
 * structures. Personnel rows come back one per relation, so PersonnelEmploymentTable folds them
 * into one structure per sequence reference, and AddToPersonnelEmploymentStructure adds each
 * complete relation.
 */
using Agresso.Driver.Database;
using Agresso.Foundation;
using CALVAREN.Common.Context.Structure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common.CommonStructures;


namespace CALVAREN.Service.Query
{
    internal sealed partial class QueryService
    {

        #region Document Archive SQL Query

        
        /// <summary>
        /// Pairs the apoheader order query with the relation query that never matches. Callers get
        /// the same two-query shape as a dimension lookup, but the relation result has no rows.
        /// </summary>
        private static DatabaseQueryWrapper GetSalesOrderSql(string client)
        {
            var wrapper = new DatabaseQueryWrapper();
            wrapper.SetQuery(GetSalesOrderQuery(client));
            wrapper.SetRelationQuery(GetAttributeValueRelationSql());

            return wrapper;
        }

        private static string GetSalesOrderQuery(string client)
        {
            // Each order id in apoheader becomes a value of the fixed attribute 'MFLPO'. The
            // column aliases match GetDimensionSql, so both kinds of result can be read the same
            // way. Every row gets period_from 0, period_to 209999 and an empty
            // direct_relation_value.
            string query = "SELECT  'MFLPO'           AS attribute_id," +
                           "       'MFLPO'            AS attribute," +
                           "       r.order_id         AS value," +
                           "       r.status           AS status," +
                           "       'Purchase Order'   AS description," +
                           "       0                  AS period_from," +
                           "       209999             AS period_to," +
                           "       ''                 AS direct_relation_value  FROM apoheader r  WHERE r.client = '" + EscapeSqlValue(client) + "'" +
            " ORDER  BY attribute, value";

            return query;
        }


        /// <summary>
        /// Builds the same pairing as GetSalesOrderSql, using the aporeqheader query as the value
        /// query.
        /// </summary>
        private static DatabaseQueryWrapper GetRequisitionSql(string client)
        {
            var wrapper = new DatabaseQueryWrapper();
            wrapper.SetQuery(GetRequisitionQuery(client));
            wrapper.SetRelationQuery(GetAttributeValueRelationSql());

            return wrapper;
        }

        private static string GetRequisitionQuery(string client)
        {
            // Mirrors GetSalesOrderQuery. Only the table, aporeqheader, and the attribute literal
            // 'MFLREQ' differ; the other constant columns are the same.
            string query = "SELECT  'MFLREQ'          AS attribute_id," +
                           "       'MFLREQ'           AS attribute," +
                           "       r.order_id         AS value," +
                           "       r.status           AS status," +
                           "       'Purchase Order'   AS description," +
                           "       0                  AS period_from," +
                           "       209999             AS period_to," +
                           "       ''                 AS direct_relation_value  FROM aporeqheader r  WHERE r.client = '" + EscapeSqlValue(client) + "'" +
            " ORDER  BY attribute, value";


            return query;
        }

        #endregion

        #region Document Archive Dimensions

        /// <summary>
        /// Both queries get the same client and attributeId. This keeps the relation rows limited
        /// to the same attribute set the value query selects.
        /// </summary>
        private static DatabaseQueryWrapper GetDimensionSqlWrappers(string client, string attributeId)
        {
            var wrapper = new DatabaseQueryWrapper();
            wrapper.SetQuery(GetDimensionSql(client, attributeId));
            wrapper.SetRelationQuery(GetRelationSql(client, attributeId));

            return wrapper;
        }

        private static string GetDimensionSql(string client, string attributeId)
        {
            // DISTINCT drops repeated rows. The join to agldimension on attribute and client
            // supplies att_name as the attribute column, so a value whose attribute has no
            // agldimension row for the client is left out.
            string dimensionSql = @"SELECT DISTINCT  a.attribute_id                           AS attribute_id,
                                            d.att_name                               AS attribute,
                                            a.dim_value                              AS value,
                                            a.status                                 AS status,
                                            a.description                            AS description,
                                            a.period_from                            AS period_from,
                                            a.period_to                              AS period_to,
                                            a.rel_value                              AS direct_relation_value
                           FROM   agldimvalue a
                                    INNER JOIN agldimension d
                                            ON d.attribute_id = a.attribute_id
                                                AND d.client = a.client
                            WHERE a.client = '" + EscapeSqlValue(client) + "'";
            
            // A non-empty attributeId restricts the result to that attribute. A null or empty one
            // selects every attribute except the five listed ids and any id starting with F.
            // Example: with attributeId "" and values under 'B0', 'C0' and 'F1', only the 'B0'
            // values come back.
            if (!string.IsNullOrEmpty(attributeId))
                dimensionSql += " AND a.attribute_id = '" + EscapeSqlValue(attributeId) + "'";
            else
                dimensionSql += @" AND a.attribute_id NOT IN ('GN', 'A11', 'D0', 'CG', 'C0') AND a.attribute_id NOT LIKE 'F%'";

            return dimensionSql;
        }

        #endregion

        #region Document Archive Relations

        /// <summary>
        /// Every join here is an inner join. A dimension value appears only if it has an
        /// aglrelvalue row whose related value exists in agldimvalue, a matching aglrelation entry,
        /// and an agldimension row for the related attribute. A value with no relation yields no
        /// row.
        /// </summary>
        private static string GetRelationSql(string client, string attributeId)
        {
            string relationSql = @"SELECT DISTINCT  a.dim_value                              AS value,
                                            rd.att_name                              AS relation_attribute,
                                            rr.rel_value                             AS relation_value,
                                            rr.percentage                            AS relation_percentage,
                                            dim.description                          AS relation_description,
                                            rr.date_from                             AS relation_date_from,
                                            rr.date_to                               AS relation_date_to,
                                            r.sort_order                             AS relation_sort_order,
                                            r.rel_attr_id                            AS rel_attr_id
                           FROM   agldimvalue a
                                    INNER JOIN aglrelvalue rr
                                            ON rr.attribute_id = a.attribute_id  
                                                AND rr.att_value = a.dim_value
                                                AND rr.client = a.client
                                    INNER JOIN agldimvalue dim 
                                            ON dim.dim_value = rr.rel_value
												AND dim.attribute_id = rr.rel_attr_id
                                                AND dim.client = a.client
                                    INNER JOIN aglrelation r
                                            ON r.attribute_id = rr.attribute_id
                                                AND r.rel_attr_id = rr.rel_attr_id
                                                AND r.client = a.client
                                    INNER JOIN agldimension rd
                                            ON rd.attribute_id = rr.rel_attr_id
                                                AND rd.client = a.client
                            WHERE a.client = '" + EscapeSqlValue(client) + "'";
            
            // Applies the same attribute filter as GetDimensionSql, so the relation rows line up
            // with the values that query returns.
            if (!string.IsNullOrEmpty(attributeId))
                relationSql += " AND a.attribute_id = '" + EscapeSqlValue(attributeId) + "'";
            else
                relationSql += " AND a.attribute_id NOT IN ('GN', 'A11', 'D0', 'CG', 'C0') AND a.attribute_id NOT LIKE 'F%'";

            // Sorting by sort order, then related attribute, start date and related value keeps
            // each relation definition's rows together, earliest date first.
            relationSql += " ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

            return relationSql;
        }

        /// <summary>
        /// The pattern needs an F followed by at least one more character. "F1" matches, but a bare
        /// "F" does not, whereas the NOT LIKE 'F%' filter in the SQL builders drops "F" as well. A
        /// null id makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        private static bool IsForeignKeyAttribute(string attributeId)
        {
            // A new Regex is built on every call.
            var regEx = new Regex("^F.+");

            return regEx.IsMatch(attributeId);
        }

        /// <summary>
        /// Uses the same select list and joins as GetRelationSql, but WHERE 1=2 can never be true.
        /// The result therefore has the relation column layout and no rows.
        /// </summary>
        private static string GetAttributeValueRelationSql()
        {
            string relationSql = @"SELECT DISTINCT  a.dim_value                        AS value,
                                      rd.att_name                        AS relation_attribute,
                                      rr.rel_value                       AS relation_value,
                                      rr.percentage                      AS relation_percentage,
                                      dim.description                    AS relation_description,
                                      rr.date_from                       AS relation_date_from,
                                      rr.date_to                         AS relation_date_to,
                                      r.sort_order                       AS relation_sort_order,
                                      r.rel_attr_id                      AS rel_attr_id
                           FROM   agldimvalue a
                                    INNER JOIN aglrelvalue rr
                                            ON rr.attribute_id = a.attribute_id  
                                                AND rr.att_value = a.dim_value
                                                AND rr.client = a.client
                                    INNER JOIN agldimvalue dim 
                                            ON dim.dim_value = rr.rel_value
												AND dim.attribute_id = rr.rel_attr_id
                                                AND dim.client = a.client
                                    INNER JOIN aglrelation r
                                            ON r.attribute_id = rr.attribute_id
                                                AND r.rel_attr_id = rr.rel_attr_id
                                                AND r.client = a.client
                                    INNER JOIN agldimension rd
                                            ON rd.attribute_id = rr.rel_attr_id
                                                AND rd.client = a.client
                            WHERE 1=2";

            return relationSql;
        }

        #endregion

        #region Personnel Employment Table

        /// <summary>
        ///     Gets the personnel employment records with their relation values, keyed by sequence reference.
        /// </summary>
        internal List<PersonnelEmploymentStructure> PersonnelEmploymentTable(string client, string personnelId,string sequenceRef)
        {
            // Holds one structure per sequence reference, built up across the rows that share it.
            var dictionary = new Dictionary<string, PersonnelEmploymentStructure>();
            using (var dataTable = new DataTable())
            {
                // Chooses the SQL text for the current provider. Both builders select the same
                // columns and apply the same filters.
                var sql = new Sql(DatabaseContext.Current.Info.Provider == DatabaseProviderType.Sql
                    ? GetSqlPersonnelEmploymentRecordsSql(client,personnelId,sequenceRef)
                    : GetOraclePersonnelEmploymentRecordsSql(client,personnelId,sequenceRef));
                

                // Each position comes back once per matching relation row. When the left joins
                // find no relation, it comes back once with null relation columns.
                DatabaseContext.Current.Read(sql, dataTable);

                // sequenceRef is overwritten inside the loop, so the value that was asked for is
                // kept here. Each row uses it to decide whether its key comes from the argument or
                // from the row.
                var requestedRef = sequenceRef;
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // With no sequence reference given, the key is taken from each row's own
                    // sequence reference.
                    if (string.IsNullOrEmpty(requestedRef))
                    {
                        sequenceRef = dataRow["sequence_ref"].ToString();
                    }

                    // Only the first row for a key creates the structure. Each later row only adds
                    // its relation to the existing entry.
                    if (dictionary.ContainsKey(sequenceRef))
                    {
                        AddToPersonnelEmploymentStructure(dataRow, dictionary[sequenceRef]);
                        continue;
                    }

                    // The direct casts need non-null position dates, post id and resource id; a
                    // DBNull in any of them throws InvalidCastException. Example: rows for refs
                    // 10, 10 and 11 give two entries, and the entry for 10 can hold two relations.
                    dictionary.Add(sequenceRef,
                        new PersonnelEmploymentStructure
                        {
                            SequenceRef = sequenceRef,
                            DateFrom = (DateTime)dataRow["position_date_from"],
                            DateTo = (DateTime)dataRow["position_date_to"],
                            Position = (string)dataRow["position_id"],
                            Resource = (string)dataRow["resource_id"],
                            Relations = new List<RelationValueStructure>()
                        });
                    // The first row of a key carries a relation too, so it is added right after
                    // the structure is created instead of being dropped.
                    AddToPersonnelEmploymentStructure(dataRow, dictionary[sequenceRef]);
                }
            }

            return dictionary.Values.ToList();
        }

        /// <summary>
        /// Selects positions from aprresourcepost, left joined to their relation values, the
        /// related attribute names and the value descriptions. The description join also requires
        /// dim.status 'N', so a related value with any other status leaves relation_description
        /// null.
        /// </summary>
        private static string GetOraclePersonnelEmploymentRecordsSql(string client, string personnelId, string sequenceRef)
        {
            string sql = @"SELECT   rp.sequence_ref                           AS sequence_ref, 
                               rp.date_from                              AS position_date_from, 
                               rp.date_to                                AS position_date_to, 
                               rp.post_id                                AS position_id, 
                               rp.resource_id                            AS resource_id, 
                               rpr.sequence_no                           AS relation_seq_no, 
                               rd.att_name                               AS relation_attribute, 
                               dim.description                           AS relation_description,
                               rpr.rel_value                             AS relation_value, 
                               rpr.date_from                             AS relation_date_from, 
                               rpr.date_to                               AS relation_date_to
                        FROM   aprresourcepost rp 
                               LEFT JOIN aprposrelvalue rpr 
                                      ON rp.client = rpr.client 
                                         AND rp.sequence_ref = rpr.sequence_ref 
                               LEFT JOIN agldimension rd 
                                      ON rd.attribute_id = rpr.rel_attr_id 
                                         AND rd.client = rp.client
                               LEFT JOIN agldimvalue dim
                                        ON dim.dim_value = rpr.rel_value
											AND dim.attribute_id = rpr.rel_attr_id
                                            AND dim.client = rpr.client
                                            AND dim.status = 'N'
                        WHERE  rp.client = '" + EscapeSqlValue(client) + "' ";

            // Both filters are optional; with neither, every position of the client is returned.
            // With a sequenceRef, every row carries that reference, which is also the single key
            // PersonnelEmploymentTable then uses.
            if(!string.IsNullOrEmpty(sequenceRef))
                sql += "AND rp.sequence_ref = '" + EscapeSqlValue(sequenceRef) + "' ";
            if(!string.IsNullOrEmpty(personnelId))
                sql += "AND rp.resource_id = '" + EscapeSqlValue(personnelId) + "' ";

            return sql;
        }

        /// <summary>
        /// Returns the same text as the Oracle builder apart from whitespace. It is chosen when the
        /// provider is Sql.
        /// </summary>
        private static string GetSqlPersonnelEmploymentRecordsSql(string client, string personnelId, string sequenceRef)
        {
            string sql = @"SELECT   rp.sequence_ref                      AS sequence_ref, 
                               rp.date_from                         AS position_date_from,
                               rp.date_to                           AS position_date_to, 
                               rp.post_id                           AS position_id, 
                               rp.resource_id                       AS resource_id, 
                               rpr.sequence_no                      AS relation_seq_no, 
                               rd.att_name                          AS relation_attribute, 
                               dim.description                      AS relation_description,
                               rpr.rel_value                        AS relation_value, 
                               rpr.date_from                        AS relation_date_from,
                               rpr.date_to                          AS relation_date_to
                        FROM   aprresourcepost rp 
                               LEFT JOIN aprposrelvalue rpr 
                                      ON rp.client = rpr.client 
                                         AND rp.sequence_ref = rpr.sequence_ref 
                               LEFT JOIN agldimension rd 
                                      ON rd.attribute_id = rpr.rel_attr_id 
                                         AND rd.client = rp.client
                               LEFT JOIN agldimvalue dim
                                        ON dim.dim_value = rpr.rel_value
											AND dim.attribute_id = rpr.rel_attr_id
                                            AND dim.client = rpr.client
                                            AND dim.status = 'N'
                        WHERE  rp.client = '" + EscapeSqlValue(client) + "' ";

            // Applies the same two optional filters as the Oracle builder.
            if(!string.IsNullOrEmpty(sequenceRef))
                sql += "AND rp.sequence_ref = '" + EscapeSqlValue(sequenceRef) + "' ";
            if (!string.IsNullOrEmpty(personnelId))
                sql += "AND rp.resource_id = '" + EscapeSqlValue(personnelId) + "' ";


            return sql;
        }

        /// <summary>
        /// A row counts as a relation only when all six relation columns are filled. A position
        /// without relations adds nothing. Neither does a related value that fails the status 'N'
        /// join, because it has no description.
        /// </summary>
        private static void AddToPersonnelEmploymentStructure(DataRow row, PersonnelEmploymentStructure structure)
        {
            if (row.IsNull("relation_value") ||
                row.IsNull("relation_date_from") ||
                row.IsNull("relation_date_to") ||
                row.IsNull("relation_attribute") ||
                row.IsNull("relation_seq_no") ||
                row.IsNull("relation_description"))
                return;

            // LineNumber takes a cast to int, so relation_seq_no must come back from the read as
            // Int32. The two dates are cast to nullable DateTime.
            structure.Relations.Add(new RelationValueStructure
            {
                Value = (string) row["relation_value"],
                DateFrom = (DateTime?)row["relation_date_from"],
                DateTo =(DateTime?) row["relation_date_to"],
                RelatedAttribute = (string) row["relation_attribute"],
                LineNumber = (int) row["relation_seq_no"],
                Description = (string) row["relation_description"]
            });

        }

        #endregion

        #region Masterfile Tables

        /// <summary>
        /// Runs the given query text as it is, with no client filter, and wraps the single result
        /// table in a new DataSet.
        /// </summary>
        internal DataSet GetDataSet(string query)
        {
            using (var dataTable = new DataTable())
            {
                // The query may arrive HTML-encoded, so &lt; and &gt; are turned back into
                // comparison operators. No other entities are decoded.
                var sql = new Sql(query.Replace("&lt;", "<").Replace("&gt;", ">"));
                
                DatabaseContext.Current.Read(sql, dataTable);

                var dataSet = new DataSet();
                // The returned DataSet holds exactly one table, the one just read.
                dataSet.Tables.Add(dataTable);
                return dataSet;
            }
        }

        #endregion


        internal DocArchiveValueStructure GetDocArchiveStructure(string client, string docType)
        {
            // DocType is set from the argument whether or not any rows come back. When no rows
            // come back, nothing is added to Indexes.
            var structure = new DocArchiveValueStructure { DocType = docType };

            using (DataTable data = new DataTable())
            {
                //set up tabel
                data.Columns.Add("doc_type");
                // Columns added by name alone get the default string type.
                data.Columns.Add("att_name");
                data.Columns.Add("default_value");
                data.Columns.Add("data_length");
                data.Columns.Add("sequence_no");
                data.Columns.Add("doc_key_flag");
                data.Columns.Add("parked_flag");
                data.Columns.Add("closed_flag");

                // Reads the index definitions of the document type in sequence_no order, leaving
                // out attribute 'A3' and rows with index_key_flag 1. The left join keeps entries
                // with no dimension for the client, and the CASE turns their att_name into ''.
                // val_status sets two flags: 1 gives parked 1 and closed 0, 2 gives parked 0 and
                // closed 1, 3 sets both, and any other value sets neither.
                var sql = new Sql(@"SELECT DISTINCT doc_type,
                            d.default_value,
                            d.data_length,
                            d.sequence_no,
                            d.doc_key_flag,
                            CASE WHEN a.att_name IS NULL THEN ''
	                            ELSE a.att_name
	                        END AS att_name,
                            CASE WHEN d.val_status IN (1,3) THEN 1
	                            ELSE 0
	                        END AS parked_flag,
                            CASE WHEN d.val_status IN (2,3) THEN 1
	                            ELSE 0
	                        END AS closed_flag
                            FROM adsdoctypedet d LEFT JOIN agldimension a 
                                on a.attribute_id = d.attribute_id and a.client = '" + EscapeSqlValue(client) + @"' 
                            WHERE d.doc_type ='" + EscapeSqlValue(docType) + @"' and d.attribute_id != 'A3' and d.index_key_flag != 1
                            ORDER BY d.sequence_no");

                DatabaseContext.Current.Read(sql, data);

                // Each row becomes one DocArchiveIndexStructure. Select is lazy, so the rows are
                // actually read when AddRange runs, which is still before the table is disposed.
                var result = data.Rows.Cast<DataRow>()
                         .Select(dataRow => new DocArchiveIndexStructure(dataRow));

                structure.Indexes.AddRange(result);

                return structure;
            }

        }

        /// <summary>
        /// Groups the system value lists by name. Rows are appended in the order they are read, so
        /// each list keeps the sequence_no order from the query.
        /// </summary>
        internal Dictionary<string, List<ValueDescriptionStructure>> GetSystemListValues()
        {
            using (var dataTable = new DataTable())
            {
                dataTable.Columns.Add("Name");
                dataTable.Columns.Add("Value");
                dataTable.Columns.Add("Description");

                // The query has no client filter. The inner join to asystitlesen on title_no drops
                // any value that has no title.
                var sql = new Sql(@"SELECT v.name        AS Name,
                                   v.description1       AS Value,
                                   t.title              AS Description
                                    FROM   asysvaluelist v
                                           INNER JOIN asystitlesen t
                                                   ON v.title_no = t.title_no
                                    ORDER  BY v.sequence_no ");

                DatabaseContext.Current.Read(sql, dataTable);

                Dictionary<string, List<ValueDescriptionStructure>> result
                     = new Dictionary<string, List<ValueDescriptionStructure>>();

                // Skips any row with an empty name, value or description. A DBNull field gives ""
                // from ToString, so null fields are skipped too.
                foreach (DataRow dataRow in dataTable.Rows.Cast<DataRow>().Where(dataRow =>
                             !string.IsNullOrEmpty(dataRow["Name"].ToString()) &&
                             !string.IsNullOrEmpty(dataRow["Description"].ToString()) &&
                             !string.IsNullOrEmpty(dataRow["Value"].ToString())))
                {

                    // The first row for a name creates its list and later rows append to it.
                    // Example: rows (X, 1, One), (X, 2, Two) and (Y, 1, Yes) give X with two
                    // entries and Y with one.
                    if (result.ContainsKey(dataRow["Name"].ToString() ))
                    {
                        ((List<ValueDescriptionStructure>)result[(string)dataRow["Name"]])
                            .Add(new ValueDescriptionStructure
                            {
                                Description = dataRow["Description"].ToString(),
                                Value = dataRow["Value"].ToString()
                            });
                    }
                    else
                    {
                        // The direct string casts hold because the filter above has already ruled
                        // out DBNull in these three columns.
                        result.Add((string) dataRow["Name"], new List<ValueDescriptionStructure>
                        {
                            new ValueDescriptionStructure
                            {
                                Description = (string) dataRow["Description"],
                                Value = (string) dataRow["Value"]
                            }
                        });
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside the quoted literal it is placed in;
        /// for example, it's becomes it''s. Null stays null, and string concatenation treats it as
        /// empty, which leaves two adjacent quotes in the SQL.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
