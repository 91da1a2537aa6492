/*
 * Copies the in-memory log buffer into a new temporary help table and runs a named report against
 * it. WriteLogAndRunReport creates the table and fills it, and only then calls the report, passing
 * the table name as the helptab01 parameter. If any insert fails, the exception propagates and the
 * report is never called.
 */
using Agresso.ServerExtension;
using CALVAREN.Common.Log;
using System.Data;
using System.Linq;

namespace CALVAREN.Common
{
    class ReportHandler
    {
        internal static void WriteLogAndRunReport(IReport context, string reportName)
        {
            string tempTableName = GetLogBaseTable();

            WriteLogOnHelpTable(context, tempTableName);

            ServerAPI.Current.InitReportParameters();
            ServerAPI.Current.SetReportParameter("helptab01", tempTableName);
            ServerAPI.Current.CallReport(reportName);
        }

        private static void WriteLogOnHelpTable(IReport context, string helpTableName)
        {
            // Splitting with StringSplitOptions.None keeps empty lines. Example: "a" + NewLine +
            // "b" + NewLine gives three rows numbered 0, 1 and 2, the last one blank. Lines logged
            // after this split are not written.
            string[] logLines = Logger.Instance.Sb.ToString().Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);

            foreach ((string value, int index) line in logLines.Select((value, index) => (value, index)))
            {
                Agresso.Interface.CommonExtension.IStatement statement = Agresso.Interface.CommonExtension.CurrentContext.Database.CreateStatement();
                statement.Assign("INSERT INTO " + helpTableName + " (client, line, description)");
                statement.Append(" VALUES ( @client, @line, @description ) ");
                statement["client"] = ServerAPI.Current.GetParameter("client");
                statement["line"] = line.index;
                statement["description"] = line.value;
                // Each line is inserted and committed on its own, so a failure leaves the earlier
                // lines in the table and skips the rest.
                _ = WriteDatabaseUpdate(context, "Error. Inserting data into " + helpTableName, statement);
            }
        }

        /// <summary>
        /// Builds the client, line and description schema (description up to 8000 characters),
        /// fills it from the error table rows for client '-', and has the server create a help
        /// table of that shape under the next temporary table name.
        /// </summary>
        private static string GetLogBaseTable()
        {
            using DataTable tableData = new DataTable("helptab01");
            tableData.Columns.Add("client");
            tableData.Columns.Add("line", typeof(int));
            tableData.Columns.Add("description").MaxLength = 8000;

            string helpTableName = ServerAPI.Current.DatabaseAPI.GetNextTempTableName();

            Agresso.Interface.CommonExtension.IStatement select = Agresso.Interface.CommonExtension.CurrentContext.Database.CreateStatement();
            select.Assign("SELECT client, error_no as line, db_error_descr as description FROM acrreperror WHERE client = '-'");

            Agresso.Interface.CommonExtension.CurrentContext.Database.Read(select, tableData);

            ServerAPI.Current.DatabaseAPI.CreateHelpTable(helpTableName, tableData);

            return helpTableName;
        }

        /// <summary>
        /// On failure it stops the report with the exception message, logs the caller's message
        /// between separator lines, and rethrows the exception.
        /// </summary>
        private static int WriteDatabaseUpdate(IReport context, string message, Agresso.Interface.CommonExtension.IStatement statement)
        {
            try
            {
                Agresso.Interface.CommonExtension.CurrentContext.Database.BeginTransaction();
                int rows = Agresso.Interface.CommonExtension.CurrentContext.Database.Execute(statement);
                Agresso.Interface.CommonExtension.CurrentContext.Database.CommitTransaction();

                return rows;
            }
            catch (System.Exception ex)
            {
                context.StopReport(ex.Message);
                Logger.Instance.Log("--------------------------------------------------------------------------------------------------");
                Logger.Instance.Log(message);
                Logger.Instance.Log("--------------------------------------------------------------------------------------------------");
                throw;
            }
        }

    }
}
