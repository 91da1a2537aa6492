/*
 * Reads and writes per-user settings through the ambient DatabaseContext, and maps attribute rows
 * to AttributeStructure objects with their relations. The general and batch size settings have
 * load, insert and update methods, while the paths table only has an existence check. Every query
 * filters on user_name, and the reads and counts bind a null user name as an empty string. The
 * Has* counts report whether a user owns rows in a table, and LoadBatchSizeSettings uses that to
 * fall back to the rows stored under an empty user name. Attribute mapping needs the whole row
 * list loaded before any row is mapped, because each row's relations come from scanning all rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Foundation;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Structure;

internal sealed partial class AttributeCatalog
{
    /// <summary>
    /// Returns the current session user's batch size settings keyed by name, or the rows stored
    /// under an empty user name when that user has none. For example, if user "u1" has no rows in
    /// amflbatchsizesetting, the query runs with user_name = '' and returns those rows instead. If
    /// neither exists, the dictionary is empty.
    /// </summary>
    private Dictionary<string, CALVAREN.Common.CommonStructures.BatchSizeSettingStructure> LoadBatchSizeSettings()
    {
        var contextKey = AppContext.Session.UserId;
        // Falling back to '' instead of returning nothing gives a user without their own rows the
        // rows saved under the empty name.
        var userName = HasBatchSizeSettings(contextKey) ? contextKey : string.Empty;
        // The table only exists for the read and is disposed once the dictionary has been built.
        using (var dataTable = new System.Data.DataTable())
        {
            dataTable.Columns.Add("name");
            dataTable.Columns.Add("batch_size");
            dataTable.Columns.Add("lock_batch_size");
            dataTable.Columns.Add("user_name");
            var sql = new Sql(@"select name,
	                            batch_size,
	                            lock_batch_size,
                                user_name
                            from amflbatchsizesetting          
                            WHERE user_name = @user_name");
            sql["user_name"] = userName ?? string.Empty;
            DatabaseContext.Current.Read(sql, dataTable);
            // ToDictionary throws ArgumentException when two rows yield the same key, so setting
            // names must be unique within one user_name.
            return dataTable.Rows
                            .Cast<DataRow>()
                            .Select(Map.MapBatchSizeSetting)
                            .ToDictionary(Map.GetBatchSizeSettingName, Map.IdentityBatchSizeSetting);
        }
    }

    /// <summary>
    /// Returns the general settings rows for userName in a new DataTable that the caller owns and
    /// must dispose. When no row matches, the table has its declared columns but no rows.
    /// </summary>
    private static System.Data.DataTable LoadGeneralSettings(string userName)
    {
        var dataTable = new System.Data.DataTable();
        dataTable.Columns.Add("date_format");
        dataTable.Columns.Add("test_mode");
        dataTable.Columns.Add("protect_workbook");
        dataTable.Columns.Add("add_help_tab");
        dataTable.Columns.Add("update_settings");
        dataTable.Columns.Add("calvaren_operation");
        dataTable.Columns.Add("work_book_password");
        dataTable.Columns.Add("continue_on_error");
        dataTable.Columns.Add("validate_amount");
        dataTable.Columns.Add("max_help_tab_items");
        dataTable.Columns.Add("stop_when_transaction_warning");
        dataTable.Columns.Add("allow_empty_csv_fields");
        dataTable.Columns.Add("detail_log");
        dataTable.Columns.Add("skip_acc_rule_val");
        dataTable.Columns.Add("skip_attr_val");
        var sql = new Sql(@"SELECT date_format
                                ,test_mode
                                ,protect_workbook
                                ,add_help_tab
                                ,calvaren_operation
                                ,work_book_password
                                ,continue_on_error
                                ,validate_amount
                                ,max_help_tab_items
                                ,stop_when_transaction_warning
                                ,allow_empty_csv_fields
                                ,detail_log
                                ,skip_acc_rule_val
                                ,skip_attr_val
            FROM amflgeneralsetting          
                            WHERE user_name = @user_name");
        // A null userName is bound as '', so it reaches the rows stored under the empty name.
        sql["user_name"] = userName ?? string.Empty;
        DatabaseContext.Current.Read(sql, dataTable);
        return dataTable;
    }

    /// <summary>
    /// Counts the user's rows and returns true when at least one exists. Duplicate rows for one
    /// user still give true, so this reports existence, not uniqueness.
    /// </summary>
    private static bool HasGeneralSettings(string userName)
    {
        var count = 0;
        var sql = new Sql("SELECT COUNT(*) FROM amflgeneralsetting WHERE user_name = @user_name");
        sql["user_name"] = userName ?? string.Empty;
        DatabaseContext.Current.ReadValue(sql, ref count);
        return count > 0;
    }

    /// <summary>
    /// Uses the same count test as HasGeneralSettings, applied to the batch size table;
    /// LoadBatchSizeSettings relies on it to pick between the user's rows and the empty-name rows.
    /// </summary>
    private static bool HasBatchSizeSettings(string userName)
    {
        var count = 0;
        var sql = new Sql("SELECT COUNT(*) FROM amflbatchsizesetting WHERE user_name = @user_name");
        sql["user_name"] = userName ?? string.Empty;
        DatabaseContext.Current.ReadValue(sql, ref count);
        return count > 0;
    }

    /// <summary>
    /// Uses the same count test, applied to the paths table.
    /// </summary>
    private static bool HasPathsSettings(string userName)
    {
        var count = 0;
        var sql = new Sql("SELECT COUNT(*) FROM amflpathssetting WHERE user_name = @user_name");
        sql["user_name"] = userName ?? string.Empty;
        DatabaseContext.Current.ReadValue(sql, ref count);
        return count > 0;
    }

    /// <summary>
    /// Writes one new general settings row for userName from the fields of setting. Nothing here
    /// checks for an existing row, so calling it for a user who already has one adds a second row
    /// unless the table rejects it.
    /// </summary>
    private static void InsertGeneralSettings(CALVAREN.Common.CommonStructures.SettingStructure setting, string userName)
    {
        var sql = (Sql)"INSERT INTO amflgeneralsetting ";
        sql.Append(" (date_format, test_mode,	protect_workbook, add_help_tab, calvaren_operation, work_book_password, continue_on_error, validate_amount, max_help_tab_items, stop_when_transaction_warning, allow_empty_csv_fields, detail_log, skip_acc_rule_val, skip_attr_val, user_name )");
        sql.Append(" VALUES ");
        sql.Append(" (@date_format, @test_mode, @protect_workbook, @add_help_tab, @calvaren_operation, @work_book_password, @continue_on_error, @validate_amount, @max_help_tab_items, @stop_when_transaction_warning, @allow_empty_csv_fields, @detail_log, @skip_acc_rule_val, @skip_attr_val, @user_name )");
        sql["date_format"] = setting.DateFormat;
        sql["test_mode"] = setting.TestMode;
        sql["protect_workbook"] = setting.ProtectWorkbook;
        sql["add_help_tab"] = setting.AddHelpTab;
        sql["calvaren_operation"] = setting.CalvarenOperation;
        sql["work_book_password"] = setting.WorkBookPassword;
        sql["continue_on_error"] = setting.ContinueOnError;
        sql["validate_amount"] = setting.ValidateAmount;
        sql["max_help_tab_items"] = setting.MaxHelpTabItems;
        sql["stop_when_transaction_warning"] = setting.StopWhenTransactionWarning;
        sql["allow_empty_csv_fields"] = setting.AllowEmptyCsvFields;
        sql["detail_log"] = setting.DetailLog;
        sql["skip_acc_rule_val"] = setting.SkipAccRuleValidation;
        sql["skip_attr_val"] = setting.SkipAttributeValidation;
        sql["user_name"] = userName;
        DatabaseContext.Current.Execute(sql);
    }

    /// <summary>
    /// Issues one INSERT per item in enumeration order, and an empty sequence writes nothing. Each
    /// statement runs on its own, so if one fails, the statements already executed are not undone
    /// here.
    /// </summary>
    private static void InsertBatchSizeSettings(IEnumerable<CALVAREN.Common.CommonStructures.BatchSizeSettingStructure> settings, string userName)
    {
        foreach (var settingStructure in settings)
        {
            var sql = (Sql)"INSERT INTO amflbatchsizesetting ";
            sql.Append(" (user_name, lock_batch_size, name, batch_size)");
            sql.Append(" VALUES ");
            sql.Append(" (@user_name, @lock_batch_size, @name, @batch_size)");
            sql["user_name"] = userName;
            sql["lock_batch_size"] = settingStructure.LockBatchSize;
            sql["name"] = settingStructure.Name;
            sql["batch_size"] = settingStructure.BatchSize;
            DatabaseContext.Current.Execute(sql);
        }
    }

    /// <summary>
    /// Overwrites every general setting column in the row of the current session user, taking the
    /// user from AppContext.Session rather than from a parameter. If that user has no row, the
    /// UPDATE matches nothing and creates nothing, so that case needs InsertGeneralSettings.
    /// </summary>
    private static void UpdateGeneralSettings(CALVAREN.Common.CommonStructures.SettingStructure setting)
    {
        var sql = (Sql)"UPDATE amflgeneralsetting ";
        sql.Append( "set date_format = @date_format, test_mode = @test_mode,	protect_workbook = @protect_workbook, add_help_tab = @add_help_tab, calvaren_operation = @calvaren_operation, work_book_password = @work_book_password, continue_on_error = @continue_on_error, validate_amount = @validate_amount,max_help_tab_items = @max_help_tab_items, stop_when_transaction_warning = @stop_when_transaction_warning,allow_empty_csv_fields = @allow_empty_csv_fields,detail_log = @detail_log,skip_acc_rule_val = @skip_acc_rule_val,skip_attr_val = @skip_attr_val");
        sql.Append(" WHERE user_name =@user_name");
        sql["user_name"] = AppContext.Session.UserId;
        sql["date_format"] = setting.DateFormat;
        sql["test_mode"] = setting.TestMode;
        sql["protect_workbook"] = setting.ProtectWorkbook;
        sql["add_help_tab"] = setting.AddHelpTab;
        sql["calvaren_operation"] = setting.CalvarenOperation;
        sql["work_book_password"] = setting.WorkBookPassword;
        sql["continue_on_error"] = setting.ContinueOnError;
        sql["validate_amount"] = setting.ValidateAmount;
        sql["max_help_tab_items"] = setting.MaxHelpTabItems;
        sql["stop_when_transaction_warning"] = setting.StopWhenTransactionWarning;
        sql["allow_empty_csv_fields"] = setting.AllowEmptyCsvFields;
        sql["detail_log"] = setting.DetailLog;
        sql["skip_acc_rule_val"] = setting.SkipAccRuleValidation;
        sql["skip_attr_val"] = setting.SkipAttributeValidation;
        DatabaseContext.Current.Execute(sql);
    }

    /// <summary>
    /// Updates lock_batch_size and batch_size for each item, matching on both user name and setting
    /// name. Names not yet stored for that user are left out rather than added; they need
    /// InsertBatchSizeSettings.
    /// </summary>
    private static void UpdateBatchSizeSettings(IEnumerable<CALVAREN.Common.CommonStructures.BatchSizeSettingStructure> settings, string userName)
    {
        foreach (var settingStructure in settings)
        {
            var sql = (Sql)"UPDATE amflbatchsizesetting ";
            sql.Append("SET lock_batch_size =@lock_batch_size, batch_size =@batch_size");
            sql.Append(" WHERE user_name =@user_name and name =@name");
            sql["user_name"] = userName;
            sql["lock_batch_size"] = settingStructure.LockBatchSize;
            sql["name"] = settingStructure.Name;
            sql["batch_size"] = settingStructure.BatchSize;
            DatabaseContext.Current.Execute(sql);
        }
    }

    /// <summary>
    /// Builds one attribute row's relations by scanning all rows for the same Attribute value with
    /// a non-empty RelatedAttrId. The result is lazy, so the scan only runs when it is enumerated.
    /// Each column is cast to string, so a DBNull in any of them throws InvalidCastException.
    /// </summary>
    internal static IEnumerable<RelationStructure> GetRelations(IEnumerable<DataRow> rows, DataRow row)
    {
        // A flag is true only for the text "1", and RelationPeriod "N" becomes an empty PeriodId
        // while any other value is kept. For example, rows (A, related B, Mandatory "1"), (A,
        // related C, Mandatory "0") and (A, empty RelatedAttrId) give row A two relations: B
        // mandatory and C not.
        return rows.Where(candidate => (string)candidate["Attribute"] == (string)row["Attribute"] && !string.IsNullOrEmpty((string)candidate["RelatedAttrId"]))
		                        .Select(relationRow => new RelationStructure
                                {
                                    Attribute = (string)relationRow["RelatedAttribute"],
                                    Mandatory = (string)relationRow["Mandatory"] == "1",
                                    AllowWildcard = (string)relationRow["Wildcard"] == "1",
                                    AllowPercentage = (string)relationRow["Percentage"] == "1",
                                    AllowDuplicates = (string)relationRow["Duplicates"] == "1",
                                    PeriodId = (string)relationRow["RelationPeriod"] == "N" ? "" : (string)relationRow["RelationPeriod"],
                                    AllowValue = (string)relationRow["RelValue"] == "1",
                                });
    }

    /// <summary>
    /// Maps the rows of the attribute table to structures. Each row's relations are gathered from
    /// all rows, so Rows must hold the whole table before MapAttribute runs.
    /// </summary>
    private sealed class AttributeLoader
    {
        /// <summary>
        /// Holds the full attribute table, which GetRelations searches for every mapped row, so
        /// mapping n rows makes n full scans.
        /// </summary>
        internal List<DataRow> Rows;
        /// <summary>
        /// Receives one entry per MapAttribute call and must be set before the first call.
        /// </summary>
        internal List<AttributeStructure> Attributes;

        /// <summary>
        /// Converts one row and appends it to Attributes. int.Parse throws FormatException on a
        /// non-numeric DataLength, ValuesCount or ActiveValuesCount, and the text flags count as
        /// true only when they equal "1". Relations are copied into a list here, so the lazy query
        /// runs once, against Rows as it is at that moment.
        /// </summary>
        internal void MapAttribute(DataRow row)
        {
            Attributes.Add(new AttributeStructure
            {
                Attribute = (string)row["Attribute"],
                AttributeId = (string)row["AttributeId"],
                DirectRelatedAttribute = (string)row["DirectRelatedAttribute"],
                Length = int.Parse((string)row["DataLength"]),
                ValuesCount = int.Parse((string)row["ValuesCount"]),
                ActiveValuesCount = int.Parse((string)row["ActiveValuesCount"]),
                Relations = GetRelations(Rows, row).ToList(),
                MandatoryAddress = (string)row["MandatoryAddress"] == "1",
                PeriodSet = (string)row["PeriodSet"] == "1",
                Value = (string)row["Value"] == "1",
                Status = (string)row["Status"],
                DimNo = (string)row["DimNo"],
                Maintenance = (string)row["Maintenance"],
                Form = (string)row["Form"] == "1",
                IsInWorkflow = (string)row["IsInWorkflow"] == "1",
                HasAutonumbering = (string)row["HasAutonumbering"] == "1",
                Alphanumeric = (string)row["AlphaNumeric"] == "1",
                HasDatesInRelations = (string)row["HasDatesInRelations"] == "1",
                HasDocumentArchive = (string)row["HasDocumentArchive"] == "1"
            });
        }
    }

    /// <summary>
    /// Holds two string values behind get and set methods. Both are null until set, and nothing in
    /// this class checks them.
    /// </summary>
    private sealed class AttributeQuery
    {
        private string primaryValue;
        private string secondaryValue;

        public string GetPrimary()
        {
            return primaryValue;
        }

        public void SetPrimary(string value)
        {
            primaryValue = value;
        }

        public string GetSecondary()
        {
            return secondaryValue;
        }

        public void SetSecondary(string value)
        {
            secondaryValue = value;
        }
    }
}
