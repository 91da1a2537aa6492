/*
 * Loads account rules, matrix definitions, asset groups and value/description lists from the
 * database, and reads and stores the current user's settings. Each query method follows the same
 * path: it declares the expected columns on a DataTable, builds the SQL text, fills the table
 * through a database connection, and maps each row to a structure. Every column read goes through
 * ReadValueOrDefault, so database nulls become null strings instead of DBNull objects. The
 * settings methods work per user id taken from the session, choosing between update and insert, or
 * between the user's row and a fallback, based on existence checks.
 */
using Agresso.Foundation;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Account;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.Context.Structure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AppContext = Agresso.Foundation.AppContext;

internal sealed partial class AttributeCatalog {

    /// <summary>
    /// Returns the active accounts of one client, keyed by account code, each mapped to the list of
    /// rule rows found for it. Accounts whose rule has no row with the same client, rule code and
    /// status are left out by the inner join. Each rule row carries seven dimension slots. Each
    /// slot resolves two attribute ids to names through separate joins on the dimension table: one
    /// for the dimension itself and one for its related attribute.
    /// </summary>
    internal IDictionary<string, List<AccountRuleStructure>> GetAccountRules(string client) {
        using (var queryResult = new DataTable()) {
            // These columns are created without a data type, so ADO.NET gives each of them the
            // string type. That is why every read below uses ReadValueOrDefault<string>.
            queryResult.Columns.AddRange(new[]{
                new DataColumn("account"),new DataColumn("description"),new DataColumn("account_type"),new DataColumn("period_from"),new DataColumn("period_to"),
                new DataColumn("dim_1"),new DataColumn("dim_1_id"),new DataColumn("dim_1_flag"),new DataColumn("default_1"),new DataColumn("matrix_id_1"),new DataColumn("rel_1"),new DataColumn("rel_1_id"),
                new DataColumn("dim_2"),new DataColumn("dim_2_id"),new DataColumn("dim_2_flag"),new DataColumn("default_2"),new DataColumn("matrix_id_2"),new DataColumn("rel_2"),new DataColumn("rel_2_id"),
                new DataColumn("dim_3"),new DataColumn("dim_3_id"),new DataColumn("dim_3_flag"),new DataColumn("default_3"),new DataColumn("matrix_id_3"),new DataColumn("rel_3"),new DataColumn("rel_3_id"),
                new DataColumn("dim_4"),new DataColumn("dim_4_id"),new DataColumn("dim_4_flag"),new DataColumn("default_4"),new DataColumn("matrix_id_4"),new DataColumn("rel_4"),new DataColumn("rel_4_id"),
                new DataColumn("dim_5"),new DataColumn("dim_5_id"),new DataColumn("dim_5_flag"),new DataColumn("default_5"),new DataColumn("matrix_id_5"),new DataColumn("rel_5"),new DataColumn("rel_5_id"),
                new DataColumn("dim_6"),new DataColumn("dim_6_id"),new DataColumn("dim_6_flag"),new DataColumn("default_6"),new DataColumn("matrix_id_6"),new DataColumn("rel_6"),new DataColumn("rel_6_id"),
                new DataColumn("dim_7"),new DataColumn("dim_7_id"),new DataColumn("dim_7_flag"),new DataColumn("default_7"),new DataColumn("matrix_id_7"),new DataColumn("rel_7"),new DataColumn("rel_7_id")
            });

            // Doubling single quotes keeps an apostrophe inside the client code from ending the
            // SQL string literal it is concatenated into.
            var escapedClient = client?.Replace("'", "''");
            // The rule and dimension joins are left joins, so a slot whose attribute id matches no
            // dimension row still returns the row, with null names. DISTINCT removes duplicate
            // rows for the same account, period range and rule settings.
            Sql sql = new Sql(@"SELECT DISTINCT a.account, a.period_from, a.period_to, a.account_type, r.description,
                a1.att_name AS dim_1, a1.attribute_id AS dim_1_id, r.dim_1_flag, r.dim_1 AS default_1, r.matrix_id_1, r1.att_name AS rel_1, r1.attribute_id AS rel_1_id,
                a2.att_name AS dim_2, a2.attribute_id AS dim_2_id, r.dim_2_flag, r.dim_2 AS default_2, r.matrix_id_2, r2.att_name AS rel_2, r2.attribute_id AS rel_2_id,
                a3.att_name AS dim_3, a3.attribute_id AS dim_3_id, r.dim_3_flag, r.dim_3 AS default_3, r.matrix_id_3, r3.att_name AS rel_3, r3.attribute_id AS rel_3_id,
                a4.att_name AS dim_4, a4.attribute_id AS dim_4_id, r.dim_4_flag, r.dim_4 AS default_4, r.matrix_id_4, r4.att_name AS rel_4, r4.attribute_id AS rel_4_id,
                a5.att_name AS dim_5, a5.attribute_id AS dim_5_id, r.dim_5_flag, r.dim_5 AS default_5, r.matrix_id_5, r5.att_name AS rel_5, r5.attribute_id AS rel_5_id,
                a6.att_name AS dim_6, a6.attribute_id AS dim_6_id, r.dim_6_flag, r.dim_6 AS default_6, r.matrix_id_6, r6.att_name AS rel_6, r6.attribute_id AS rel_6_id,
                a7.att_name AS dim_7, a7.attribute_id AS dim_7_id, r.dim_7_flag, r.dim_7 AS default_7, r.matrix_id_7, r7.att_name AS rel_7, r7.attribute_id AS rel_7_id
                            FROM   aglaccounts a 
                                   INNER JOIN aglrules r 
                                           ON r.client = a.client 
                                              AND a.account_rule = r.account_rule 
                                              AND r.status = a.status 
                                   LEFT JOIN agldimension a1 
                                          ON a1.client = a.client 
                                             AND a1.attribute_id = r.att_1_id 
                                   LEFT JOIN agldimension a2 
                                          ON a2.client = a.client 
                                             AND a2.attribute_id = r.att_2_id 
                                   LEFT JOIN agldimension a3 
                                          ON a3.client = a.client 
                                             AND a3.attribute_id = r.att_3_id 
                                   LEFT JOIN agldimension a4 
                                          ON a4.client = a.client 
                                             AND a4.attribute_id = r.att_4_id 
                                   LEFT JOIN agldimension a5 
                                          ON a5.client = a.client 
                                             AND a5.attribute_id = r.att_5_id 
                                   LEFT JOIN agldimension a6 
                                          ON a6.client = a.client 
                                             AND a6.attribute_id = r.att_6_id 
                                   LEFT JOIN agldimension a7 
                                          ON a7.client = a.client 
                                             AND a7.attribute_id = r.att_7_id 
                                   LEFT JOIN agldimension r1 
                                          ON r1.client = a.client 
                                             AND r1.attribute_id = r.rel_1_id 
                                   LEFT JOIN agldimension r2 
                                          ON r2.client = a.client 
                                             AND r2.attribute_id = r.rel_2_id 
                                   LEFT JOIN agldimension r3 
                                          ON r3.client = a.client 
                                             AND r3.attribute_id = r.rel_3_id 
                                   LEFT JOIN agldimension r4 
                                          ON r4.client = a.client 
                                             AND r4.attribute_id = r.rel_4_id 
                                   LEFT JOIN agldimension r5 
                                          ON r5.client = a.client 
                                             AND r5.attribute_id = r.rel_5_id 
                                   LEFT JOIN agldimension r6 
                                          ON r6.client = a.client 
                                             AND r6.attribute_id = r.rel_6_id 
                                   LEFT JOIN agldimension r7 
                                          ON r7.client = a.client 
                                             AND r7.attribute_id = r.rel_7_id
                                        WHERE  a.status = 'N' AND a.client = '" + escapedClient + "'");

            DatabaseContext.Current.Read(sql, queryResult);
            var accounts = new Dictionary<string, List<AccountRuleStructure>>();

            // An account that comes back in several rows, for example with different period
            // ranges, collects one AccountRuleStructure per row, in the order the rows arrive.
            foreach (DataRow row in queryResult.Rows) {
                var account = ReadValueOrDefault<string>(row["account"]);
                if (!accounts.ContainsKey(account))
                    accounts.Add(account, new List<AccountRuleStructure>());

                List<AccountRuleStructure> list = accounts[account];
                // int.Parse throws if period_from or period_to is null or not numeric, which
                // aborts the whole load. For example, the text "12" becomes 12.
                var result = new AccountRuleStructure {
                    Name = ReadValueOrDefault<string>(row["description"]),
                    Type = ReadValueOrDefault<string>(row["account_type"]),
                    PeriodFrom = int.Parse(ReadValueOrDefault<string>(row["period_from"])),
                    PeriodTo = int.Parse(ReadValueOrDefault<string>(row["period_to"])),
                    Dim = new[] {
                        new AccountDimRule(ReadValueOrDefault<string>(row["dim_1"]), ReadValueOrDefault<string>(row["dim_1_id"]), ReadValueOrDefault<string>(row["dim_1_flag"]),ReadValueOrDefault<string>(row["default_1"]), ReadValueOrDefault<string>(row["matrix_id_1"]), ReadValueOrDefault<string>(row["rel_1"]), ReadValueOrDefault<string>(row["rel_1_id"]) ),
                        new AccountDimRule(ReadValueOrDefault<string>(row["dim_2"]), ReadValueOrDefault<string>(row["dim_2_id"]), ReadValueOrDefault<string>(row["dim_2_flag"]), ReadValueOrDefault<string>(row["default_2"]), ReadValueOrDefault<string>(row["matrix_id_2"]), ReadValueOrDefault<string>(row["rel_2"]), ReadValueOrDefault<string>(row["rel_2_id"])),
                        new AccountDimRule(ReadValueOrDefault<string>(row["dim_3"]), ReadValueOrDefault<string>(row["dim_3_id"]), ReadValueOrDefault<string>(row["dim_3_flag"]),ReadValueOrDefault<string>(row["default_3"]), ReadValueOrDefault<string>(row["matrix_id_3"]), ReadValueOrDefault<string>(row["rel_3"]), ReadValueOrDefault<string>(row["rel_3_id"])) ,
                        new AccountDimRule(ReadValueOrDefault<string>(row["dim_4"]), ReadValueOrDefault<string>(row["dim_4_id"]), ReadValueOrDefault<string>(row["dim_4_flag"]),ReadValueOrDefault<string>(row["default_4"]), ReadValueOrDefault<string>(row["matrix_id_4"]), ReadValueOrDefault<string>(row["rel_4"]), ReadValueOrDefault<string>(row["rel_4_id"]) ),
                        new AccountDimRule(ReadValueOrDefault<string>(row["dim_5"]), ReadValueOrDefault<string>(row["dim_5_id"]), ReadValueOrDefault<string>(row["dim_5_flag"]),ReadValueOrDefault<string>(row["default_5"]), ReadValueOrDefault<string>(row["matrix_id_5"]), ReadValueOrDefault<string>(row["rel_5"]), ReadValueOrDefault<string>(row["rel_5_id"]) ),
                        new AccountDimRule(ReadValueOrDefault<string>(row["dim_6"]), ReadValueOrDefault<string>(row["dim_6_id"]), ReadValueOrDefault<string>(row["dim_6_flag"]),ReadValueOrDefault<string>(row["default_6"]), ReadValueOrDefault<string>(row["matrix_id_6"]), ReadValueOrDefault<string>(row["rel_6"]), ReadValueOrDefault<string>(row["rel_6_id"]) ),
                        new AccountDimRule(ReadValueOrDefault<string>(row["dim_7"]), ReadValueOrDefault<string>(row["dim_7_id"]), ReadValueOrDefault<string>(row["dim_7_flag"]),ReadValueOrDefault<string>(row["default_7"]), ReadValueOrDefault<string>(row["matrix_id_7"]), ReadValueOrDefault<string>(row["rel_7"]), ReadValueOrDefault<string>(row["rel_7_id"]) )
                    }
                };
                list.Add(result);
            }

            return accounts;
        }
    }

    /// <summary>
    /// Loads one matrix of a client with its detail rows. The header attribute names come from the
    /// first row, and one value entry is mapped from every row.
    /// </summary>
    internal MatrixStructure GetMatrix(string client, int matrixId) {
        using (var queryResult = new DataTable()) {
            queryResult.Columns.AddRange(new[] { new DataColumn("matrix_id"), new DataColumn("att_1"), new DataColumn("att_val_from_1"), new DataColumn("att_val_to_1"), new DataColumn("att_2"),
                                                  new DataColumn("att_val_from_2"), new DataColumn("att_val_to_2"), new DataColumn("att_3"), new DataColumn("att_val_from_3"), new DataColumn("att_val_to_3"), new DataColumn("att_4"),
                                                  new DataColumn("att_val_from_4"), new DataColumn("att_val_to_4"), new DataColumn("attribute"), new DataColumn("dim_value") });


            // Only the client is escaped. matrixId is an int, so its interpolated text is always a
            // plain number.
            var escapedClient = client?.Replace("'", "''");
            // The detail table is left-joined, but the WHERE clause tests d.status. A matrix with
            // no detail rows, or none with status 'N', therefore returns no rows at all and falls
            // through to the empty structure below.
            var sql = new Sql($@"SELECT m.matrix_id, 
                           a.att_name  AS attribute, 
                           d.dim_value, 
                           a1.att_name AS att_1, 
                           d.att_val_from_1, 
                           d.att_val_to_1, 
                           a2.att_name AS att_2, 
                           d.att_val_from_2, 
                           d.att_val_to_2, 
                           a3.att_name AS att_3, 
                           d.att_val_from_3, 
                           d.att_val_to_3, 
                           a4.att_name AS att_4, 
                           d.att_val_from_4, 
                           d.att_val_to_4 
                    FROM   agldefmatrix m 
                           LEFT JOIN agldefmatdet d 
                                  ON d.matrix_id = m.matrix_id 
                                     AND d.client = m.client 
                           LEFT JOIN agldimension a 
                                  ON a.client = m.client 
                                     AND a.attribute_id = m.attribute_id 
                           LEFT JOIN agldimension a1 
                                  ON a1.client = m.client 
                                     AND a1.attribute_id = m.att_1_id 
                           LEFT JOIN agldimension a2 
                                  ON a2.client = m.client 
                                     AND a2.attribute_id = m.att_2_id 
                           LEFT JOIN agldimension a3 
                                  ON a3.client = m.client 
                                     AND a3.attribute_id = m.att_3_id 
                           LEFT JOIN agldimension a4 
                                  ON a4.client = m.client 
                                     AND a4.attribute_id = m.att_4_id 
                    WHERE  d.status = 'N' 
                           AND m.client = '{escapedClient}' AND m.matrix_id = {matrixId}");
            DatabaseContext.Current.Read(sql, queryResult);
            // The attribute names come only from the agldefmatrix and agldimension joins, so every
            // row of one matrix repeats them. Reading them from row 0 is enough.
            if (queryResult.Rows.Count > 0) {
                DataRow dRow = queryResult.Rows[0];
                var dto = new MatrixStructure {
                    Attribute1 = ReadValueOrDefault<string>(dRow["att_1"]),
                    Attribute2 = ReadValueOrDefault<string>(dRow["att_2"]),
                    Attribute3 = ReadValueOrDefault<string>(dRow["att_3"]),
                    Attribute4 = ReadValueOrDefault<string>(dRow["att_4"]),
                    DimAttribute = ReadValueOrDefault<string>(dRow["attribute"])
                };

                // The header row is not skipped: row 0 also contributes a value, so three rows
                // give three entries in Values.
                dto.Values.AddRange(queryResult.Rows.Cast<DataRow>().Select(Map.MapMatrixValue));

                return dto;
            }
            // When nothing was found, a new structure with no attribute names set is returned
            // instead of null, so callers must not treat a non-null result as proof that the
            // matrix exists.
            return new MatrixStructure();
        }
    }

    /// <summary>
    /// Lists a client's active asset groups with the name of each group's base attribute. The inner
    /// join drops groups whose attribute id has no dimension row for the same client.
    /// </summary>
    internal List<AssetGroupStructure> GetAssetGroups(string client) {
        using (var queryResult = new DataTable()) {
            queryResult.Columns.AddRange(new[] { new DataColumn("AssetGroup"), new DataColumn("BaseAttribute") });

            var escapedClient = client?.Replace("'", "''");
            var sql = new Sql(@"   SELECT g.asset_group AS AssetGroup,
                                       d.att_name    AS BaseAttribute
                                FROM   aatassetgroup g
                                       INNER JOIN agldimension d
                                               ON d.client = g.client
                                                  AND g.at_attr_id = d.attribute_id
                                WHERE g.status = 'N' AND g.client = '" + escapedClient + "'");
            DatabaseContext.Current.Read(sql, queryResult);
            return queryResult.Rows.Cast<DataRow>().Select(row => new AssetGroupStructure {
                AssetGroup = ReadValueOrDefault<string>(row["AssetGroup"]),
                BaseAttribute = ReadValueOrDefault<string>(row["BaseAttribute"])
            }).ToList();
        }
    }

    /// <summary>
    /// Builds a two-column query from caller-supplied SQL fragments and returns its rows as
    /// value/description pairs. The fragments are inserted as raw text, so they must already be
    /// valid SQL. For example, value "a", description "b", from "t", filter "x = 1" and an empty
    /// order give "SELECT a as Value,b as Description FROM t WHERE x = 1".
    /// </summary>
    internal List<ValueDescriptionStructure> GetValueDescriptions(string value, string description, string fromClause, string filterClause, string orderClause) {
        // The query runs on a nested connection created here and disposed when the using block
        // ends, not on DatabaseContext.Current as in the methods above.
        using (var cn = DatabaseContext.CreateNestedConnection()) {
            using (DataTable queryResult = new DataTable()) {
                queryResult.Columns.AddRange(new[] { new DataColumn("Value"), new DataColumn("Description") });
                var query = "SELECT " + value + " as Value," + description + " as Description FROM " + fromClause;
                // The WHERE and ORDER BY keywords are added only when their fragment is non-empty,
                // so a null or empty filter or order leaves that clause out entirely.
                if (!string.IsNullOrEmpty(filterClause)) {
                    query = query + " WHERE " + filterClause;
                }
                if (!string.IsNullOrEmpty(orderClause)) {
                    query = query + " ORDER BY " + orderClause;
                }
                var sql = new Sql(query);
                cn.Read(sql, queryResult);
                var list = new List<ValueDescriptionStructure>();
                foreach (DataRow item in queryResult.Rows) {
                    list.Add(new ValueDescriptionStructure {
                        Value = ReadValueOrDefault<string>(item["Value"]),
                        Description = ReadValueOrDefault<string>(item["Description"])
                    });
                }
                return list;
            }
        }
    }

    /// <summary>
    /// Runs a complete query given by the caller on a nested connection. Rows are read through the
    /// preset Value and Description column names, so the query is expected to return columns under
    /// those names.
    /// </summary>
    internal List<ValueDescriptionStructure> GetValueDescriptionsByQuery(string query) {
        using (var cn = DatabaseContext.CreateNestedConnection()) {
            using (DataTable queryResult = new DataTable()) {
                queryResult.Columns.AddRange(new[] { new DataColumn("Value"), new DataColumn("Description") });
                var sql = new Sql(query);
                cn.Read(sql, queryResult);
                var list = new List<ValueDescriptionStructure>();
                foreach (DataRow item in queryResult.Rows) {
                    list.Add(new ValueDescriptionStructure {
                        Value = ReadValueOrDefault<string>(item["Value"]),
                        Description = ReadValueOrDefault<string>(item["Description"])
                    });
                }
                return list;
            }
        }
    }


    /// <summary>
    /// Turns null or DBNull into default(T), which is null for string; any other value is cast
    /// directly. A value that is not already a T throws InvalidCastException, because this is a
    /// cast, not a conversion.
    /// </summary>
    private static T ReadValueOrDefault<T>(object value) {
        return value == null || value == DBNull.Value ? default(T) : (T)value;
    }

    /// <summary>
    /// Loads the general settings for the session user if that user has them; otherwise loads with
    /// an empty user id instead. Only the first mapped row is used, and First throws if the load
    /// returns no rows. Batch size settings are loaded by a separate call and attached afterwards.
    /// </summary>
    public SettingStructure GetSettings() {
        string userId = AppContext.Session.UserId;
        using (DataTable queryResult = LoadGeneralSettings(HasGeneralSettings(userId) ? userId : string.Empty)) {
            var dto = queryResult.Rows.Cast<DataRow>().Select(Map.MapSettings).First();
            dto.BatchSizes = LoadBatchSizeSettings();
            return dto;
        }
    }

    /// <summary>
    /// Stores the general settings and the batch size settings for the session user, each as an
    /// update if a row already exists or as an insert if not. The two checks are independent, so
    /// one part can be updated while the other is inserted.
    /// </summary>
    public void SaveSettings(SettingStructure value,IEnumerable<BatchSizeSettingStructure>batchSettings) {
        if (HasGeneralSettings(AppContext.Session.UserId)) {
            UpdateGeneralSettings(value);
        } else {
            InsertGeneralSettings(value, AppContext.Session.UserId);
        }

        // The batch size existence check is made separately from the general one, because a user
        // can have rows in one store but not the other.
        if (HasBatchSizeSettings(AppContext.Session.UserId)) {
            UpdateBatchSizeSettings(batchSettings, AppContext.Session.UserId);
        } else {
            InsertBatchSizeSettings(batchSettings, AppContext.Session.UserId);
        }
    }
}
