/*
 * Backs a settings screen by copying the values held by SettingsManager into three form tables and
 * writing edits back. When the form is cleared, settings are synchronised, the header, batch-size
 * and license tables are added if missing, emptied and refilled. Saving writes the single header
 * row and each batch-size row into the object returned by SettingsManager.GetSettings(), persists
 * the batch sizes, then accepts changes on both tables. Field events supply two pick lists, tie
 * the account-rule skip flag to the attribute skip flag, and restore locked batch sizes after an
 * edit.
 */
using System;
using System.Data;
using System.Linq;
using ACT.Common.Data;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using Agresso.Interface.TopGenExtension;

namespace CALVAREN.ACT.Screen.Settings
{
    /// <summary>
    /// The table and column names below must match those produced by HeaderTableBuilder,
    /// BatchSizeTableDefinition and SettingsLicense, because CreateDataTables adds those tables and
    /// then indexes them by these strings.
    /// </summary>
    [TopGen("TMFL01", "*", "*", "UI Controller for Screen: CALVAREN Settings")]
    public class SettingsUiController : BaseController
    {
        // Sections
        public const string Header_SectionId = "Header";
        
        // Tables in section Header
        public const string Header_TableName = "dtlHeader";

        // Columns in table Header
        public const string Header_Id_DateFormat = "date_format";
        public const string Header_Id_CalvarenOperation = "calvaren_operation";
        public const string Header_Id_work_book_password = "work_book_password";
        /// <summary>
        /// The yes/no options in this block are held in the row as the strings "1" and "0":
        /// FillHeader writes them that way and UpdateSettings treats only "1" as true.
        /// </summary>
        public const string Header_Id_TestMode = "test_mode";
        public const string Header_Id_ValidateAmount = "validate_amount";
        public const string Header_Id_ContinueOnError = "continue_on_error";
        public const string Header_Id_StopOnTransWarning = "stop_when_trans_warning";
        public const string Header_Id_DetailLog = "detailed_log";
        public const string Header_Id_SkipAccRuleValidation = "skip_acc_rule_val";
        public const string Header_Id_SkipAttributeValidation = "skip_attr_val";
        public const string Header_Id_AllowEmptyCsvFields = "allow_ent_csv";
        /// <summary>
        /// Held as text, and UpdateSettings parses it with int.Parse, so input such as "abc" or an
        /// empty cell throws and reaches the error dialog.
        /// </summary>
        public const string Header_Id_MaxHlpTabItems = "max_hlptab_items";

        // Sections
        public const string BatchSize_SectionId = "BatchSize";

        // Tables in section BatchSize
        public const string BatchSize_TableName = "dtlBatchSize";

        // Columns in table BatchSize
        public const string BatchSize_Id_Name = "name";
        public const string BatchSize_Id_BatchSize = "batch_size";
        /// <summary>
        /// OnValidatedField and UpdateBatchSize read this cell with a direct bool cast, so it must
        /// hold a boolean rather than a "1"/"0" string.
        /// </summary>
        public const string BatchSize_Id_LockBatchSize = "lock_batch_size";
        
        // Tables in section License
        public const string License_TableName = "dtlLicense";

        // Columns in table License
        public const string License_Id_Version = "version";
        public const string License_Id_Gcon4Web = "lanlerio_web";
        public const string License_Id_Support = "support";
        public const string License_Id_Documentation = "documentation";

        // Override to connect on start or not
        protected override bool ConnectOnStart => false;

        #region Form events listeners

        /// <summary>
        /// Settings are synchronised before the tables are rebuilt, so the refill reads current
        /// values.
        /// </summary>
        protected override void OnCleared(object sender, ClearEventArgs e)
        {
            base.OnCleared(sender, e);

            SettingsManager.SyncSettings();
            CreateDataTables();
        }

