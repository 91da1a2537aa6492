using MessageDialog = global::DialogService;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Reader.Reader.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace CALVAREN.Reader.Implementation.Base
{
    /// <summary>
    /// Base for the file readers: subclasses supply the control values, the context checks and the
    /// parser, and this class runs them in order on a worker task.
    /// </summary>
    internal abstract class ReaderBase : ValidatorBase
    {
        /// <summary>
        /// Set from the UI thread when the user declines an alert; read on the worker before
        /// parsing starts, so a refusal stops the read before any parsing.
        /// </summary>
        private bool _cancel;
        private ISynchronizeInvoke _uiThread;

        /// <summary>
        /// Gets the control sheet values from a file.
        /// </summary>
        /// <param name="path">Path of file.</param>
        /// <returns>ControlFileInfo object.</returns>
        public abstract ControlFileInfo GetControlValues(string path);

        /// <summary>
        /// Sets and validates the control sheet context values.
        /// </summary>
        /// <param name="fileInfo">ControlFileInfo object.</param>
        /// <param name="masterFileDefinition">Master file definition object.</param>
        /// <param name="dialog">Dialog where to show messages.</param>
        protected abstract void SetAndValidateContextValues(
            ControlFileInfo fileInfo, IMasterFile masterFileDefinition, MessageDialog dialog);

        /// <summary>
        /// Sets and validates the context values from control sheet.
        /// </summary>
        /// <param name="fileInfo">ControlFileInfo object.</param>
        /// <param name="combinedMasterFileDefinition">Combined master file definition object.</param>
        /// <param name="dialog">Dialog where to show messages.</param>
        protected abstract void SetAndValidateContextValues(
            ControlFileInfo fileInfo, ICombinedMasterFile combinedMasterFileDefinition, MessageDialog dialog);

        /// <summary>
        /// Parses the master file.
        /// </summary>
        /// <param name="path">Path of file.</param>
        /// <param name="masterFileDefinition">The master file definition.</param>
        /// <returns>List of parsed master files.</returns>
        protected abstract IDictionary<IEnumerable<string>, IMasterFile> ParseMasterFile(string path, IMasterFile masterFileDefinition);

        /// <summary>
        /// Read master file and validate column merging if necessary.
        /// </summary>
        /// <param name="uiThread">The ui thread.</param>
        /// <param name="fileInfo">The file information.</param>
        /// <returns>List of master files.</returns>
        public Task<List<IMasterFile>> Read(ISynchronizeInvoke uiThread, ControlFileInfo fileInfo, ICombinedMasterFile combinedMasterFileDef, IMasterFile masterFileDef, bool validateContextValues, MessageDialog dialog)
        {
            // The whole read runs on a pool thread; any dialog must be marshalled through the
            // ISynchronizeInvoke passed in.
            return Task.Run(() =>
            {
                try
                {
                    // Resets the cancel flag on every call, so a refusal from an earlier read
                    // never carries over.
                    InitRead(uiThread);

                    // Skip the context values validation when it is not required
                    if (validateContextValues)
                    {
                        // Validates control sheet attributeid and version, also validate work flow an auto numbering
                        SetAndValidateContextValues(fileInfo, combinedMasterFileDef, dialog);
                    }

                    // Checked only after all context checks, so every alert is shown before the
                    // read is abandoned.
                    if (_cancel)
                        throw new OperationCancelledException();

                    // Only the parsed master files are returned; the key sequences are dropped.
                    return ParseMasterFile(fileInfo.FilePath, masterFileDef).Select(d => d.Value).ToList();
                }
                catch (Exception ex)
                {
                    // Known faults and cancellation pass through unchanged; anything else is
                    // wrapped into one generic reader error that carries the original exception
                    // text.
                    if (ex is ExcelWriteException || ex is OperationCancelledException)
                        throw;

                    ThrowInvalidOperationException(ex);
                }

                // Never reached, because the helper always throws; it only satisfies the compiler.
                return null;
            });
        }

        /// <summary>
        /// Read master file and validate column merging if necessary.
        /// </summary>
        /// <param name="uiThread">The ui thread.</param>
        /// <param name="fileInfo">The file information.</param>
        /// <param name="masterFileDefinition">The master file definition.</param>
        /// <returns>List of master files.</returns>
        public Task<List<IMasterFile>> Read(ISynchronizeInvoke uiThread, ControlFileInfo fileInfo, IMasterFile masterFileDefinition, MessageDialog dialog)
        {
            // Same flow as the combined overload, but the context checks always run here.
            return Task.Run(() =>
            {
                try
                {
                    InitRead(uiThread);

                    // Validates control sheet attributeid and version, also validate work flow an auto numbering
                    SetAndValidateContextValues(fileInfo, masterFileDefinition, dialog);

                    if (_cancel)
                        throw new OperationCancelledException();

                    return ParseMasterFile(fileInfo.FilePath, masterFileDefinition).Select(d => d.Value).ToList();
                }
                catch (Exception ex)
                {
                    if (ex is ExcelWriteException || ex is OperationCancelledException)
                        throw;

                    ThrowInvalidOperationException(ex);
                }

                return null;
            });
        }

        /// <summary>
        /// Relays parser progress to this reader's own progress reporting; subscribed by the
        /// derived readers.
        /// </summary>
        protected void ProgressEventHandler(object sender, ProgressEventArgs e)
        {
            OnProgressChange(e.CurrentProgress, e.TotalOperations);
        }

        /// <summary>
        /// Validates the licence.
        /// </summary>
        /// <param name="masterfileName">The masterfile name.</param>
        protected static void ValidateLicence(string masterfileName)
        {
            // Throws on the first unlicensed master file, so for a combined file later files are
            // not checked.
            if (!CombinedFileHelper.IsMasterFileLicensed(masterfileName))
            {
                throw new ExcelWriteException(CalvarenFaultType.NotLicensed, false);
            }
        }

        /// <summary>
        /// Builds one alert from the workflow and autonumbering warnings and lets the user cancel;
        /// nothing is shown when neither applies.
        /// </summary>
        protected void ValidateAttributeIsOnWorkflowAndAutonumbering(IMasterFile masterFileDefinition, MessageDialog dialog)
        {
            var alertMessages = string.Empty;

            // The application structure file is checked against the analyzer attribute instead of
            // its own attribute.
            var isAttrInWf = (masterFileDefinition.MasterFileName != Constants.ApplicationStructure && AttributeRegistry.AttributesByName[masterFileDefinition.Attribute].IsInWorkflow) ||
                (masterFileDefinition.MasterFileName == Constants.ApplicationStructure && AttributeRegistry.AttributesByName[AttributeHelper.GetAttributeById(Constants.AnalyzerAttributeid)].IsInWorkflow);

            if (isAttrInWf)
            {
                alertMessages = Constants.AlertMessageTroubleWithWorkflow + Environment.NewLine +
                    Constants.AlertMessageTroubleWithWorkflow2 + Environment.NewLine +
                    Constants.AlertMessageTroubleWithWorkflow3;
            }

            if (AttributeRegistry.AttributesByName[masterFileDefinition.Attribute].HasAutonumbering)
            {
                // A blank line separates the autonumbering warning from the workflow warning when
                // both are shown.
                if (alertMessages.Any())
                    alertMessages = alertMessages + Environment.NewLine + Environment.NewLine;

                alertMessages = alertMessages + Constants.AlertMessageTroubleWithAutonumbering + Environment.NewLine +
                    Constants.AlertMessageTroubleWithAutonumbering2;
            }

            // With no UI thread set, the alert is skipped and the read goes on without asking.
            if (alertMessages.Any())
                _uiThread?.Invoke(new Action(delegate
                {
                    // A false result from the dialog means the user declined, which cancels the
                    // read before parsing.
                    if (!dialog.ShowAlert(alertMessages))
                        _cancel = true;
                }), null);
        }

        protected virtual void ValidateControlSheetAttribute(string attributeId)
        {
            // An empty id and an unknown id raise different fault types here.
            if (string.IsNullOrEmpty(attributeId))
            {
                throw new ExcelWriteException(CalvarenFaultType.InvalidControlSheetAttribute, false);
            }

            if (AttributeRegistry.AttributesByName.All(a => a.Value.AttributeId != attributeId))
            {
                throw new ExcelWriteException(CalvarenFaultType.InvalidControlSheetFile, false);
            }
        }

        /// <summary>
        /// A version differing from the expected one is not an error: the user is asked and may
        /// continue.
        /// </summary>
        protected void ValidateControlSheetVersion(string version, MessageDialog dialog)
        {
            if (version != Constants.ControlSheetVersion)
            {
                var msg = $"{Constants.AlertMessageControlSheetVersionWarning}{Environment.NewLine}" +
                    $"{Constants.AlertMessageControlSheetVersionWarning2}{Environment.NewLine}" +
                    $"{Environment.NewLine}{Constants.AlertMessageControlSheetVersionQuestion}";

                _uiThread?.Invoke(new Action(delegate
                {
                    if (!dialog.ShowAlert(msg))
                        _cancel = true;
                }), null);
            }
        }

        /// <summary>
        /// Always throws; the message holds a title, the user text and the original exception for
        /// debugging.
        /// </summary>
        private static void ThrowInvalidOperationException(Exception e)
        {
            throw new ExcelWriteException($"{Constants.AlertMessageUnknownReaderErrorTitle}{Environment.NewLine}" +
                                     $"{Constants.AlertMessageUnknownReaderErrorMsg}{Environment.NewLine}" +
                                     $"{string.Format(Constants.AlertMessageUnknownReaderErrorMsgDebug, Environment.NewLine, e)}", true);
        }

        /// <summary>
        /// Must run first in every read so the alert helpers see the current UI thread and a
        /// cleared cancel flag.
        /// </summary>
        private void InitRead(ISynchronizeInvoke uiThread)
        {
            _cancel = false;
            _uiThread = uiThread;

            OnProgressChange(Constants.ProgressInitialMessage, 0);
        }
    }
}
