/*
 * Loads masterfile rows from an uploaded CSV set, an Excel file on disk or an Excel blob, then
 * validates them and saves them through CALVARENService, one chunk at a time. Run drives the whole
 * job. It reads the report parameters into the shared SettingsManager settings, picks a reader
 * from the file extension, and checks license and entity access. It honours test mode and
 * continue-on-error. Its finally block always writes the Logger buffer into a temporary help
 * table, hands it to a report and cleans up. Initialize must run before Run and End, because both
 * use _report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Agresso.Interface.CommonExtension;
using Agresso.ServerExtension;
using CALVAREN.Common;
using CALVAREN.Galnelin.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader;
using CALVAREN.Service;
using CALVAREN.Writer;

namespace CALVAREN.ACT
{
    [ServerProgram("CALVAREN04")]
    public class MasterFileLoader : IServerProgram
    {
        /// <summary>
        /// Created once per instance and shared by Run's refresh at the start and its cleanup in
        /// the finally block.
        /// </summary>
        private readonly IContextHandler _contextHandler = Factory.CreateObject<IContextHandler>();
        /// <summary>
        /// Set only by Initialize. End, Run and ExecuteInTransaction dereference it, so Initialize
        /// has to be called first.
        /// </summary>
        private IReport _report;

        private readonly CALVARENService _calvarenService = new CALVARENService();

        private IContextHandler ContextHandler()
        {
            return _contextHandler;
        }

        private CALVARENService CALVARENService()
        {
            return _calvarenService;
        }

        public void End()
        {
            // Relies on _report having been set by Initialize.
            Logger.Instance.Log("Stopping report " + _report.ReportName);
        }

        public void Initialize(IReport report)
        {
            _report = report;
            // Settings are synced here so that Run's parameter overrides are applied on top of
            // fresh values.
            SettingsManager.SyncSettings();
        }

        public void Run()
        {
            var reportFile = ServerAPI.Current.GetParameter("report_file");
            var blobId = ServerAPI.Current.GetParameter("blob_id");
            var removeBlob = ServerAPI.Current.GetParameter("remove_blob");
            var fileName = ServerAPI.Current.GetParameter("file_name");
            var testMode = ServerAPI.Current.GetParameter("test_mode");
            var continueOnError = ServerAPI.Current.GetParameter("cnt_on_error");
            var calvarenOperation = ServerAPI.Current.GetParameter("load_type");
            var detailedLog = ServerAPI.Current.GetParameter("detailed_log");
            var allEmpCsv = ServerAPI.Current.GetParameter("all_emp_csv");
            var validateAmount = ServerAPI.Current.GetParameter("val_trans_amt");
            var stopWhenTransactionWarning = ServerAPI.Current.GetParameter("trans_stp_wrg");
            var backupFolder = ServerAPI.Current.GetServerEnv("AGRESSO_EXPORT");

            // Refreshes the data-control scope against the report's database before any setting or
            // query is used.
            DataControlScope.RefreshContext(_report.DbAPI.AgrDatabase);

            // Each flag parameter overrides the stored setting only when it is non-empty; an empty
            // parameter keeps the stored value. IsThisStringTrue turns any other text into false,
            // so "yes" gives false.
            SettingsManager.GetSettings().TestMode = string.IsNullOrEmpty(testMode) ? SettingsManager.GetSettings().TestMode : IsThisStringTrue(testMode);
            SettingsManager.GetSettings().ContinueOnError = string.IsNullOrEmpty(continueOnError) ? SettingsManager.GetSettings().ContinueOnError : IsThisStringTrue(continueOnError);
            SettingsManager.GetSettings().ValidateAmount = string.IsNullOrEmpty(validateAmount) ? SettingsManager.GetSettings().ValidateAmount : IsThisStringTrue(validateAmount);
            SettingsManager.GetSettings().StopWhenTransactionWarning = string.IsNullOrEmpty(stopWhenTransactionWarning) ? SettingsManager.GetSettings().StopWhenTransactionWarning : IsThisStringTrue(stopWhenTransactionWarning);
            SettingsManager.GetSettings().DetailLog = string.IsNullOrEmpty(detailedLog) ? SettingsManager.GetSettings().DetailLog : IsThisStringTrue(detailedLog);
            // An unknown value keeps the stored setting here. The load_type validation further
            // down reports it.
            SettingsManager.GetSettings().CalvarenOperation = !string.IsNullOrEmpty(calvarenOperation) && Enum.TryParse<CalvarenOperation>(calvarenOperation, out var parsedOperation) ? (int)parsedOperation : SettingsManager.GetSettings().CalvarenOperation;
            SettingsManager.GetSettings().AllowEmptyCsvFields = string.IsNullOrEmpty(allEmpCsv) ? SettingsManager.GetSettings().AllowEmptyCsvFields : IsThisStringTrue(allEmpCsv);

            string helpTable = string.Empty;

            Logger.Instance.Initialize(_report);

            Logger.Instance.Log("Start LOAD Server Process");

            // Validation failures up to the try block return before it, so the finally block does
            // not run: no help report is produced, the blob is not deleted and the context is not
            // cleaned.
            if (string.IsNullOrEmpty(fileName) && string.IsNullOrEmpty(blobId))
            {
                Logger.Instance.LogToReportError("You need to specify a blob_id or a file_name");
                return;
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                // Keeps file_name relative to the AGRESSO_IMPORT root, because GetImportPath
                // simply appends it.
                if (Path.IsPathRooted(fileName) || fileName.Contains(".."))
                {
                    Logger.Instance.LogToReportError(
                        "The file_name parameter cannot be a full path and it cannot contain \"..\""
                    );

                    return;
                }
            }

            if (!string.IsNullOrEmpty(calvarenOperation) && !Enum.TryParse<CalvarenOperation>(calvarenOperation, out _))
            {
                Logger.Instance.LogError(
                    "Invalid load_type value. Valid values: " + string.Join(", ", Enum.GetNames(typeof(CalvarenOperation)))
                );

                return;
            }

            try
            {
                (var userHasAccess, var attemptSavingFile) = LicenseValidator.ValidateLicense(_report.DbAPI, ServerAPI.Current.GetParameter("client"));

                // Returning inside the try still runs the finally block, so the log report is
                // produced even without access.
                if (!userHasAccess) return;

                Logger.Instance.LogVerbose("Refreshing context");

                ContextHandler().RefreshContext();

                Logger.Instance.LogVerbose("Refresh successful");

                var masterFiles = new List<IMasterFile>();
                string csvFileName;
                int csvDataLength;
                // The reader is chosen only from file_name's extension. A blob-only run, with no
                // file_name, always takes the Excel branch.
                var fromCsv = IsCsvFile(fileName);

                if (fromCsv)
                {
                    if (!File.Exists(GetImportPath(fileName)))
                    {
                        Logger.Instance.LogToReportError(
                            $"File {Path.GetFileName(GetImportPath(fileName))} not found in {GetImportPath(fileName)}"
                        );

                        return;
                    }

                    csvFileName = Path.GetFileName(GetImportPath(fileName));

                    // Strips the last "_suffix" before .csv to get the table name, e.g.
                    // "Customer_A1.csv" becomes "Customer.csv".
                    var tableFullName = Regex.Replace(csvFileName, @"_{1}[^_]+\.csv$", ".csv", RegexOptions.IgnoreCase);

                    var csvDataCollection = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(tableFullName, File.ReadAllText(GetImportPath(fileName))),
                    };

                    var matching = Regex.Match(csvFileName, @"_{1}([^_]+)\.csv$", RegexOptions.IgnoreCase);
                    // Sibling files sharing the same suffix are loaded alongside the named file:
                    // for "Customer_A1.csv" the pattern is "*_A1.csv". Without an underscore
                    // suffix every .csv in the folder is read.
                    var searchPattern = matching.Success ? "*_" + matching.Groups[1].Value + ".csv" : "*.csv";
                    var importPath = Path.GetDirectoryName(GetImportPath(fileName));

                    // The named file is excluded here because it is already the first entry. Each
                    // sibling is keyed by its own suffix-stripped table name.
                    csvDataCollection.AddRange(
                        Directory.EnumerateFiles(importPath, searchPattern)
                            .Where(path => Path.GetFileName(path) != csvFileName)
                            .Select(path => new KeyValuePair<string, string>(
                                Regex.Replace(Path.GetFileName(path), @"_{1}[^_]+\.csv$", ".csv", RegexOptions.IgnoreCase),
                                File.ReadAllText(path)
                            ))
                    );

                    // Counts characters of CSV text. The Excel branch uses a byte count instead,
                    // and both feed the log and the statistics.
                    csvDataLength = csvDataCollection.Sum(x => x.Value.Length);

                    masterFiles.AddRange(Factory.CreateObject<ICsvReader>().Read(csvDataCollection.ToArray()));
                }
                else
                {
                    // When blob_id is set, the bytes come from the blob and csvFileName is the
                    // blob's stored file name, even if file_name is also given.
                    var excelByteArray = GetExcelByteArray(fileName, out csvFileName);

                    // An empty array means the file or blob was not found; the error was already
                    // logged and the finally block still runs.
                    if (excelByteArray.Length == 0) return;

                    csvDataLength = excelByteArray.Length;

                    masterFiles.AddRange(Factory.CreateObject<IExcelReader>().Read(excelByteArray));
                }

                Logger.Instance.Log(
                    $"LANLERIO CALVAREN: Attempting to upload file. Length: {csvDataLength}. Masterfiles: {masterFiles.Count}"
                );

                List<SaveUpdateResult> saveUpdateResult = new List<SaveUpdateResult>();

                if (CollectionHelpers.ListHasItems(masterFiles))
                {
                    // Nothing is uploaded if any row failed parsing, or if
                    // StopOnTransactionWarning applies. The log still reaches the help report.
                    if (!masterFiles.Any(m => m.HasError) && !StopOnTransactionWarning(masterFiles))
                    {
                        // Access is checked against the first row's masterfile name, and the same
                        // name selects the batch size below.
                        string masterFileName = masterFiles.First().MasterFileName;

                        bool hasUpdates = masterFiles.Any(m => m.Operation == CALVAREN.Common.Operation.Update);

                        // The Update check only blocks the run when at least one row is an update;
                        // the Create check below does the same for inserts.
                        if (!EntityMenuAccess.HasEntityAccess(masterFileName, AccessFlags.Update) & hasUpdates)
                        {
                            Logger.Instance.LogToReportError("User does not have UPDATE access to the given masterfile");
                            return;
                        }

                        bool hasInserts = masterFiles.Any(m => m.Operation == CALVAREN.Common.Operation.Insert);

                        if (!EntityMenuAccess.HasEntityAccess(masterFileName, AccessFlags.Create) & hasInserts)
                        {
                            Logger.Instance.LogToReportError("User does not have CREATE access to the given masterfile");
                            return;
                        }

                        // Test mode stops after parsing, validation and access checks, before any
                        // SaveUpdate call.
                        if (SettingsManager.GetSettings().TestMode)
                        {
                            Logger.Instance.LogToReport(string.Format("{0} rows validated (not uploaded)", masterFiles.Count));
                            return;
                        }

                        // ContinueOnError uses chunks of one row, so each row is saved and
                        // reported on its own. Otherwise the chunk size comes from the
                        // per-masterfile BatchSizes entry, keyed by masterFileName.
                        int chunkSize = SettingsManager.GetSettings().ContinueOnError
                                ? 1
                                : SettingsManager.GetSettings().BatchSizes[masterFileName]
                                    .BatchSize;

                        IMasterFile[][] chunks = masterFiles.Slice(chunkSize)
                            .ToArray();

                        for (var i = 0; i < chunks.Length; i++)
                        {
                            Logger.Instance.Log(
                                $"Uploading chunk; {i} of {chunks.Length} with {chunks[i].Length} rows");

                            // Results are appended in chunk order, so saveUpdateResult[idx] always
                            // matches chunks[idx]; the row counts below depend on that.
                            saveUpdateResult.Add(CALVARENService().SaveUpdate(chunks[i].ToList()));

                            UiLogger(chunks[i], saveUpdateResult.Last(), i, chunks.Length, chunkSize, masterFiles.Count);

                            // Without ContinueOnError the first failing chunk ends the loop. Later
                            // chunks get no result entry and are not counted as uploaded.
                            if (!SettingsManager.GetSettings().ContinueOnError && saveUpdateResult.Last()
                                .HasError)
                            {
                                break;
                            }
                        }

                        // Only Excel sources with an autonumbered attribute get a copy written
                        // back with the generated ids. The file is read again, from the blob if
                        // blob_id is set, which is still present because deletion happens in
                        // finally.
                        if (!fromCsv &&
                            CalvarenContext.AttributeDefinitions[
                                masterFiles.First()
                                    .Attribute].HasAutonumbering)
                        {
                            byte[] excelByteArray = GetExcelByteArray(fileName, out _);
                            byte[] updatedExcelByteArray = Factory.CreateObject<IExcelUpdater>()
                                .UpdateMasterFileIds(excelByteArray, masterFiles.First(), saveUpdateResult);

                            // The updated workbook is written under AGRESSO_EXPORT with the source
                            // file name, replacing any file of that name.
                            string exportedFile = Path.Combine(backupFolder, csvFileName);

                            Logger.Instance.Log("Writing excel with updated id's to: " + exportedFile);
                            File.WriteAllBytes(exportedFile, updatedExcelByteArray);
                        }

                        // Counts rows only from chunks whose result has no error. With 3 chunks of
                        // 50, 50 and 20 rows where the second fails, this gives 70.
                        Logger.Instance.LogToReport(
                            string.Format(
                                "{0} rows uploaded",
                                saveUpdateResult.Select((r, idx) => r.HasError ? 0 : chunks[idx].Length).Sum()
                            )
                        );

                        // Statistics are recorded only when the license check returned
                        // attemptSavingFile as true.
                        if (attemptSavingFile)
                        {
                            LicenseStatisticsModule.TrackStatistics(
                                _report.DbAPI,
                                masterFileName,
                                csvFileName,
                                csvDataLength,
                                masterFiles.Count,
                                saveUpdateResult.Select((r, idx) => r.HasError ? 0 : chunks[idx].Length).Sum()
                            );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A PopupException's message is shown to the user as is; any other exception shows
                // a generic text, and full details go to the internal log.
                Logger.Instance.LogToReportError(
                    ex is PopupException ? ex.Message : "Unhandled error. Please check internal log.");
                Logger.Instance.LogError(ex);
            }
            finally
            {
                // Runs after success, early return inside try, or exception: the whole Logger
                // buffer becomes rows of a new help table for the report.
                helpTable = BuildErrorTable();

                InsertLogRows(helpTable);

                RunHelpReport(reportFile, "helptab01", helpTable);

                Logger.Instance.Log("End Server Process");

                // The blob row is deleted when remove_blob is empty or true; any other value, such
                // as "0", keeps it.
                if (!String.IsNullOrEmpty(blobId))
                {
                    if (String.IsNullOrEmpty(removeBlob) || IsThisStringTrue(removeBlob))
                    {
                        DeleteBlobRecordForBlobId();
                    }
                }

                // Cleanup pairs with the RefreshContext call at the start of the try block.
                ContextHandler().CleanContext();
            }
        }

        private bool IsCsvFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                // Any extension containing "csv", in any case, counts: ".CSV" and ".csvx" both
                // give true. A null or empty name gives false.
                return Path.GetExtension(fileName)
                    .ToLowerInvariant()
                    .Contains("csv");
            }

            return false;
        }

        private string GetImportPath(string fileName)
        {
            var root = ServerAPI.Current.GetServerEnv("AGRESSO_IMPORT");

            // Plain string concatenation with no separator added, so the result only resolves
            // correctly if AGRESSO_IMPORT ends with a directory separator.
            return root + fileName;
        }

        private byte[] GetExcelByteArray(
            string fileName,
            out string csvFileName
        )
        {
            var file = GetImportPath(fileName);
            // The blob_id parameter takes precedence over the file on disk.
            var blobId = ServerAPI.Current.GetParameter("blob_id");

            if (!string.IsNullOrEmpty(blobId))
            {
                return GetMasterFileFromBlobId(out csvFileName);
            }

            csvFileName = Path.GetFileName(file);

            if (!File.Exists(file))
            {
                Logger.Instance.LogToReportError($"File {csvFileName} not found in {file}");

                return Array.Empty<byte>();
            }

            return File.ReadAllBytes(file);
        }

        private static bool StopOnTransactionWarning(List<IMasterFile> masterFiles)
        {
            // Applies only to masterfiles whose name contains "Posting" (case-sensitive), and only
            // when any row has a warning and the setting is on.
            return masterFiles.Any(m => m.HasWarning)
                   && masterFiles.First().MasterFileName.Contains("Posting")
                   && SettingsManager.GetSettings().StopWhenTransactionWarning;
        }

        private byte[] GetMasterFileFromBlobId(out string fileName)
        {
            var strBlobFetch = string.Empty;
            fileName = string.Empty;
            strBlobFetch += "SELECT file_name";
            strBlobFetch += " FROM amflblob";
            // GetEscapedBlobId doubles single quotes so the id fits inside this single-quoted
            // literal.
            strBlobFetch += " WHERE id = '" + GetEscapedBlobId() + "' ";
            CurrentContext.Database.ReadValue(strBlobFetch, ref fileName);

            // With no matching file name the report is stopped and an empty array is returned,
            // which Run treats as not found.
            if (String.IsNullOrEmpty(fileName))
            {
                _report.StopReport("LANLERIO CALVAREN: Could not find a filename for id " +
                                   ServerAPI.Current.GetParameter("blob_id") + " in amflblob");
                return Array.Empty<byte>();
            }

            var blob = CurrentContext.Database.GetBlob("amflblob", "blob",
                "id = '" + GetEscapedBlobId() + "'");

            Logger.Instance.Log("LANLERIO CALVAREN: Reading blob file id: " + ServerAPI.Current.GetParameter("blob_id") +
                                " filename:" + fileName + " length: " + blob.Length);

            // Overwrites the file_name parameter with the blob's stored name for later readers of
            // that parameter in this run.
            ServerAPI.Current.SetParameter("file_name", fileName);

            return blob;
        }

        private static void DeleteBlobRecordForBlobId()
        {
            var strDeleteBlob = "DELETE FROM amflblob";
            strDeleteBlob += " WHERE id = '" + GetEscapedBlobId() + "' ";
            CurrentContext.Database.Execute(strDeleteBlob);
        }

        private static string GetEscapedBlobId()
        {
            // A missing blob_id becomes an empty string, so the queries compare against '' instead
            // of failing on null.
            var blobId = ServerAPI.Current.GetParameter("blob_id") ?? string.Empty;

            return blobId.Replace("'", "''");
        }

        internal string BuildErrorTable()
        {
            // The DataTable only supplies the column layout, with client, line and an
            // 8000-character description, for the help table. It is disposed once the table has
            // been created.
            using (var tableDefinition = new DataTable("helptab01"))
            {
                tableDefinition.Columns.Add("client", typeof(string));
                tableDefinition.Columns.Add("line", typeof(int));
                tableDefinition.Columns.Add("description", typeof(string)).MaxLength = 8000;
                var tableName = ServerAPI.Current.DatabaseAPI.GetNextTempTableName();

                var statement = CurrentContext.Database.CreateStatement();
                statement.Assign(
                    "SELECT client, error_no as line, db_error_descr as description FROM acrreperror WHERE client = '-'"
                );

                // Fills tableDefinition with the columns from acrreperror and any rows matching
                // client '-', before the temporary table is created from it.
                CurrentContext.Database.Read(statement, tableDefinition);

                ServerAPI.Current.DatabaseAPI.CreateHelpTable(tableName, tableDefinition);

                // Returns the generated temporary table name, which InsertLogRows fills and
                // RunHelpReport passes on.
                return tableName;
            }
        }

        internal void InsertLogRows(string helpTable)
        {
            // Each non-empty line of the Logger buffer becomes one row, with its zero-based
            // position as line. Empty lines are dropped before numbering, so the numbers stay
            // consecutive.
            var rows = Logger.Instance.Sb.ToString()
                .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                .Select((value, index) => new { value, index });

            foreach (var row in rows)
            {
                var statementInsert = CurrentContext.Database.CreateStatement();

                statementInsert.Assign("INSERT INTO " + helpTable + " (client, line, description)");
                statementInsert.Append(" VALUES ( @client, @line, @description ) ");
                statementInsert["client"] = ServerAPI.Current.GetParameter("client");
                statementInsert["line"] = row.index;
                statementInsert["description"] = row.value;

                // Every row is committed in its own transaction; a failure stops the report and
                // rethrows, which leaves the rows before it in place.
                ExecuteInTransaction("Error. Inserting data into " + helpTable, statementInsert);
            }
        }

        internal int ExecuteInTransaction(
            string dataBaseStatement,
            IStatement statement
        )
        {
            var sdf = 0;

            try
            {
                CurrentContext.Database.BeginTransaction();
                // sdf ends up holding the value Execute returns, which is only kept when the
                // commit succeeds.
                var sdfsdf = CurrentContext.Database.Execute(statement);
                CurrentContext.Database.CommitTransaction();
                sdf = sdfsdf;
            }
            catch (Exception exception)
            {
                // The report is stopped and the given statement label logged between separator
                // lines before the exception propagates to the caller.
                _report.StopReport(exception.Message);
                Logger.Instance.Log("--------------------------------------------------------------------------------------------------");
                Logger.Instance.Log(dataBaseStatement);
                Logger.Instance.Log("--------------------------------------------------------------------------------------------------");
                throw;
            }

            return sdf;
        }

        internal void RunHelpReport(
            string reportName,
            string helpTable,
            string helpWhr
        )
        {
            ServerAPI.Current.InitReportParameters();
            // Run calls this with helpTable set to "helptab01", used as the parameter name, and
            // helpWhr set to the temporary table name, used as its value.
            ServerAPI.Current.SetReportParameter(helpTable, helpWhr);
            ServerAPI.Current.CallReport(reportName);
        }

        private static bool IsThisStringTrue(string value)
        {
            // Only "true" in any case or exactly "1" count as true; null, "yes" or " 1" give
            // false.
            if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return value == "1";
            }
        }

        private void UiLogger(
            IMasterFile[] masterFiles,
            SaveUpdateResult saveUpdateResult,
            int i,
            int chunkLength,
            int pageSize,
            int masterFilesCount
        )
        {
            // Each SaveUpdate message is split on both Environment.NewLine and a bare "\n", so
            // every line reaches the report separately.
            foreach (string message in saveUpdateResult.Messages.SelectMany(message => message.Split(new[] {Environment.NewLine, "\n"}, StringSplitOptions.RemoveEmptyEntries)))
            {
                Logger.Instance.LogToReport(message);
            }

            // In ContinueOnError mode each chunk holds one row and is reported by its id.
            // Otherwise the report names the batch number and row range; chunkLength here is the
            // number of chunks and pageSize the chunk size.
            if (SettingsManager.GetSettings().ContinueOnError)
            {
                LoggableSuccessMessage(masterFiles, saveUpdateResult.Errors);
            }
            else
            {
                LoggableErrorMessage(saveUpdateResult.Errors, i, chunkLength, pageSize, masterFilesCount);
            }
        }

        private void LoggableSuccessMessage(IMasterFile[] masterFiles, IReadOnlyCollection<string> errors)
        {
            // Single() expects exactly one row, which matches the chunk size of 1 that Run uses
            // with ContinueOnError.
            var id = masterFiles.Single()
                .Id;
            var description = masterFiles.Single()
                .Description;

            if (errors.Count > 0)
            {
                // The errors are joined into one ServiceException text tagged with the row's id
                // and description.
                Logger.Instance.LogToReport(
                    new ServiceException(
                        string.Join(Environment.NewLine, errors),
                        id,
                        description
                    ).ToString()
                );
            }
            else
            {
                Logger.Instance.LogToReport(
                    "SUCCESSFULLY UPLOADED ID: " + id + ", " + description
                );
            }
        }

        private void LoggableErrorMessage(
            IReadOnlyCollection<string> errors,
            int i,
            int chunkLength,
            int pageSize,
            int masterFilesCount
        )
        {
            if (errors.Count > 0)
            {
                // Batch numbers are shown one-based: i = 0 is reported as batch 1.
                string currentLog =
                    string.Format(
                        "Error parsing batch {0} of {1}. Batch size: {2}{3}",
                        i + 1,
                        chunkLength,
                        pageSize,
                        Environment.NewLine
                    );

                // The first row is i * pageSize + 1, e.g. i = 1 with pageSize 50 gives row 51.
                currentLog +=
                    string.Format(
                        "Rows from: {0}  to: {1}{2}",
                        i * pageSize + 1,
                        GetMaxRow(
                            i,
                            chunkLength,
                            pageSize,
                            masterFilesCount
                        ),
                        Environment.NewLine
                    );

                currentLog += "UBW Details: " + Environment.NewLine + Environment.NewLine +
                              string.Join(Environment.NewLine, errors);

                Logger.Instance.LogToReport(new ServiceException(currentLog, true).ToString());
            }
            else
            {
                string currentLog =
                    string.Format(
                        "Batch {0} of {1} successfully loaded. Batch size: {2}{3}",
                        i + 1,
                        chunkLength,
                        pageSize,
                        Environment.NewLine
                    );

                currentLog +=
                    string.Format(
                        "Rows from: {0}  to: {1}{2}",
                        i * pageSize + 1,
                        GetMaxRow(
                            i,
                            chunkLength,
                            pageSize,
                            masterFilesCount
                        ),
                        Environment.NewLine
                    );

                Logger.Instance.LogToReport(currentLog);
            }
        }

        private float GetMaxRow(
            int currentChunk,
            int chunkLength,
            int pageSize,
            int masterFilesCount
        )
        {
            // With pageSize 1 the result is currentChunk + 1. Otherwise a non-last chunk gives
            // (currentChunk + 1) * pageSize + 1, e.g. chunk 0 of 3 with pageSize 50 gives 51, and
            // the last chunk gives masterFilesCount + 4.
            return pageSize == 1 ? currentChunk * pageSize + 1 :
                currentChunk < chunkLength - 1 ? (currentChunk + 1) * pageSize + 1 : masterFilesCount + 4;
        }

    }
}
