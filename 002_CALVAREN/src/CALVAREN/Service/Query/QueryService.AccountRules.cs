/*
 * Reads per-client ledger setup from the database into in-memory structures: account rules with
 * their seven dimension slots, matrix definitions with value ranges, asset groups, and generic
 * value/description lists. It also reads and saves settings for the session user. Each query
 * method declares the expected DataTable columns, fills the table through DatabaseContext.Current
 * or a nested connection, and then maps the rows. Every cell passes through the shared Convert<T>
 * helper, which turns NULL into a default. The settings methods branch on IsAdmin for the session
 * user before choosing which fetch or upsert helper to call.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.Structure;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.Context.Account;
using CALVAREN.Common.Context.Attribute;
using CALVAREN.Common.Context.Structure;
using Agresso.Foundation;
using System.Data;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.Service.Query
{
    internal sealed partial class QueryService
    {
        /// <summary>
        /// Returns every active account's rule rows, keyed by account code, with one
        /// AccountRuleStructure per distinct result row. Because the SELECT is DISTINCT over all
        /// selected columns, an account gets more than one list entry only when its rows differ in
        /// some column, such as the period range or a dimension setting.
        /// </summary>
        internal IDictionary<string, List<AccountRuleStructure>> GetAccountRulesDefinitions(string clientCode)
        {
            // Columns added by name alone are typed as string, so each cell read here is a string
            // or DBNull. That is why the Convert<string> casts below succeed and why the period
            // values have to go through int.Parse.
            using var dataTable = new DataTable();
            dataTable.Columns.Add("account");
            dataTable.Columns.Add("description");
            dataTable.Columns.Add("account_type");
            dataTable.Columns.Add("period_from");
            dataTable.Columns.Add("period_to");
            dataTable.Columns.Add("dim_1");
            dataTable.Columns.Add("dim_1_id");
            dataTable.Columns.Add("dim_1_flag");
            dataTable.Columns.Add("default_1");
            dataTable.Columns.Add("matrix_id_1");
            dataTable.Columns.Add("rel_1");
            dataTable.Columns.Add("rel_1_id");
            dataTable.Columns.Add("dim_2");
            dataTable.Columns.Add("dim_2_id");
            dataTable.Columns.Add("dim_2_flag");
            dataTable.Columns.Add("default_2");
            dataTable.Columns.Add("matrix_id_2");
            dataTable.Columns.Add("rel_2");
            dataTable.Columns.Add("rel_2_id");
            dataTable.Columns.Add("dim_3");
            dataTable.Columns.Add("dim_3_id");
            dataTable.Columns.Add("dim_3_flag");
            dataTable.Columns.Add("default_3");
            dataTable.Columns.Add("matrix_id_3");
            dataTable.Columns.Add("rel_3");
            dataTable.Columns.Add("rel_3_id");
            dataTable.Columns.Add("dim_4");
            dataTable.Columns.Add("dim_4_id");
            dataTable.Columns.Add("dim_4_flag");
            dataTable.Columns.Add("default_4");
            dataTable.Columns.Add("matrix_id_4");
            dataTable.Columns.Add("rel_4");
            dataTable.Columns.Add("rel_4_id");
            dataTable.Columns.Add("dim_5");
            dataTable.Columns.Add("dim_5_id");
            dataTable.Columns.Add("dim_5_flag");
            dataTable.Columns.Add("default_5");
            dataTable.Columns.Add("matrix_id_5");
            dataTable.Columns.Add("rel_5");
            dataTable.Columns.Add("rel_5_id");
            dataTable.Columns.Add("dim_6");
            dataTable.Columns.Add("dim_6_id");
            dataTable.Columns.Add("dim_6_flag");
            dataTable.Columns.Add("default_6");
            dataTable.Columns.Add("matrix_id_6");
            dataTable.Columns.Add("rel_6");
            dataTable.Columns.Add("rel_6_id");


            dataTable.Columns.Add("dim_7");
            dataTable.Columns.Add("dim_7_id");
            dataTable.Columns.Add("dim_7_flag");
            dataTable.Columns.Add("default_7");
            dataTable.Columns.Add("matrix_id_7");
            dataTable.Columns.Add("rel_7");
            dataTable.Columns.Add("rel_7_id");

            // Holds the result being built; each key maps to the list that collects that account's
            // rule rows in read order.
            var accountUsageStructures = new Dictionary<string, List<AccountRuleStructure>>();
            // Only accounts with status 'N' are read, and the inner join keeps those whose rule
            // row has the same client, rule and status. The fourteen LEFT JOINs to agldimension
            // turn att_n_id and rel_n_id into attribute names. An unset slot therefore comes back
            // as NULL rather than dropping the row. Single quotes in the client code are doubled
            // so the value stays inside its string literal.
            var sql = new Sql(@"SELECT DISTINCT a.account, a.period_from, a.period_to, a.account_type, r.description,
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
                                        WHERE  a.status = 'N' AND a.client = '" + clientCode?.Replace("'", "''") + "'");
            // Fills the predeclared columns from the query result; the loop below reads the cells
            // back by these alias names.
            DatabaseContext.Current.Read(sql, dataTable);
            foreach (DataRow row in dataTable.Rows)
            {
                string account = Convert<string>(row["account"]);
                // The first row seen for an account creates its empty list; later rows for the
                // same account reuse that list.
                if (!accountUsageStructures.ContainsKey(account))
                    accountUsageStructures.Add(account, new List<AccountRuleStructure>());

                // The list is a reference held by the dictionary, so adding to it below updates
                // the stored entry without writing it back.
                var ruleStructure = accountUsageStructures[account];

                var structure = new AccountRuleStructure();
                structure.Name = Convert<string>(row["description"]);
                structure.Type = Convert<string>(row["account_type"]);
                // The periods come back as strings. A NULL period reaches int.Parse as null and
                // throws ArgumentNullException, so each returned row needs both period_from and
                // period_to set.
                structure.PeriodFrom = int.Parse(Convert<string>(row["period_from"]));
                structure.PeriodTo = int.Parse(Convert<string>(row["period_to"]));
                // Index 0 holds dimension 1 and index 6 holds dimension 7. Each AccountDimRule
                // receives, in order, the attribute name, attribute id, flag, default value,
                // matrix id, related attribute name and related attribute id, all as strings or
                // null. Entries 2 to 7 use target-typed new for the same constructor.
                structure.Dim = new AccountDimRule[] {
                    new AccountDimRule(Convert<string>(row["dim_1"]),Convert<string>(row["dim_1_id"]),Convert<string>(row["dim_1_flag"]),Convert<string>(row["default_1"]),Convert<string>(row["matrix_id_1"]),Convert<string>(row["rel_1"]),Convert<string>(row["rel_1_id"])),
                    new (Convert<string>(row["dim_2"]),Convert<string>(row["dim_2_id"]),Convert<string>(row["dim_2_flag"]),Convert<string>(row["default_2"]),Convert<string>(row["matrix_id_2"]),Convert<string>(row["rel_2"]),Convert<string>(row["rel_2_id"])),
                    new (Convert<string>(row["dim_3"]),Convert<string>(row["dim_3_id"]),Convert<string>(row["dim_3_flag"]),Convert<string>(row["default_3"]),Convert<string>(row["matrix_id_3"]),Convert<string>(row["rel_3"]),Convert<string>(row["rel_3_id"])),
                    new (Convert<string>(row["dim_4"]),Convert<string>(row["dim_4_id"]),Convert<string>(row["dim_4_flag"]),Convert<string>(row["default_4"]),Convert<string>(row["matrix_id_4"]),Convert<string>(row["rel_4"]),Convert<string>(row["rel_4_id"])),
                    new (Convert<string>(row["dim_5"]),Convert<string>(row["dim_5_id"]),Convert<string>(row["dim_5_flag"]),Convert<string>(row["default_5"]),Convert<string>(row["matrix_id_5"]),Convert<string>(row["rel_5"]),Convert<string>(row["rel_5_id"])),
                    new (Convert<string>(row["dim_6"]),Convert<string>(row["dim_6_id"]),Convert<string>(row["dim_6_flag"]),Convert<string>(row["default_6"]),Convert<string>(row["matrix_id_6"]),Convert<string>(row["rel_6"]),Convert<string>(row["rel_6_id"])),
                    new (Convert<string>(row["dim_7"]),Convert<string>(row["dim_7_id"]),Convert<string>(row["dim_7_flag"]),Convert<string>(row["default_7"]),Convert<string>(row["matrix_id_7"]),Convert<string>(row["rel_7"]),Convert<string>(row["rel_7_id"])),
                };
                ruleStructure.Add(structure);
            }
            return accountUsageStructures;
        }
        /// <summary>
        /// Builds one matrix for the client and id. The header names come from the first row, and
        /// every row becomes one MatrixValue. If no row matches, an empty MatrixStructure is
        /// returned instead of null.
        /// </summary>
        internal MatrixStructure GetMatrixDefinition(string clientCode, int matrixId)
        {
            // These columns are string-typed like those in the account-rule table, which lets
            // every Convert<string> below cast directly.
            using var dataTable = new DataTable();
            dataTable.Columns.Add("matrix_id");
            dataTable.Columns.Add("att_1");
            dataTable.Columns.Add("att_val_from_1");
            dataTable.Columns.Add("att_val_to_1");
            dataTable.Columns.Add("att_2");
            dataTable.Columns.Add("att_val_from_2");
            dataTable.Columns.Add("att_val_to_2");
            dataTable.Columns.Add("att_3");
            dataTable.Columns.Add("att_val_from_3");
            dataTable.Columns.Add("att_val_to_3");
            dataTable.Columns.Add("att_4");
            dataTable.Columns.Add("att_val_from_4");
            dataTable.Columns.Add("att_val_to_4");
            dataTable.Columns.Add("attribute");
            dataTable.Columns.Add("dim_value");

            // The filter d.status = 'N' applies to the left-joined detail table, so a matrix with
            // no active detail rows yields no rows at all and falls through to the empty result.
            // The matrixId is an int and is interpolated as a number, while quotes in clientCode
            // are doubled.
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
                           AND m.client = '{clientCode?.Replace("'", "''")}' AND m.matrix_id = {matrixId}");
            DatabaseContext.Current.Read(sql, dataTable);
            // Zero rows means the matrix does not exist for this client or has no active detail
            // values.
            if (dataTable.Rows.Count > 0)
            {
                // Any row would serve for the header, because att_1 to att_4 and attribute are
                // joined from the single matrix row m and so repeat identically on every detail
                // row.
                var row = dataTable.Rows[0];
                var structure = new MatrixStructure { Attribute1 = Convert<string>(row["att_1"]), Attribute2 = Convert<string>(row["att_2"]), Attribute3 = Convert<string>(row["att_3"]), Attribute4 = Convert<string>(row["att_4"]), DimAttribute = Convert<string>(row["attribute"]) };
                // Maps every detail row, including the first one already used for the header. For
                // example, three active detail rows give a header plus three MatrixValue entries,
                // each with its own dim_value and from/to bounds for up to four attributes.
                // matrix_id uses ToString rather than Convert; it always holds the filtered
                // m.matrix_id.
                structure.Values.AddRange(dataTable.Rows.Cast<DataRow>().Select(row => new MatrixValue
                {
                    MatrixId = row["matrix_id"].ToString(),
                    Attribute1 = Convert<string>(row["att_1"]),
                    Attribute2 = Convert<string>(row["att_2"]),
                    Attribute3 = Convert<string>(row["att_3"]),
                    Attribute4 = Convert<string>(row["att_4"]),
                    DimAttribute = Convert<string>(row["attribute"]),
                    DimValue = Convert<string>(row["dim_value"]),
                    FromValue1 = Convert<string>(row["att_val_from_1"]),
                    FromValue2 = Convert<string>(row["att_val_from_2"]),
                    FromValue3 = Convert<string>(row["att_val_from_3"]),
                    FromValue4 = Convert<string>(row["att_val_from_4"]),
                    ToValue1 = Convert<string>(row["att_val_to_1"]),
                    ToValue2 = Convert<string>(row["att_val_to_2"]),
                    ToValue3 = Convert<string>(row["att_val_to_3"]),
                    ToValue4 = Convert<string>(row["att_val_to_4"])
                }));
                return structure;
            }
            // A fresh MatrixStructure carries only its default values, so callers get an empty
            // object rather than null.
            return new MatrixStructure();
        }

        /// <summary>
        /// Lists the client's active asset groups (status 'N') with the name of each group's base
        /// attribute. The inner join leaves out any group whose at_attr_id has no matching
        /// agldimension row.
        /// </summary>
        internal List<AssetGroupStructure> GetAssetGroupDefinitions(string clientCode)
        {
            using var dataTable = new DataTable();
            dataTable.Columns.Add("AssetGroup");
            dataTable.Columns.Add("BaseAttribute");

            var sql = new Sql($@"   SELECT g.asset_group AS AssetGroup,
                                       d.att_name    AS BaseAttribute
                                FROM   aatassetgroup g
                                       INNER JOIN agldimension d
                                               ON d.client = g.client
                                                  AND g.at_attr_id = d.attribute_id
                                WHERE g.status = 'N' AND g.client = '" + clientCode?.Replace("'", "''") + "'");
            DatabaseContext.Current.Read(sql, dataTable);
            // The table is disposed when the method returns, so ToList runs the mapping before
            // then.
            return dataTable.Rows.Cast<DataRow>().Select(row => new AssetGroupStructure() { AssetGroup = Convert<string>(row["AssetGroup"]), BaseAttribute = Convert<string>(row["BaseAttribute"]) }).ToList();
        }

        /// <summary>
        /// Assembles a SELECT from caller-supplied text pieces, inserted as-is with no quoting. For
        /// example, valueField "code", descriptionField "name", objectName "items", whereStatement
        /// "x = 1" and an empty orderByStatement give "SELECT code as Value,name as Description
        /// FROM items WHERE x = 1".
        /// </summary>
        internal List<ValueDescriptionStructure> ExecuteValueDescriptionQuery(string valueField, string descriptionField, string objectName, string whereStatement, string orderByStatement)
        {
            // Reads through CreateNestedConnection rather than DatabaseContext.Current. The
            // connection is disposed by the using declaration when the method returns, after the
            // list has been built.
            using var database = DatabaseContext.CreateNestedConnection();
            using var dataTable = new DataTable();
            dataTable.Columns.Add("Value");
            dataTable.Columns.Add("Description");

            string strSql = $"SELECT {valueField} as Value,{descriptionField} as Description FROM {objectName}";

            // A null or empty filter leaves out the WHERE keyword entirely. WHERE is appended
            // before ORDER BY because SQL requires that order.
            if (!string.IsNullOrEmpty(whereStatement))
                strSql += " WHERE " + whereStatement;

            if (!string.IsNullOrEmpty(orderByStatement))
                strSql += " ORDER BY " + orderByStatement;

            var sql = new Sql(strSql);

            database.Read(sql, dataTable);

            var dataList = new List<ValueDescriptionStructure>();

            foreach (DataRow row in dataTable.Rows)
            {
                dataList.Add(new ValueDescriptionStructure { Value = Convert<string>(row["Value"]), Description = Convert<string>(row["Description"]) });
            }

            return dataList;
        }

        /// <summary>
        /// Runs the given SQL text unchanged on a nested connection. Rows are read into a table
        /// with only Value and Description columns, and only those two are mapped, so the query
        /// must return columns with those names.
        /// </summary>
        internal List<ValueDescriptionStructure> ExecuteRawQuery(string query)
        {
            using var database = DatabaseContext.CreateNestedConnection();
            using var dataTable = new DataTable();
            dataTable.Columns.Add("Value");
            dataTable.Columns.Add("Description");

            var sql = new Sql(query);

            database.Read(sql, dataTable);

            var dataList = new List<ValueDescriptionStructure>();
            foreach (DataRow row in dataTable.Rows)
            {
                dataList.Add(new ValueDescriptionStructure { Value = Convert<string>(row["Value"]), Description = Convert<string>(row["Description"]) });
            }
            return dataList;
        }
        /// <summary>
        /// Turns null and DBNull into default(T), which is null for string and 0 for int; any other
        /// value is cast directly. The cast throws InvalidCastException when the runtime type
        /// differs from T, which does not happen with the string-typed DataTable columns used
        /// throughout this class and Convert&lt;string&gt;.
        /// </summary>
        static private T Convert<T>(object value)
        {
            if (value != null && value != DBNull.Value)
                return (T)value;
            return default;
        }

        #region settings

        /// <summary>
        /// Builds the session user's settings from the first row returned by FetchUserSettings. An
        /// admin passes their own user id, while any other user passes an empty string. First
        /// throws InvalidOperationException when that table has no rows. BatchSizes is then filled
        /// from FetchAllBatchSettings, which does not depend on the user.
        /// </summary>
        public SettingStructure GetSetting()
        {
            string userId = AppContext.Session.UserId;
            using var dataTable = FetchUserSettings(IsAdmin(userId) ? userId : string.Empty);
            var settingStructure = dataTable.Rows.Cast<DataRow>().Select(row => new SettingStructure { QuickAccess = Convert<string>(row["quick_access"]) }).First();
            settingStructure.BatchSizes = FetchAllBatchSettings();
            return settingStructure;
        }
        /// <summary>
        /// An admin's general settings go through UpsertDefaultSettingRow, and other users'
        /// settings go through UpsertUserSettingRow with their id. Batch sizes are updated when
        /// HasUserBatchSettings reports existing rows for the user, and inserted otherwise. The
        /// session user id is read fresh for each call.
        /// </summary>
        public void SaveSettings(SettingStructure settingStructure, IEnumerable<BatchSizeSettingStructure> batchSizeSettingStructures)
        {
            if (IsAdmin(AppContext.Session.UserId)) UpsertDefaultSettingRow(settingStructure);
            else UpsertUserSettingRow(settingStructure, AppContext.Session.UserId);

            if (HasUserBatchSettings(AppContext.Session.UserId)) UpsertUserBatchSettingRows(batchSizeSettingStructures, AppContext.Session.UserId);
            else InsertUserBatchSettingRows(batchSizeSettingStructures, AppContext.Session.UserId);
        }
        #endregion
    }
}
