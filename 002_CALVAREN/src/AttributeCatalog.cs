/*
 * Builds a dictionary of attribute definitions for a client, keyed by attribute name, by reading
 * them from the database and then adding a few fixed rows. GetAttributes fills one untyped
 * DataTable with five reads. The first read takes every attribute of the client except four listed
 * ids. Each of the other four reads takes one of those ids, with counts and flags taken from the
 * supplier or customer client returned by GetAlternativeClientsTable. The SQL text comes from an
 * Oracle builder or an ODBC builder, chosen by the current database provider, and quotes in client
 * codes are doubled first. Synthetic rows are appended last, every row is mapped by an
 * AttributeLoader, and the first attribute per name is kept.
 */
using CALVAREN.Common.Context.Structure;
using Agresso.Foundation;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Agresso.ServerExtension;
using System;
using Agresso.Driver.Database;
using System.Data.SqlClient;
using CALVAREN.Common.Log;
using CALVAREN.Service.Base.Types;
using CALVAREN.Service;

internal sealed partial class AttributeCatalog
{
    /// <summary>
    /// Returns the attributes of the given client, keyed by the name that Map.GetAttributeName
    /// gives. The database reads and the synthetic rows all land in attributeDataTable, whose rows
    /// are then mapped by the loader and grouped. An exception from any read or from the
    /// alternative client lookups reaches the caller with no partial result, and the finally block
    /// still disposes the table and the DataSet.
    /// </summary>
    internal IDictionary<string, AttributeStructure> GetAttributes(string client)
    {
        // Declared before the try block so the finally block can reach it, and the
        // null-conditional dispose there covers the case where it was never assigned.
        DataTable attributeDataTable = null;
        string query;

        AttributeLoader loader = new AttributeLoader();
        DataSet ds = new DataSet();
        try
        {
            // Every column is added by name only, so each one has type string. The names have to
            // match the column aliases in the SQL built below, and the synthetic rows fill the
            // same names.
            attributeDataTable = new DataTable();

            attributeDataTable.Columns.Add("AttributeId");
            attributeDataTable.Columns.Add("Attribute");
            attributeDataTable.Columns.Add("Status");
            attributeDataTable.Columns.Add("DimNo");
            attributeDataTable.Columns.Add("DataLength");
            attributeDataTable.Columns.Add("ValuesCount");
            attributeDataTable.Columns.Add("ActiveValuesCount");
            attributeDataTable.Columns.Add("AlphaNumeric");
            attributeDataTable.Columns.Add("PeriodSet");
            attributeDataTable.Columns.Add("DirectRelatedAttributeId");
            attributeDataTable.Columns.Add("DirectRelatedAttribute");
            attributeDataTable.Columns.Add("MandatoryAddress");
            attributeDataTable.Columns.Add("HasDatesInRelations");
            attributeDataTable.Columns.Add("Form");
            attributeDataTable.Columns.Add("RelatedAttrId");
            attributeDataTable.Columns.Add("RelatedAttribute");
            attributeDataTable.Columns.Add("Mandatory");
            attributeDataTable.Columns.Add("Percentage");
            attributeDataTable.Columns.Add("Duplicates");
            attributeDataTable.Columns.Add("Wildcard");
            attributeDataTable.Columns.Add("Value");
            attributeDataTable.Columns.Add("RelValue");
            attributeDataTable.Columns.Add("RelationPeriod");
            attributeDataTable.Columns.Add("Maintenance");
            attributeDataTable.Columns.Add("IsInWorkflow");
            attributeDataTable.Columns.Add("HasAutonumbering");
            attributeDataTable.Columns.Add("HasDocumentArchive");

            // Oracle gets the BITAND form of the query, and every other provider gets the form
            // with ODBC {fn MOD} escapes. Passing client as both arguments makes the value counts,
            // autonumbering, document archive and workflow checks look at the client itself.
            string query1 = DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle
            ? BuildAttributeSqlOracle(client, client)
            : BuildAttributeSqlOdbc(client, client);

            // The four ids excluded here are read again below by their own queries, which use
            // another client for the counted values. Without this filter, each of them would also
            // get rows whose counts use this client, and those rows would come first and so be
            // kept.
            query = query1 + " AND a.attribute_id NOT IN ('A4','A5', 'AV', 'AJ')";

            // The builder's text ends with WHERE a.client = '...', so the NOT IN filter is simply
            // one more AND condition. DISTINCT in the SQL leaves one row per distinct combination
            // of attribute and relation columns.
            DatabaseContext.Current.Read(query, attributeDataTable);

            // A5 and AV are read with the supplier client, and A4 and AJ with the customer client.
            // Each builder creates a new service and fetches the alternative client definition
            // again, so one GetAttributes call makes four such lookups.
            DatabaseContext.Current.Read(this.BuildSupplierA5Query(client), attributeDataTable);
            DatabaseContext.Current.Read(this.BuildCustomerA4Query(client), attributeDataTable);
            DatabaseContext.Current.Read(this.BuildSupplierAVQuery(client), attributeDataTable);
            DatabaseContext.Current.Read(BuildCustomerAJQuery(client), attributeDataTable);

            // Synthetic rows are added after all database rows. A database attribute that shares a
            // name with one of them wins over the synthetic row.
            AddSyntheticAttributes(attributeDataTable, client);

            ds.Tables.Add(attributeDataTable);

            // The list must exist before mapping starts, because the grouping below reads
            // loader.Attributes once every row has gone through MapAttribute.
            loader.Attributes = new List<AttributeStructure>();
            // Rows are copied into a list in table order, database rows first and synthetic rows
            // last, and MapAttribute is then called once for each row in that order.
            loader.Rows = attributeDataTable.Rows.Cast<DataRow>().ToList();
            loader.Rows.ForEach(loader.MapAttribute);

            // Several rows can share an attribute name, because each relation in aglrelation
            // produces its own row and supplier and customer attributes are read separately. Per
            // name, the first row is kept (its relations are gathered from all rows of the name).
            // Row order therefore matters, and it is the order of the Read calls followed by the
            // synthetic rows.
            var results = loader.Attributes.GroupBy(Map.GetAttributeName)
               .Select(Map.FirstOfAttributeGroup)
               .ToDictionary(Map.GetAttributeName);

            // The dictionary holds the mapped attribute objects, so it is complete before the
            // finally block disposes the table and the DataSet. A name of null would pass GroupBy
            // but make ToDictionary throw ArgumentNullException.
            return results;
        }
        finally
        {
            // Runs on both the return path and the exception path, so the table and the DataSet
            // are released either way.
            attributeDataTable?.Dispose();
            ds?.Dispose();
        }
    }

