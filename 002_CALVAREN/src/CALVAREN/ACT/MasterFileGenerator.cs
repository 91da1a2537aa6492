/*
 * Builds an Excel masterfile from a JSON request stored in amflgenerate and saves it as an output
 * file of report CALVAREN05. Run loads the request by generate_id and deserializes it, allowing
 * only certain types. It then checks the license and read access, retrieves data when filters are
 * given, and writes the workbook to a byte array. Run's finally block deletes the request row and
 * cleans the context. End then stores the bytes in acrprintblob and acrrepfile within one
 * transaction. _byteFile and _fileName carry the result from Run to End.
 */
using CALVAREN.Common;
using CALVAREN.Galnelin.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Log;
using CALVAREN.DataRetriever;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Writer;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.Interface.CommonExtension;
using Agresso.ServerExtension;
using Agresso.Types;

namespace CALVAREN.ACT
{
    /// <summary>
    /// Entry point for the masterfile generator process
    /// </summary>
    [ServerProgram("CALVAREN05")]
    public class MasterFileGenerator : ServerProgramBase
    {
        #region Fields

        private IReport _report;
        private string _fileName;
        /// <summary>
        /// Filled only when Run gets as far as serializing the workbook; End stores the file only
        /// if this holds at least one byte.
        /// </summary>
        private byte[] _byteFile;
        /// <summary>
        /// The writer, retriever, definition and context handler are each created once per instance
        /// through the Factory.
        /// </summary>
        private readonly IExcelWriter _writer = Factory.CreateObject<IExcelWriter>();
        private readonly IDataRetriever _dataRetriever = Factory.CreateObject<IDataRetriever>();
        private readonly IDefinition _definition = Factory.CreateObject<IDefinition>();
        private readonly IContextHandler _contextHandler = Factory.CreateObject<IContextHandler>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterFileGenerator"/> class.
        /// </summary>
        public MasterFileGenerator()
        {
        }

        #endregion Constructors

        #region Methods

        #region Private methods

        private IMasterFile RetrieveMasterfile(IUiMasterFile uiMasterFile)
        {
            // Dynamic-attribute masterfiles need the request's attribute to look up their
            // definition; all others are looked up with null.
            if (CommonHelper.IsDynamicAttributeMasterFile(uiMasterFile.MasterFileName))
            {
                return _definition.GetMasterFileDefinition(uiMasterFile.MasterFileName, uiMasterFile.Attribute);
            }

            return _definition.GetMasterFileDefinition(uiMasterFile.MasterFileName, null);
        }

        /// <summary>
        /// Limits which types the "$type" names in the request JSON can bind to, since
        /// TypeNameHandling.All lets the JSON name its own types.
        /// </summary>
        private sealed class GenerateTypeBinder : ISerializationBinder
        {
            private readonly DefaultSerializationBinder _inner = new DefaultSerializationBinder();

            public Type BindToType(string assemblyName, string typeName)
            {
                // The type is resolved by the default binder first, then rejected with a
                // JsonSerializationException if it is not allowed.
                var type = _inner.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                {
                    throw new JsonSerializationException($"Type '{typeName}' is not allowed.");
                }

                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                _inner.BindToName(serializedType, out assemblyName, out typeName);
            }

