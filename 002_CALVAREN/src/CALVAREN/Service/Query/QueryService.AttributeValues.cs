/*
 * Builds the two SQL queries behind one attribute's value list and loads their results into a pair
 * of temporary tables. GetAttributesValuesTempTable picks a query pair from the attribute code,
 * either a fixed attribute, the free-dimension pair or an alternative-client lookup, then creates
 * the values table and the relations table in that order. Every value query returns the same eight
 * columns and every relation query the same nine, so any pair can fill the same table layout.
 * Client and attribute strings go into the SQL text only after EscapeSqlLiteral doubles their
 * single quotes. The two attribute-row builders and the row counters add synthetic attributes
 * whose counts come from header tables.
 */
using Agresso.Foundation;
using CALVAREN.Common;
using System.Data;

namespace CALVAREN.Service.Query
{
    internal sealed partial class QueryService
    {
        #region  public methods

        /// <summary>
        /// Returns the names of the two temp tables created on the given connection: the first
        /// holds the attribute values and the second holds their relations. Both queries are
        /// filtered to the current session client.
        /// </summary>
        public (string, string) GetAttributesValuesTempTable(TempTableContext tempTableConnection, string externalAttributeId)
        {
            // Arms are checked top to bottom, so an explicit code always wins over the
            // free-dimension guard, and any code not caught earlier falls through to
            // SelectAltClientValues with the session client itself. The six alternative-client
            // codes build a new service each time: AV, GJ and A5 pass the SuppClient column, while
            // AJ, A4 and A18 pass the CustomerClient column.
            var queryDefinitions = externalAttributeId switch
            {
                "C0" => GetClient(AppContext.Session.Client),
                "AV" => SelectAltClientValues(new CALVARENService().GetAlternativeClientsTable(AppContext.Session.Client).SuppClient, externalAttributeId),
                "GJ" => SelectAltClientValues(new CALVARENService().GetAlternativeClientsTable(AppContext.Session.Client).SuppClient, externalAttributeId),
                "A5" => SelectAltClientValues(new CALVARENService().GetAlternativeClientsTable(AppContext.Session.Client).SuppClient, externalAttributeId),
                "AJ" => SelectAltClientValues(new CALVARENService().GetAlternativeClientsTable(AppContext.Session.Client).CustomerClient, externalAttributeId),
                "A4" => SelectAltClientValues(new CALVARENService().GetAlternativeClientsTable(AppContext.Session.Client).CustomerClient, externalAttributeId),
                "A18" => SelectAltClientValues(new CALVARENService().GetAlternativeClientsTable(AppContext.Session.Client).CustomerClient, externalAttributeId),
                "D0" => GetArticle(AppContext.Session.Client),
                "CG" => GetPost(AppContext.Session.Client),
                "GN" => GetUser(),
                "A11" => GetRole(),
                //CALVAREN
                "MFLPO" => GetMFLPO(AppContext.Session.Client),
                "MFLREQ" => GetMFLREQ(AppContext.Session.Client),
                _ when IsFreeDimension(externalAttributeId) => GetFreeDimensionRelations(AppContext.Session.Client, externalAttributeId),
                _ => SelectAltClientValues(AppContext.Session.Client, externalAttributeId),
            };

            // The values table is created before the relations table, and the returned tuple keeps
            // that same order, so callers must read Item1 as values and Item2 as relations.
            var attributeValuesTableName = tempTableConnection.CreateTempTable(queryDefinitions.GetAttributeValuesRecSet());
            var attributeValueRelationsTableName = tempTableConnection.CreateTempTable(queryDefinitions.GetAttributeValueRelationRecSet());
            return (attributeValuesTableName, attributeValueRelationsTableName);
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Pairs the role value query with the same relation query that GetUser uses, so roles and
        /// users share one relation source.
        /// </summary>
        private static QueryDefinition GetRole()
        {
            var queryDefinition = new QueryDefinition();
            queryDefinition.SetValueQuery(GetRoleQuery());
            queryDefinition.SetValueRelationQuery(GetUserRelationQuery());
            return queryDefinition;
        }

        /// <summary>
        /// Lists every role with the fixed attribute id A11 and label ROLEID, sorted by attribute
        /// and then value. period_from and period_to are constants, and direct_relation_value is an
        /// empty string, which keeps the column layout of the other value queries.
        /// </summary>
        private static string GetRoleQuery()
        {
            return
                @"SELECT    'A11'         AS attribute_id,
                                    'ROLEID'      AS attribute,
                                    r.role_id     AS value,
                                    r.status      AS status,
                                    r.description AS description,
                                    0             AS period_from,
                                    209999        AS period_to,
                                    ''            AS direct_relation_value
                            FROM   aagrole r ORDER BY attribute, value";
        }

        /// <summary>
        /// Builds the query pair for the user attribute GN from the user value query and the shared
        /// user relation query.
        /// </summary>
        private QueryDefinition GetUser()
        {
            var queryDefinition = new QueryDefinition();
            queryDefinition.SetValueQuery(GetUserQuery());
            queryDefinition.SetValueRelationQuery(GetUserRelationQuery());
            return queryDefinition;
        }

        /// <summary>
        /// Returns every user as a GN value under the label USER. The client filter is absent here,
        /// and unlike the role query there is no ORDER BY, so row order is left to the database.
        /// </summary>
        private string GetUserQuery()
        {
            return
                  @"SELECT         'GN'          AS attribute_id,
                                    'USER'        AS attribute,
                                    u.user_id     AS value,
                                    u.status      AS status,
                                    u.description AS description,
                                    0             AS period_from,
                                    209999        AS period_to,
                                    ''            AS direct_relation_value
                            FROM   aaguser u";
        }

        /// <summary>
        /// Used for any code that IsFreeDimension accepts, and combines the generic dimension-value
        /// query with the free-dimension relation query for the same client and code.
        /// </summary>
        private static QueryDefinition GetFreeDimensionRelations(string client, string externalAttributeId)
        {
            var queryDefinition = new QueryDefinition();
            queryDefinition.SetValueQuery(SelectAltClientValSql(client, externalAttributeId));
            queryDefinition.SetValueRelationQuery(SelectAltClientValRelationSql(client, externalAttributeId));
            return queryDefinition;
        }

        /// <summary>
        /// Reads dimension values joined to their dimension definition so that each row carries the
        /// dimension's display name in the attribute column. The dimension row must exist for the
        /// same client, or the value is dropped by the inner join.
        /// </summary>
        private static string SelectAltClientValSql(string client, string externalAttributeId)
        {
            var sqlText = @"SELECT DISTINCT a.attribute_id                                    AS attribute_id,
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
                            WHERE  a.client = '" + EscapeSqlLiteral(client) + "'";
            // A non-empty id narrows the result to one attribute, for example "F05" appends AND
            // a.attribute_id = 'F05'. A null or empty id instead falls back to every attribute
            // whose id starts with F.
            if (!string.IsNullOrEmpty(externalAttributeId))
            {
                sqlText += " AND a.attribute_id = '" + EscapeSqlLiteral(externalAttributeId) + "'";
            }
            else
            {
                sqlText += " AND a.attribute_id LIKE 'F%'";
            }
            return sqlText;
        }

        /// <summary>
        /// Builds the relation rows for free-dimension values. Each value is matched on asset_id in
        /// aatrelvalue, the related value's description comes from a second agldimvalue lookup, its
        /// sort order from aglrelation, and its name from agldimension. All joins are inner, so a
        /// value with no relation rows, or one whose related value or relation setup is missing,
        /// yields no relation rows.
        /// </summary>
        private static string SelectAltClientValRelationSql(string client, string externalAttributeId)
        {
            // The verbatim string closes after the client literal, so the "\r\n" plus the next
            // verbatim string supply the line break that keeps the following AND separate from the
            // quoted client value.
            var sqlText =
                @"SELECT DISTINCT  a.dim_value                     AS value,
                                    rd.att_name                             AS relation_attribute,
                                    rr.rel_value                            AS relation_value,
                                    rr.percentage                           AS relation_percentage,
                                    dim.description                         AS relation_description,
                                    rr.date_from                            AS relation_date_from,
                                    rr.date_to                              AS relation_date_to,
                                    r.sort_order                            AS relation_sort_order,
                                    r.rel_attr_id                           AS rel_attr_id
                            FROM   agldimvalue a
                                    INNER JOIN agldimension d
                                            ON d.attribute_id = a.attribute_id
                                                AND d.client = a.client
                                    INNER JOIN aatrelvalue rr
                                            ON rr.asset_id = a.dim_value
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
                            WHERE  a.client = '" + EscapeSqlLiteral(client) + "'                                \r\n" +
                         @"                                    AND a.attribute_id LIKE 'F%'";

            // The LIKE 'F%' filter is always present here. A given id adds an exact match on top
            // of it, so an id not starting with F returns no rows.
            if (!string.IsNullOrEmpty(externalAttributeId))
            {
                sqlText += " AND a.attribute_id = '" + EscapeSqlLiteral(externalAttributeId) + "'";
            }
            // Relations are ordered by the configured sort order first, then by the related
            // attribute id, start date and value, so related rows come out grouped per related
            // attribute in date order.
            sqlText += " ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

            return sqlText;
        }

        #region GetClient

        /// <summary>
        /// Builds the query pair for attribute C0, reading its values from the dimension tables and
        /// its relations from ahsrelvalue keyed by resource id.
        /// </summary>
        private QueryDefinition GetClient(string client)
        {
            var queryDefinition = new QueryDefinition();

            queryDefinition.SetValueQuery(GetClientValueQuery(client));
            queryDefinition.SetValueRelationQuery(GetClientValueRelationQuery(client));
            return queryDefinition;
        }

        private string GetClientValueQuery(string client)
        {
            // Same column layout as the free-dimension value query, but fixed to attribute C0 for
            // the given client.
            var sqlText =
             @"SELECT DISTINCT  a.attribute_id                           AS attribute_id,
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
                            WHERE  a.client = '" + EscapeSqlLiteral(client) + "'                               \r\n" +
                         @"                                    AND a.attribute_id = 'C0'";

            return sqlText;
        }

        private string GetClientValueRelationQuery(string client)
        {
            // Each C0 value is matched to ahsrelvalue rows through resource_id. aglrelation is
            // restricted to attribute C0 so that only relations set up for this attribute supply a
            // sort order, and the related value must exist in agldimvalue under its own related
            // attribute id to provide a description.
            var sqlText =
            @"SELECT DISTINCT  a.dim_value                             AS value,                                            
                                            rd.att_name                             AS relation_attribute,
                                            rr.rel_value                            AS relation_value,
                                            rr.percentage                           AS relation_percentage,
                                            dim.description                         AS relation_description,
                                            rr.date_from                            AS relation_date_from,
                                            rr.date_to                              AS relation_date_to,
                                            r.sort_order                            AS relation_sort_order,
                                            r.rel_attr_id                           AS rel_attr_id
                                FROM   agldimvalue a
                                        INNER JOIN agldimension d
                                                ON d.attribute_id = a.attribute_id
                                                    AND d.client = a.client
                                        INNER JOIN ahsrelvalue rr
                                                ON rr.resource_id = a.dim_value
                                                    AND rr.client = a.client
                                        INNER JOIN agldimvalue dim 
                                                ON dim.dim_value = rr.rel_value
									    AND dim.attribute_id = rr.rel_attr_id
                                                    AND dim.client = a.client
                                        INNER JOIN aglrelation r
                                                ON r.attribute_id = 'C0'
                                                    AND r.rel_attr_id = rr.rel_attr_id
                                                    AND r.client = a.client
                                        INNER JOIN agldimension rd
                                                ON rd.attribute_id = rr.rel_attr_id
                                                    AND rd.client = a.client
                                WHERE  a.client = '" + EscapeSqlLiteral(client) + "'                               \r\n" +
                                 @"                                        AND a.attribute_id = 'C0'";

            // Uses the same four-key ordering as the other dated relation queries.
            sqlText += " ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

            return sqlText;
        }

        #endregion GetClient

        /// <summary>
        /// Builds the query pair for attribute CG, with values from the dimension tables and
        /// relations from aprposrelvalue.
        /// </summary>
        private static QueryDefinition GetPost(string client)
        {
            var queryDefinition = new QueryDefinition();

            queryDefinition.SetValueQuery(GetPostValueQuery(client));
            queryDefinition.SetValueRelationQuery(GetPostValueRelationQuery(client));
            return queryDefinition;
        }

        /// <summary>
        /// Identical in shape to the C0 value query, differing only in the fixed attribute id CG.
        /// </summary>
        private static string GetPostValueQuery(string client)
        {
            var sqlText =
            @"SELECT DISTINCT  a.attribute_id                           AS attribute_id,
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
                            WHERE a.client = '" + EscapeSqlLiteral(client) + "'\r\n" +
                        @"                                    AND a.attribute_id = 'CG'";

            return sqlText;
        }

        private static string GetPostValueRelationQuery(string client)
        {
            // Joins each CG value to aprposrelvalue by post_id and keeps only rows whose
            // resource_id is an empty string, so post relations tied to a specific resource are
            // excluded. aglrelation is pinned to CG to supply the sort order.
            var sqlText =
                    @"SELECT DISTINCT   a.dim_value                      AS value,                                            
                                        rd.att_name                           AS relation_attribute,
                                        rr.rel_value                          AS relation_value,
                                        rr.percentage                         AS relation_percentage,
                                        dim.description                       AS relation_description,
                                        rr.date_from                          AS relation_date_from,
                                        rr.date_to                            AS relation_date_to,
                                        r.sort_order                          AS relation_sort_order,
                                        r.rel_attr_id                         AS rel_attr_id
                           FROM   agldimvalue a
                                    INNER JOIN agldimension d
                                            ON d.attribute_id = a.attribute_id
                                                AND d.client = a.client
                                    INNER JOIN aprposrelvalue rr
                                            ON rr.post_id = a.dim_value
                                                AND rr.resource_id = ''
                                                AND rr.client = a.client
                                    INNER JOIN agldimvalue dim 
                                            ON dim.dim_value = rr.rel_value
										AND dim.attribute_id = rr.rel_attr_id
                                                AND dim.client = a.client
                                    INNER JOIN aglrelation r
                                            ON r.attribute_id = 'CG'
                                                AND r.rel_attr_id = rr.rel_attr_id
                                                AND r.client = a.client
                                    INNER JOIN agldimension rd
                                            ON rd.attribute_id = rr.rel_attr_id
                                                AND rd.client = a.client
                            WHERE a.client = '" + EscapeSqlLiteral(client) + "'\r\n" +
                        @"                                    AND a.attribute_id = 'CG'";
            // Orders by sort order, related attribute id, start date and related value, the same
            // as the C0 and free-dimension relation queries.
            sqlText += " ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

            return sqlText;
        }

        /// <summary>
        /// Builds the query pair for attribute D0, where both queries go through algarticle to link
        /// dimension values to article rows.
        /// </summary>
        private static QueryDefinition GetArticle(string client)
        {
            var queryDefinition = new QueryDefinition();

            queryDefinition.SetValueQuery(GetArticleValueQuery(client));
            queryDefinition.SetValueRelationQuery(GetArticleValueRelationQuery(client));
            return queryDefinition;
        }

        private static string GetArticleValueQuery(string client)
        {
            // The extra inner join on algarticle keeps only D0 values that also exist as an
            // article for the same client, so a dimension value with no matching article is not
            // listed.
            var sqlText =
                @"SELECT DISTINCT a.attribute_id        AS attribute_id,
                                            d.att_name      AS attribute,
                                            a.dim_value     AS value,
                                            a.status        AS status,
                                            a.description   AS description,
                                            a.period_from   AS period_from,
                                            a.period_to     AS period_to,
                                            a.rel_value     AS direct_relation_value
                            FROM   agldimvalue a
                                    INNER JOIN agldimension d
                                            ON d.attribute_id = a.attribute_id
                                                AND d.client = a.client
										INNER JOIN algarticle art
											ON art.article = a.dim_value
												AND art.client = a.client
                            WHERE  a.client = '" + EscapeSqlLiteral(client) + "'                                    \r\n" +
                        @"                                    AND a.attribute_id = 'D0'";
            return sqlText;
        }

        private static string GetArticleValueRelationQuery(string client)
        {
            // Relations are found by mapping the dimension value to its article row, then reading
            // algrelvalue by article_id. The relation percentage is fixed at 100 and both relation
            // dates are empty strings, so every row keeps the same nine columns as the dated
            // relation queries.
            var sqlText =
            @"SELECT DISTINCT   a.dim_value    AS value,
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
                            WHERE  a.client = '" + EscapeSqlLiteral(client) + "' AND a.attribute_id = 'D0'";
            // relation_date_from is left out of the ordering here because it is a constant empty
            // string for every row.
            sqlText += " ORDER BY relation_sort_order,rel_attr_id,relation_value";

            return sqlText;
        }

        /// <summary>
        /// Appends one synthetic MFLPO attribute row to the table, filled almost entirely with
        /// fixed string values. The table must already have every column named below, or the
        /// DataRow indexer throws an ArgumentException.
        /// </summary>
        private static void AddMFLPOAttributeRow(DataTable attributesTable, string client)
        {
            var dataRow = attributesTable.NewRow();
            dataRow["AttributeId"] = "MFLPO";
            dataRow["Attribute"] = "MFLPO";
            dataRow["Status"] = "N";
            dataRow["DimNo"] = "X";
            dataRow["DataLength"] = "25";
            // ValuesCount and ActiveValuesCount are each set from a separate count query on
            // apoheader for the client, so a client with 42 PO headers gets "42" in both columns.
            dataRow["ValuesCount"] = ReadPOHeaderLength(client).ToString();
            dataRow["ActiveValuesCount"] = ReadPOHeaderLength(client).ToString();
            dataRow["AlphaNumeric"] = "0";
            dataRow["PeriodSet"] = "0";
            dataRow["DirectRelatedAttributeId"] = string.Empty;
            dataRow["DirectRelatedAttribute"] = string.Empty;
            dataRow["MandatoryAddress"] = "0";
            dataRow["HasDatesInRelations"] = "0";
            dataRow["Form"] = "0";
            dataRow["RelatedAttrId"] = string.Empty;
            dataRow["RelatedAttribute"] = string.Empty;
            dataRow["Mandatory"] = "M";
            dataRow["Percentage"] = "0";
            dataRow["Duplicates"] = "0";
            dataRow["Wildcard"] = "0";
            dataRow["Value"] = "0";
            dataRow["RelationPeriod"] = "0";
            dataRow["Maintenance"] = "M";
            dataRow["IsInWorkflow"] = "0";
            dataRow["HasAutonumbering"] = "0";
            dataRow["HasDocumentArchive"] = "1";
            // The row is built detached from the table and is only added at this point, after
            // every column has been set.
            attributesTable.Rows.Add(dataRow);
        }

        /// <summary>
        /// Builds the same row shape as AddMFLPOAttributeRow but under the id MFLREQ, with both
        /// value counts taken from aporeqheader.
        /// </summary>
        private static void AddMFLREQAttributeRow(DataTable attributesTable, string client)
        {
            var dataRow = attributesTable.NewRow();
            dataRow["AttributeId"] = "MFLREQ";
            dataRow["Attribute"] = "MFLREQ";
            dataRow["Status"] = "N";
            dataRow["DimNo"] = "X";
            dataRow["DataLength"] = "25";
            // Both count columns come from two separate calls to ReadREQHeaderLength, each of
            // which runs its own COUNT query for the client.
            dataRow["ValuesCount"] = ReadREQHeaderLength(client).ToString();
            dataRow["ActiveValuesCount"] = ReadREQHeaderLength(client).ToString();
            dataRow["AlphaNumeric"] = "0";
            dataRow["PeriodSet"] = "0";
            dataRow["DirectRelatedAttributeId"] = string.Empty;
            dataRow["DirectRelatedAttribute"] = string.Empty;
            dataRow["MandatoryAddress"] = "0";
            dataRow["HasDatesInRelations"] = "0";
            dataRow["Form"] = "0";
            dataRow["RelatedAttrId"] = string.Empty;
            dataRow["RelatedAttribute"] = string.Empty;
            dataRow["Mandatory"] = "M";
            dataRow["Percentage"] = "0";
            dataRow["Duplicates"] = "0";
            dataRow["Wildcard"] = "0";
            dataRow["Value"] = "0";
            dataRow["RelationPeriod"] = "0";
            dataRow["Maintenance"] = "M";
            dataRow["IsInWorkflow"] = "0";
            dataRow["HasAutonumbering"] = "0";
            dataRow["HasDocumentArchive"] = "1";
            attributesTable.Rows.Add(dataRow);
        }

        /// <summary>
        /// Counts the atscostrates rows for the client with a scalar COUNT(*) query.
        /// </summary>
        private static int ReadCostRatesLength(string client)
        {
            var sql = new Sql($@"SELECT COUNT(*) FROM atscostrates WHERE client = '{EscapeSqlLiteral(client)}'");
            int tableLength = 0;
            // tableLength starts at 0, so the method returns 0 whenever ReadValue leaves the ref
            // argument unchanged.
            DatabaseContext.Current.ReadValue(sql, ref tableLength);
            return tableLength;
        }

        /// <summary>
        /// Counts the apoheader rows for the client. This count feeds both value-count columns of
        /// the MFLPO attribute row.
        /// </summary>
        private static int ReadPOHeaderLength(string client)
        {
            var sql = new Sql($@"SELECT COUNT(*) FROM apoheader WHERE client = '{EscapeSqlLiteral(client)}'");
            int tableLength = 0;
            DatabaseContext.Current.ReadValue(sql, ref tableLength);
            return tableLength;
        }
        /// <summary>
        /// Counts the aporeqheader rows for the client. This count feeds both value-count columns
        /// of the MFLREQ attribute row.
        /// </summary>
        private static int ReadREQHeaderLength(string client)
        {
            var sql = new Sql($@"SELECT COUNT(*) FROM aporeqheader WHERE client = '{EscapeSqlLiteral(client)}'");
            int tableLength = 0;
            DatabaseContext.Current.ReadValue(sql, ref tableLength);
            return tableLength;
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each single quote, for
        /// example a'b becomes a''b, so the quote cannot end the literal early. It returns null for
        /// null input, and string concatenation then inserts nothing between the quotes.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        #endregion private methods
    }
}
