/*
 * Imports a master file from a CSV or Excel workbook and saves its records through a connection
 * service, either as one definition or as a combined definition that spans several master files.
 * The public LoadAsync picks a reader type from the file extension. It then reads the control
 * values, resolves a definition, and sends the work to either the single or the combined path.
 * Both paths refresh the context, read records, apply permission and licence checks, save unless
 * validation-only mode is on, and write the returned ids back to the workbook. The service
 * instances are cached lazily in fields, and progress from the connection, context handler and
 * reader is forwarded to SetProgressBar.
 */
using MessageDialog = global::DialogService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CALVAREN.Common;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;

    /// <summary>
    /// Subclasses supply ProcessFile, which IsUserAllowed calls when a user with full access loads
    /// a mix of creates and changes that the allowables setting restricts.
    /// </summary>
    public abstract class MasterFileLoader : ValidatorBase
    {
        /// <summary>
        /// Lazily created by GetConnection, which also subscribes ProgressEvtHandler once, at the
        /// moment the instance is first fetched.
        /// </summary>
        private IConnection _connection;
        private IExcelUpdater _excelUpdater;
        private IDefinition _definition;
        /// <summary>
        /// Replaced on every load by SetReader, so it only holds a value after LoadAsync&lt;T&gt;
        /// has started.
        /// </summary>
        private IReader _activereader;
        private IContextHandler _contextHandler;

        #region Constructor

        protected MasterFileLoader()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The return value decides the outcome: true lets the filtered records be saved, and false
        /// makes IsUserAllowed report that nothing may be saved.
        /// </summary>
        public abstract bool ProcessFile(string masterFileName, bool isInsert);

        /// <summary>
        /// Each service getter below follows the same lazy pattern: fetch from ServiceLocator on
        /// first use, then reuse the cached instance.
        /// </summary>
        private IConnection GetConnection()
        {
            if (this._connection == null)
            {
                this._connection = ServiceLocator.GetFacade<CALVAREN.Common.Interface.IConnection>();
                this._connection.ProgressEvt += new EventHandler<ProgressEventArgs>(this.ProgressEvtHandler);
            }
            return this._connection;
        }

        private IExcelUpdater GetExcelUpdater()
        {
            if (this._excelUpdater == null)
            {
                this._excelUpdater = ServiceLocator.GetFacade<CALVAREN.Common.Interface.IExcelUpdater>();
            }
            return this._excelUpdater;
        }

        /// <summary>
        /// Protected so derived loaders can use the same cached definition service.
        /// </summary>
        protected IDefinition GetDefinition()
        {
            if (this._definition == null)
            {
                this._definition = ServiceLocator.GetFacade<CALVAREN.Common.Interface.IDefinition>();
            }
            return this._definition;
        }

        private IReader GetReader()
        {
            return this._activereader;
        }

        /// <summary>
        /// Subscribes the progress handler on each call, so a reader instance passed in twice would
        /// report each progress event twice.
        /// </summary>
        private void SetReader(IReader reader)
        {
            this._activereader = reader;
            this._activereader.ProgressEvt += new EventHandler<ProgressEventArgs>(this.ProgressEvtHandler);
        }

        protected IContextHandler GetContextHandler()
        {
            if (this._contextHandler == null)
            {
                this._contextHandler = ServiceLocator.GetFacade<CALVAREN.Common.Interface.IContextHandler>();
                this._contextHandler.ProgressEvt += new EventHandler<ProgressEventArgs>(this.ProgressEvtHandler);
            }
            return this._contextHandler;
        }

        /// <summary>
        /// Returns the number of records accepted for saving, or 0 when errors stop the import;
        /// exceptions are logged and rethrown to the caller.
        /// </summary>
        public async Task<int> LoadAsync(ISynchronizeInvoke sync, string path, MessageDialog options)
        {
            int records = 0;
            // The start time recorded here pairs with the end time set in the finally block, so
            // the import log always covers both ends.
            ApplicationState.GetInstance().SetStart(DateTime.Now);
            try
            {
                try
                {
                    // The extension comparison ignores case, so ".csv" and ".CSV" both choose the
                    // CSV reader; any other extension, including ".xlsx", falls through to the
                    // Excel reader.
                    if (string.Equals(MasterFileLoader.GetExtension(path), ".CSV", StringComparison.OrdinalIgnoreCase))
                    {
                        AttributeRegistry.SetReadingCsv(true);
                        records = await this.LoadAsync<ICsvReader>(sync, path, options);
                    }
                    else
                    {
                        AttributeRegistry.SetReadingCsv(false);
                        records = await this.LoadAsync<IExcelReader>(sync, path, options);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogError(ex);
                    // The bare throw keeps the original stack trace once the error has been
                    // logged.
                    throw;
                }
            }
            finally
            {
                ApplicationState.GetInstance().SetEnd(DateTime.Now);
                // Runs even when an exception escapes. In that case records is still 0, so a
                // failed import is logged with zero records.
                ApplicationState.GetInstance().LogImport(path, records, AppSettings.GetInstance().IsValidationOnly(), string.Empty);
            }
            return records;
        }

        /// <summary>
        /// Shared sink for the progress events of the connection, the context handler and the
        /// reader.
        /// </summary>
        private void ProgressEvtHandler(object sender, ProgressEventArgs e)
        {
            this.SetProgressBar(e.Message(), e.Progress());
        }

        /// <summary>
        /// A path with no extension throws here, inside LoadAsync's inner try, so the error is
        /// logged before it is rethrown.
        /// </summary>
        private static string GetExtension(string path)
        {
            string extension = Path.GetExtension(path);
            if (string.IsNullOrEmpty(extension))
            {
                throw new ExcelWriteException(ResourceStrings.GetString(-994948407), false);
            }
            return extension;
        }

        /// <summary>
        /// The controlName argument receives the file path from LoadAsync and is handed to the
        /// reader to extract the control values.
        /// </summary>
        private async Task<int> LoadAsync<T>(ISynchronizeInvoke sync, string controlName, MessageDialog options) where T : class, IReader
        {
            // Per-import state is reset before any reading: the dictionary, the reader, the
            // database cache and the error log. This stops results from a previous import leaking
            // into this one.
            ApplicationState.GetInstance().ResetDictionary();
            this.SetReader(ServiceLocator.GetFacade<T>());
            DatabaseCache.Initialize();
            ErrorLogger.Clear();
            ControlFileInfo controlValues = this.GetReader().GetControlValues(controlName);
            // The single definition is looked up by name and version. Only when that lookup fails
            // is a combined definition tried, by name alone.
            IMasterFile masterFileDefinition = this.GetDefinition().GetMasterFileDefinition(controlValues.DefinitionName(), controlValues.Version());
            if (masterFileDefinition == null)
            {
                ICombinedMasterFile combinedMasterFileDefinition = this.GetDefinition().GetCombinedMasterFileDefinition(controlValues.DefinitionName());
                if (combinedMasterFileDefinition == null)
                {
                    throw new ExcelWriteException("Unable to find the definition: " + controlValues.DefinitionName(), false);
                }
                // A combined definition that exists but is not enabled falls through to the "not
                // supported" exception below.
                if (CombinedFileHelper.EnabledCombinedMasterFiles(combinedMasterFileDefinition.CombinedMasterFileName))
                {
                    return await this.ProcessCombinedMasterFileAsync(sync, controlValues, combinedMasterFileDefinition, options);
                }

                throw new ExcelWriteException("Combined Master Files are not supported.", false);
            }
            // Only the single-file path registers its display name here. The combined path adds
            // per-file entries to the counts instead.
            ApplicationState.AddDictionary(masterFileDefinition.DisplayName);
            return await this.ProcessMasterFileAsync(sync, controlValues, masterFileDefinition, options);
        }

        /// <summary>
        /// Every master file in the combined definition is processed in order. Each file's records
        /// are saved and their ids written back before the next file is read.
        /// </summary>
        private async Task<int> ProcessCombinedMasterFileAsync(ISynchronizeInvoke sync, ControlFileInfo settings, ICombinedMasterFile combinedFile, MessageDialog options)
        {
            if (LicenceState.IsRestricted())
            {
                throw new ExcelWriteException("This user does not have the required permissions to update BraviLia.", false);
            }
            // The workbook must be closed up front, because ids are written back into it after
            // each save.
            MasterFileLoader.VerifyMasterFileWritable(settings.ExcelFile());
            // Requires All access on every member file before anything is read. One missing
            // permission throws and aborts the whole combined import.
            MasterFileLoader.CombinedMasterfileAccess(combinedFile);
            int totalProcessed = 0;
            for (int i = 0; i < combinedFile.MasterFiles.Count; i++)
            {
                // The first file refreshes only under the normal settings, while every later file
                // forces a refresh. For example, with three files the calls are
                // RefreshContextAsync(false), (true), (true).
                await this.RefreshContextAsync(i > 0);
                IMasterFile masterFile = combinedFile.MasterFiles[i];
                ApplicationState.GetCounts().Add(masterFile.DisplayName, 0);
                // The flag i == 0 tells the reader whether this is the first member file of the
                // combined definition.
                List<IMasterFile> records = await this.GetReader().Read(sync, settings, combinedFile, masterFile, i == 0, options);
                // Errors logged while reading any member file end the import with 0. This happens
                // even if earlier files were already saved and counted.
                if (ErrorLogger.HasErrors())
                {
                    return 0;
                }
                if (records != null && CollectionHelper.HasItems(records))
                {
                    totalProcessed += records.Count;
                    if (!AppSettings.GetInstance().IsValidationOnly())
                    {
                        // The saved results feed both the error check and the id write-back that
                        // follows.
                        List<KeyResult> errors = await this.GetConnection().SaveUpdate(records);
                        if (errors.Any((KeyResult a) => a.HasError()))
                        {
                            // A save error stops the loop before ids are written for this file.
                            // The returned total still includes this file's records, but its count
                            // entry stays at 0.
                            break;
                        }
                        await this.GetExcelUpdater().UpdateMasterFileIds(combinedFile, masterFile, errors, settings.ExcelFile());
                    }
                    // This line is reached in validation-only mode as well, so counts reflect
                    // records read even when nothing was saved.
                    ApplicationState.GetCounts()[masterFile.DisplayName] = records.Count;
                }
            }
            return totalProcessed;
        }

        /// <summary>
        /// The single-file path returns the number of records left after permission filtering, or 0
        /// when reading fails and continue-on-error is off.
        /// </summary>
        private async Task<int> ProcessMasterFileAsync(ISynchronizeInvoke sync, ControlFileInfo settings, IMasterFile masterFile, MessageDialog options)
        {
            // Despite its name, this call only checks that the workbook is closed, and only for
            // autonumbered or one particular definition when saving is enabled.
            MasterFileLoader.WriteMasterFile(settings, masterFile);
            await this.RefreshContextAsync(false);
            int processed = 0;
            List<IMasterFile> records = await this.GetReader().Read(sync, settings, masterFile, options);
            // With continue-on-error on, records are still processed even though the reader logged
            // errors.
            if (ErrorLogger.HasErrors() && !AppSettings.GetInstance().ContinueOnError())
            {
                return 0;
            }
            if (records != null && CollectionHelper.HasItems(records))
            {
                // A restricted licence may only save up to 5 records, and only for the one
                // definition named by the resource string. For example, 6 records, or any other
                // definition, throws.
                if (LicenceState.IsRestricted() && (records.Count > 5 || masterFile.MasterFileName != ResourceStrings.GetString(-994890466)))
                {
                    throw new ExcelWriteException("This user does not have the required permissions to update BraviLia.", false);
                }
                // IsUserAllowed may replace records with a filtered list through ref. The count
                // taken below therefore reflects only the records the user may save.
                if (this.IsUserAllowed(masterFile.MasterFileName, ref records))
                {
                    processed = records.Count;
                    // If filtering leaves zero records, no save happens and 0 is returned.
                    if (processed > 0 && !AppSettings.GetInstance().IsValidationOnly() && !MasterFileLoader.IsExcludedFromSave(masterFile.MasterFileName))
                    {
                        List<KeyResult> results = await this.GetConnection().SaveUpdate(records);
                        await this.GetExcelUpdater().UpdateMasterFileIds(masterFile, results, settings.ExcelFile());
                    }
                }
            }
            return processed;
        }

        /// <summary>
        /// A forced refresh ignores both the validation-only and the refresh-enabled settings.
        /// </summary>
        private async Task RefreshContextAsync(bool force)
        {
            if (force || (!AppSettings.GetInstance().IsValidationOnly() && AppSettings.GetInstance().IsRefreshEnabled()))
            {
                this.SetProgressBar("Refreshing MDM System Revision Number...", 0);
                if (AttributeRegistry.UseTopGenRefresh())
                {
                    // This variant is called without being awaited, unlike RefreshContext below.
                    this.GetContextHandler().RefreshContext_TopGen(false);
                }
                else
                {
                    await this.GetContextHandler().RefreshContext(false);
                }
            }
        }

        /// <summary>
        /// A save is skipped only when all three conditions hold together: the name contains the
        /// resource string, the database cache is available, and exclusion is enabled.
        /// </summary>
        private static bool IsExcludedFromSave(string masterFileName)
        {
            return masterFileName.Contains(ResourceStrings.GetString(-994848544)) && DatabaseCache.IsAvailable() && AppSettings.GetInstance().IsExclusionEnabled();
        }

        private static void CombinedMasterfileAccess(ICombinedMasterFile combinedMasterFile)
        {
            foreach (IMasterFile masterFile in combinedMasterFile.MasterFiles)
            {
                UserAccessStructure access = AttributeRegistry.GetUserAccessInformation().FirstOrDefault((UserAccessStructure a) => a.MasterFileName == masterFile.MasterFileName);
                // A user with no access entry for a file is treated as having access level 0,
                // which can never equal All.
                AccessFlags accessLevel = (AccessFlags)((access == null) ? 0 : (int)access.AccessLevel);
                if (accessLevel != AccessFlags.All)
                {
                    throw new ExcelWriteException(string.Concat(new string[]
                    {
                        "The user, ",
                        AppSettings.GetInstance().GetUserName(),
                        ", does not have All permissions to the ",
                        masterFile.DisplayName
                    }), false);
                }
            }
        }

        /// <summary>
        /// Returns false only when a ProcessFile call refuses. None and Read access throw instead.
        /// In the other cases the method returns true, possibly after narrowing records through the
        /// ref parameter.
        /// </summary>
        private bool IsUserAllowed(string mdmName, ref List<IMasterFile> records)
        {
            UserAccessStructure access = AttributeRegistry.GetUserAccessInformation().FirstOrDefault((UserAccessStructure l) => l.MasterFileName == mdmName);
            AccessFlags accessFlags = (AccessFlags)((access == null) ? 0 : (int)access.AccessLevel);
            // Both flags are computed from the unfiltered list before any filtering takes place.
            bool hasChanges = records.Any((IMasterFile m) => m.Operation == OperationType.dbChange);
            bool hasCreates = records.Any((IMasterFile m) => m.Operation == OperationType.dbCreate);
            switch (accessFlags)
            {
                case AccessFlags.None:
                    MasterFileLoader.AccessDenied(mdmName);
                    break;
                case AccessFlags.Read:
                    MasterFileLoader.AccessDenied(mdmName);
                    break;
                // Create access, with allowables 1 or 2 and at least one change present, logs the
                // refusal and keeps only creates. For example, 3 creates and 2 changes leave 3
                // records.
                case AccessFlags.Create:
                case AccessFlags.Read | AccessFlags.Create:
                    if ((AppSettings.GetInstance().GetAllowablesById() == 1 || AppSettings.GetInstance().GetAllowablesById() == 2) && hasChanges)
                    {
                        MasterFileLoader.LogNoAccessToRecord(mdmName, false);
                        records = records.Where((IMasterFile m) => m.Operation == OperationType.dbCreate).ToList<IMasterFile>();
                    }
                    break;
                case AccessFlags.Update:
                // The mirror case of create access: Update access, with allowables 0 or 2 and any
                // creates present, keeps only changes.
                case AccessFlags.Read | AccessFlags.Update:
                    if ((AppSettings.GetInstance().GetAllowablesById() == 0 || AppSettings.GetInstance().GetAllowablesById() == 2) && hasCreates)
                    {
                        MasterFileLoader.LogNoAccessToRecord(mdmName, true);
                        records = records.Where((IMasterFile m) => m.Operation == OperationType.dbChange).ToList<IMasterFile>();
                    }
                    break;
                // With full access, allowables 1 hands the creates to ProcessFile(name, false) and
                // keeps the changes here. Allowables 0 hands the changes to ProcessFile(name,
                // true) and keeps the creates.
                case AccessFlags.Update | AccessFlags.Create:
                case AccessFlags.All:
                    if (AppSettings.GetInstance().GetAllowablesById() == 1 && hasCreates)
                    {
                        if (this.ProcessFile(mdmName, false))
                        {
                            records = records.Where((IMasterFile m) => m.Operation == OperationType.dbChange).ToList<IMasterFile>();
                            return true;
                        }
                        return false;
                    }
                    else if (AppSettings.GetInstance().GetAllowablesById() == 0 && hasChanges)
                    {
                        if (this.ProcessFile(mdmName, true))
                        {
                            records = records.Where((IMasterFile o) => o.Operation == OperationType.dbCreate).ToList<IMasterFile>();
                            return true;
                        }
                        return false;
                    }
                    break;
                // Access values outside the listed combinations pass through without any
                // filtering.
                default:
                    return true;
            }
            return true;
        }

        /// <summary>
        /// This method always throws, so the break statements after its calls in IsUserAllowed are
        /// never reached.
        /// </summary>
        private static void AccessDenied(string mdmName)
        {
            throw new ExcelWriteException(string.Concat(new string[]
            {
                "The user, ",
                AppSettings.GetInstance().GetUserName(),
                ", does not have required access permissions for import on ",
                mdmName
            }), false);
        }

        /// <summary>
        /// Records a skipped batch in the database cache's transaction log instead of throwing, so
        /// the permitted records can still be saved.
        /// </summary>
        private static void LogNoAccessToRecord(string mdmName, bool isInsert)
        {
            DatabaseCache.LogTransaction(string.Concat(new string[]
            {
                ResourceStrings.GetString(-994948519),
                AppSettings.GetInstance().GetUserName(),
                ResourceStrings.GetString(-994948484),
                MasterFileRules.GetDisplayName(new string[] { mdmName }),
                ResourceStrings.GetString(-994948495),
                mdmName,
                ResourceStrings.GetString(-994948561),
                isInsert ? "insert" : "update",
                ResourceStrings.GetString(-994948555)
            }));
        }

        private static void WriteMasterFile(ControlFileInfo controlValues, IMasterFile masterFile)
        {
            // The definition lookup indexes by masterFile.Attribute, so that key must exist in the
            // registered definitions.
            if (AttributeRegistry.GetMasterFileDefinitions()[masterFile.Attribute].HasAutonumbering || masterFile.MasterFileName == ResourceStrings.GetString(-994890592))
            {
                if (!AppSettings.GetInstance().IsValidationOnly())
                {
                    MasterFileLoader.VerifyMasterFileWritable(controlValues.ExcelFile());
                }
            }
        }

        /// <summary>
        /// DebuggerHidden keeps the debugger from stepping into this check.
        /// </summary>
        [DebuggerHidden]
        private static void VerifyMasterFileWritable(string excelFile)
        {
            try
            {
                // Opening the file for reading and closing it at once serves only as a probe. When
                // another process holds the workbook open, the open fails with an IOException.
                using (File.OpenText(excelFile))
                {
                }
            }
            catch (IOException)
            {
                // Only IOException is translated into this message. Other failures, such as a
                // missing path or denied access, propagate unchanged.
                throw new ExcelWriteException("To import to a MDM with an Autonumbering field, the Excel file must be closed.", false);
            }
        }

        #endregion
    }