            /// <summary>
            /// Arrays are judged by their element type. Generics need a Nullable,
            /// System.Collections.Generic or CALVAREN definition plus allowed arguments. For
            /// example, List&lt;int&gt; passes, but Dictionary&lt;string, object&gt; fails because
            /// object is neither primitive nor in a CALVAREN namespace.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.IsGenericType)
                {
                    var def = type.GetGenericTypeDefinition();
                    var ns = def.Namespace ?? string.Empty;
                    return (def == typeof(Nullable<>) || ns == "System.Collections.Generic" || ns.StartsWith("CALVAREN", StringComparison.Ordinal))
                        && type.GetGenericArguments().All(IsAllowed);
                }

                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(Guid)
                    || (type.Namespace != null && type.Namespace.StartsWith("CALVAREN", StringComparison.Ordinal));
            }
        }

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Stores the generated file and finishes the Master file generator
        /// </summary>
        public override void End()
        {
            _report.API.WriteLog("Stopping report {0}", _report.ReportName);

            try
            {
                // _byteFile stays null when Run returned early or failed before serialization, so
                // nothing is stored then.
                if (_byteFile != null && _byteFile.Length > 0)
                {
                    Logger.Instance.LogVerbose("Storing file as lob");
                    this.StoreFile(_byteFile);
                }
            }
            catch (Exception ex)
            {
                // Storage errors are logged, and End still goes on to finish the logger and call
                // base.End.
                Logger.Instance.LogError(ex);
            }

            Logger.Instance.Finish();
            base.End();
        }

        /// <summary>
        /// Initializes the Master file generator
        /// </summary>
        /// <param name="report">The report</param>
        public override void Initialize(IReport report)
        {
            base.Initialize(report);
            _report = report;
            // Settings are synced here so that Run can read the workbook password from
            // GetSettings.
            SettingsManager.SyncSettings();
        }

        /// <summary>
        /// Entry point of the Master file generator
        /// </summary>
        public override void Run()
        {
            (bool isValid, bool isUpgrade) versionValidationResult = default;
            List<IMasterFile> masterFileValues;

            var id = ServerAPI.Current.GetParameter("generate_id");

            Logger.Instance.Initialize(_report);
            Logger.Instance.Log("Start GENERATE Server Process");

            // Single quotes in the id are doubled before it is placed in the filter, so O'Neil
            // becomes O''Neil.
            var generateData = CurrentContext.Database.GetBlob("amflgenerate", "blob", "id = '" + id?.Replace("'", "''") + "'");

            var data = System.Text.Encoding.UTF8.GetString(generateData);
            // Reference loops are ignored, and every embedded type name goes through
            // GenerateTypeBinder.
            var request = JsonConvert.DeserializeObject<GenerateStructure>(data, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = new GenerateTypeBinder()
            });

