using System;
using System.Runtime.InteropServices;
using System.Threading;
using CALVAREN.Desktop.Forms;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace CALVAREN.Desktop
{
    static public class EntryPoint
    {
        // allocate console window for command Line mode
        [DllImport("kernel32.dll")]
        static extern bool AllocConsole();

        // change from GUI to CONSOLE mode
        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int processId);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static public int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs before either mode, so both GUI and command line use the same encryption
            // setting.
            AttributeRegistry.ChangeEncryptMethodToAES(false);
            if (args == null || args.Length == 0)
            {
                // GUI Mode
                var mainForm = new CalvarenForm();
                if (!mainForm.IsDisposed)
                {
                    try
                    {
                        Application.Run(mainForm);
                    }

                    catch (Exception ex)
                    {
                        // On an unhandled GUI error the message is shown and the flexi caches are
                        // reset, and Main still returns 1.
                        DialogService.GetInstance().Error("CALVAREN", ex.ToString());

                        ErrorLogger.ShowMessage(ex);

                        ApplicationState.GetInstance().ResetFlexiDefinitionCache();
                        ApplicationState.GetInstance().ResetFlexiSessionCache();
                    }
                }
            }
            else
            {
                // CommandLine Mode
                // Allocate a console for this app
                try
                {
                    if (!AttachConsole(-1))
                    {
                        AllocConsole();
                    }
                }
                catch (EntryPointNotFoundException)
                {
                    // Outside Windows (Mono) there is no console API; the process already has its console.
                }

                // Run processing task
                var ccLineProcess = new CommandLineRunner();
                Task<bool> returnValue = ccLineProcess.Run(args);
                // Blocks the STA thread until the task ends; an exception in the task surfaces as
                // an AggregateException here.
                returnValue.Wait();

                // Fixed five second pause before exit, whatever the result.
                Thread.Sleep(5000); //5 seconds

                // Exit code is inverted relative to the result: false gives 0, true and GUI mode
                // give 1.
                if (returnValue.Result == false) return 0;
            }
            return 1;
        }
    }
}
