/*
 * Reads and writes per-user setting rows: general options in amflgeneralsetting and named batch
 * sizes in amflbatchsizesetting, with a row-count check for amflpathssetting as well. The
 * Is...Exist methods count the rows stored for a user name, which tells apart the insert methods
 * that add rows from the update methods that change existing ones. GetBatchSizeSettings uses the
 * same kind of count to choose whose batch sizes to load. Each method builds its own parameterized
 * Sql object and runs it through DatabaseContext.Current. GetRelations turns attribute relation
 * rows into RelationStructure values.
 */
using Agresso.Foundation;
using CALVAREN.Service.Base;
using CALVAREN.Service.Query.Structure;
using System.Collections.Generic;
using System.Data;
using System;
using CALVAREN.Common;
using CALVAREN.Sanity.Common.Types;
using System.Linq;
using CALVAREN.Sanity.Common.Exceptions;
using CALVAREN.Sanity.Common.Extensions;
using CALVAREN.Service.Base.Types;
using Agresso.Interface.AccountingStructure;
using Agresso.Foundation.Services;
using Agresso.Interface.Financials.Asset;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Service.Foundation;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Context.Structure.Attribute;
using CALVAREN.Common.Context.Structure.Account;
using CALVAREN.Common.Context.Structure.Asset;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.Service.Query
{
	// ReSharper disable once InconsistentNaming
	internal sealed partial class QueryService
	{ 
        /// <summary>
        /// Returns the batch size settings keyed by Name. If two returned rows share a name,
        /// ToDictionary throws an ArgumentException. A batch_size value that is not integer text
        /// makes int.Parse throw a FormatException.
        /// </summary>
        private Dictionary<string, BatchSizeSettingStructure> GetBatchSizeSettings()
        {
            var active_user = AppContext.Session.UserId;

            // The session user's own rows are used only when at least one exists for them.
            // Otherwise the query reads the rows whose user_name is the empty string.
            var user_name = IsUserBatchSizeExist(active_user) ? active_user : string.Empty;

            // The using declaration disposes the table when the method returns, after the
            // dictionary has been built. Columns added by name alone default to string, which is
            // why the values are read back through ToString.
            using var batch_size_table = new DataTable();
            batch_size_table.Columns.Add("name");
            batch_size_table.Columns.Add("batch_size");
            batch_size_table.Columns.Add("lock_batch_size");
            batch_size_table.Columns.Add("user_name");

            var item_query = new Sql(@"select name,
	                            batch_size,
	                            lock_batch_size,
                                user_name
                            from amflbatchsizesetting          
                            WHERE user_name = @user_name");
            // The user name is passed as a parameter instead of being joined into the SQL text.
            item_query["user_name"] = user_name;

            DatabaseContext.Current.Read(item_query, batch_size_table);

            // LockBatchSize is true only when the stored text is exactly "1", so "0", "true" or an
            // empty value all give false. The user_name column is read but not copied into the
            // structure.
            var batch_size_dictionary = batch_size_table.Rows.Cast<DataRow>()
                .Select(row => new BatchSizeSettingStructure()
                {
                    Name = row["name"].ToString(),
                    BatchSize = int.Parse(row["batch_size"].ToString()),
                    LockBatchSize = row["lock_batch_size"].ToString() == "1"
                })
                .ToDictionary(batch_setting => batch_setting.Name, batch_setting => batch_setting);

            return batch_size_dictionary;
        }

        /// <summary>
        /// Loads the general setting rows stored for userName into a new DataTable, which the
        /// caller then owns and must dispose. The update_settings column is not in the SELECT list,
        /// so that column stays empty in every row read.
        /// </summary>
        private static DataTable CreateSettingTable(string userName)
		{
			var item_table = new DataTable();
			item_table.Columns.Add("date_format");
			item_table.Columns.Add("test_mode");
			item_table.Columns.Add("protect_workbook");
			item_table.Columns.Add("add_help_tab");
			item_table.Columns.Add("update_settings");
			item_table.Columns.Add("calvaren_operation");
			item_table.Columns.Add("work_book_password");
			item_table.Columns.Add("continue_on_error");
			item_table.Columns.Add("validate_amount");
			item_table.Columns.Add("max_help_tab_items");
			item_table.Columns.Add("stop_when_transaction_warning");
			item_table.Columns.Add("allow_empty_csv_fields");
			item_table.Columns.Add("detail_log");
			item_table.Columns.Add("skip_acc_rule_val");
			item_table.Columns.Add("skip_attr_val");
			var query =
				@"SELECT date_format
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
                            WHERE user_name = @user_name";
			var itemQuery = new Sql(query);
			itemQuery["user_name"] = userName;
			// Read fills the columns that match the selected column names.
			DatabaseContext.Current.Read(itemQuery, item_table);
			return item_table;
		}

		/// <summary>
		/// Counts the general setting rows for userName. A count above zero means the user already
		/// has a row.
		/// </summary>
		private static bool IsUserSettingExist(string userName)
		{
			string itemExistQuery;
			var tempCount = 0;
			// The declaration is separate from the assignment, but the query is fixed text with
			// the user name bound as a parameter.
			itemExistQuery = "SELECT COUNT(*) FROM amflgeneralsetting WHERE user_name = @user_name";
			var itemExistSql = new Sql(itemExistQuery);
			itemExistSql["user_name"] = userName;
			DatabaseContext.Current.ReadValue(itemExistSql, ref tempCount);
			return tempCount > 0;
		}

        /// <summary>
        /// Same count check as IsUserSettingExist, run against the batch size table.
        /// GetBatchSizeSettings uses it to decide between the user's rows and the empty-user rows.
        /// </summary>
        private static bool IsUserBatchSizeExist(string userName)
        {
            var item_exist_query = new Sql("SELECT COUNT(*) FROM amflbatchsizesetting WHERE user_name = @user_name");
            item_exist_query["user_name"] = userName;
            var item_count = 0;
            DatabaseContext.Current.ReadValue(item_exist_query, ref item_count);
            return item_count > 0;
        }
        /// <summary>
        /// Same count check again, run against the paths setting table.
        /// </summary>
        private static bool IsUserPathSettingExist(string userName)
        {
            var item_exist_query = new Sql("SELECT COUNT(*) FROM amflpathssetting WHERE user_name = @user_name");
            item_exist_query["user_name"] = userName;
            var item_count = 0;
            DatabaseContext.Current.ReadValue(item_exist_query, ref item_count);
            return item_count > 0;
        }
        /// <summary>
        /// Inserts one general setting row for userName. The column list, the VALUES list and the
        /// parameter assignments must name the same fifteen fields, or the statement fails or binds
        /// the wrong field.
        /// </summary>
        private static void InsertSetting(SettingStructure settingStructure, string userName)
        {
            var sql = (Sql) "INSERT INTO amflgeneralsetting ";
            // The tab inside this text is only whitespace inside the SQL.
            sql.Append(
                " (date_format, test_mode,\tprotect_workbook, add_help_tab, calvaren_operation, work_book_password, continue_on_error, validate_amount, max_help_tab_items, stop_when_transaction_warning, allow_empty_csv_fields, detail_log, skip_acc_rule_val, skip_attr_val, user_name )");
            sql.Append(
                " VALUES ");
            sql.Append(
                " (@date_format, @test_mode, @protect_workbook, @add_help_tab, @calvaren_operation, @work_book_password, @continue_on_error, @validate_amount, @max_help_tab_items, @stop_when_transaction_warning, @allow_empty_csv_fields, @detail_log, @skip_acc_rule_val, @skip_attr_val, @user_name )");
            sql["date_format"] = settingStructure.DateFormat;
            sql["test_mode"] = settingStructure.TestMode;
            sql["protect_workbook"] = settingStructure.ProtectWorkbook;
            sql["add_help_tab"] = settingStructure.AddHelpTab;
            sql["calvaren_operation"] = settingStructure.CalvarenOperation;
            sql["work_book_password"] = settingStructure.WorkBookPassword;
            sql["continue_on_error"] = settingStructure.ContinueOnError;
            sql["validate_amount"] = settingStructure.ValidateAmount;
            sql["max_help_tab_items"] = settingStructure.MaxHelpTabItems;
            sql["stop_when_transaction_warning"] = settingStructure.StopWhenTransactionWarning;
            sql["allow_empty_csv_fields"] = settingStructure.AllowEmptyCsvFields;
            sql["detail_log"] = settingStructure.DetailLog;
            sql["skip_acc_rule_val"] = settingStructure.SkipAccRuleValidation;
            sql["skip_attr_val"] = settingStructure.SkipAttributeValidation;
            sql["user_name"] = userName;
            DatabaseContext.Current.Execute(sql);
        }
        /// <summary>
        /// Runs one INSERT per item, each as a separate Execute call. An empty sequence runs
        /// nothing.
        /// </summary>
        private static void InsertBatchSize(IEnumerable<BatchSizeSettingStructure> batchSizeSetting , string userName)
        {
            foreach (var batchSetting in batchSizeSetting)
            {
                // A new Sql object is built on each pass, so parameters from the previous item do
                // not carry over.
                var batch_size_query = (Sql)"INSERT INTO amflbatchsizesetting ";
                batch_size_query.Append(
                " (user_name, lock_batch_size, name, batch_size)");
                batch_size_query.Append(
                " VALUES ");
                batch_size_query.Append(
                " (@user_name, @lock_batch_size, @name, @batch_size)");
                batch_size_query["user_name"] = userName;
                batch_size_query["lock_batch_size"] = batchSetting.LockBatchSize;
                batch_size_query["name"] = batchSetting.Name;
                batch_size_query["batch_size"] = batchSetting.BatchSize;
                DatabaseContext.Current.Execute(batch_size_query);
            }
            
        }
 
        /// <summary>
        /// Unlike InsertSetting, this takes the user name from the current session and not from a
        /// parameter. If that user has no row, the UPDATE changes nothing and no row is created.
        /// </summary>
        private static void UpdateSetting(SettingStructure settingStructure)
		{
			var sql = (Sql) "UPDATE amflgeneralsetting ";
			sql.Append(
				"""
				set date_format = @date_format, test_mode = @test_mode,	protect_workbook = @protect_workbook, add_help_tab = @add_help_tab, calvaren_operation = @calvaren_operation, work_book_password = @work_book_password, continue_on_error = @continue_on_error, validate_amount = @validate_amount,max_help_tab_items = @max_help_tab_items, stop_when_transaction_warning = @stop_when_transaction_warning,allow_empty_csv_fields = @allow_empty_csv_fields,detail_log = @detail_log,skip_acc_rule_val = @skip_acc_rule_val,skip_attr_val = @skip_attr_val
				""");
			sql.Append(" WHERE user_name =@user_name");
			// Parameters can be set in any order, because each is matched by name to its
			// placeholder.
			sql["user_name"] = AppContext.Session.UserId;
			sql["date_format"] = settingStructure.DateFormat;
			sql["test_mode"] = settingStructure.TestMode;
			sql["protect_workbook"] = settingStructure.ProtectWorkbook;
			sql["add_help_tab"] = settingStructure.AddHelpTab;
			sql["calvaren_operation"] = settingStructure.CalvarenOperation;
			sql["work_book_password"] = settingStructure.WorkBookPassword;
			sql["continue_on_error"] = settingStructure.ContinueOnError;
			sql["validate_amount"] = settingStructure.ValidateAmount;
			sql["max_help_tab_items"] = settingStructure.MaxHelpTabItems;
			sql["stop_when_transaction_warning"] = settingStructure.StopWhenTransactionWarning;
			sql["allow_empty_csv_fields"] = settingStructure.AllowEmptyCsvFields;
			sql["detail_log"] = settingStructure.DetailLog;
			sql["skip_acc_rule_val"] = settingStructure.SkipAccRuleValidation;
			sql["skip_attr_val"] = settingStructure.SkipAttributeValidation;
			DatabaseContext.Current.Execute(sql);
		}

        /// <summary>
        /// Updates each item's row matched on both user name and setting name. An item with no
        /// stored row changes nothing, because no insert follows.
        /// </summary>
        private static void UpdateBatchSize(IEnumerable<BatchSizeSettingStructure> batchSizeSetting, string userName)
        {
            foreach (var batchSetting in batchSizeSetting)
            {
                var batch_size_query = (Sql)"UPDATE amflbatchsizesetting ";
                batch_size_query.Append(
                "SET lock_batch_size =@lock_batch_size, batch_size =@batch_size");
                batch_size_query.Append(
                " WHERE user_name =@user_name and name =@name");
                batch_size_query["user_name"] = userName;
                batch_size_query["lock_batch_size"] = batchSetting.LockBatchSize;
                batch_size_query["name"] = batchSetting.Name;
                batch_size_query["batch_size"] = batchSetting.BatchSize;
                DatabaseContext.Current.Execute(batch_size_query);
            }
        }

        /// <summary>
        /// Returns a deferred LINQ query, so the rows are scanned each time the result is
        /// enumerated, not when the method is called. It keeps only the rows whose AttributeId
        /// equals that of currentRow.
        /// </summary>
        internal static IEnumerable<RelationStructure> GetRelations(IEnumerable<DataRow> dataTable, DataRow currentRow)
        {
            // Both sides are cast to string, so == compares the text values and not object
            // references. A DBNull value in any cast column throws an InvalidCastException during
            // enumeration.
            return from row in dataTable
                   where ((string)row["AttributeId"] == (string)currentRow["AttributeId"])
                   select new RelationStructure
                   {
                       // Each flag is true only for the text "1". A RelationPeriod of "N" becomes
                       // an empty PeriodId, and any other value is copied as it is.
                       Attribute = (string)row["RelatedAttribute"],
                       Mandatory = (string)row["Mandatory"] == "1",
                       AllowWildcard = (string)row["Wildcard"] == "1",
                       AllowPercentage = (string)row["Percentage"] == "1",
                       AllowDuplicates = (string)row["Duplicates"] == "1",
                       PeriodId = (string)row["RelationPeriod"] == "N" ? "" : (string)row["RelationPeriod"],
                       AllowValue = (string)row["RelValue"] == "1",
                   };
        }

        /// <summary>
        /// Holds a name and a value as plain strings, with no checks on either.
        /// </summary>
        private sealed class NameValuePair
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }
    }
}
