/*
 * Builds a one-row DataTable named dtlHeader that holds header settings and fills every column
 * with a default value. The two integer columns get 0 and 2, the password column gets an empty
 * string, and each string flag gets "0".
 */
using System.Data;
using Agresso.Interface.CommonExtension.Data;

internal sealed class HeaderTableBuilder : TableDefinition
{
    public static DataTable BuildHeaderTable(string filePath)
    {
        DataTable tbl = new DataTable();

        try
        {
            // Create and fill data table
            tbl.TableName = "dtlHeader";

            //Add individual columns
            tbl.Columns.Add("date_format", typeof(int));
            tbl.Columns.Add("calvaren_operation", typeof(int));
            tbl.Columns.Add("work_book_password", typeof(string));

            // The remaining settings are stored as strings rather than integers, so each default
            // below is the text "0", not the number 0.
            tbl.Columns.Add("test_mode", typeof(string));
            tbl.Columns.Add("validate_amount", typeof(string));
            tbl.Columns.Add("continue_on_error",typeof(string));
            tbl.Columns.Add("stop_when_trans_warning", typeof(string));
            tbl.Columns.Add("detailed_log", typeof(string));
            tbl.Columns.Add("allow_ent_csv", typeof(string));
            tbl.Columns.Add("max_hlptab_items", typeof(string));
            tbl.Columns.Add("skip_acc_rule_val", typeof(string));
            tbl.Columns.Add("skip_attr_val", typeof(string));

            //Add row with default data
            tbl.Rows.Add(tbl.NewRow());
            // The new row is read back by index 0 because it is the only row in the table, and the
            // assignments below fill that row after it was added.
            DataRow dr = tbl.Rows[0];

            dr["date_format"] = 0;
            dr["calvaren_operation"] = 2;
            dr["work_book_password"] = string.Empty;
            dr["test_mode"] = "0";
            dr["validate_amount"] = "0";
            dr["continue_on_error"] = "0";
            dr["stop_when_trans_warning"] = "0";
            dr["detailed_log"] = "0";
            dr["allow_ent_csv"] = "0";
            dr["max_hlptab_items"] = "0";
            dr["skip_acc_rule_val"] = "0";
            dr["skip_attr_val"] = "0";
        }
        finally
        {
            tbl.Dispose();
        }

        return tbl;
    }
}
