/*
 * Builds SQL text for a client and reads it through DatabaseContext.Current, returning attribute
 * values and their relations, resource positions with their relation values, document-type index
 * definitions and named value lists. Attribute lookups pair a primary query, which lists values,
 * with a secondary query, which lists relations keyed by the same value column. Inputs are
 * embedded as quoted literals after EscapeLiteral has doubled their quotes. The readers fill a
 * DataTable and then fold its rows into dictionaries or structures, so each result reflects one
 * database read.
 */
using Agresso.Driver.Database;
using Agresso.Foundation;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.CommonStructures;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed partial class AttributeCatalog
{
    /// <summary>
    /// Doubles every single quote, so O'Brien becomes O''Brien and stays inside the surrounding
    /// '...' literal; null passes through as null.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Relations for article values (attribute 'D0') come through algarticle and algrelvalue via
    /// article_id, not through aglrelvalue. That table carries no percentage or dates here, so the
    /// columns are filled with a fixed 100 and empty strings to match the column names of
    /// GetAttributeRelationsSql.
    /// </summary>
    private static string GetArticleRelationsSql(string client)
    {
        return @"SELECT DISTINCT   a.dim_value    AS value,
                                        rd.att_name         AS relation_attribute,
                                        rr.rel_value        AS relation_value,
                                        100		            AS relation_percentage,
                                        dim.description     AS relation_description,
                                        ''                  AS relation_date_from,
                                        ''                  AS relation_date_to,
                                        r.sort_order        AS relation_sort_order,
                                        r.rel_attr_id       AS rel_attr_id
                            FROM   agldimvalue a
									INNER JOIN algarticle art
											ON art.article = a.dim_value
												AND art.client = a.client
                                    INNER JOIN algrelvalue rr
                                            ON rr.article_id = art.article_id
                                                AND rr.client = a.client
                                    INNER JOIN agldimvalue dim 
                                            ON dim.dim_value = rr.rel_value												
												AND dim.attribute_id = rr.rel_attr_id
                                                AND dim.client = a.client
                                    INNER JOIN aglrelation r
                                            ON r.attribute_id = 'D0'                                                
                                                AND r.rel_attr_id = rr.rel_attr_id
                                                AND r.client = a.client
                                    INNER JOIN agldimension rd
                                            ON rd.attribute_id = rr.rel_attr_id
                                                AND rd.client = a.client
                            WHERE  a.client = '" + EscapeLiteral(client) + "' AND a.attribute_id = 'D0'" +
                           " ORDER BY relation_sort_order,rel_attr_id,relation_value";
    }

    /// <summary>
    /// Pairs the purchase-order listing with the always-empty relations query, so the secondary
    /// result keeps the relation column layout but has no rows.
    /// </summary>
    private static AttributeQuery BuildPurchaseOrderQuery(string client)
    {
        AttributeQuery query = new AttributeQuery();
        query.SetPrimary(GetPurchaseOrderSql(client));
        query.SetSecondary(GetEmptyRelationsSql());
        return query;
    }

    /// <summary>
    /// Every row gets the constant attribute code 'MFLPO' and fixed period bounds 0 and 209999,
    /// while value and status come from apoheader. The column names match GetAttributeValuesSql so
    /// the primary result has the same shape.
    /// </summary>
    private static string GetPurchaseOrderSql(string client)
    {
        return @"SELECT  'MFLPO'           AS attribute_id,
                         'MFLPO'            AS attribute, 
                         r.order_id         AS value, 
                         r.status           AS status, 
                         'Purchase Order'   AS description, 
                         0                  AS period_from, 
                         209999             AS period_to, 
                         ''                 AS direct_relation_value 
                        FROM apoheader r
                        WHERE r.client = '" + EscapeLiteral(client) + "'" +
                          " ORDER  BY attribute, value";
    }

    /// <summary>
    /// Built the same way as BuildPurchaseOrderQuery, with requisition headers as the primary
    /// source and no relation rows.
    /// </summary>
    private static AttributeQuery BuildRequisitionQuery(string client)
    {
        AttributeQuery query = new AttributeQuery();
        query.SetPrimary(GetRequisitionSql(client));
        query.SetSecondary(GetEmptyRelationsSql());
        return query;
    }

    /// <summary>
    /// Same column layout as GetPurchaseOrderSql, but it reads aporeqheader and tags rows with
    /// 'MFLREQ'.
    /// </summary>
    private static string GetRequisitionSql(string client)
    {
        return @"SELECT  'MFLREQ'          AS attribute_id,
                         'MFLREQ'           AS attribute, 
                         r.order_id         AS value, 
                         r.status           AS status, 
                         'Purchase Order'   AS description, 
                         0                  AS period_from, 
                         209999             AS period_to, 
                         ''                 AS direct_relation_value 
                        FROM aporeqheader r
                        WHERE r.client = '" + EscapeLiteral(client) + "'" +
                          " ORDER  BY attribute, value";
    }

    /// <summary>
    /// The primary and secondary statements share the client and attribute filter, so every
    /// relation row's value refers to a value the primary query can return.
    /// </summary>
    private static AttributeQuery BuildAttributeQuery(string client, string attributeId)
    {
        AttributeQuery query = new AttributeQuery();
        query.SetPrimary(GetAttributeValuesSql(client, attributeId));
        query.SetSecondary(GetAttributeRelationsSql(client, attributeId));
        return query;
    }

    /// <summary>
    /// Lists dimension values joined to their dimension names. Unlike the relations query, this one
    /// adds no ORDER BY, so row order is whatever the database returns.
    /// </summary>
    private static string GetAttributeValuesSql(string client, string attributeId)
    {
        var sql = @"SELECT DISTINCT  a.attribute_id                           AS attribute_id,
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
                            WHERE a.client = '" + EscapeLiteral(client) + "'";

        // A non-empty attributeId restricts the list to that one attribute. Null or empty switches
        // to the "all attributes" branch below.
        if (!string.IsNullOrEmpty(attributeId))
        {
            sql += @" AND a.attribute_id = '" + EscapeLiteral(attributeId) + "'";
        }
        else
        {
            // With no attributeId, the codes GN, A11, D0, CG and C0 are left out, and so is any
            // code starting with F. For example, 'F01' and 'F' are excluded, while 'B0' is
            // included.
            sql += @" AND a.attribute_id NOT IN ('GN', 'A11', 'D0', 'CG', 'C0') AND a.attribute_id NOT LIKE 'F%'";
        }

        return sql;
    }

    /// <summary>
    /// Each relation row joins a value to its related value's description, the relation's sort
    /// order and the related dimension's name. Because these are INNER JOINs, a relation whose
    /// related value, relation definition or dimension is missing is dropped.
    /// </summary>
    private static string GetAttributeRelationsSql(string client, string attributeId)
    {
        var sql = @"SELECT DISTINCT  a.dim_value                              AS value,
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
                            WHERE a.client = '" + EscapeLiteral(client) + "'";

        // This filter must stay identical to the one in GetAttributeValuesSql, or relation rows
        // could refer to values the primary query never returned.
        if (!string.IsNullOrEmpty(attributeId))
        {
            sql += @" AND a.attribute_id = '" + EscapeLiteral(attributeId) + "'";
        }
        else
        {
            sql += @" AND a.attribute_id NOT IN ('GN', 'A11', 'D0', 'CG', 'C0') AND a.attribute_id NOT LIKE 'F%'";
        }

        // The ORDER BY is applied after the filter, so both branches come out grouped by relation
        // sort order, then relation attribute, then start date, then value.
        sql += @" ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

        return sql;
    }

    /// <summary>
    /// Returns true for an id that starts with F and has at least one more character. 'F1' matches,
    /// while 'F' alone and 'f1' do not. A null id throws, because Regex.IsMatch rejects null input.
    /// </summary>
    private static bool IsFlexiField(string attributeId)
    {
        Regex regex = new Regex("^F.+");
        return regex.IsMatch(attributeId);
    }

    /// <summary>
    /// The columns are the same as in GetAttributeRelationsSql, but WHERE 1=2 can never be true.
    /// The statement therefore returns the relation column layout with zero rows.
    /// </summary>
    private static string GetEmptyRelationsSql()
    {
        return @"SELECT DISTINCT  a.dim_value                        AS value,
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
    }

    /// <summary>
    /// Reads resource positions and their relation values, then folds the joined rows into one
    /// PersonnelEmploymentStructure per sequence ref. Filters that are null or empty are simply
    /// left out of the SQL. With neither filter set, every position of the client is returned.
    /// </summary>
    internal List<PersonnelEmploymentStructure> GetPersonnelEmployments(string client, string resourceId, string sequenceRef)
    {
        var employments = new Dictionary<string, PersonnelEmploymentStructure>();

        using (var table = new DataTable())
        {
            // Picks one of two SQL builders by provider. Both return the same column aliases,
            // which the row loop below depends on.
            var sql = new Sql(DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle
                ? GetResourcePostOracleSql(client, resourceId, sequenceRef)
                : GetResourcePostSql(client, resourceId, sequenceRef));

            DatabaseContext.Current.Read(sql, table);

            // Keeps the caller's argument, because sequenceRef is reassigned inside the loop. When
            // a ref was requested, every row is grouped under that ref. When none was requested,
            // each row's own sequence_ref decides its group.
            var requestedRef = sequenceRef;
            foreach (DataRow row in table.Rows)
            {
                if (string.IsNullOrEmpty(requestedRef))
                    sequenceRef = row["sequence_ref"].ToString();

                // The LEFT JOIN repeats the position columns once per relation row. Rows for an
                // already-seen ref only add a relation. For example, three rows for ref 7 give one
                // employment with up to three relations.
                if (employments.ContainsKey(sequenceRef))
                    AddRelation(row, employments[sequenceRef]);

                else
                {
                    // The first row seen for a ref supplies the position fields. Those casts throw
                    // if position_date_from, position_date_to, position_id or resource_id is NULL
                    // in that row.
                    employments.Add(sequenceRef, new PersonnelEmploymentStructure
                    {
                        SequenceRef = sequenceRef,
                        DateFrom = (DateTime)row["position_date_from"],
                        DateTo = (DateTime)row["position_date_to"],
                        Position = (string)row["position_id"],
                        Resource = (string)row["resource_id"],
                        Relations = new List<RelationValueStructure>()
                    });
                    // The first row may also carry a relation, so it is passed on like every later
                    // row.
                    AddRelation(row, employments[sequenceRef]);
                }

            }
        }

        // Returns one employment per distinct key. The list is empty if the query returns no rows.
        return employments.Values.ToList();
    }

    /// <summary>
    /// Starts with a client filter and then appends optional AND clauses. Each clause ends with a
    /// trailing space so the next one can be concatenated directly. The LEFT JOINs keep positions
    /// that have no relation values, giving them NULL relation columns.
    /// </summary>
    private static string GetResourcePostSql(string client, string resourceId, string sequenceRef)
    {
        var sql = @"SELECT   rp.sequence_ref                           AS sequence_ref, 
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
                        WHERE  rp.client = '" + EscapeLiteral(client) + "' ";

        // Applied only when a ref is given. This is what lets GetPersonnelEmployments group every
        // row under the requested ref.
        if (!string.IsNullOrEmpty(sequenceRef))
        {
            sql += "AND rp.sequence_ref = '" + EscapeLiteral(sequenceRef) + "' ";
        }

        if (!string.IsNullOrEmpty(resourceId))
        {
            sql += "AND rp.resource_id = '" + EscapeLiteral(resourceId) + "' ";
        }

        return sql;
    }

    /// <summary>
    /// Used when the provider is Oracle. It produces the same aliases and optional filters as
    /// GetResourcePostSql, so the caller reads both results the same way.
    /// </summary>
    private static string GetResourcePostOracleSql(string client, string resourceId, string sequenceRef)
    {
        var sql = @"SELECT   rp.sequence_ref                      AS sequence_ref, 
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
                        WHERE  rp.client = '" + EscapeLiteral(client) + "' ";

        if (!string.IsNullOrEmpty(sequenceRef))
        {
            sql += "AND rp.sequence_ref = '" + EscapeLiteral(sequenceRef) + "' ";
        }

        if (!string.IsNullOrEmpty(resourceId))
        {
            sql += "AND rp.resource_id = '" + EscapeLiteral(resourceId) + "' ";
        }

        return sql;
    }

    /// <summary>
    /// Adds a relation only when all six relation columns are present. A position row that came
    /// from an unmatched LEFT JOIN adds nothing. So does a relation whose value has no description
    /// row with status 'N'.
    /// </summary>
    private static void AddRelation(DataRow row, PersonnelEmploymentStructure employment)
    {
        // These checks must run before the casts below, which would throw on a DBNull value.
        if (row.IsNull("relation_value"))
            return;
        if (row.IsNull("relation_date_from"))
            return;
        if (row.IsNull("relation_date_to"))
            return;
        if (row.IsNull("relation_attribute")) 
            return;
        if (row.IsNull("relation_seq_no")) 
            return;
        if (row.IsNull("relation_description"))
            return;

        // relation_seq_no is unboxed straight to int, so the column has to come back as a 32-bit
        // integer. Any other numeric type throws InvalidCastException.
        employment.Relations.Add(new RelationValueStructure
        {
            Value = (string)row["relation_value"],
            DateFrom = (DateTime)row["relation_date_from"],
            DateTo = (DateTime)row["relation_date_to"],
            RelatedAttribute = (string)row["relation_attribute"],
            LineNumber = (int)row["relation_seq_no"],
            Description = (string)row["relation_description"],
        });
    }

    /// <summary>
    /// Runs caller-supplied SQL as written, except for the HTML entity decoding below. It returns a
    /// new DataSet holding the single result table.
    /// </summary>
    internal DataSet RunQuery(string query)
    {
        DataSet ds = new DataSet();
        using (var table = new DataTable())
        {
            // Turns HTML-escaped comparison operators back into plain ones before execution. For
            // example, "amount &gt; 0" becomes "amount > 0". No other entities are decoded.
            DatabaseContext.Current.Read(new Sql(query.Replace("&lt;","<").Replace("&gt;",">")), table);
            ds.Tables.Add(table);

        }
        return ds;

    }

    /// <summary>
    /// Collects the index definitions for one document type, in sequence_no order, under DocType.
    /// </summary>
    internal DocArchiveValueStructure GetDocArchiveValues(string client, string docType)
    {
        DocArchiveValueStructure DArch = new DocArchiveValueStructure();
        DArch.DocType = docType;

        using (var table = new DataTable())
        {
            // The columns are declared before the read, each with the default string type, under
            // the names the SELECT aliases produce.
            table.Columns.Add("doc_type");
            table.Columns.Add("att_name");
            table.Columns.Add("default_value");
            table.Columns.Add("data_length");
            table.Columns.Add("sequence_no");
            table.Columns.Add("doc_key_flag");
            table.Columns.Add("parked_flag");
            table.Columns.Add("closed_flag");
            // val_status is split into two flags. For example, 1 gives parked 1 and closed 0, 2
            // gives parked 0 and closed 1, 3 sets both, and any other value sets neither. A
            // missing dimension name becomes an empty string. Attribute A3 and rows with
            // index_key_flag 1 are excluded.
            string sql = @"SELECT DISTINCT doc_type,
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
                                on a.attribute_id = d.attribute_id and a.client = '" + EscapeLiteral(client) + @"' 
                            WHERE d.doc_type ='" + EscapeLiteral(docType) + @"' and d.attribute_id != 'A3' and d.index_key_flag != 1
                            ORDER BY d.sequence_no";
            DatabaseContext.Current.Read(new Sql(sql), table);

            IEnumerable<DataRow> rows = from DataRow row in table.Rows select row;

            // Each row is converted by Map.MapDocArchiveIndex, and the results are appended to
            // DArch.Indexes in query order.
            IEnumerable<DocArchiveIndexStructure> indexes = rows.Select(Map.MapDocArchiveIndex);


            DArch.Indexes.AddRange(indexes);
        }

        return DArch;
    }

    /// <summary>
    /// Groups value-list entries by list name. Each entry's Value comes from description1 and its
    /// Description from the joined title. Entries keep sequence_no order within each list.
    /// </summary>
    internal Dictionary<string, List<ValueDescriptionStructure>> GetValueLists()
    {
        using (var table = new DataTable())
        {
            // Declaring the columns as strings lets the (string) casts below work on the read
            // values.
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            table.Columns.Add("Description");
            string sql = @"SELECT v.name        AS Name,
                                   v.description1       AS Value,
                                   t.title              AS Description
                                    FROM   asysvaluelist v
                                           INNER JOIN asystitlesen t
                                                   ON v.title_no = t.title_no
                                    ORDER  BY v.sequence_no ";


            DatabaseContext.Current.Read(new Sql(sql), table);

            Dictionary<string, List<ValueDescriptionStructure>> dict = new Dictionary<string, List<ValueDescriptionStructure>>();

            // Rows where any of the three columns is empty are skipped. DBNull.ToString() returns
            // an empty string, so NULL columns are skipped as well.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(row =>
                         !string.IsNullOrEmpty(row["Name"].ToString()) &&
                         !string.IsNullOrEmpty(row["Description"].ToString()) &&
                         !string.IsNullOrEmpty(row["Value"].ToString())))
            {
                // Appends to an existing list or starts a new one. For example, rows (X,a), (X,b)
                // and (Y,c) give X → [a, b] and Y → [c].
                if (dict.ContainsKey((string)row["Name"]))
                {
                    dict[(string)row["Name"]].Add(new ValueDescriptionStructure()
                    {
                        Description = (string)row["Description"],
                        Value = (string)row["Value"]
                    });
                }
                else
                {
                    dict.Add((string)row["Name"], new List<ValueDescriptionStructure>(new[] { new ValueDescriptionStructure()
                    {
                        Description = (string)row["Description"],
                        Value = (string)row["Value"]
                    } }));
                }
            }

            // Lists with no usable rows never get a key, so a missing name means the list had no
            // entries.
            return dict;
        }
    }
}