    /// <summary>
    /// Builds the A4 query. The agldimension rows are still those of client, while value counts,
    /// autonumbering, document archive and workflow checks use the customer client from the
    /// alternative clients definition. The appended filter keeps only the A4 rows.
    /// </summary>
    private string BuildCustomerA4Query(string client)
    {
        // A new service is created on every call, and GetAlternativeClientsTable is asked for the
        // client's definition each time.
        CALVARENService calvarenService = new CALVARENService();
        AlternativeClientsDefinition alternativeClientsDefinition = calvarenService.GetAlternativeClientsTable(client);

        // Same provider choice as in GetAttributes, except that the second argument is the
        // customer client rather than client itself.
        string query1 = DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle
            ? BuildAttributeSqlOracle(client, alternativeClientsDefinition.CustomerClient)
            : BuildAttributeSqlOdbc(client, alternativeClientsDefinition.CustomerClient);

        string query = query1 + " AND a.attribute_id = 'A4'";

        return query;
    }
    /// <summary>
    /// Same as the A4 builder, but filtered on AJ. It is static because it touches no instance
    /// state, so GetAttributes calls it without this.
    /// </summary>
    private static string BuildCustomerAJQuery(string client)
    {
        CALVARENService calvarenService = new CALVARENService();
        AlternativeClientsDefinition alternativeClientsDefinition = calvarenService.GetAlternativeClientsTable(client);

        string query1 = DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle
            ? BuildAttributeSqlOracle(client, alternativeClientsDefinition.CustomerClient)
            : BuildAttributeSqlOdbc(client, alternativeClientsDefinition.CustomerClient);

        string query = query1 + " AND a.attribute_id = 'AJ'";

        return query;
    }