        /// <summary>
        /// Only the header's date-format and operation fields get a list here; for any other table
        /// or field, e.List stays as the base call left it.
        /// </summary>
        protected override void OnGetValueList(object sender, ValueListEventArgs e)
        {
            base.OnGetValueList(sender, e);

            if (e.TableName == Header_TableName)
            {
                switch (e.FieldName)
                {
                    case Header_Id_DateFormat:
                        // The keys are DateFormat ints and the strings are only what the user
                        // sees; UpdateSettings reads the chosen key back with Convert.ToInt32.
                        var listDate = ValueDescriptionListFactory.Create<int>();

                        listDate.Add(DateFormat.DayMonthYear, "DD/MM/YYYY");
                        listDate.Add(DateFormat.MonthDayYear, "MM/DD/YYYY");
                        e.List = listDate;
                        break;
                    case Header_Id_CalvarenOperation:
                        var listOperation = ValueDescriptionListFactory.Create<int>();

                        listOperation.Add(CalvarenOperation.Insert, "Insert");
                        listOperation.Add(CalvarenOperation.Update, "Update");
                        listOperation.Add(CalvarenOperation.InsertUpdate, "Insert/Update");
                        e.List = listOperation;
                        break;
                }
            }
        }

        protected override void OnSaving(object sender, SaveEventArgs e)
        {
            base.OnSaving(sender, e);

            // The base handling runs first, then the form's tables are copied into the settings
            // object.
            Save();
        }

        protected override void OnValidatingField(object sender, ValidateFieldEventArgs e)
        {
            base.OnValidatingField(sender, e);

            if (e.SectionName == Header_SectionId)
            {
                // Setting attribute-validation skip to "1" also forces account-rule skip to "1"
                // and locks that field. Any other value only unlocks the field and leaves its
                // value unchanged.
                if (e.FieldName == Header_Id_SkipAttributeValidation)
                {
                    var fieldSkipAcc = Form.GetField(Header_SectionId, Header_Id_SkipAccRuleValidation);

                    if (e.Row[Header_Id_SkipAttributeValidation].ToString() == "1")
                    {
                        e.Row[Header_Id_SkipAccRuleValidation] = "1";
                        fieldSkipAcc.IsReadOnly = true;
                    }
                    else
                    {
                        fieldSkipAcc.IsReadOnly = false;
                    }
                }
            }
        }
        
