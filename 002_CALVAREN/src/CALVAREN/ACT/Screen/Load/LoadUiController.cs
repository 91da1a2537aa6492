/*
 * Handles the Load screen for an uploaded .xlsx file. On upload, the stream is copied into memory
 * under a new id, the extension is checked, and the workbook's control values are read. Those
 * values can raise a yes/no warning about version, workflow or autonumbering. The Yes answer or
 * the Load action writes the file into amflblob and launches a server process with the blob id and
 * the selected variant. The blob id, file name and content fields form the pending upload that
 * these steps share. ClearUpload resets it on clear, on an empty or failed upload, and after every
 * launch attempt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Agresso.Interface.CommonExtension;
using Agresso.Interface.TopGenExtension;
using CALVAREN.Common;
using CALVAREN.Reader;
using CALVAREN.Reader.Implementation;

namespace CALVAREN.ACT.Screen.Load
{
    [TopGen("TMFL03", "*", "*", "UI Controller for Screen: Load CALVAREN File")]
    public class LoadUiController : BaseController
    {
        /// <summary>
        /// Table and field names used by the header reset, the variant value list and the launch
        /// step. ResetHeader skips a missing table, but StartServerProcess indexes it directly.
        /// </summary>
        public const string Load_Header_TableName = "dtlHeader";
        public const string Load_Header_Id_FileUpload = "fileUpload";
        public const string Load_Header_Id_Variant = "variant";

        /// <summary>
        /// Id of the pending upload, or null when none is pending; SaveBlob and StartServerProcess
        /// write nothing while it is null.
        /// </summary>
        private Guid? _blobId;
        private Guid? GetBlobId()
        {
            return this._blobId;
        }

        private void SetBlobId(Guid? value)
        {
            _blobId = value;
        }

        /// <summary>
        /// File name and content are empty after ClearUpload, and both save and launch require them
        /// to be non-empty.
        /// </summary>
        private string _fileName;
        private string GetFileName()
        {
            return this._fileName;
        }

        private void SetFileName(string value)
        {
            _fileName = value;
        }

        private byte[] _fileContent;
        private byte[] GetFileContent()
        {
            return this._fileContent;
        }

        private void SetFileContent(byte[] value)
        {
            _fileContent = value;
        }

        protected override bool ConnectOnStart
        {
            get { return false; }
        }

        /// <summary>
        /// Clearing the form also drops the pending upload and rebuilds the header as one default
        /// row.
        /// </summary>
        protected override void OnCleared(object sender, ClearEventArgs e)
        {
            base.OnCleared(sender, e);

            ClearUpload();
            ResetHeader();
        }

        protected override void OnFileUploaded(object sender, FileUploadEventArgs e)
        {
            base.OnFileUploaded(sender, e);

            try
            {
                // An upload without a file name is treated as removing the file, so the state is
                // reset and no checks run.
                if (string.IsNullOrEmpty(e.UploadedFile?.FileName))
                {
                    ClearUpload();
                    return;
                }

                // Each upload gets a fresh id, so a later save inserts a new row instead of
                // reusing an earlier upload's key.
                SetBlobId(new Guid?(Guid.NewGuid()));
                SetFileContent(ReadAllBytes(e.UploadedFile.InputStream));
                SetFileName(Path.GetFileName(e.UploadedFile.FileName));

                // The test uses Contains, which is case-sensitive: ".xlsx" passes, ".xls" and
                // ".XLSX" fail, and any extension containing "xlsx" passes.
                if (!Path.GetExtension(GetFileName()).Contains("xlsx"))
                {
                    throw new Exception("Only .xlsx extension files are supported");
                }

                // If reading fails, the exception goes to the catch below, which discards the file
                // and shows the message.
                IExcelReader excelReader = Factory.CreateObject<IExcelReader>();
                CheckControlValues(excelReader.ReadControlValues(GetFileContent()));
            }
            catch (Exception _exception)
            {
                // Any failure, including the extension check, empties the pending upload, so a
                // later Load does nothing.
                ClearUpload();
                OpenExceptionDialog("Load error", _exception.Message);
            }
        }

        protected override void OnCalledAction(object sender, ActionEventArgs e)
        {
            base.OnCalledAction(sender, e);

            switch (e.Action)
            {
                // Both the warning's Yes answer and the Load action save and launch. Saving must
                // come first because the launched process receives the id of the row just written.
                // Other actions, including No, leave the pending upload as it is.
                case YesButtonAction:
                case "Load":


                    SaveBlob();
                    StartServerProcess();
                    break;
            }
        }

        protected override void OnGetValueList(object sender, ValueListEventArgs e)
        {
            base.OnGetValueList(sender, e);

            // A list is always assigned, so any field other than the variant gets an empty
            // int-keyed list.
            e.List = global::ACT.Common.Data.ValueDescriptionListFactory.Create<int>();

            if (e.TableName == Load_Header_TableName)
            {
                if (e.FieldName == Load_Header_Id_Variant)
                {
                    foreach (Tuple<int, string> i in GetVariants())
                    {
                        e.List.Add(i.Item1, i.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the row with id and file name, then writes the bytes into its blob column,
        /// filtered by the same id, all in one transaction.
        /// </summary>
        private void SaveBlob()
        {
            if (!string.IsNullOrEmpty(GetFileName()) && CollectionHelpers.ArrayHasItems(GetFileContent()))
            {
                Guid? _blobId = GetBlobId();
                if (_blobId != null)
                {
                    IStatement _statement = CurrentContext.Database.CreateStatement();
                    _statement.Assign(@"INSERT INTO amflblob (id, file_name)");
                    _statement.Append(@" VALUES ( @id, @file_name ) ");

                    _statement["id"] = _blobId.Value.ToString();
                    _statement["file_name"] = Path.GetFileName(GetFileName());

                    CurrentContext.Database.BeginTransaction();
                    CurrentContext.Database.Execute(_statement);
                    CurrentContext.Database.UpdateBlob("amflblob", "blob", "id = '" + _blobId.Value + "'", GetFileContent().ToArray());
                    CurrentContext.Database.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Copies the stream in reads of at most 16384 bytes until Read returns 0. For example,
        /// 40000 bytes may arrive as 16384, 16384 and 7232, followed by a final read of 0.
        /// </summary>
        private static byte[] ReadAllBytes(Stream stream)
        {
            byte[] _buffer = new byte[16 * 1024];
            using (MemoryStream _ms = new MemoryStream())
            {
                int read;
                while ((read = stream.Read(_buffer, 0, _buffer.Length)) > 0)
                {
                    _ms.Write(_buffer, 0, read);
                }
                return _ms.ToArray();
            }
        }

        private void ResetHeader()
        {
            if (Form.Data.Tables.Contains(Load_Header_TableName))
            {
                Form.Data.Tables[Load_Header_TableName].Clear();
                DataRow _row = Form.Data.Tables[Load_Header_TableName].NewRow();
                // The default header row has variant 0 and an empty upload field.
                _row[Load_Header_Id_Variant] = 0;
                _row[Load_Header_Id_FileUpload] = string.Empty;
                Form.Data.Tables[Load_Header_TableName].Rows.Add(_row);
            }
        }

        private void StartServerProcess()
        {
            if (!string.IsNullOrEmpty(GetFileName()) && CollectionHelpers.ArrayHasItems(GetFileContent()))
            {
                Guid? _blobId = GetBlobId();
                if (_blobId != null)
                {
                    try
                    {
                        // Takes the variant from the first header row; a missing row or a non-int
                        // cell throws, and the catch reports it.
                        int _variant = (int)Form.Data.Tables[Load_Header_TableName].Rows[0][Load_Header_Id_Variant];
                        // The blob id is passed as the "blob_id" parameter to the CALVAREN04
                        // process; the returned order id is shown to the user.
                        int _orderId = LaunchServerProcess("CALVAREN04", Form.Client, CurrentContext.Session.UserId, _variant, new KeyValuePair<string, string>("blob_id", _blobId.ToString()));
                        ShowSimpleDialog("LANLERIO CALVAREN Server Process", $"Server process started. OrderId: {_orderId}");
                    }
                    catch (Exception _exception)
                    {
                        OpenExceptionDialog("Load error", _exception.Message);
                    }
                    finally
                    {
                        // The upload is consumed whether the launch succeeds or fails, so another
                        // Load does nothing until a new file is uploaded.
                        ClearUpload();
                    }
                }
            }
        }

        private static IEnumerable<Tuple<int, string>> GetVariants()
        {
            using (DataTable _dt = new DataTable())
            {
                _dt.Columns.Add(Load_Header_Id_Variant, typeof(int));
                _dt.Columns.Add("description", typeof(string));

                IStatement _statement = CurrentContext.Database.CreateStatement();
                // Lists only the variants of the menu function named CALVAREN04, which is the same
                // function the launch uses, ordered by variant number.
                _statement.Assign(@"SELECT v.variant, v.description FROM aagvireportvariants v INNER JOIN asysmenu m on m.func_id = v.func_id WHERE m.func_name = 'CALVAREN04' ORDER BY v.variant");
                CurrentContext.Database.Read(_statement, _dt);

                // Note: default description for variant is <NONE>.
                return _dt.Select().Select(row => new Tuple<int, string>((int)row[Load_Header_Id_Variant], row["description"].ToString() == "<NONE>" ? "Default" : row["description"].ToString()));
            }
        }

        /// <summary>
        /// Resets the three upload fields together so the save and launch guards all fail until the
        /// next upload.
        /// </summary>
        private void ClearUpload()
        {
            SetBlobId(null);
            SetFileName(string.Empty);
            SetFileContent(Array.Empty<byte>());
        }

        /// <summary>
        /// Joins up to three warnings, separated by "&lt;br&gt;&lt;br&gt;", and shows the yes/no
        /// dialog only if at least one applies. For example, a version mismatch plus autonumbering
        /// gives two paragraphs. With no warnings, nothing is shown and the file waits for the Load
        /// action.
        /// </summary>
        private void CheckControlValues(FileControlValues controlValues)
        {
            string warningMessage = string.Empty;
            // Exact string comparison, so any other version text triggers the warning.
            if (controlValues.ExcelVersion != "7.0.2.25070") {
                warningMessage += "This excel was made in a different version of the CALVAREN. <br>This can cause unexpected errors so please consider regenerating the excel with the latest version<br><br>Do you want to continue?";
            }
            if (IsInWorkflow(controlValues.AttributeId)) {
                if (!string.IsNullOrEmpty(warningMessage)) {
                    warningMessage += "<br><br>";
                }
                warningMessage += "This attribute may have workflow activated. <br>If you click \"Accept\" the records will go into workflow for approval. <br>If you want to skip the workflow for this upload, click \"No\", park the related workflow process and upload the records again";
            }
            if (HasAutonumbering(controlValues.AttributeId)) {
                if (!string.IsNullOrEmpty(warningMessage)) {
                    warningMessage += "<br><br>";
                }
                warningMessage += "This attribute has autonumbering. <br>If you click \"Accept\" the new records will be saved with the autonumbering id instead of the ones assigned in the excel file. Press \"No\" to cancel the upload.";
            }
            
            if (!string.IsNullOrEmpty(warningMessage)) {
                ShowYesNoDialog("Warning", warningMessage);
            }
        }

        /// <summary>
        /// The query yields 1 when the client's dimension row for the attribute has at least one
        /// joined number-series header and detail with header status 'N', and 0 otherwise.
        /// </summary>
        private static bool HasAutonumbering(string attributeId)
        {
            IStatement _statement = CurrentContext.Database.CreateStatement();
            _statement.Assign(
            @"SELECT ( CASE WHEN (SELECT Count(*)
                                FROM   aagidheader autonumHead
                                        INNER JOIN aagiddetail autonumDet
                                                ON autonumHead.client = autonumDet.client
                                                AND autonumHead.no_series_id = autonumDet.no_series_id
                                WHERE  autonumHead.attribute_id = a.attribute_id
                                        AND autonumHead.client = a.client
                                        AND autonumHead.status = 'N') > 0 THEN 1                                                                            
                        ELSE 0
                        END )        AS HasAutonumbering
                FROM   agldimension a WHERE a.client = @client AND a.attribute_id = @attribute_id");
            _statement["client"] = CurrentContext.Session.Client;
            _statement["attribute_id"] = attributeId;

            // Starts at -1, so only a read of exactly 1 gives true.
            int autonumbering = -1;
            CurrentContext.Database.ReadValue(_statement, ref autonumbering);
            return autonumbering == 1;
        }

        /// <summary>
        /// Each half of the union counts status 'N' processes on active versions whose element
        /// type, from one of two element-type tables, belongs to the attribute and has bit 16 or 32
        /// set in bflag. For example, counts 0 and 3 leave one row with 3 after the filter, so the
        /// outer count is 1 and the result is 1.
        /// </summary>
        private static bool IsInWorkflow(string attributeId)
        {
            if (CurrentContext.Database.Info.Provider == DbProviderType.SqlServer) {
                IStatement _statement = CurrentContext.Database.CreateStatement();
                _statement.Assign(
                @"SELECT ( CASE WHEN (SELECT COUNT (wfPUnion.wfProcesses)
                            FROM ( SELECT COUNT (wfProcess.status) AS wfProcesses
                                    FROM
                                        awfelemtype wfElemType INNER JOIN awfprocelemtype wfElemTypeProc
                                            ON wfElemTypeProc.client = a.client
                                        AND wfElemTypeProc.element_type = wfElemType.element_type INNER JOIN awfversion wfVer
                                            ON wfVer.active_flag = 1
                                        AND wfElemTypeProc.node_id = wfVer.node_id
                                        AND wfVer.client = wfElemTypeProc.client
                                        AND wfElemTypeProc.version_no = wfVer.version_no INNER JOIN awfprocess wfProcess
                                            ON wfVer.node_id = wfProcess.node_id
                                        AND wfProcess.version_no = wfElemTypeProc.version_no
                                        AND wfProcess.client = wfElemTypeProc.client
                                    WHERE
                                        wfElemType.attribute_id = a.attribute_id
                                        AND (
                                            wfElemType.bflag & 32 > 0
                                            OR wfElemType.bflag & 16 > 0
                                        )
                                        AND wfProcess.status = 'N'
                                UNION
                                SELECT COUNT (wfProcess.status) AS wfProcesses
                                FROM
                                    asyselemtype wfElemType INNER JOIN awfprocelemtype wfElemTypeProc
                                        ON wfElemTypeProc.client = a.client
                                    AND wfElemTypeProc.element_type = wfElemType.element_type INNER JOIN awfversion wfVer
                                        ON wfVer.active_flag = 1
                                    AND wfElemTypeProc.node_id = wfVer.node_id
                                    AND wfVer.client = wfElemTypeProc.client
                                    AND wfElemTypeProc.version_no = wfVer.version_no INNER JOIN awfprocess wfProcess
                                        ON wfVer.node_id = wfProcess.node_id
                                    AND wfProcess.version_no = wfElemTypeProc.version_no
                                    AND wfProcess.client = wfElemTypeProc.client
                                WHERE
                                    wfElemType.attribute_id = a.attribute_id
                                    AND (
                                        wfElemType.bflag & 32 > 0
                                        OR wfElemType.bflag & 16 > 0
                                    )
                                    AND wfProcess.status = 'N'
                            ) wfPUnion
                        WHERE
                            wfPUnion.wfProcesses > 0
                        ) > 0  THEN 1 ELSE 0
                        END ) AS IsInWorkflow
                    FROM agldimension a WHERE a.client = @client AND a.attribute_id = @attribute_id");
                _statement["client"] = CurrentContext.Session.Client;
                _statement["attribute_id"] = attributeId;

                int inWorkflow = -1;
                CurrentContext.Database.ReadValue(_statement, ref inWorkflow);
                return inWorkflow == 1;
            }
            // Other database providers are not queried and always report no workflow.
            return false;
        }
    }
}