    /// <summary>
    /// Builds the A5 query with the supplier client as the second argument to the SQL builder.
    /// Counts and flags for A5 therefore come from that client, while the agldimension rows stay
    /// those of client.
    /// </summary>
    private string BuildSupplierA5Query(string client)
    {
        CALVARENService calvarenService = new CALVARENService();
        AlternativeClientsDefinition alternativeClientsDefinition = calvarenService.GetAlternativeClientsTable(client);

        string query1 = DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle
            ? BuildAttributeSqlOracle(client, alternativeClientsDefinition.SuppClient)
            : BuildAttributeSqlOdbc(client, alternativeClientsDefinition.SuppClient);

        string query = query1 + " AND a.attribute_id = 'A5'";

        return query;
    }

    /// <summary>
    /// Same as the A5 builder except for the AV filter; both pass SuppClient as the client for the
    /// counted values.
    /// </summary>
    private string BuildSupplierAVQuery(string client)
    {
        CALVARENService calvarenService = new CALVARENService();
        AlternativeClientsDefinition alternativeClientsDefinition = calvarenService.GetAlternativeClientsTable(client);

        string query1 = DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle
            ? BuildAttributeSqlOracle(client, alternativeClientsDefinition.SuppClient)
            : BuildAttributeSqlOdbc(client, alternativeClientsDefinition.SuppClient);

        string query = query1 + " AND a.attribute_id = 'AV'";

        return query;
    }

    /// <summary>
    /// Doubles every single quote so a value can sit between the quotes of a SQL literal, turning
    /// ab'c into ab''c. A null value stays null, and the + concatenation in the builders then
    /// inserts it as an empty string.
    /// </summary>
    private static string EscapeSqlText(string value)
    {
        return value?.Replace("'", "''");
    }

