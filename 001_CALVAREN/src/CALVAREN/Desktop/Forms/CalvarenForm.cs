/*
 * Builds a window of buttons whose actions all run through AddButton, which wraps a synchronous
 * action into a completed task so both kinds share one error handler that logs the exception and
 * shows its message. Progress events from the context handler and from each loader go to
 * OnProgress, which moves the update onto the window's thread before setting the status text and
 * the progress bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALVAREN.Common.Interface;

namespace CALVAREN.Desktop.Forms
{
    /// <summary>
    /// The main window: connects (refreshes the context through the connection) and opens the
    /// client's screens: generate, load, settings, licence information and the log.
    /// </summary>
    public sealed class CalvarenForm : Form
    {
        /// <summary>
        /// OnProgress clamps each value into 0..100, the bar's default range.
        /// </summary>
        private readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Bottom };
        private readonly Label status = new Label { Dock = DockStyle.Bottom, Height = 24 };
        /// <summary>
        /// Buttons appear in the order the constructor calls AddButton, since each call appends to
        /// this panel.
        /// </summary>
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(8) };

        public CalvarenForm()
        {
            this.Text = "CALVAREN";
            this.ClientSize = new Size(560, 140);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.AddButton("Connect", async () =>
            {
                var context = ServiceLocator.GetFacade<IContextHandler>();
                // Removing the handler before adding it keeps a single subscription however often
                // Connect is clicked; without it every click would add one more, and each progress
                // report would be applied once per click.
                context.ProgressEvt -= this.OnProgress;
                context.ProgressEvt += this.OnProgress;
                await context.RefreshContext();
            });
            this.AddButton("Generate", () =>
            {
                using (var form = new ExportForm())
                {
                    form.ShowDialog(this);
                }
            });
            this.AddButton("Load", async () =>
            {
                using (var dialog = new OpenFileDialog { Filter = "Excel / CSV|*.xlsx;*.xls;*.csv" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // A new loader per load, owned by this window so its yes/no questions are
                        // modal to it; its progress subscription ends with the loader.
                        var loader = new WindowLoader(this);
                        loader.ProgressEvt += this.OnProgress;
                        var records = await loader.LoadAsync(this, dialog.FileName, DialogService.GetInstance());
                        this.status.Text = dialog.FileName + ": " + records;
                    }
                }
            });
            this.AddButton("Settings", () =>
            {
                using (var form = new Form { Text = "Settings", Size = new Size(480, 520), StartPosition = FormStartPosition.CenterParent })
                {
                    form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = AppSettings.GetInstance() });
                    form.ShowDialog(this);
                    // The grid edits the settings instance directly, so the settings are saved
                    // however the dialog was closed.
                    AppSettings.SaveSettings();
                }
            });
            this.AddButton("Licence", () => DialogService.GetInstance().ShowMessage(
                string.Format("Restricted: {0}\nExpires: {1}\nRequest code: {2}\nModules: {3}", LicenceState.IsRestricted(), LicenceState.GetExpiryDate(),
                    LicenceState.GetRequestCode(), string.Join(", ", LicenceState.GetMasterFiles())), "Licence"));
            this.AddButton("Log", () => ApplicationState.GetInstance().DisplayLogDialog());
            // Docking follows the reverse order of adding, so the progress bar takes the bottom
            // edge, the status label sits above it, and the button panel fills what is left.
            this.Controls.Add(this.buttons);
            this.Controls.Add(this.status);
            this.Controls.Add(this.progress);
        }

        private void AddButton(string text, Action action)
        {
            this.AddButton(text, () =>
            {
                action();
                return System.Threading.Tasks.Task.CompletedTask;
            });
        }

        private void AddButton(string text, Func<System.Threading.Tasks.Task> action)
        {
            var button = new Button { Text = text, AutoSize = true, Name = text };
            // The handler is async void, so an exception from the awaited action is caught here
            // rather than escaping the event.
            button.Click += async (sender, e) =>
            {
                try
                {
                    await action();
                }
                catch (Exception exception)
                {
                    ErrorLogger.LogError(exception);
                    DialogService.GetInstance().DisplayError(exception.Message);
                }
            };
            this.buttons.Controls.Add(button);
        }

        private void OnProgress(object sender, ProgressEventArgs e)
        {
            // Progress may be raised off the UI thread; BeginInvoke posts the same call to the
            // window's thread without waiting for it.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => this.OnProgress(sender, e)));
                return;
            }

            this.status.Text = e.Message();
            // A reported 130 becomes 100 and -5 becomes 0; setting Value outside Minimum..Maximum
            // throws ArgumentOutOfRangeException.
            this.progress.Value = Math.Max(0, Math.Min(100, e.Progress()));
        }

        /// <summary>The load job of the window: the loader asks its yes/no question in a message box.</summary>
        private sealed class WindowLoader : MasterFileLoader
        {
            private readonly IWin32Window owner;

            public WindowLoader(IWin32Window owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// isInsert only picks the question text; Yes gives true and No gives false.
            /// </summary>
            public override bool ProcessFile(string masterFileName, bool isInsert)
            {
                return MessageBox.Show(this.owner, masterFileName + (isInsert ? ": load only the new records?" : ": load only the changed records?"), "CALVAREN",
                    MessageBoxButtons.YesNo) == DialogResult.Yes;
            }
        }
    }
}
