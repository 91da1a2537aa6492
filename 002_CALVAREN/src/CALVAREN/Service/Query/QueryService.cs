/*
 * Builds a client's attribute definitions as a dictionary keyed by attribute name.
 * GetAttributeDefinitions creates an untyped DataTable and reads a database-specific query for
 * every attribute except four ids. It then runs four single-attribute queries whose counts come
 * from the customer or supplier client returned by GetAlternativeClientsTable, and appends
 * hand-built rows through AddAdditionalAttributes. GetMSSql and GetOracle return the same column
 * set as text, with client ids quoted through EscapeLiteral, and each caller appends one more AND
 * condition to the trailing WHERE clause. Every row becomes an AttributeStructure and the first
 * structure for each name is kept.
 */
using Agresso.Foundation;
using CALVAREN.Common.Context.Structure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CALVAREN.Service.Query
{
    internal sealed partial class QueryService
    {
        /// <summary>
        /// Returns one AttributeStructure per distinct AttributeName for the given client. The
        /// reads run in a fixed order: the general query first, then the A5, A4, AV and AJ queries,
        /// then the extra rows. That order decides which row wins when names repeat, because the
        /// grouping below keeps the first one seen.
        /// </summary>
        internal IDictionary<string, AttributeStructure> GetAttributeDefinitions(string clientId)
        {
            using (var dataSet = new DataSet())
            using (var dataTable = new DataTable())
            {                
                // Columns are added without a type, so ADO.NET makes each one a string column. The
                // names mirror the aliases produced by GetMSSql and GetOracle, and
                // AddHourlyAttribute fills the same columns with text such as "0" and "1".
                dataTable.Columns.Add("AttributeId");
                dataTable.Columns.Add("Attribute");
                dataTable.Columns.Add("Status");
                dataTable.Columns.Add("DimNo");
                dataTable.Columns.Add("DataLength");
                dataTable.Columns.Add("ValuesCount");
                dataTable.Columns.Add("ActiveValuesCount");
                dataTable.Columns.Add("AlphaNumeric");
                dataTable.Columns.Add("PeriodSet");
                dataTable.Columns.Add("DirectRelatedAttributeId");
                dataTable.Columns.Add("DirectRelatedAttribute");                
                dataTable.Columns.Add("MandatoryAddress");
                dataTable.Columns.Add("HasDatesInRelations");
                dataTable.Columns.Add("Form");
                dataTable.Columns.Add("RelatedAttrId");
                dataTable.Columns.Add("RelatedAttribute");
                dataTable.Columns.Add("Mandatory");
                dataTable.Columns.Add("Percentage");
                dataTable.Columns.Add("Duplicates");
                dataTable.Columns.Add("Wildcard");
                dataTable.Columns.Add("Value");
                dataTable.Columns.Add("RelValue");
                dataTable.Columns.Add("RelationPeriod");
                dataTable.Columns.Add("Maintenance");
                dataTable.Columns.Add("IsInWorkflow");
                dataTable.Columns.Add("HasAutonumbering");
                dataTable.Columns.Add("HasDocumentArchive");

                var sqlScript = string.Empty;

                // The provider picks the SQL dialect. The MS SQL text extracts flag bits with the
                // ODBC MOD escape and computes IsInWorkflow, while the Oracle text uses BITAND and
                // returns 0 for IsInWorkflow.
                if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
                {
                    // Passing clientId twice makes the value counts, autonumbering, archive and
                    // workflow checks look at the same client whose attributes are listed.
                    sqlScript = this.GetOracle(clientId, clientId);
                }
                else
                {
                    sqlScript = this.GetMSSql(clientId, clientId);
                }

                // The query text ends in WHERE a.client = '...', so this clause narrows it
                // further. The four excluded ids are read again below with counts from an
                // alternative client, so each of them appears only through its dedicated query.
                sqlScript += " AND a.attribute_id NOT IN ('A4','A5', 'AV', 'AJ')";

                // All reads are given the same table, so the general rows and the single-attribute
                // rows share one column layout and are converted together.
                DatabaseContext.Current.Read(sqlScript, dataTable);
                // A5 and AV take their counts from SuppClient, while A4 and AJ take theirs from
                // CustomerClient; each helper fetches the alternative clients definition on its
                // own.
                DatabaseContext.Current.Read(this.GetSupplierInfo(clientId), dataTable);
                DatabaseContext.Current.Read(this.GetCustomerInfo(clientId), dataTable);
                DatabaseContext.Current.Read(this.GetPayCodeInfo(clientId), dataTable);
                DatabaseContext.Current.Read(this.GetSupplierShiftInfo(clientId), dataTable);

                // These rows are added after the reads, so when a converted name matches one
                // already read, the grouping keeps the database row.
                this.AddAdditionalAttributes(dataTable, clientId);

                dataSet.Tables.Add(dataTable);

                var results = new List<AttributeStructure>();

                // Rows are converted in table order, one AttributeStructure per DataRow, so the
                // list order matches the read order.
                var data = dataTable.Rows.Cast<DataRow>().ToList();
                data.ForEach(row => results.Add(ConvertToAttributeStructure(row)));

                // The LEFT JOIN to aglrelation yields one row per relation, and DISTINCT only
                // drops rows identical in every column, so an attribute with two relations arrives
                // as two rows. Grouping by AttributeName and taking the first keeps only the first
                // row's relation values (RelatedAttrId, Mandatory, Percentage and so on). For
                // example, rows (C1, related B0) then (C1, related R1) leave C1 with B0. After
                // grouping, ToDictionary never meets a duplicate key.
                var attributeStructuresByAttribute = 
                    results.GroupBy(attribute => attribute.AttributeName).
                            Select(attribute => attribute.FirstOrDefault()).
                            ToDictionary(attribute => attribute.AttributeName);

                return attributeStructuresByAttribute;
            }
        }

        /// <summary>
        /// Builds the query for A4 only. The attribute row comes from clientId, while value counts,
        /// autonumbering, archive and workflow checks use the CustomerClient of the alternative
        /// clients definition.
        /// </summary>
        private string GetCustomerInfo(string clientId)
        {
            // Each helper creates its own service and calls GetAlternativeClientsTable, so one
            // GetAttributeDefinitions call makes four such calls.
            var alternativeClientsDefinition = new CALVARENService().GetAlternativeClientsTable(clientId);

            var stm = default(string);

            if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
            {
                stm = this.GetOracle(clientId, alternativeClientsDefinition.CustomerClient);
            }
            else
            {
                stm = this.GetMSSql(clientId, alternativeClientsDefinition.CustomerClient);
            }

            // Appended to the trailing WHERE clause of the generated text, restricting the result
            // to A4.
            stm += " AND a.attribute_id = 'A4'";

            return stm;
        }

        /// <summary>
        /// Same shape as GetCustomerInfo but for AV, and it takes its counts from SuppClient rather
        /// than CustomerClient.
        /// </summary>
        private string GetPayCodeInfo(string clientId)
        {
            var alternativeClientsDefinition = new CALVARENService().GetAlternativeClientsTable(clientId);

            var stm = default(string);

            if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
            {
                stm = this.GetOracle(clientId, alternativeClientsDefinition.SuppClient);
            }
            else
            {
                stm = this.GetMSSql(clientId, alternativeClientsDefinition.SuppClient);
            }

            stm += " AND a.attribute_id = 'AV'";

            return stm;
        }

        /// <summary>
        /// Query for A5, with counts and checks taken against SuppClient.
        /// </summary>
        private string GetSupplierInfo(string clientId)
        {
            var alternativeClientsDefinition = new CALVARENService().GetAlternativeClientsTable(clientId);

            var stm = default(string);

            if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
            {
                stm = this.GetOracle(clientId, alternativeClientsDefinition.SuppClient);
            }
            else
            {
                stm = this.GetMSSql(clientId, alternativeClientsDefinition.SuppClient);
            }

            stm += " AND a.attribute_id = 'A5'";

            return stm;
        }

        /// <summary>
        /// Query for AJ, with counts and checks taken against CustomerClient, as for A4.
        /// </summary>
        private string GetSupplierShiftInfo(string clientId)
        {
            var alternativeClientsDefinition = new CALVARENService().GetAlternativeClientsTable(clientId);

            var stm = default(string);
                        
            if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
            {
                stm = this.GetOracle(clientId, alternativeClientsDefinition.CustomerClient);
            }
            else
            {
                stm = this.GetMSSql(clientId, alternativeClientsDefinition.CustomerClient);
            }

            stm += " AND a.attribute_id = 'AJ'";

            return stm;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, O'Neil becomes O''Neil. A null stays null, and C# concatenation turns it into
        /// nothing, leaving the literal ''.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns MS SQL text for the attributes of clientId; the value counts, autonumbering,
        /// archive and workflow subqueries filter on alternativeClientId. IsInWorkflow is 1 when
        /// some active ('N') process, reached through an active workflow version and
        /// awfprocelemtype under alternativeClientId, belongs to an element type for the attribute
        /// whose bflag has bit 16 or 32 set. The two element type tables are counted separately and
        /// combined with UNION, so equal counts collapse into one row; the outer count then checks
        /// that some count is above zero.
        /// </summary>
        private string GetMSSql(string clientId, string alternativeClientId)
        {
            clientId = EscapeLiteral(clientId);
            // ValuesCount counts all agldimvalue rows for the attribute under alternativeClientId,
            // and ActiveValuesCount counts only those with status 'N'. For 10 values of which 7
            // are 'N', they read 10 and 7.
            alternativeClientId = EscapeLiteral(alternativeClientId);

            // A flag bit is read by dividing bflag by a power of two and taking the remainder
            // modulo 2, which isolates that bit for integer values. For bflag 49 (32+16+1): 49/1
            // mod 2 = 1, 49/16 = 3 mod 2 = 1 and 49/32 = 1 mod 2 = 1, so MandatoryAddress,
            // HasDatesInRelations and Form are all 1. For bflag 20, only HasDatesInRelations is 1.
            // CASE expressions turn nulls from the left-joined tables into '' or 0.
            var query = @"SELECT DISTINCT a.attribute_id AS AttributeId,
                                                a.att_name     AS Attribute,
                                                a.status       AS Status,
                                                a.maintenance  AS Maintenance,
                                                a.dim_position AS DimNo,
                                                case when ({fn MOD(a.bflag/1, 2)} > 0) then 1 else 0 end AS MandatoryAddress,
                                                case when ({fn MOD(a.bflag/16, 2)} > 0) then 1 else 0 end AS HasDatesInRelations,
                                                case when ({fn MOD(a.bflag/32, 2)} > 0) then 1 else 0 end AS Form,
                                                a.data_length  AS DataLength,
                                                (SELECT COUNT(*) FROM agldimvalue 
                                                    WHERE attribute_id = a.attribute_id 
                                                    AND client = '" + alternativeClientId + @"')  AS ValuesCount,
                                                (SELECT COUNT(*) FROM agldimvalue 
                                                    WHERE attribute_id = a.attribute_id AND status = 'N'
                                                    AND client = '" + alternativeClientId + @"')  AS ActiveValuesCount,
                                                ( CASE
                                                    WHEN a.data_type = 'A' THEN 1
                                                    ELSE 0
                                                  END )        AS AlphaNumeric,
                                                a.period_type  AS PeriodSet,
                                                a.rel_attr_id  AS DirectRelatedAttributeId,
										                ( CASE
                                                    WHEN a.dim_v1_txt IS NULL OR a.dim_v1_txt = '' THEN 0
                                                    ELSE 1
                                                  END )        AS Value,
                                                ( CASE
                                                    WHEN aa.att_name IS NULL THEN ''
                                                    ELSE aa.att_name
                                                  END )        AS DirectRelatedAttribute, 

                                                ( CASE
                                                    WHEN r.rel_attr_id IS NULL THEN ''
                                                    ELSE r.rel_attr_id
                                                  END )        AS RelatedAttrId,
                                                ( CASE
                                                    WHEN aaa.att_name IS NULL THEN ''
                                                    ELSE aaa.att_name
                                                  END )        AS RelatedAttribute,
                                                ( CASE
                                                    WHEN r.required = 'M' THEN 1
                                                    ELSE 0
                                                  END )        AS Mandatory,
                                                ( CASE
                                                    WHEN r.percent_set IS NULL THEN 0
                                                    ELSE r.percent_set
                                                  END )        AS Percentage,
                                                ( CASE
                                                    WHEN r.duplicates IS NULL THEN 0
                                                    ELSE r.duplicates
                                                  END )        AS Duplicates,
                                                ( CASE
                                                    WHEN r.flag = 'W' THEN 1
                                                    ELSE 0
                                                  END )        AS Wildcard,
                                                ( CASE
                                                    WHEN r.dim_v1_txt IS NULL OR r.dim_v1_txt = '' THEN 0
                                                    ELSE 1
                                                  END )        AS RelValue,
                                                ( CASE
                                                    WHEN r.period_id IS NULL THEN ''
                                                    ELSE r.period_id
                                                  END )        AS RelationPeriod,
                                                ( CASE
                                                    WHEN (SELECT Count(*)
                                                          FROM   aagidheader autonumHead
                                                                 INNER JOIN aagiddetail autonumDet
                                                                         ON autonumHead.client = autonumDet.client
                                                                            AND autonumHead.no_series_id = autonumDet.no_series_id
                                                          WHERE  autonumHead.attribute_id = a.attribute_id
                                                                 AND autonumHead.client = '" + alternativeClientId + @"'
                                                                 AND autonumHead.status = 'N') > 0 THEN 1                                                                            
                                                    ELSE 0
                                                  END )        AS HasAutonumbering,
                                               ( CASE 
                                                    WHEN (SELECT COUNT(*) FROM adsdoctypehead  
                                                            WHERE (adsdoctypehead.doc_library = (SELECT CASE 
																											WHEN a.doc_library = '' THEN '" + clientId + @"'
																											ELSE a.doc_library
																										END as doc_library
																											FROM adslibrary a, adsdocliblink b 
																											WHERE b.client = '" + alternativeClientId + @"'
																												AND a.doc_library = b.doc_library)
                                                            OR adsdoctypehead.doc_library = '" + alternativeClientId + @"')
		                                                    AND adsdoctypehead.doc_key_id = a.attribute_id) > 0 THEN 1
                                                    ELSE 0
                                                  END )        AS HasDocumentArchive,                                                            
                                               ( CASE
                                                WHEN (
                                    SELECT Count(wfPUnion.wfProcesses)
                                    FROM   (SELECT Count(wfProcess.status) AS wfProcesses
                                            FROM   awfelemtype wfElemType
                                                    INNER JOIN awfprocelemtype wfElemTypeProc
                                                            ON wfElemTypeProc.client = '" + alternativeClientId + @"'
                                                                AND wfElemTypeProc.element_type = wfElemType.element_type
                                                    INNER JOIN awfversion wfVer
                                                            ON wfVer.active_flag = 1
                                                                AND wfElemTypeProc.node_id = wfVer.node_id
                                                                AND wfVer.client = wfElemTypeProc.client
                                                                AND wfElemTypeProc.version_no = wfVer.version_no
                                                    INNER JOIN awfprocess wfProcess
                                                            ON wfVer.node_id = wfProcess.node_id
                                                                AND wfProcess.version_no = wfElemTypeProc.version_no
                                                                AND wfProcess.client = wfElemTypeProc.client
                                            WHERE  wfElemType.attribute_id = a.attribute_id

                                                                AND ({fn MOD(wfElemType.bflag/32, 2)} > 0 OR {fn MOD(wfElemType.bflag/16, 2)} > 0)
                                                                AND wfProcess.status = 'N'
                                                                UNION
                                                                SELECT Count(wfProcess.status) AS wfProcesses
                                                                FROM   asyselemtype wfElemType
                                                                       INNER JOIN awfprocelemtype wfElemTypeProc
                                                                               ON wfElemTypeProc.client = '" + alternativeClientId + @"'
                                                                                  AND wfElemTypeProc.element_type = wfElemType.element_type
                                                                       INNER JOIN awfversion wfVer
                                                                               ON wfVer.active_flag = 1
                                                                                  AND wfElemTypeProc.node_id = wfVer.node_id
                                                                                  AND wfVer.client = wfElemTypeProc.client
                                                                                  AND wfElemTypeProc.version_no = wfVer.version_no
                                                                       INNER JOIN awfprocess wfProcess
                                                                               ON wfVer.node_id = wfProcess.node_id
                                                                                  AND wfProcess.version_no = wfElemTypeProc.version_no
                                                                                  AND wfProcess.client = wfElemTypeProc.client
                                                                WHERE  wfElemType.attribute_id = a.attribute_id
                                                                            AND ({fn MOD(wfElemType.bflag/32, 2)} > 0 OR {fn MOD(wfElemType.bflag/16, 2)} > 0)
                                                                            AND wfProcess.status = 'N') wfPUnion
                                                        WHERE  wfPUnion.wfProcesses > 0) > 0 THEN 1
                                                    ELSE 0
                                                  END )        AS IsInWorkflow
                                   FROM   agldimension a
                                   LEFT JOIN agldimension aa
                                          ON a.rel_attr_id = aa.attribute_id
                                             AND a.client = aa.client
                                             AND a.status = aa.status
                                   LEFT JOIN aglrelation r
                                          ON a.attribute_id = r.attribute_id
                                             AND a.client = r.client
                                   LEFT JOIN agldimension aaa
                                          ON r.rel_attr_id = aaa.attribute_id
                                             AND a.client = aaa.client
                            WHERE  a.client = '" + clientId + @"'";

            // HasAutonumbering is 1 when some active ('N') number series header for the attribute
            // under alternativeClientId joins at least one detail row. The text ends inside the
            // WHERE clause, so any condition a caller appends must start with AND.
            return query;
        }

        /// <summary>
        /// Returns Oracle text with the same columns and the same trailing WHERE clause as
        /// GetMSSql. Flag bits come from BITAND; for example, BITAND(49,16) = 16 &gt; 0 gives
        /// HasDatesInRelations 1. IsInWorkflow is the constant 0 because this text has no workflow
        /// subquery.
        /// </summary>
        private string GetOracle(string clientId, string alternativeClientId)
        {
            clientId = EscapeLiteral(clientId);
            alternativeClientId = EscapeLiteral(alternativeClientId);

            // In the HasDocumentArchive subquery the alias a is reused for adslibrary, so
            // a.doc_library there refers to the library table, not agldimension. An empty library
            // name falls back to clientId, and a document type also counts when its library equals
            // alternativeClientId.
            var query = @"SELECT DISTINCT a.attribute_id AS AttributeId,
                                                a.att_name     AS Attribute,
                                                a.status       AS Status,
                                                a.maintenance  AS Maintenance,
                                                a.dim_position AS DimNo,
                                                case when (BITAND(a.bflag,1) > 0) then 1 else 0 end AS MandatoryAddress,
                                                case when (BITAND(a.bflag,16) > 0) then 1 else 0 end AS HasDatesInRelations,
                                                case when (BITAND(a.bflag,32) > 0) then 1 else 0 end AS Form,
                                                a.data_length  AS DataLength,
                                                (SELECT COUNT(*) FROM agldimvalue 
                                                    WHERE attribute_id = a.attribute_id 
                                                    AND client = '" + alternativeClientId + @"')  AS ValuesCount,
                                                (SELECT COUNT(*) FROM agldimvalue 
                                                    WHERE attribute_id = a.attribute_id AND status = 'N'
                                                    AND client = '" + alternativeClientId + @"')  AS ActiveValuesCount,
                                                ( CASE
                                                    WHEN a.data_type = 'A' THEN 1
                                                    ELSE 0
                                                  END )        AS AlphaNumeric,
                                                a.period_type  AS PeriodSet,
                                                a.rel_attr_id  AS DirectRelatedAttributeId,
										                ( CASE
                                                    WHEN a.dim_v1_txt IS NULL OR a.dim_v1_txt = '' THEN 0
                                                    ELSE 1
                                                  END )        AS Value,
                                                ( CASE
                                                    WHEN aa.att_name IS NULL THEN ''
                                                    ELSE aa.att_name
                                                  END )        AS DirectRelatedAttribute, 
                                                ( CASE
                                                    WHEN r.rel_attr_id IS NULL THEN ''
                                                    ELSE r.rel_attr_id
                                                  END )        AS RelatedAttrId,
                                                ( CASE
                                                    WHEN aaa.att_name IS NULL THEN ''
                                                    ELSE aaa.att_name
                                                  END )        AS RelatedAttribute,
                                                ( CASE
                                                    WHEN r.required = 'M' THEN 1
                                                    ELSE 0
                                                  END )        AS Mandatory,
                                                ( CASE
                                                    WHEN r.percent_set IS NULL THEN 0
                                                    ELSE r.percent_set
                                                  END )        AS Percentage,
                                                ( CASE
                                                    WHEN r.duplicates IS NULL THEN 0
                                                    ELSE r.duplicates
                                                  END )        AS Duplicates,
                                                ( CASE
                                                    WHEN r.flag = 'W' THEN 1
                                                    ELSE 0
                                                  END )        AS Wildcard,
                                                ( CASE
                                                    WHEN r.dim_v1_txt IS NULL OR r.dim_v1_txt = '' THEN 0
                                                    ELSE 1
                                                  END )        AS RelValue,
                                                ( CASE
                                                    WHEN r.period_id IS NULL THEN ''
                                                    ELSE r.period_id
                                                  END )        AS RelationPeriod,
                                                ( CASE
                                                    WHEN (SELECT Count(*)
                                                          FROM   aagidheader autonumHead
                                                                 INNER JOIN aagiddetail autonumDet
                                                                         ON autonumHead.client = autonumDet.client
                                                                            AND autonumHead.no_series_id = autonumDet.no_series_id
                                                          WHERE  autonumHead.attribute_id = a.attribute_id
                                                                 AND autonumHead.client = '" + alternativeClientId + @"'
                                                                 AND autonumHead.status = 'N') > 0 THEN 1
                                                    ELSE 0
                                                  END )        AS HasAutonumbering,
                                                ( CASE 
                                                    WHEN (SELECT COUNT(*) FROM adsdoctypehead  
                                                            WHERE (adsdoctypehead.doc_library = (SELECT CASE 
																											WHEN a.doc_library = '' THEN '" + clientId + @"'
																											ELSE a.doc_library
																										END as doc_library
																											FROM adslibrary a, adsdocliblink b 
																											WHERE b.client = '" + alternativeClientId + @"'
																												AND a.doc_library = b.doc_library)
                                                                    OR adsdoctypehead.doc_library = '" + alternativeClientId + @"')
		                                                    AND adsdoctypehead.doc_key_id = a.attribute_id) > 0 THEN 1
                                                    ELSE 0
                                                  END )        AS HasDocumentArchive, 
                                                0 AS IsInWorkflow
                                    FROM   agldimension a
                                   LEFT JOIN agldimension aa
                                          ON a.rel_attr_id = aa.attribute_id
                                             AND a.client = aa.client
                                             AND a.status = aa.status
                                   LEFT JOIN aglrelation r
                                          ON a.attribute_id = r.attribute_id
                                             AND a.client = r.client
                                   LEFT JOIN agldimension aaa
                                          ON r.rel_attr_id = aaa.attribute_id
                                             AND a.client = aaa.client
                            WHERE  a.client = '" + clientId + @"'";

            return query;
        }

        /// <summary>
        /// Appends rows that no query returns, in a fixed order: two custom attributes, then
        /// HOURLY.
        /// </summary>
        private void AddAdditionalAttributes(DataTable dataTable, string clientId)
        {
            AddFirstCustomAttribute(dataTable, clientId);
            AddSecondCustomAttribute(dataTable, clientId);
            AddHourlyAttribute(dataTable, clientId);
        }
        
        /// <summary>
        /// Builds the HOURLY row by hand with string values, because every column is a string
        /// column. GetHourlyValuesCount is called once for ValuesCount and again for
        /// ActiveValuesCount, and each result is stored as text.
        /// </summary>
        private void AddHourlyAttribute(DataTable dataTable, string clientId)
        {
            var dataRow = dataTable.NewRow();

            dataRow["AttributeId"] = "HOURLY";
            dataRow["Attribute"] = "HOURLY";
            dataRow["Status"] = "N";
            dataRow["DimNo"] = "X";
            dataRow["DataLength"] = "25";
            dataRow["ValuesCount"] = GetHourlyValuesCount(clientId).ToString();
            dataRow["ActiveValuesCount"] = GetHourlyValuesCount(clientId).ToString();
            dataRow["AlphaNumeric"] = "1";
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
            // RelValue is not assigned, so it keeps the column default, DBNull, in this row.
            dataRow["RelationPeriod"] = "0";
            dataRow["Maintenance"] = "M";
            dataRow["IsInWorkflow"] = "0";
            dataRow["HasAutonumbering"] = "0";
            dataRow["HasDocumentArchive"] = "1";
            
            // Rows.Add appends after every read row and after the two custom rows, so HOURLY is
            // the last row and yields to any earlier row whose converted name matches.
            dataTable.Rows.Add(dataRow);
        }
    }
}
