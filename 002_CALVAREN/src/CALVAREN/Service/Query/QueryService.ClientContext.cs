/*
 * Loads per-client context from the database: asset attribute ids, layered system parameters,
 * titles, the client's setup code and language, its linked clients, and flexi-field group
 * definitions. Each method builds SQL text, inserting the client value through EscapeLiteral, runs
 * it through DatabaseContext.Current, and maps the resulting DataTable rows or single value into
 * the structures the rest of the service uses. The methods share no state besides
 * DatabaseContext.Current and need no particular call order. GetParameters resolves the setup code
 * with a subquery instead of calling GetSystemSetupCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.Interface.AccountingStructure;
using Agresso.Interface.CommitmentAccounting;
using Agresso.Interface.Fundamentals;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Service.Base.Types;

namespace CALVAREN.Service.Query
{
    /// <summary>
    /// handles all the database operations used throughout the project
    /// </summary>
    internal sealed partial class QueryService
    {


        /// <summary>
        /// Returns the client's asset attribute ids keyed by attribute name, taken from the asset
        /// groups that are joined to a dimension definition of the same client.
        /// </summary>
        internal IDictionary<string, AssetAttributeStructure> GetAssetAttributeIds(string client)
        {
            using (DataTable dt = new DataTable())
            {
                var sql = new Sql(@"SELECT DISTINCT a.at_attr_id as AttributeId, d.att_name as Attribute FROM aatassetgroup a INNER JOIN agldimension d on d.client = a.client and d.attribute_id = a.at_attr_id WHERE a.client = '" + EscapeLiteral(client) + "'");
                DatabaseContext.Current.Read(sql, dt);
                // Grouping by name keeps the first row read for each name, so two ids sharing one
                // name never make ToDictionary throw; for example rows (A1, Project) and (A2,
                // Project) leave only the A1 entry under the key Project.
                return dt.Rows.Cast<DataRow>().Select(x => new AssetAttributeStructure
                {
                    AttributeId = (string)x[0],
                    Attribute = (string)x[1]
                }).GroupBy(x => x.Attribute).Select(x => x.First()).ToDictionary(x => x.Attribute, x => x);

            }

        }
        /// <summary>
        /// grabs all the parameters loaded for the client passed to it, client, default and sys_setup_code level override the highest
        /// returns a lookup dictionary of the parameters name to flag/value
        /// </summary>
        internal IDictionary<string, ParameterStructure> GetParameters(string client)
        {
            // dt holds the resolved parameter set, and dtTemp collects override rows that are
            // merged into it by name, so later reads replace earlier values.
            using (DataTable dt = new DataTable())
            using (DataTable dtTemp = new DataTable())
            {
                // The columns are declared before reading so the rows indexed by position at the
                // end have a fixed layout with string columns.
                dt.Columns.Add("Name");
                dt.Columns.Add("Flag");
                dt.Columns.Add("Value");
                // The base level is the set of asysparameter rows whose sys_setup_code is the
                // empty string; only names found here can appear in the result.
                Sql sql = new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   asysparameter
                                    WHERE  sys_setup_code =  ''");
                DatabaseContext.Current.Read(sql, dt);
                // The asysparameter and aagparameter rows for the client's setup code, then the
                // aagparameter rows that also match the client, are read into dtTemp one after
                // another, so the more specific rows come later.
                sql =
                    new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   asysparameter
                                    WHERE  sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "')");
                DatabaseContext.Current.Read(sql, dtTemp);
                sql =
                    new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   aagparameter
                                    WHERE  sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "')");
                DatabaseContext.Current.Read(sql, dtTemp);
                sql =
                    new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   aagparameter
                                    WHERE  sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "') AND client = '" + EscapeLiteral(client) + "'");
                DatabaseContext.Current.Read(sql, dtTemp);
                // Each override replaces the base row of the same name, and a name missing from
                // the base level is ignored. Select returns only current rows, so a later override
                // finds the row imported before it and replaces that one. For example, base X=A,
                // setup-code X=B and client X=C leave X=C.
                foreach (var row in dtTemp.Rows.Cast<DataRow>())
                {
                    var xrow = dt.Select($"Name = '{row[0]}'").FirstOrDefault();
                    if (xrow != null)
                    {
                        xrow.Delete();
                        dt.ImportRow(row);
                    }
                }
                // The client-level rows are read again on their own and applied last, so they win
                // over setup-code rows no matter in what order the earlier reads returned them.
                dtTemp.Clear();
                sql = new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   aagparameter
                                    WHERE  client =  '" + EscapeLiteral(client) + @"'
                                           AND sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "')");
                DatabaseContext.Current.Read(sql, dtTemp);
                foreach (var row in dtTemp.Rows.Cast<DataRow>())
                {
                    var xrow = dt.Select($"Name = '{row[0]}'").FirstOrDefault();
                    if (xrow != null)
                    {
                        xrow.Delete();
                        dt.ImportRow(row);
                    }
                }

                // ToDictionary throws ArgumentException if a name occurs in more than one
                // remaining row, so each name must resolve to a single row.
                return dt.Rows.Cast<DataRow>().ToDictionary(x => (string)x[0], x => new ParameterStructure((string)x[0], (string)x[1], (string)x[2]));

            }
        }


        /// <summary>
        /// collects all the titles and title number from the database
        /// </summary>
        internal TitleResponse GetTitles()
        {
            // Titles are not client specific; every row of the title table is returned in the
            // order the database gives them.
            using (DataTable dt = new DataTable())
            {
                dt.Columns.Add("Title");
                dt.Columns.Add("TitleNumber");
                Sql sql = new Sql(@"SELECT title AS Title,
                                    title_no AS TitleNumber
                             FROM asystitlesen");
                DatabaseContext.Current.Read(sql, dt);
                List<TitleDefinition> values = dt.Rows.Cast<DataRow>().Select(x => new TitleDefinition { Title = (string)x["Title"], TitleNumber = (string)x["TitleNumber"] }).ToList();
                return new TitleResponse { Values = values };
            }
        }

        /// <summary>
        /// returns the sys_setup_code for the client passed to the function
        /// </summary>
        internal string GetSystemSetupCode(string client)
        {
            string returnValue = "";
            Sql sql =
                new Sql("SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "'");
            // ReadValue fills returnValue by reference; an unknown client or an empty setup code
            // leaves it null or empty, which is turned into an exception instead of an empty
            // result.
            DatabaseContext.Current.ReadValue(sql, ref returnValue);
            if (string.IsNullOrEmpty(returnValue))
            {
                throw new Exception("Could not retrieve system setup code for client: " + client);
            }
            return returnValue;
        }

        /// <summary>
        /// returns the language for the client passed to the function
        /// </summary>
        internal string GetCompanyLanguage(string client)
        {
            string returnValue = "";
            Sql sql =
                new Sql("SELECT language FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "'");
            // Same lookup pattern as GetSystemSetupCode: a missing client or an empty language
            // column throws instead of returning an empty string.
            DatabaseContext.Current.ReadValue(sql, ref returnValue);
            if (string.IsNullOrEmpty(returnValue))
            {
                throw new Exception("Could not retrieve language for client: " + client);
            }
            return returnValue;
        }

        /// <summary>
        /// grabs the account clients associated with the external account client
        /// </summary>
        internal AlternativeClientsDefinition GetAlternativeClients(string client)
        {
            using (DataTable dt = new DataTable())
            {
                dt.Columns.Add("CustomerClient");
                dt.Columns.Add("ExchRateClient");
                dt.Columns.Add("SuppClient");
                Sql sql =
                    new Sql(@"SELECT leg_act_cli AS CustomerClient,
                        cur_client AS ExchRateClient,
                        pay_client AS SuppClient 
                        FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "'");
                DatabaseContext.Current.Read(sql, dt);
                // Only the first row is used; for an unknown client the table has no rows and
                // indexing Rows[0] throws.
                return new AlternativeClientsDefinition {
                    CustomerClient = (string)dt.Rows[0]["CustomerClient"],
                    ExchRateClient = (string)dt.Rows[0]["ExchRateClient"],
                    SuppClient = (string)dt.Rows[0]["SuppClient"]
                };
            }
        }

        /// <summary>
        /// grabs all the flexi field definitions from the database
        /// </summary>
        internal IDictionary<string, FlexiGroupContextStructure> GetFlexiFieldDefinitions(string client)
        {
            using (DataTable dt = new DataTable())
            {
                dt.Columns.Add("FfGroup");
                dt.Columns.Add("FfGroupDescr");
                dt.Columns.Add("FfTable");
                dt.Columns.Add("FfColumn");
                dt.Columns.Add("FfOrder");
                dt.Columns.Add("FfTitle");
                dt.Columns.Add("FfLength");
                dt.Columns.Add("FfType");
                dt.Columns.Add("FfAttributeId");
                dt.Columns.Add("FfOwnerColumn");
                dt.Columns.Add("FfAttribute");
                dt.Columns.Add("FfMandatory");
                dt.Columns.Add("FfConnectedAttributeId");
                dt.Columns.Add("FfConnectedAttribute");
                dt.Columns.Add("FfIsTable");
                // The query is built in pieces because the bit tests on the bflag columns need
                // different SQL on Oracle than on other providers.
                string sql = @"SELECT DISTINCT fh.flexi_gr_id  AS FfGroup,
                fh.description  AS FfGroupDescr,
                fh.table_name   AS FfTable,
                dt.column_name  AS FfColumn,
                dt.sequence_no  AS FfOrder,
                dt.title        AS FfTitle,
				( CASE
                    WHEN dd.data_length IS NOT NULL THEN dd.data_length 
				    ELSE dt.data_length
                  END )         AS FfLength,
                dt.data_type    AS FfType,
                dt.attribute_id AS FfAttributeId,
                dt.owner_column AS FfOwnerColumn,
                ( CASE
                    WHEN dd.att_name IS NULL THEN ''
                    ELSE dd.att_name
                  END )         AS FFAttribute, ";
                // Both branches take the lowest bit of a flag: BITAND(x,1) on Oracle, and the ODBC
                // escape MOD(x/1, 2) elsewhere. For bflag 5 both give 1, so the field is mandatory
                // or the group is a table; for bflag 4 both give 0.
                if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
                {
                    sql += @"BITAND(dt.bflag,1)     AS FfMandatory, 
                           BITAND(fh.bflag,1)     AS FfIsTable, ";
                }
                else
                {
                    sql += @"{fn MOD(dt.bflag/1, 2)}  AS FfMandatory, 
                           {fn MOD(fh.bflag/1, 2)}  AS FfIsTable, ";
                }
                sql += @"cn.attribute_id AS FfConnectedAttributeId,
                d.att_name      AS FfConnectedAttribute,
				cn.tab,
				cn.section
                FROM   aagflexiheader fh
                       INNER JOIN aagflexidetail dt
                               ON fh.flexi_gr_id = dt.flexi_gr_id
                       INNER JOIN acrflexiconnect cn
                               ON fh.flexi_gr_id = cn.flexi_gr_id
                       INNER JOIN agldimension d
                               ON cn.attribute_id = d.attribute_id
                                  AND cn.client = d.client
                       LEFT JOIN agldimension dd
                               ON dt.attribute_id = dd.attribute_id
                                  AND cn.client = dd.client
                WHERE  fh.status = 'N' AND cn.status = 'N'
                       AND cn.client = '" + EscapeLiteral(client) + "' ";
                // Rows are kept only when bit 2 of the detail flag and bit 4 of the header flag
                // are clear. For a detail bflag of 6, BITAND(6,2) is 2 and MOD(6/2, 2) is 1, so
                // that field is left out on either provider.
                if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
                {
                    sql += @" AND BITAND(dt.bflag,2) = 0 AND BITAND(fh.bflag,4) = 0";
                }
                else
                {
                    sql += @" AND {fn MOD(dt.bflag/2, 2)} = 0 AND {fn MOD(fh.bflag/4, 2)} = 0";
                }
                // Sorting by tab and section fixes the order in which groups and their fields are
                // first seen and added below; the sequence number is kept in Order instead of
                // being used for sorting.
                sql += @" ORDER BY cn.tab,cn.section";
                Sql command = new Sql();
                command.WriteRaw(sql);
                DatabaseContext.Current.Read(command, dt);
                // Keyed by flexi group id; the first row seen for a group supplies its name,
                // description, table name and table flag.
                Dictionary<string, FlexiGroupContextStructure> evaluationGroupContext = new Dictionary<string, FlexiGroupContextStructure>();
                foreach (DataRow row in dt.Rows.Cast<DataRow>())
                {
                    if (!evaluationGroupContext.TryGetValue((string)row["FfGroup"], out var value))
                    {
                        value = new FlexiGroupContextStructure
                        {
                            Name = (string)row["FfGroup"],
                            Description = (string)row["FfGroupDescr"],
                            TableName = (string)row["FfTable"],
                            IsTable = ((string)row["FfIsTable"] == "1")
                        };
                        evaluationGroupContext.Add((string)row["FfGroup"], value);
                    }

                    // The join to acrflexiconnect repeats each detail row once per connected
                    // attribute, so each attribute name is added only once per group.
                    if (!value.ConnectedAttributes.Contains((string)row["FfConnectedAttribute"]))
                    {
                        value.ConnectedAttributes.Add((string)row["FfConnectedAttribute"]);
                    }
                    // The same repetition gives one row per field and connection, so only the
                    // first row for a column becomes a field; a later row for the same column,
                    // even with other values, is ignored.
                    if (value.Fields.All(x => x.FieldName != (string)row["FfColumn"]))
                    {
                        value.Fields.Add(new FlexiFieldContextDefinition {
                            ParentFlexiGroup = value,
                            Attribute = row["FfAttribute"]?.ToString() ?? "",
                            DisplayName = (string)row["FfTitle"],
                            FieldName = (string)row["FfColumn"],
                            Length = int.Parse((string)row["FfLength"]),
                            Mandatory = ((string)row["FfMandatory"] == "1"),
                            Type = (string)row["FfType"],
                            Order = int.Parse((string)row["FfOrder"]),
                            Owner = (string)row["FfOwnerColumn"]
                        });
                    }
                }
                return evaluationGroupContext;
            }
        }

        /// <summary>
        /// doubles single quotes so a value can be placed inside a SQL string literal
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Doubling quotes keeps the value inside its SQL literal, so O'Neil becomes O''Neil. A
            // null value returns null, which string concatenation turns into an empty literal.
            return value?.Replace("'", "''");
        }
    }
}