    /// <summary>
    /// Builds the attribute query for every provider other than Oracle. client selects the
    /// agldimension rows and their joined relations, and it is also the fallback document library.
    /// suppClientText is the client used for value counts, autonumbering, document library links
    /// and workflow. Each agldimension row is joined with its relations in aglrelation, so an
    /// attribute with three relations yields three rows. An attribute with no relations yields one
    /// row whose relation columns are '' or 0.
    /// </summary>
    private static string BuildAttributeSqlOdbc(string client, string suppClientText)
    {
        // Both values are escaped before any concatenation, since each is pasted into literals
        // such as a.client = '...'.
        client = EscapeSqlText(client);
        suppClientText = EscapeSqlText(suppClientText);
        // The bflag flags are read with division and {fn MOD}, and when bflag is an integer column
        // the division truncates. With bflag = 48: 48/1 = 48 and MOD 2 gives 0, so
        // MandatoryAddress is 0; 48/16 = 3 gives HasDatesInRelations 1; 48/32 = 1 gives Form 1.
        // These match the BITAND tests in the Oracle form. The direct related attribute name is
        // joined only when that attribute has the same client and status; otherwise the CASE gives
        // ''.
        string query = "SELECT DISTINCT a.attribute_id AS AttributeId,\r\n" +
                                            "                a.att_name     AS Attribute,\r\n" +
                                            "                a.status       AS Status,\r\n" +
                                            "                a.maintenance  AS Maintenance,\r\n" +
                                            "                a.dim_position AS DimNo,\r\n" +
                                            "                case when ({fn MOD(a.bflag/1, 2)} > 0) then 1 else 0 end AS MandatoryAddress,\r\n" +
                                            "                case when ({fn MOD(a.bflag/16, 2)} > 0) then 1 else 0 end AS HasDatesInRelations,\r\n" +
                                            "                case when ({fn MOD(a.bflag/32, 2)} > 0) then 1 else 0 end AS Form,\r\n" +
                                            "                a.data_length  AS DataLength,\r\n" +
                                            "                (SELECT COUNT(*) FROM agldimvalue \r\n" +
                                            "                    WHERE attribute_id = a.attribute_id \r\n" +
                                            "                    AND client = '" + suppClientText + "')  AS ValuesCount,\r\n" +
                                            "                (SELECT COUNT(*) FROM agldimvalue \r\n" +
                                            "                    WHERE attribute_id = a.attribute_id AND status = 'N'\r\n" +
                                            "                    AND client = '" + suppClientText + "')  AS ActiveValuesCount,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN a.data_type = 'A' THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS AlphaNumeric,\r\n" +
                                            "                a.period_type  AS PeriodSet,\r\n" +
                                            "                a.rel_attr_id  AS DirectRelatedAttributeId,\r\n" +
                                            "				( CASE\r\n" +
                                            "                    WHEN a.dim_v1_txt IS NULL OR a.dim_v1_txt = '' THEN 0\r\n" +
                                            "                    ELSE 1\r\n" +
                                            "                  END )        AS Value,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN aa.att_name IS NULL THEN ''\r\n" +
                                            "                    ELSE aa.att_name\r\n" +
                                            "                  END )        AS DirectRelatedAttribute, \r\n\r\n"
                                            +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.rel_attr_id IS NULL THEN ''\r\n" +
                                            "                    ELSE r.rel_attr_id\r\n" +
                                            "                  END )        AS RelatedAttrId,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN aaa.att_name IS NULL THEN ''\r\n" +
                                            "                    ELSE aaa.att_name\r\n" +
                                            "                  END )        AS RelatedAttribute,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.required = 'M' THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS Mandatory,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.percent_set IS NULL THEN 0\r\n" +
                                            "                    ELSE r.percent_set\r\n" +
                                            "                  END )        AS Percentage,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.duplicates IS NULL THEN 0\r\n" +
                                            "                    ELSE r.duplicates\r\n" +
                                            "                  END )        AS Duplicates,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.flag = 'W' THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS Wildcard,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.dim_v1_txt IS NULL OR r.dim_v1_txt = '' THEN 0\r\n" +
                                            "                    ELSE 1\r\n" +
                                            "                  END )        AS RelValue,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.period_id IS NULL THEN ''\r\n" +
                                            "                    ELSE r.period_id\r\n" +
                                            "                  END )        AS RelationPeriod,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN (SELECT Count(*)\r\n" +
                                            "                          FROM   aagidheader autonumHead\r\n" +
                                            "                                 INNER JOIN aagiddetail autonumDet\r\n" +
                                            "                                         ON autonumHead.client = autonumDet.client\r\n" +
                                            "                                            AND autonumHead.no_series_id = autonumDet.no_series_id\r\n" +
                                            "                          WHERE  autonumHead.attribute_id = a.attribute_id\r\n" +
                                            "                                 AND autonumHead.client = '" + suppClientText + "'\r\n" +
                                            "                                 AND autonumHead.status = 'N') > 0 THEN 1                                                                            \r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS HasAutonumbering,\r\n" +
                                            "               ( CASE \r\n" +
                                            "                    WHEN (SELECT COUNT(*) FROM adsdoctypehead  \r\n" +
                                            "                            WHERE (adsdoctypehead.doc_library = (SELECT CASE \r\n" +
                                            "											                                            WHEN a.doc_library = '' THEN '" + client + "'\r\n" +
                                            "											                                            ELSE a.doc_library\r\n" +
                                            "										                                                END as doc_library\r\n" +
                                            "									                                                            FROM adslibrary a, adsdocliblink b \r\n" +
                                            "									                                                            WHERE b.client = '" + suppClientText + "'\r\n" +
                                            "								                                                                AND a.doc_library = b.doc_library)\r\n" +
                                            "                                                            OR adsdoctypehead.doc_library = '" + suppClientText + "')\r\n" +
                                            "		                                                    AND adsdoctypehead.doc_key_id = a.attribute_id) > 0 THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS HasDocumentArchive,                                                            \r\n"
                                            +
                                            "               ( CASE\r\n" +
                                            "                WHEN (\r\n" +
                                "                    SELECT Count(wfPUnion.wfProcesses)\r\n" +
                                "                    FROM   (SELECT Count(wfProcess.status) AS wfProcesses\r\n" +
                                            "                            FROM   awfelemtype wfElemType\r\n" +
                                            "                                    INNER JOIN awfprocelemtype wfElemTypeProc\r\n" +
                                            "                                            ON wfElemTypeProc.client = '" + suppClientText + "'\r\n" +
                                            "                                                AND wfElemTypeProc.element_type = wfElemType.element_type\r\n" +
                                            "                                    INNER JOIN awfversion wfVer\r\n" +
                                            "                                            ON wfVer.active_flag = 1\r\n" +
                                            "                                                AND wfElemTypeProc.node_id = wfVer.node_id\r\n" +
                                            "                                                AND wfVer.client = wfElemTypeProc.client\r\n" +
                                            "                                                AND wfElemTypeProc.version_no = wfVer.version_no\r\n" +
                                            "                                    INNER JOIN awfprocess wfProcess\r\n" +
                                            "                                            ON wfVer.node_id = wfProcess.node_id\r\n" +
                                            "                                                AND wfProcess.version_no = wfElemTypeProc.version_no\r\n" +
                                            "                                                AND wfProcess.client = wfElemTypeProc.client\r\n" +
                                            "                            WHERE  wfElemType.attribute_id = a.attribute_id\r\n\r\n" +
                                            "                                                AND ({fn MOD(wfElemType.bflag/32, 2)} > 0 OR {fn MOD(wfElemType.bflag/16, 2)} > 0)\r\n" +
                                            "                                                AND wfProcess.status = 'N'\r\n" +
                                            "                                                UNION\r\n" +
                                            "                                                SELECT Count(wfProcess.status) AS wfProcesses\r\n" +
                                            "                                                FROM   asyselemtype wfElemType\r\n" +
                                            "                                                       INNER JOIN awfprocelemtype wfElemTypeProc\r\n" +
                                            "                                                               ON wfElemTypeProc.client = '" + suppClientText + "'\r\n" +
                                            "			                                                                                  AND wfElemTypeProc.element_type = wfElemType.element_type\r\n" +
                                            "                                                       INNER JOIN awfversion wfVer\r\n" +
                                            "                                                               ON wfVer.active_flag = 1\r\n" +
                                            "			                                                                                  AND wfElemTypeProc.node_id = wfVer.node_id\r\n" +
                                            "			                                                                                  AND wfVer.client = wfElemTypeProc.client\r\n" +
                                            "			                                                                                  AND wfElemTypeProc.version_no = wfVer.version_no\r\n" +
                                            "                                                       INNER JOIN awfprocess wfProcess\r\n" +
                                            "                                                               ON wfVer.node_id = wfProcess.node_id\r\n" +
                                            "			                                                                                  AND wfProcess.version_no = wfElemTypeProc.version_no\r\n" +
                                            "			                                                                                  AND wfProcess.client = wfElemTypeProc.client\r\n" +
                                            "                                                WHERE  wfElemType.attribute_id = a.attribute_id\r\n"
                                            +
                                            "                                                            AND ({fn MOD(wfElemType.bflag/32, 2)} > 0 OR {fn MOD(wfElemType.bflag/16, 2)} > 0)\r\n" +
                                            "                                                            AND wfProcess.status = 'N') wfPUnion\r\n" +
                                            "                                        WHERE  wfPUnion.wfProcesses > 0) > 0 THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS IsInWorkflow\r\n" +
                                            "   FROM   agldimension a\r\n" +
                                            "   LEFT JOIN agldimension aa\r\n" +
                                            "          ON a.rel_attr_id = aa.attribute_id\r\n" +
                                            "             AND a.client = aa.client\r\n" +
                                            "             AND a.status = aa.status\r\n" +
                                            "   LEFT JOIN aglrelation r\r\n" +
                                            "          ON a.attribute_id = r.attribute_id\r\n" +
                                            "             AND a.client = r.client\r\n" +
                                            "   LEFT JOIN agldimension aaa\r\n" +
                                            "          ON r.rel_attr_id = aaa.attribute_id\r\n" +
                                            "             AND a.client = aaa.client\r\n" +
                               "WHERE  a.client = '" + client + "'";
        // IsInWorkflow counts active processes (status 'N') on active versions (active_flag = 1)
        // of suppClientText for element types of the attribute whose bflag has bit 16 or 32 set.
        // It does this once from awfelemtype and once from asyselemtype. UNION merges the two
        // counts, the outer query counts those above zero, and any such count gives 1. Counts 2
        // and 0 leave one row above zero, so the result is 1; counts 0 and 0 collapse to one row
        // of 0 and give 0.
        return query;
    }
    /// <summary>
    /// Oracle form of the same query, with the same aliases and joins; bflag is tested with BITAND.
    /// For example, BITAND(48,16) = 16 gives HasDatesInRelations 1, and BITAND(48,1) = 0 gives
    /// MandatoryAddress 0. IsInWorkflow is the constant 0 here, so on Oracle no attribute is marked
    /// as being in a workflow.
    /// </summary>
    private static string BuildAttributeSqlOracle(string client, string suppClientText)
    {
        // Escaped as in the ODBC builder before being placed in literals.
        client = EscapeSqlText(client);
        suppClientText = EscapeSqlText(suppClientText);
        // ValuesCount counts the attribute's agldimvalue rows under suppClientText, and
        // ActiveValuesCount counts only those with status 'N'. HasAutonumbering is 1 when an
        // active number series header for the attribute has at least one detail row.
        // HasDocumentArchive is 1 when an adsdoctypehead row keyed by the attribute id lies in the
        // library linked to suppClientText (an empty library name becomes client) or in a library
        // named suppClientText. Inside that scalar subquery, the alias a names adslibrary, not
        // agldimension.
        string query = "SELECT DISTINCT a.attribute_id AS AttributeId,\r\n" +
                                            "                a.att_name     AS Attribute,\r\n" +
                                            "                a.status       AS Status,\r\n" +
                                            "                a.maintenance  AS Maintenance,\r\n" +
                                            "                a.dim_position AS DimNo,\r\n" +
                                            "                case when (BITAND(a.bflag,1) > 0) then 1 else 0 end AS MandatoryAddress,\r\n" +
                                            "                case when (BITAND(a.bflag,16) > 0) then 1 else 0 end AS HasDatesInRelations,\r\n" +
                                            "                case when (BITAND(a.bflag,32) > 0) then 1 else 0 end AS Form,\r\n" +
                                            "                a.data_length  AS DataLength,\r\n" +
                                            "                (SELECT COUNT(*) FROM agldimvalue \r\n" +
                                            "                    WHERE attribute_id = a.attribute_id \r\n" +
                                            "                    AND client = '" + suppClientText + "')  AS ValuesCount,\r\n" +
                                            "                (SELECT COUNT(*) FROM agldimvalue \r\n" +
                                            "                    WHERE attribute_id = a.attribute_id AND status = 'N'\r\n" +
                                            "                    AND client = '" + suppClientText + "')  AS ActiveValuesCount,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN a.data_type = 'A' THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS AlphaNumeric,\r\n" +
                                            "                a.period_type  AS PeriodSet,\r\n" +
                                            "                a.rel_attr_id  AS DirectRelatedAttributeId,\r\n" +
                                            "				( CASE\r\n" +
                                            "                    WHEN a.dim_v1_txt IS NULL OR a.dim_v1_txt = '' THEN 0\r\n" +
                                            "                    ELSE 1\r\n" +
                                            "                  END )        AS Value,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN aa.att_name IS NULL THEN ''\r\n" +
                                            "                    ELSE aa.att_name\r\n" +
                                            "                  END )        AS DirectRelatedAttribute, \r\n"
                                            +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.rel_attr_id IS NULL THEN ''\r\n" +
                                            "                    ELSE r.rel_attr_id\r\n" +
                                            "                  END )        AS RelatedAttrId,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN aaa.att_name IS NULL THEN ''\r\n" +
                                            "                    ELSE aaa.att_name\r\n" +
                                            "                  END )        AS RelatedAttribute,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.required = 'M' THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS Mandatory,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.percent_set IS NULL THEN 0\r\n" +
                                            "                    ELSE r.percent_set\r\n" +
                                            "                  END )        AS Percentage,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.duplicates IS NULL THEN 0\r\n" +
                                            "                    ELSE r.duplicates\r\n" +
                                            "                  END )        AS Duplicates,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.flag = 'W' THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS Wildcard,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.dim_v1_txt IS NULL OR r.dim_v1_txt = '' THEN 0\r\n" +
                                            "                    ELSE 1\r\n" +
                                            "                  END )        AS RelValue,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN r.period_id IS NULL THEN ''\r\n" +
                                            "                    ELSE r.period_id\r\n" +
                                            "                  END )        AS RelationPeriod,\r\n" +
                                            "                ( CASE\r\n" +
                                            "                    WHEN (SELECT Count(*)\r\n" +
                                            "                          FROM   aagidheader autonumHead\r\n" +
                                            "                                 INNER JOIN aagiddetail autonumDet\r\n" +
                                            "                                         ON autonumHead.client = autonumDet.client\r\n" +
                                            "                                            AND autonumHead.no_series_id = autonumDet.no_series_id\r\n" +
                                            "                          WHERE  autonumHead.attribute_id = a.attribute_id\r\n" +
                                            "                                 AND autonumHead.client = '" + suppClientText + "'\r\n" +
                                            "                                 AND autonumHead.status = 'N') > 0 THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS HasAutonumbering,\r\n" +
                                            "                ( CASE \r\n" +
                                            "                    WHEN (SELECT COUNT(*) FROM adsdoctypehead  \r\n" +
                                            "                            WHERE (adsdoctypehead.doc_library = (SELECT CASE \r\n" +
                                            "											                                            WHEN a.doc_library = '' THEN '" + client + "'\r\n" +
                                            "											                                            ELSE a.doc_library\r\n" +
                                            "										                                                END as doc_library\r\n" +
                                            "									                                                            FROM adslibrary a, adsdocliblink b \r\n" +
                                            "									                                                            WHERE b.client = '" + suppClientText + "'\r\n" +
                                            "								                                                                AND a.doc_library = b.doc_library)\r\n" +
                                            "                                                                    OR adsdoctypehead.doc_library = '" + suppClientText + "')\r\n" +
                                            "		                                                    AND adsdoctypehead.doc_key_id = a.attribute_id) > 0 THEN 1\r\n" +
                                            "                    ELSE 0\r\n" +
                                            "                  END )        AS HasDocumentArchive, " +
                                            "                0 AS IsInWorkflow\r\n" +
                            "                    FROM   agldimension a\r\n" +
                                            "   LEFT JOIN agldimension aa\r\n" +
                                            "          ON a.rel_attr_id = aa.attribute_id\r\n" +
                                            "             AND a.client = aa.client\r\n" +
                                            "             AND a.status = aa.status\r\n" +
                                            "   LEFT JOIN aglrelation r\r\n" +
                                            "          ON a.attribute_id = r.attribute_id\r\n" +
                                            "             AND a.client = r.client\r\n" +
                                            "   LEFT JOIN agldimension aaa\r\n" +
                                            "          ON r.rel_attr_id = aaa.attribute_id\r\n" +
                                            "             AND a.client = aaa.client\r\n" +
                               "WHERE  a.client = '" + client + "'";
        // As in the ODBC form, the text ends at the client filter, ready for appended AND
        // conditions.
        return query;
    }