        protected override void OnValidatedField(object sender, ValidateFieldEventArgs e)
        {
            base.OnValidatedField(sender, e);

            if (e.SectionName == BatchSize_SectionId)
            {
                if (e.FieldName == BatchSize_Id_BatchSize)
                {
                    // A locked row has its size put back to the stored value after an edit. For
                    // example, with 500 stored and locked, typing 800 returns the cell to 500.
                    if ((bool) (e.Row[BatchSize_Id_LockBatchSize]))
                    {
                        // Settings are matched by name. If none match, the typed value stays. If
                        // several match, the last one written wins.
                        foreach (var setting in SettingsManager.GetSettings().BatchSizes.Values.Where(p => p.Name == e.Row[BatchSize_Id_Name].ToString()))
                        {
                            e.Row[BatchSize_Id_BatchSize] = setting.BatchSize;
                        }
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Create data tables and preset values from Project settings.
        /// </summary>
        private void CreateDataTables()
        {
            // Each table is added only once per data set. Later clears reuse it and just empty its
            // rows.
            if (!Form.Data.Tables.Contains(Header_TableName))
            {
                Form.Data.Tables.Add(HeaderTableBuilder.BuildHeaderTable(Form.Client));
            }

            if (!Form.Data.Tables.Contains(BatchSize_TableName))
            {
                Form.Data.Tables.Add(BatchSizeTableDefinition.CreateDataTable());
            }

            if (!Form.Data.Tables.Contains(License_TableName))
            {
                Form.Data.Tables.Add(Structures.SettingsLicense.GetAsDataTable());
            }

            // Emptying first stops refills from piling up rows, since FillBatchSize and
            // FillLicense always append new rows.
            Form.Data.Tables[Header_TableName].Clear();
            Form.Data.Tables[BatchSize_TableName].Clear();
            Form.Data.Tables[License_TableName].Clear();

            FillHeader();
            FillBatchSize();
            FillLicense();
        }

        /// <summary>
        /// Save data to Project object and accept changes.
        /// </summary>
        private void Save()
        {
            var tableHeader = Form.Data.Tables[Header_TableName];
            var tableBatchSize = Form.Data.Tables[BatchSize_TableName];

            // Rows[0] relies on the one header row that FillHeader creates, and throws if the
            // table is empty.
            UpdateSettings(tableHeader.Rows[0]);
            UpdateBatchSize(tableBatchSize);
            
            // Only batch sizes are persisted by an explicit call here. Header values are just
            // assigned to the object returned by GetSettings.
            SettingsManager.SaveBatchSizes();

            // After AcceptChanges the current row values count as unmodified, so the tables no
            // longer report pending edits.
            tableHeader.AcceptChanges();
            tableBatchSize.AcceptChanges();
        }

        /// <summary>
        /// Fill header with project data.
        /// </summary>
        private void FillHeader()
        {
            // Header data lives in exactly one row, created here on the first fill and overwritten
            // on later fills.
            if (Form.Data.Tables[Header_TableName].Rows.Count == 0)
            {
                Form.Data.Tables[Header_TableName].Rows.Add(Form.Data.Tables[Header_TableName].NewRow());
            }

            var row = Form.Data.Tables[Header_TableName].Rows[0];

            row[Header_Id_DateFormat] = SettingsManager.GetSettings().DateFormat;
            row[Header_Id_CalvarenOperation] = SettingsManager.GetSettings().CalvarenOperation;
            // A null stored password is shown as a fixed text. If the user leaves it,
            // UpdateSettings saves that text back as the password.
            row[Header_Id_work_book_password] = SettingsManager.GetSettings().WorkBookPassword ?? "WORKBOOK_PASSWORD";
            row[Header_Id_TestMode] = SettingsManager.GetSettings().TestMode ? "1" : "0";
            row[Header_Id_ValidateAmount] = SettingsManager.GetSettings().ValidateAmount ? "1" : "0";
            row[Header_Id_ContinueOnError] = SettingsManager.GetSettings().ContinueOnError ? "1" : "0";
            row[Header_Id_StopOnTransWarning] = SettingsManager.GetSettings().StopWhenTransactionWarning ? "1" : "0";
            row[Header_Id_DetailLog] = SettingsManager.GetSettings().DetailLog ? "1" : "0";
            row[Header_Id_SkipAccRuleValidation] = SettingsManager.GetSettings().SkipAccRuleValidation ? "1" : "0";
            row[Header_Id_SkipAttributeValidation] = SettingsManager.GetSettings().SkipAttributeValidation ? "1" : "0";
            row[Header_Id_AllowEmptyCsvFields] = SettingsManager.GetSettings().AllowEmptyCsvFields ? "1" : "0";
            // Written as text to suit the column, and parsed back with int.Parse on save.
            row[Header_Id_MaxHlpTabItems] = SettingsManager.GetSettings().MaxHelpTabItems.ToString();
        }

        /// <summary>
        /// Fill batch size with project data.
        /// </summary>
        private void FillBatchSize()
        {
            var table = Form.Data.Tables[BatchSize_TableName];
            // The order of the dictionary values sets the row order. Index i is also used as the
            // row index for decoration, which matches because the table was emptied before
            // filling.
            var batchSizes = SettingsManager.GetSettings().BatchSizes.Values.ToList();

            for (int i = 0; i < batchSizes.Count; i++)
            {
                var batchSize = batchSizes[i];
                var row = table.NewRow();

                row[BatchSize_Id_Name] = batchSize.Name;
                row[BatchSize_Id_BatchSize] = batchSize.BatchSize;
                row[BatchSize_Id_LockBatchSize] = batchSize.LockBatchSize;

                table.Rows.Add(row);

                // Decoration
                var decoration = Form.Decorator.GetCellDecoration(Form.Data, BatchSize_TableName, BatchSize_Id_BatchSize, i);
                
                // A locked size is made read-only per cell. OnValidatedField separately restores
                // locked values after an edit.
                decoration.ReadOnly = batchSize.LockBatchSize;
                decoration.Apply();
            }
        }

        /// <summary>
        /// Fill license with project data.
        /// </summary>
        private void FillLicense()
        {
            // Adds one row of fixed text values; nothing here is read from the settings.
            var table = Form.Data.Tables[License_TableName];
            var row = table.NewRow();

            row[License_Id_Version] = "CALVAREN 7.0.2.25070";
            row[License_Id_Gcon4Web] = "LANLERIO";
            row[License_Id_Support] = "SUPPORT";
            row[License_Id_Documentation] = "DOCUMENTATION";
            table.Rows.Add(row);
        }

        /// <summary>
        /// Update settings with data from user interface.
        /// </summary>
        /// <param name="header"></param>
        private void UpdateSettings(DataRow header)
        {
            try
            {
                // All fields are converted inside one try, so the first failure stops the rest:
                // earlier fields keep their new values and later ones keep their old values.
                SettingsManager.GetSettings().DateFormat = Convert.ToInt32(header[Header_Id_DateFormat]);
                SettingsManager.GetSettings().CalvarenOperation = Convert.ToInt32(header[Header_Id_CalvarenOperation].ToString());
                SettingsManager.GetSettings().WorkBookPassword = header[Header_Id_work_book_password].ToString();
                SettingsManager.GetSettings().TestMode = header[Header_Id_TestMode].ToString() == "1";
                SettingsManager.GetSettings().ValidateAmount = header[Header_Id_ValidateAmount].ToString() == "1";
                SettingsManager.GetSettings().ContinueOnError = header[Header_Id_ContinueOnError].ToString() == "1";
                SettingsManager.GetSettings().StopWhenTransactionWarning = header[Header_Id_StopOnTransWarning].ToString() == "1";
                SettingsManager.GetSettings().DetailLog = header[Header_Id_DetailLog].ToString() == "1";
                SettingsManager.GetSettings().SkipAccRuleValidation = header[Header_Id_SkipAccRuleValidation].ToString() == "1";
                SettingsManager.GetSettings().SkipAttributeValidation = header[Header_Id_SkipAttributeValidation].ToString() == "1";
                SettingsManager.GetSettings().AllowEmptyCsvFields = header[Header_Id_AllowEmptyCsvFields].ToString() == "1";
                SettingsManager.GetSettings().MaxHelpTabItems = int.Parse(header[Header_Id_MaxHlpTabItems].ToString());
            }
            catch (Exception ex)
            {
                // On any conversion error the form is cleared and the exception text is shown. The
                // exception is not rethrown, so Save carries on with the batch sizes and
                // AcceptChanges.
                Form.Clear();
                OpenExceptionDialog("Error", ex.ToString());
            }
        }

        /// <summary>
        /// Update batch size with data from user interface.
        /// </summary>
        /// <param name="batchSize"></param>
        private void UpdateBatchSize(DataTable batchSize)
        {
            try
            {
                foreach (DataRow row in batchSize.Rows)
                {
                    // Each row updates every setting whose Name equals the row's name. Rows with
                    // no match change nothing.
                    foreach (var setting in SettingsManager.GetSettings().BatchSizes.Values.Where(p=> p.Name == row[BatchSize_Id_Name].ToString()))
                    {
                        // These direct casts need a bool and an int in the cells. Any other type,
                        // including DBNull, throws InvalidCastException, which the catch below
                        // handles.
                        setting.LockBatchSize = (bool) row[BatchSize_Id_LockBatchSize];
                        setting.BatchSize = (int) row[BatchSize_Id_BatchSize];
                    }
                }
            }
            catch (Exception ex)
            {
                // Same handling as UpdateSettings: clear the form and show the exception text
                // without rethrowing.
                Form.Clear();
                OpenExceptionDialog("Error", ex.ToString());
            }
        }
        #endregion
    }
}
