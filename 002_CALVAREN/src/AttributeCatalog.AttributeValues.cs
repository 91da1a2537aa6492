/*
 * Builds attribute catalogue data for the current client in two ways. The Add*AttributeRow helpers
 * append fixed descriptor rows for the MFLPO and MFLREQ attributes to a DataTable, and fill their
 * value counts from COUNT(*) queries. CreateTempTables maps an attribute id to a Build* method,
 * which pairs a values statement (SetPrimary) with a relations statement (SetSecondary) in an
 * AttributeQuery. It then turns each statement into a temp table through the given
 * TempTableContext. Every filter is built by concatenating or formatting text into SQL, with
 * EscapeSql applied to each client or attribute id first.
 */
using System.Data;
using CALVAREN.Common;

internal sealed partial class AttributeCatalog
{
    /// <summary>
    /// Appends one descriptor row for the MFLPO attribute, using fixed flags such as a data length
    /// of 25, "M" for Mandatory and Maintenance, and "1" for HasDocumentArchive. Every value is a
    /// string, and the DataRow indexer throws if the table lacks any of these column names.
    /// ValuesCount and ActiveValuesCount both come from CountPoHeaders, so every purchase order
    /// header is reported as active.
    /// </summary>
    private static void AddMflpoAttributeRow(DataTable table, string client)
    {
        var dataRow = table.NewRow();
        dataRow["AttributeId"] = "MFLPO";
        dataRow["Attribute"] = "MFLPO";
        dataRow["Status"] = "N";
        dataRow["DimNo"] = "X";
        dataRow["DataLength"] = "25";
        dataRow["ValuesCount"] = CountPoHeaders(client).ToString();
        dataRow["ActiveValuesCount"] = CountPoHeaders(client).ToString();
        dataRow["AlphaNumeric"] = "0";
        dataRow["PeriodSet"] = "0";
        dataRow["DirectRelatedAttributeId"] = "";
        dataRow["DirectRelatedAttribute"] = "";
        dataRow["MandatoryAddress"] = "0";
        dataRow["HasDatesInRelations"] = "0";
        dataRow["Form"] = "0";
        dataRow["RelatedAttrId"] = "";
        dataRow["RelatedAttribute"] = "";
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
        table.Rows.Add(dataRow);
    }

    /// <summary>
    /// Same descriptor layout as the MFLPO row. Only the id and name (MFLREQ) and the count source
    /// (requisition headers) differ, so a change to one row's fixed flags usually belongs in both.
    /// </summary>
    private static void AddMflreqAttributeRow(DataTable table, string client)
    {
        var dataRow = table.NewRow();
        dataRow["AttributeId"] = "MFLREQ";
        dataRow["Attribute"] = "MFLREQ";
        dataRow["Status"] = "N";
        dataRow["DimNo"] = "X";
        dataRow["DataLength"] = "25";
        dataRow["ValuesCount"] = CountRequisitionHeaders(client).ToString();
        dataRow["ActiveValuesCount"] = CountRequisitionHeaders(client).ToString();
        dataRow["AlphaNumeric"] = "0";
        dataRow["PeriodSet"] = "0";
        dataRow["DirectRelatedAttributeId"] = "";
        dataRow["DirectRelatedAttribute"] = "";
        dataRow["MandatoryAddress"] = "0";
        dataRow["HasDatesInRelations"] = "0";
        dataRow["Form"] = "0";
        dataRow["RelatedAttrId"] = "";
        dataRow["RelatedAttribute"] = "";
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
        table.Rows.Add(dataRow);
    }