    /// <summary>
    /// The order of these calls sets the order of the synthetic rows. Among rows with the same
    /// name, the first one added wins.
    /// </summary>
    private static void AddSyntheticAttributes(DataTable attributeDataTable, string client)
    {
        // client is passed on so each row can compute its counts for that client, as the HOURLY
        // row does with CountCostRates.
        AddMflpoAttributeRow(attributeDataTable, client);
        AddMflreqAttributeRow(attributeDataTable, client);
        AddHourlyAttributeRow(attributeDataTable, client);
    }

    /// <summary>
    /// Method to add predefined row with dimension HOURLY
    /// </summary>
    private static void AddHourlyAttributeRow(DataTable attributeDataTable, string client)
    {
        // NewRow gives a detached row with the table's columns. Any column not set below stays
        // DBNull, which is the case for RelValue.
        DataRow row = attributeDataTable.NewRow();

        // Id and name are both HOURLY, so this row is grouped under that name and yields to any
        // database attribute with the same name.
        row["AttributeId"] = "HOURLY";
        row["Attribute"] = "HOURLY";
        row["Status"] = "N";
        row["DimNo"] = "X";
        row["DataLength"] = "25";
        // CountCostRates is called once for each of the two counts, so both hold the same text
        // whenever its result is the same on both calls; for example, 12 rates give "12" in both.
        row["ValuesCount"] = CountCostRates(client).ToString();
        row["ActiveValuesCount"] = CountCostRates(client).ToString();
        row["AlphaNumeric"] = "1";
        row["PeriodSet"] = "0";
        row["DirectRelatedAttributeId"] = "";
        row["DirectRelatedAttribute"] = "";
        row["MandatoryAddress"] = "0";
        row["HasDatesInRelations"] = "0";
        row["Form"] = "0";
        row["RelatedAttrId"] = "";
        row["RelatedAttribute"] = "";
        row["Mandatory"] = "M";
        row["Percentage"] = "0";
        row["Duplicates"] = "0";
        row["Wildcard"] = "0";
        row["Value"] = "0";
        row["RelationPeriod"] = "0";
        row["Maintenance"] = "M";
        row["IsInWorkflow"] = "0";
        row["HasAutonumbering"] = "0";
        // The HOURLY row always reports a document archive whatever the client, while its workflow
        // and autonumbering flags stay 0.
        row["HasDocumentArchive"] = "1";

        // Rows.Add appends the row at the end of the table, after the database rows and after the
        // synthetic rows added earlier by AddSyntheticAttributes.
        attributeDataTable.Rows.Add(row);
    }
}
