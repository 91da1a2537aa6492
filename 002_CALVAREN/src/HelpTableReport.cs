/*
 * Copies the shared logger's text buffer into a new temporary help table, one row per line, and
 * then runs a named report with that table's name passed as the "helptab01" parameter.
 * CreateAndCallReport fixes the order: the table is created first, then the lines are inserted,
 * then report parameters are initialised and set before the report is called. Each insert goes
 * through ExecuteStatement, which commits it in its own transaction and, on failure, stops the
 * report, logs the message and rethrows.
 */
using System;
using System.Linq;

using Agresso.Interface.CommonExtension;
using Agresso.Interface.Fundamentals;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.ServerExtension;

internal sealed class HelpTableReport {

    internal static void CreateAndCallReport(Agresso.ServerExtension.IReport report, string reportName) {
        var helpTableName = CreateHelpTable();

        InsertLogLines(report, helpTableName);

        // Set the report parameters.
        Agresso.ServerExtension.ServerAPI.Current.InitReportParameters();
        Agresso.ServerExtension.ServerAPI.Current.SetReportParameter("helptab01", helpTableName);

        Agresso.ServerExtension.ServerAPI.Current.CallReport(reportName);
    }

    private static void InsertLogLines(Agresso.ServerExtension.IReport report, string tableName) {

        // Splitting with StringSplitOptions.None keeps empty entries, and the zero-based index
        // becomes the line column; for example "a" + NewLine + "b" + NewLine gives rows 0 "a", 1
        // "b" and 2 "".
        var logLines = CALVAREN.Common.Log.Logger.Instance.Sb.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select((value, index) => {
            return new { value = value, index = index };
        });

        foreach (var line in logLines) {

            // Insert data 
            Agresso.Interface.CommonExtension.IStatement statement = Agresso.Interface.CommonExtension.CurrentContext.Database.CreateStatement();
            // The table name is concatenated into the SQL text, while client, line and description
            // are bound as parameters.
            statement.Assign("INSERT INTO " + tableName + " (client, line, description)");
            statement.Append(" VALUES ( @client, @line, @description ) ");
            statement["client"] = Agresso.ServerExtension.ServerAPI.Current.GetParameter("client");
            statement["line"] = line.index;
            statement["description"] = line.value;
            // The row count is not used; a failed insert rethrows out of the loop, so later lines
            // are not written.
            var res = ExecuteStatement(report, $"Error. Inserting data into " + tableName, statement);
        }

    }

    private static string CreateHelpTable() {
        using (System.Data.DataTable table = new System.Data.DataTable("helptab01")) {
            // Create the data table structure.
            table.Columns.Add("client", typeof(string));
            table.Columns.Add("line", typeof(System.Int32));
            // The DataTable columns set the structure and length limits that CreateHelpTable uses
            // for the temp table.
            table.Columns.Add("description", typeof(System.String)).MaxLength = 8000;

            // Get the next temp table name
            string tempTableName = Agresso.ServerExtension.ServerAPI.Current.DatabaseAPI.GetNextTempTableName();

            // Add reports errors.
            Agresso.Interface.CommonExtension.IStatement statement = Agresso.Interface.CommonExtension.CurrentContext.Database.CreateStatement();

            // The aliases map the acrreperror columns onto the DataTable's line and description
            // columns.
            statement.Assign("SELECT client, error_no as line, db_error_descr as description FROM acrreperror WHERE client = '-'");

            Agresso.Interface.CommonExtension.CurrentContext.Database.Read(statement, table);

            // Create result
            Agresso.ServerExtension.ServerAPI.Current.DatabaseAPI.CreateHelpTable(tempTableName, table);

            return tempTableName;
        }
    }

    private static int ExecuteStatement(Agresso.ServerExtension.IReport report, string errorMessage, Agresso.Interface.CommonExtension.IStatement statement) {
        try {

            // Each statement is committed separately, so rows inserted before a later failure stay
            // committed.
            Agresso.Interface.CommonExtension.CurrentContext.Database.BeginTransaction();
            int rowCount = Agresso.Interface.CommonExtension.CurrentContext.Database.Execute(statement);

            Agresso.Interface.CommonExtension.CurrentContext.Database.CommitTransaction();

            return rowCount;

        } catch (Exception ex) {
            // The report is stopped before the failure is logged and the exception is passed on to
            // the caller.
            report.StopReport(ex.Message);

            CALVAREN.Common.Log.Logger.Instance.Log("--------------------------------------------------------------------------------------------------");
            CALVAREN.Common.Log.Logger.Instance.Log(errorMessage);
            CALVAREN.Common.Log.Logger.Instance.Log("--------------------------------------------------------------------------------------------------");
            throw;
        }
    }

}