            // Only the steps from here on are covered by the catch block and the cleanup in
            // finally.
            try
            {
                versionValidationResult = LicenseValidator.ValidateLicense(this._report.DbAPI, ServerAPI.Current.GetParameter("client"));

                if (!versionValidationResult.isValid)
                {
                    // An early return still runs the finally cleanup, but it skips base.Run at the
                    // end of the method.
                    return;
                }

                if (!EntityMenuAccess.HasEntityAccess(request.MasterFile.MasterFileName, AccessFlags.Read))
                {
                    Logger.Instance.LogToReportError("User does not have READ access to the given masterfile");
                    return;
                }

                Logger.Instance.LogVerbose("Refreshing context");
                // This refresh is paired with CleanContext in the finally block.
                this._contextHandler.RefreshContext();
                Logger.Instance.LogVerbose("Refresh successful");

                var currentDatabase = this._report.DbAPI.AgrDatabase;

                // Data access is scoped to the database of the running report.
                DataControlScope.SetActiveRealm(currentDatabase);

                masterFileValues = new List<IMasterFile>();

                // Without filters nothing is retrieved, and the writer receives an empty array of
                // values.
                if (CollectionHelpers.ArrayHasItems(request.Filters))
                {
                    Logger.Instance.Log($"Retrieving data using {request.Filters.Length} filters");
                    masterFileValues.AddRange(this._dataRetriever.RetrieveData(request.MasterFile, request.Filters, null));
                    Logger.Instance.Log($"{masterFileValues.Count} masterfiles retrieved");
                }

                Logger.Instance.Log("Generating file");
                using (var excelPackage = this._writer.Write(request.MasterFile, RetrieveMasterfile(request.MasterFile), masterFileValues.ToArray(), request.AcceptedValues, request.ProtectedWorkbook, SettingsManager.GetSettings().WorkBookPassword))
                {
                    Logger.Instance.LogVerbose("Serializing file to stream");
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        excelPackage.SaveAs(memoryStream);
                        this._byteFile = ValueUtil.ConvertStreamToByteArray(memoryStream);
                        // The file name is a timestamp to the second followed by the display name,
                        // in the form yyyyMMddHHmmss_<DisplayName>.xlsx.
                        this._fileName = string.Format("{0:yyyyMMddHHmmss}_{1}.xlsx", DateTime.Now, request.MasterFile.DisplayName);

                        Logger.Instance.LogVerbose("Serialization successful");

                        // Usage statistics are recorded only when the license check reports an
                        // upgrade.
                        if (versionValidationResult.isUpgrade)
                        {
                            LicenseStatisticsModule.TrackStatistics(this._report.DbAPI, request, masterFileValues.Count);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(ex);
            }
            finally
            {
                Logger.Instance.LogVerbose("Deleting data from amflgenerate");
                var deleteStatement = CurrentContext.Database.CreateStatement();
                deleteStatement.Assign("DELETE FROM amflgenerate WHERE id = @id");
                // A missing id is bound as an empty string, so the delete still runs.
                deleteStatement["id"] = id ?? string.Empty;
                CurrentContext.Database.Execute(deleteStatement);
                this._contextHandler.CleanContext();
            }

            // This is reached after success or a caught exception, but not after the license or
            // access returns.
            base.Run();
        }

        private void StoreFile(byte[] file)
        {
            long blobId;
            // int.Parse throws if orderno is missing or not numeric; End's catch logs that
            // exception.
            var order = int.Parse(ServerAPI.Current.GetParameter("orderno"));

            // The transaction commits only when both inserts affect rows; otherwise it is disposed
            // without a commit.
            using (var tr = new DatabaseTransaction())
            {
                // A new blob id is taken from the REPBLOB_ID counter.
                blobId = Agresso.Interface.CommonExtension.CurrentContext.Services.GetCounter().Get("REPBLOB_ID", "AGR");

                var blobSql = new Sql("INSERT INTO acrprintblob (blob_id, blob_size, type) VALUES (@blob_id, @blob_size, @type)")
                {
                    ["blob_id"] = blobId,
                    ["blob_size"] = file.Length,
                    ["type"] = "0"
                };

                if (DatabaseContext.Current.Execute(blobSql) > 0)
                {
                    // The blob content is written after its row exists, matched by the numeric
                    // blob id.
                    DatabaseContext.Current.UpdateBlob("acrprintblob", "blob_image", " blob_id = " + blobId + " ", file);
                    var fileSql = (Sql)"INSERT INTO acrrepfile (blob_id, description, flag, orderno, report_name, sequence_no, type, user_id) VALUES (@blob_id, @description, @flag, @orderno, @report_name, @sequence_no, @type, @user_id)";

                    fileSql["blob_id"] = blobId;
                    fileSql["description"] = this._fileName;
                    fileSql["flag"] = 0;
                    fileSql["orderno"] = order;
                    fileSql["report_name"] = "CALVAREN05";
                    fileSql["sequence_no"] = GetSequenceNo(order);
                    fileSql["type"] = "R";
                    fileSql["user_id"] = Agresso.Foundation.AppContext.Session.UserId;

                    if (DatabaseContext.Current.Execute(fileSql) > 0)
                    {
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the highest existing sequence_no plus one for this report and order; with a
        /// maximum of 2 the result is 3. If ReadValue returns false, 0 is returned.
        /// </summary>
        private static int GetSequenceNo(int order)
        {
            const string sql = "SELECT MAX(sequence_no) FROM acrrepfile WHERE report_name = @report_name AND orderno = @orderno";

            var q = new Sql(sql);
            q["report_name"] = "CALVAREN05";
            q["orderno"] = order;

            int sequenceNo = 0;
            if (DatabaseContext.Current.ReadValue(q, ref sequenceNo))
            {
                sequenceNo++;
            }

            return sequenceNo;
        }

        #endregion Public methods

        #endregion Methods
    }
}
