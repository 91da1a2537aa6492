/*
 * Provides a base for TopGen screen controllers. Initialize hooks every form event to an
 * overridable handler, and the model-load handler builds four reusable dialogs (simple message,
 * yes/no, download and error) and by default refreshes the session context. Subclasses open those
 * dialogs through the Show and Open helpers, and the base action handler closes the matching
 * dialog when one of its buttons sends its action. A download travels as JSON inside a tree node's
 * command: OpenDownloadDialog serializes the file into the node, and clicking the node raises a
 * section tree action whose payload is deserialized and written straight to the HTTP response.
 * LaunchServerProcess looks up a report menu ID by function name, loads and parameterizes a report
 * order, orders it and returns the number the order call fills in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Agresso.Foundation;
using Agresso.Interface.CommonExtension;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.TopGenExtension;
using CALVAREN.Common;
using CALVAREN.Common.Interface;
using Newtonsoft.Json;
using IForm = Agresso.Interface.TopGenExtension.IForm;

namespace CALVAREN.ACT.Screen
{
    /// <inheritdoc />
    public abstract class BaseController : IProjectTopGen
    {
        /// <summary>
        /// Set by Initialize and null before it, so the dialog properties and helpers all depend on
        /// Initialize having run.
        /// </summary>
        protected IForm Form;

        /// <summary>
        /// Backing field for Context, filled on first use.
        /// </summary>
        private IContextHandler _contextHandler;

        /// <summary>
        /// Payload that OpenDownloadDialog serializes into a download tree node's command and
        /// OnOnSectionTreeAction reads back; Json.NET writes the byte array as a base64 string.
        /// </summary>
        [Serializable]
        private class FileTreeElement
        {
            /// <summary>
            /// Gets or sets the content type.
            /// </summary>
            public string ContentType { get; set; }

            /// <summary>
            /// Gets or sets the file name.
            /// </summary>
            public string FileName { get; set; }

            /// <summary>
            /// Gets or sets the file contents.
            /// </summary>
            public byte[] Contents { get; set; }
        }

        private IContextHandler Context
        {
            // Created through Factory on first access and reused for the rest of this controller's
            // life.
            get { return _contextHandler ?? (_contextHandler = Factory.CreateObject<IContextHandler>()); }
        }

        /// <summary>
        /// Looked up by name on every access, so the name must match the one given in
        /// CreateYesNoDialog, and the section exists only after OnModelLoad has built it.
        /// </summary>
        protected ISection YesNoDialog
        {
            get { return Form.GetSection("YesNoDialog"); }
        }

        protected ISection SimpleDialog
        {
            get { return Form.GetSection("Simple"); }
        }

        protected ISection DownloadDialog
        {
            get { return Form.GetSection("DownloadDlg"); }
        }

        /// <summary>
        /// Created once per controller and shared by every LaunchServerProcess call on it.
        /// </summary>
        private IReportOrder ReportOrder { get; } = ObjectFactory.CreateInstance<IReportOrder>();

        protected ISection ExceptionDialog
        {
            get { return Form.GetSection("ExceptionDialog"); }
        }

        /// <summary>
        /// These names match the "action:" commands given to the dialog buttons, which is how
        /// OnCalledAction knows which dialog to close.
        /// </summary>
        protected const string SimpleDialogButtonAction = "Ok";
        protected const string DownloadDialogButtonAction = "CloseDownload";
        protected const string ExceptionDialogButtonAction = "CloseException";
        protected const string YesButtonAction = "Accept";
        protected const string NoButtonAction = "Cancel";

        /// <summary>
        /// Overrides return false to skip the context refresh in OnModelLoad.
        /// </summary>
        protected virtual bool ConnectOnStart
        {
            get { return true; }
        }

        /// <inheritdoc />
        public void Initialize(IForm form)
        {
            // Stored before the subscriptions so that any handler can use Form.
            Form = form;
            Form.OnAddingRow += OnAddingRow;
            Form.OnCalledAction += OnCalledAction;
            Form.OnCleared += OnCleared;
            Form.OnDeletedRows += OnDeletedRows;
            Form.OnFileUploaded += OnFileUploaded;
            Form.OnGetValueList += OnGetValueList;
            Form.OnModelLoad += OnModelLoad;
            Form.OnOpeningRow += OnOpeningRow;
            Form.OnSaving += OnSaving;
            Form.OnRowMarked += OnRowMarked;
            Form.OnValidatingField += OnValidatingField;
            Form.OnValidatedField += OnValidatedField;
            Form.OnSectionTreeAction += OnOnSectionTreeAction;
        }

        protected virtual void OnAddingRow(object sender, AddRowEventArgs e)
        {
        }

        protected virtual void OnCalledAction(object sender, ActionEventArgs e)
        {
            // Overrides should call the base so that dialog buttons keep closing their dialogs;
            // actions that match none of the cases are ignored here.
            switch (e.Action)
            {
                    case SimpleDialogButtonAction:
                        SimpleDialog.CloseDialog();
                        break;
                    case DownloadDialogButtonAction:
                        DownloadDialog.CloseDialog();
                        break;
                    case ExceptionDialogButtonAction:
                        ExceptionDialog.CloseDialog();
                        break;
                    // Accept and Cancel both just close the yes/no dialog; reacting to the choice
                    // is left to overrides that check e.Action.
                    case YesButtonAction:
                    case NoButtonAction:
                        YesNoDialog.CloseDialog();
                        break;
            }
        }

        protected virtual void OnCleared(object sender, ClearEventArgs e)
        {
        }

        protected virtual void OnDeletedRows(object sender, DeleteRowsEventArgs e)
        {
        }

        protected virtual void OnFileUploaded(object sender, FileUploadEventArgs e)
        {
        }

        protected virtual void OnGetValueList(object sender, ValueListEventArgs e)
        {
        }

        protected virtual void OnModelLoad(object sender, ModelLoadEventArgs e)
        {
            // The dialogs must exist before any Show or Open helper runs, because those look
            // sections up by name. The simple dialog comes first because CreateYesNoDialog reports
            // its own failures through it.
            CreateSimpleDialog();
            CreateYesNoDialog();
            CreateDownloadDialog();
            CreateExceptionDialog();

            if (ConnectOnStart)
            {
                Context.RefreshContext();
            }
        }

        protected virtual void OnOpeningRow(object sender, OpenRowEventArgs e)
        {
        }

        protected virtual void OnRowMarked(object sender, RowMarkedEventArgs e)
        {
        }

        protected virtual void OnSaving(object sender, SaveEventArgs e)
        {
        }

        protected virtual void OnValidatedField(object sender, ValidateFieldEventArgs e)
        {
        }

        protected virtual void OnValidatingField(object sender, ValidateFieldEventArgs e)
        {
        }

        protected virtual void OnOnSectionTreeAction(object sender, SectionTreeEventArgs e)
        {
            // Commands without the prefix are ignored. The prefix "Download*" is nine characters
            // long, so Substring(9) turns "Download*{...}" into "{...}". It must stay in step with
            // DownloadAction in OpenDownloadDialog.
            if (e.Command.StartsWith("Download*"))
            {
                var jsonData = JsonConvert.DeserializeObject<FileTreeElement>(e.Command.Substring(9));
                OpenFile(jsonData.ContentType, jsonData.Contents, jsonData.FileName);
            }
        }

        private void CreateDownloadDialog()
        {
            var dialog = Form.Sections.Create("DownloadDlg", SectionType.Dialog);
            dialog.ContentSize = 1;
            dialog.Title = "Download file";

            // OpenDownloadDialog reaches this tree as the dialog's first child section and fills
            // it with the file node.
            var tree = dialog.AddSection("DownloadTree");
            tree.SectionType = SectionType.TreeSection;
            tree.HideSystemButtons = true;
            tree.CanSelectRow = true;

            var button = tree.AddField("CloseBtn");
            button.Title = "Close";
            button.ControlType = ControlType.Button;
            // This command matches DownloadDialogButtonAction, so OnCalledAction closes this
            // dialog.
            button.Command = "action:CloseDownload";
        }

        private void CreateExceptionDialog()
        {
            var dialog = Form.Sections.Create("ExceptionDialog", SectionType.Dialog);
            dialog.ContentSize = 1;
            dialog.Title = "Error";
            var simpleSection = dialog.AddSection("DialogMsg");
            simpleSection.SectionType = SectionType.Simple;
            var button = simpleSection.AddField("OkButton");
            button.Title = YesButtonAction;
            button.ControlType = ControlType.Button;
            // This command matches ExceptionDialogButtonAction, which closes this dialog.
            button.Command = "action:CloseException";
        }

        private void CreateSimpleDialog()
        {
            var dialog = Form.Sections.Create("Simple", SectionType.Dialog);
            dialog.ContentSize = 1;
            var simpleSection = dialog.AddSection("DialogMsg");
            simpleSection.SectionType = SectionType.Simple;
            var button = simpleSection.AddField("OkButton");
            button.Title = YesButtonAction;
            button.ControlType = ControlType.Button;
            button.Command = "action:Ok";
        }

        private void CreateYesNoDialog()
        {
            // If building the dialog fails, the form is cleared and the exception text is shown in
            // the simple dialog, which OnModelLoad has already created.
            try
            {
                var dialog = Form.Sections.Create("YesNoDialog", SectionType.Dialog);
                dialog.ContentSize = 1;
                var simpleSection = dialog.AddSection("DialogMsg");
                simpleSection.SectionType = SectionType.Simple;
                var button = simpleSection.AddField("YesButton");
                button.Title = YesButtonAction;
                button.ControlType = ControlType.Button;
                button.Command = "action:Accept";
                var noButton = simpleSection.AddField("NoButton");
                noButton.Title = NoButtonAction;
                noButton.ControlType = ControlType.Button;
                noButton.Command = "action:Cancel";
            }
            catch (Exception ex)
            {
                Form.Clear();
                ShowSimpleDialog("Error", ex.ToString());
            }
        }

        protected int LaunchServerProcess(string funcName, string client, string userId, int variant, params KeyValuePair<string, string>[] parameters)
        {
            var reportMenuId = string.Empty;
            // Passed by reference to Order, which sets it; the value it holds afterwards is what
            // the method returns.
            var ip = -1;
            reportMenuId = GetReportMenuId(funcName);
            // A null or empty lookup result means no menu entry for the function, so nothing is
            // loaded or ordered.
            if (string.IsNullOrEmpty(reportMenuId))
            {
                throw new Exception($"Could not find CALVAREN server report menu ID");
            }

            // Setup report server and request.
            if (!ReportOrder.Load(userId, client, reportMenuId, variant))
            {
                throw new Exception($"Failed to load report. Report {reportMenuId}, variant '{variant}'");
            }

            // A caller can pass an explicit null array; each pair is then handed to SetParam in
            // the order given.
            if (parameters != null)
            {
                foreach (var keyValuePair in parameters)
                {
                    ReportOrder.SetParam(keyValuePair.Key, keyValuePair.Value);
                }
            }

            // Order report. Throw if the report could not be ordered.
            if (!ReportOrder.Order(ref ip))
            {
                throw new Exception($"Failed to order report. report {reportMenuId}, variant '{variant}'");
            }

            return ip;
        }

        protected void OpenDownloadDialog(string linkText, string contentType, string fileName, byte[] contents)
        {
            const string DownloadAction = "Download*";
            // The first child section is the DownloadTree section built by CreateDownloadDialog.
            // Clearing it leaves only the node for this file.
            var tree = DownloadDialog.Sections[0].GetTree();
            tree.Clear();
            // The whole file, contents included, is embedded in the node's command, and
            // OnOnSectionTreeAction strips the prefix and deserializes it when the node is
            // clicked.
            tree.AddChild(linkText, 77, null, DownloadAction + JsonConvert.SerializeObject(
                              new FileTreeElement {ContentType = contentType, FileName = fileName, Contents = contents}));
            DownloadDialog.OpenDialog();
        }

        protected void OpenExceptionDialog(string title, string text)
        {
            ExceptionDialog.Title = title;
            // The message appears as the DialogMsg section's title; First throws if that section
            // is missing.
            ExceptionDialog.Sections.First(x => x.SectionName == "DialogMsg").Title = text;
            ExceptionDialog.OpenDialog();
        }

        protected void ShowSimpleDialog(string title, string text)
        {
            SimpleDialog.Title = title;
            // Same layout as the exception dialog: the dialog title takes the heading and the
            // DialogMsg section's title carries the text.
            SimpleDialog.Sections.First(x => x.SectionName == "DialogMsg").Title = text;
            SimpleDialog.OpenDialog();
        }

        protected void ShowYesNoDialog(string title, string text)
        {
            YesNoDialog.Title = title;
            YesNoDialog.Sections.First(x => x.SectionName == "DialogMsg").Title = text;
            YesNoDialog.OpenDialog();
        }

        private static string GetReportMenuId(string functionName)
        {
            using (var table = new DataTable())
            {
                table.Columns.Add("variant", typeof(int));
                table.Columns.Add("description", typeof(string));
                table.Columns.Add("menu_id", typeof(string));
                // The function name is bound as the func_name parameter of a statement on the
                // current database context, and ReadValue reads the result into menuId.
                var currentContext = CurrentContext.Database.CreateStatement();
                currentContext.Assign(
                    "SELECT m.menu_id FROM asysmenu m WHERE m.func_name = @func_name");
                currentContext["func_name"] = functionName;
                // Starts empty; LaunchServerProcess treats an empty or null result as not found.
                var menuId = string.Empty;
                CurrentContext.Database.ReadValue(currentContext, ref menuId);
                return menuId;
            }
        }

        private static void OpenFile(string contentType, byte[] contents, string fileName)
        {
            // With no HTTP context, or once the client has disconnected, the method returns
            // without writing anything.
            if (HttpContext.Current == null || !HttpContext.Current.Response.IsClientConnected)
            {
                return;
            }

            // Existing headers are cleared so the response carries only the file's type,
            // attachment name and length.
            HttpContext.Current.Response.ClearHeaders();
            HttpContext.Current.Response.ContentType = contentType;
            HttpContext.Current.Response.AppendHeader("content-disposition", "attachment; filename=\"" + fileName + "\"");
            // The length is the byte count of contents, which must match what the next line
            // writes.
            HttpContext.Current.Response.AppendHeader("content-length", contents.Length.ToString());
            HttpContext.Current.Response.OutputStream.Write(contents, 0, contents.Length);
            HttpContext.Current.Response.Flush();
            // After the flush, SuppressContent stops ASP.NET from sending any further page output,
            // so the client receives only the file bytes.
            HttpContext.Current.Response.SuppressContent = true;
        }
    }
}
