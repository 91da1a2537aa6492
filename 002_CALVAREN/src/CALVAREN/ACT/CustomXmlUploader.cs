/*
 * Deletes or replaces one row in amfltemplate, keyed by the uploaded file's name without its
 * extension. In upload mode the row's xml column is filled with the text of a file in the
 * AGRESSO_IMPORT server directory. Initialize must run first, because it stores the report that
 * Run and End use. Run reads the file_name and delete parameters, sets up the logger, checks the
 * license and the file, and then changes the table. Whatever happens, Run ends by calling the help
 * table report.
 */
using Agresso.Interface.CommonExtension;
using Agresso.ServerExtension;
using CALVAREN.Common.Log;
using System;
using System.IO;

namespace CALVAREN.ACT
{
    [ServerProgram("CALVAREN06")]
    public class CustomXmlUploader : IServerProgram
    {
        /// <summary>
        /// Set by Initialize; Run and End dereference it, so they must not be called before
        /// Initialize.
        /// </summary>
        private IReport _report;
        private string _fileName;
        private bool _delete;

        public void End()
        {
            Logger.Instance.Log("Stopping report " + _report.ReportName);
        }

        public void Initialize(IReport report)
        {
            this._report = report;
        }

        public void Run()
        {
            IStatement statement;

            _fileName = ServerAPI.Current.Parameters["file_name"];
            // Delete mode is on only when the parameter is exactly "1"; any other value, or a
            // missing one, means upload.
            _delete = ServerAPI.Current.Parameters["delete"] == "1";

            // The logger is bound to this report here, before any of Run's logging.
            Logger.Instance.Initialize(_report);
            Logger.Instance.Log("Start XML UPLOAD Server Process");

            try
            {
                var versionValidationResult = LicenseValidator.ValidateLicense(this._report.DbAPI, this._report.Client);

                // When the license check fails, Run returns early, but the finally block still
                // calls the help table report.
                if (!versionValidationResult.Item1)
                {
                    return;
                }

                if (!this.ValidateFile())
                {
                    return;
                }

                // Delete mode only removes the row, which is why ValidateFile skips the
                // file-existence check for it.
                if (_delete)
                {
                    statement = CurrentContext.Database.CreateStatement();
                    statement.Assign("DELETE FROM amfltemplate WHERE name = @name");
                    statement["name"] = this.GetName();
                    CurrentContext.Database.Execute(statement);
                    Logger.Instance.LogToReport("Deleted '" + this.GetName() + "' customization");
                }
                else
                {
                    // Upload deletes before inserting, so repeated uploads of the same name leave
                    // a single row rather than duplicates.
                    statement = CurrentContext.Database.CreateStatement();
                    statement.Assign("DELETE FROM amfltemplate WHERE name = @name");
                    statement["name"] = this.GetName();
                    CurrentContext.Database.Execute(statement);

                    statement = CurrentContext.Database.CreateStatement();
                    statement.Assign("INSERT INTO amfltemplate (name, xml) VALUES (@name, @xml)");
                    statement["name"] = this.GetName();
                    // The whole file is read as text and stored as the xml value.
                    statement["xml"] = File.ReadAllText(this.GetPath());
                    CurrentContext.Database.Execute(statement);

                    Logger.Instance.LogToReport("Uploaded '" + this.GetName() + "' customization");
                }

                Logger.Instance.LogToReport("-------------------------------------");
                Logger.Instance.LogToReport(string.Empty);
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(e);
            }
            finally
            {
                // This runs after success, a caught exception or an early return alike.
                HelpTableReport.CreateAndCallReport(this._report, "CALVAREN06");
            }
        }

        private bool ValidateFile()
        {
            // Only null is rejected here; an empty name passes both checks, and GetPath then
            // yields the import directory itself.
            if (_fileName == null)
            {
                Logger.Instance.LogToReportError("You must define the filename to upload or delete");

                return false;
            }

            // Rooted paths and any ".." are rejected, so the name resolves under the import
            // directory.
            if (!string.IsNullOrEmpty(_fileName) && (Path.IsPathRooted(_fileName) || _fileName.Contains("..")))
            {
                Logger.Instance.LogToReportError("The file_name parameter cannot be a full path and it cannot contain \"..\"");

                return false;
            }

            if (!_delete && !File.Exists(this.GetPath()))
            {
                Logger.Instance.LogToReportError("The file does not exists in: " + this.GetPath());

                return false;
            }

            return true;
        }

        private string GetName()
        {
            // For example, file_name "forms/Invoice.xml" gives the name "Invoice".
            return Path.GetFileNameWithoutExtension(this.GetPath());
        }

        private string GetPath()
        {
            // The name is appended with no separator added, so the result depends on the
            // environment value's own trailing separator.
            return ServerAPI.Current.GetServerEnv("AGRESSO_IMPORT") + _fileName;
        }
    }
}