    /// <summary>
    /// Doubles every single quote so the value stays inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil. A null input returns null, which string.Format and string concatenation
    /// both render as empty text, so a null client produces client = ''.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value?.Replace("'", "''");
    }

    /// <summary>
    /// Counts atscostrates rows for the client by formatting the escaped client into the {0}
    /// placeholder between quotes. ReadValue writes the scalar into count by reference, and count
    /// starts at 0, so 0 is returned if nothing is written.
    /// </summary>
    private static int CountCostRates(string client)
    {
        const string commandText = @"SELECT COUNT(*) FROM atscostrates WHERE client = '{0}'";
        var sql = new Agresso.Foundation.Sql(string.Format(commandText, EscapeSql(client)));
        int count = 0;
        Agresso.Foundation.DatabaseContext.Current.ReadValue(sql, ref count);
        return count;
    }

    /// <summary>
    /// Counts apoheader rows for the client with the same format-and-ReadValue pattern. It is
    /// called twice per MFLPO row, once for each count column.
    /// </summary>
    private static int CountPoHeaders(string client)
    {
        const string commandText = @"SELECT COUNT(*) FROM apoheader WHERE client = '{0}'";
        var sql = new Agresso.Foundation.Sql(string.Format(commandText, EscapeSql(client)));
        int count = 0;
        Agresso.Foundation.DatabaseContext.Current.ReadValue(sql, ref count);
        return count;
    }

    /// <summary>
    /// Counts aporeqheader rows for the client with the same pattern. It feeds both count columns
    /// of the MFLREQ row.
    /// </summary>
    private static int CountRequisitionHeaders(string client)
    {
        const string commandText = @"SELECT COUNT(*) FROM aporeqheader WHERE client = '{0}'";
        var sql = new Agresso.Foundation.Sql(string.Format(commandText, EscapeSql(client)));
        int count = 0;
        Agresso.Foundation.DatabaseContext.Current.ReadValue(sql, ref count);
        return count;
    }

    /// <summary>
    /// Chooses the values and relations SQL for one attribute id and materialises each as a temp
    /// table, returning the two strings that context.CreateTempTable produces. The primary (values)
    /// statement becomes DimensionTable and the secondary (relations) statement becomes
    /// ValuesTable.
    /// </summary>
    public (string DimensionTable, string ValuesTable) CreateTempTables(TempTableContext context, string attributeId)
    {
        AttributeQuery query;
        // The match is exact and case-sensitive, so "mflpo" does not reach the MFLPO case. A null
        // id also falls through to the default branch.
        switch (attributeId)
        {
            case "C0":
                query = BuildClientRelationSource(Agresso.Foundation.AppContext.Session.Client);
                break;
			case "CG":
				query = BuildResourceRelationSource(Agresso.Foundation.AppContext.Session.Client);
				break;
			case "GN":
				query = BuildUserSource();
				break;
			case "A4":
			case "AJ":
			case "A18":
				// A4, AJ and A18 are read under the CustomerClient returned for the session
				// client, not under the session client itself. Each call creates a new service
				// instance.
				query = BuildAttributeQuery(new CALVAREN.Service.CALVARENService().GetAlternativeClientsTable(Agresso.Foundation.AppContext.Session.Client).CustomerClient, attributeId);
				break;
			case "AV":
			case "A5":
			case "GJ":
				// AV, A5 and GJ are read under the SuppClient returned for the session client.
				query = BuildAttributeQuery(new CALVAREN.Service.CALVARENService().GetAlternativeClientsTable(Agresso.Foundation.AppContext.Session.Client).SuppClient, attributeId);
				break;
			case "D0":
				query = BuildArticleSource(Agresso.Foundation.AppContext.Session.Client);
				break;
			case "MFLPO":
				query = BuildPurchaseOrderQuery(Agresso.Foundation.AppContext.Session.Client);
				break;
			case "A11":
				query = BuildRoleSource();
				break;
			case "MFLREQ":
				query = BuildRequisitionQuery(Agresso.Foundation.AppContext.Session.Client);
				break;
			default:
                // Any other id goes to the dimension source when IsFlexiField accepts it, and
                // otherwise to BuildAttributeQuery. Both use the session client.
                query = IsFlexiField(attributeId) ? BuildDimensionSource(Agresso.Foundation.AppContext.Session.Client, attributeId) : BuildAttributeQuery(Agresso.Foundation.AppContext.Session.Client, attributeId);
				break;
        }

        // The primary table is created before the secondary one, and neither is created until the
        // switch has built the whole query.
        var dimensionTable = context.CreateTempTable(query.GetPrimary());
        var valuesTable = context.CreateTempTable(query.GetSecondary());

        return (dimensionTable, valuesTable);
    }

    /// <summary>
    /// Role values are paired with the empty-relations statement, so this attribute has only a
    /// values table and no relation rows.
    /// </summary>
    private static AttributeQuery BuildRoleSource()
    {
        var query = new AttributeQuery();
        query.SetPrimary(GetRoleSql());
        query.SetSecondary(GetEmptyRelationsSql());

        return query;
    }

    /// <summary>
    /// Lists every row of aagrole with no client filter. The attribute id and name are fixed
    /// literals, and every role gets the same period range of 0 to 209999 and an empty direct
    /// relation. The column aliases match the dimension value queries, so all primary statements
    /// share one shape. Rows are ordered by attribute, then value.
    /// </summary>
    private static string GetRoleSql()
    {
        return @"SELECT    'A11'         AS attribute_id,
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
    /// Same pattern as the role source: user values plus the empty-relations statement.
    /// </summary>
    private AttributeQuery BuildUserSource()
    {
        var query = new AttributeQuery();
        query.SetPrimary(GetUserSql());
        query.SetSecondary(GetEmptyRelationsSql());

        return query;
    }

    /// <summary>
    /// Returns every aaguser row under the fixed id GN with the same fixed period range. It has no
    /// client filter and, unlike the role query, no ORDER BY.
    /// </summary>
    private string GetUserSql()
    {
        return @"SELECT         'GN'          AS attribute_id,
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
    /// Used for flexi-field ids, pairing dimension values with their relation rows.
    /// </summary>
    private static AttributeQuery BuildDimensionSource(string client, string attributeId)
    {
        var query = new AttributeQuery();
        query.SetPrimary(GetDimensionValuesSql(client, attributeId));
        query.SetSecondary(GetDimensionRelationsSql(client, attributeId));

        return query;
    }

    /// <summary>
    /// Reads dimension values joined to their dimension definition on both attribute id and client,
    /// which supplies att_name as the attribute column. DISTINCT removes duplicate rows the join
    /// could produce.
    /// </summary>
    private static string GetDimensionValuesSql(string client, string attributeId)
    {
        var commandText = @"SELECT DISTINCT a.attribute_id                                    AS attribute_id,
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
                            WHERE  a.client = '" + EscapeSql(client) + @"'";

        // With an id, the query matches it exactly, e.g. "F3" appends AND a.attribute_id = 'F3'. A
        // null or empty id instead widens the query to every attribute whose id starts with F.
        if (!string.IsNullOrEmpty(attributeId))
        {
            commandText += " AND a.attribute_id = '" + EscapeSql(attributeId) + "'";
        }

        else
        {
            commandText += " AND a.attribute_id LIKE 'F%'";
        }

        return commandText;
    }

    /// <summary>
    /// Builds the relation rows for flexi-field values. aatrelvalue is matched by asset_id equal to
    /// the value. The related value's description comes from agldimvalue under the related
    /// attribute id, the sort order from aglrelation, and the related attribute's name from
    /// agldimension. All joins also match on client, so rows from other clients never mix in.
    /// </summary>
    private static string GetDimensionRelationsSql(string client, string attributeId)
    {
        var commandText = @"SELECT DISTINCT  a.dim_value                     AS value,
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
                            WHERE  a.client = '" + EscapeSql(client) + @"'                                
                                    AND a.attribute_id LIKE 'F%'";

        // The LIKE 'F%' condition is always present, so an id here narrows it further rather than
        // replacing it. An id not starting with F, such as "X1", returns no rows.
        if (!string.IsNullOrEmpty(attributeId))
        {
            commandText += " AND a.attribute_id = '" + EscapeSql(attributeId) + "'";
        }

        // Appended after the optional filter so the ORDER BY stays the last clause. The order is
        // sort order, related attribute, start date and related value.
        commandText += @" ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

        return commandText;
    }

    /// <summary>
    /// C0 values paired with their relation rows.
    /// </summary>
    private AttributeQuery BuildClientRelationSource(string client)
    {
        var query = new AttributeQuery();
        query.SetPrimary(GetClientDimensionSql(client));
        query.SetSecondary(GetClientRelationSql(client));

        return query;
    }

    /// <summary>
    /// Same column shape as the flexi-field values query, but fixed to attribute C0 for the client.
    /// </summary>
    private string GetClientDimensionSql(string client)
    {
        var commandText = @"SELECT DISTINCT  a.attribute_id                           AS attribute_id,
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
                            WHERE  a.client = '" + EscapeSql(client) + @"'                               
                                    AND a.attribute_id = 'C0'";

        return commandText;
    }

    /// <summary>
    /// Reads C0 relations from ahsrelvalue, matching resource_id to the C0 value. aglrelation is
    /// joined on the literal 'C0' rather than on a column of the relation row, so its sort order is
    /// taken from the C0 relation definition for each related attribute. The ORDER BY is appended
    /// directly after the fixed WHERE.
    /// </summary>
    private string GetClientRelationSql(string client)
    {
        var commandText = @"SELECT DISTINCT  a.dim_value                             AS value,                                            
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
                                WHERE  a.client = '" + EscapeSql(client) + @"'                               
                                        AND a.attribute_id = 'C0'" + " ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

        return commandText;
    }

    /// <summary>
    /// CG values paired with relation rows drawn from aprposrelvalue.
    /// </summary>
    private static AttributeQuery BuildResourceRelationSource(string client)
    {
        var query = new AttributeQuery();
        query.SetPrimary(GetResourceDimensionSql(client));
        query.SetSecondary(GetPostRelationSql(client));

        return query;
    }

    /// <summary>
    /// Same column shape as the other value queries, fixed to attribute CG for the client.
    /// </summary>
    private static string GetResourceDimensionSql(string client)
    {
        var commandText = @"SELECT DISTINCT  a.attribute_id                           AS attribute_id,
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
                            WHERE a.client = '" + EscapeSql(client) + @"'
                                    AND a.attribute_id = 'CG'";

        return commandText;
    }

    /// <summary>
    /// Reads CG relations from aprposrelvalue, matching post_id to the CG value and keeping only
    /// rows whose resource_id is empty. Sort order comes from the aglrelation definition for
    /// attribute CG, with the same ordering as the other relation queries.
    /// </summary>
    private static string GetPostRelationSql(string client)
    {
        var commandText = @"SELECT DISTINCT   a.dim_value                      AS value,                                            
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
                            WHERE a.client = '" + EscapeSql(client) + @"'
                                    AND a.attribute_id = 'CG'" + " ORDER BY relation_sort_order,rel_attr_id,relation_date_from,relation_value";

        return commandText;
    }

    /// <summary>
    /// D0 values paired with the statement from GetArticleRelationsSql.
    /// </summary>
    private static AttributeQuery BuildArticleSource(string client)
    {
        var query = new AttributeQuery();
        query.SetPrimary(GetArticleSql(client));
        query.SetSecondary(GetArticleRelationsSql(client));

        return query;
    }

    /// <summary>
    /// Reads D0 dimension values, but the inner join to algarticle keeps only values that also
    /// exist as an article for the same client. A D0 value with no matching article is left out.
    /// </summary>
    private static string GetArticleSql(string client)
    {
        var commandText = @"SELECT DISTINCT a.attribute_id        AS attribute_id,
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
                            WHERE  a.client = '" + EscapeSql(client) + @"'                                    
                                    AND a.attribute_id = 'D0'";

        return commandText;
    }
}
