/*
 * Builds the one-row dtlHeader table that carries the header settings, with every value filled in
 * so that callers can read Rows[0] without checking for nulls. Two columns are integers. Every
 * other column is a string, and the on/off switches hold the text "0" rather than a boolean. The
 * pImportDumpFile argument is not read.
 */
using System.Data;
using Agresso.Interface.CommonExtension.Data;

namespace CALVAREN.ACT.Screen.Settings.Structures
{
   internal class SettingsHeader : TableDefinition
   {
      public static DataTable GetAsDataTable(string pImportDumpFile)
      {
         DataTable lReturn = null;

         using (DataTable lParameters = new DataTable())
         {
            lParameters.TableName = "dtlHeader";
            // date_format and calvaren_operation are the only integer columns; the switches below
            // are strings, so code reading them must compare text such as "0".
            lParameters.Columns.Add("date_format", typeof(int));
            lParameters.Columns.Add("calvaren_operation", typeof(int));
            lParameters.Columns.Add("work_book_password", typeof(string));
            lParameters.Columns.Add("test_mode", typeof(string));
            lParameters.Columns.Add("validate_amount", typeof(string));
            lParameters.Columns.Add("continue_on_error", typeof(string));
            lParameters.Columns.Add("stop_when_trans_warning", typeof(string));
            lParameters.Columns.Add("detailed_log", typeof(string));
            lParameters.Columns.Add("allow_ent_csv", typeof(string));
            lParameters.Columns.Add("max_hlptab_items", typeof(string));
            lParameters.Columns.Add("skip_acc_rule_val", typeof(string));
            lParameters.Columns.Add("skip_attr_val", typeof(string));

            // Exactly one row is added and then filled, so the table always has a single row.
            lParameters.Rows.Add(lParameters.NewRow());

            DataRow lRow = lParameters.Rows[0];
            lRow["date_format"] = 0;
            // calvaren_operation starts at 2. Every other setting starts at 0, "0" or an empty
            // password.
            lRow["calvaren_operation"] = 2;
            lRow["work_book_password"] = string.Empty;
            lRow["test_mode"] = "0";
            lRow["validate_amount"] = "0";
            lRow["continue_on_error"] = "0";
            lRow["stop_when_trans_warning"] = "0";
            lRow["detailed_log"] = "0";
            lRow["allow_ent_csv"] = "0";
            lRow["max_hlptab_items"] = "0";
            lRow["skip_acc_rule_val"] = "0";
            lRow["skip_attr_val"] = "0";

            lReturn = lParameters;
         }

         return lReturn;
      }
   }
}
