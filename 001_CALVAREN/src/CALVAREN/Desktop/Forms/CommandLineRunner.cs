using System;
using System.IO;
using System.Threading.Tasks;
using CALVAREN.Common.Interface;

namespace CALVAREN.Desktop
{
    /// <summary>
    /// The command line: loads one workbook or CSV set (the load job of the main window, without
    /// the window, after filling the context as its Connect does) and prints its result. Options:
    /// /validate (validation only), /continue (continue on errors), /norefresh, /exclude, /allow:N (allowables by id).
    /// Run gives true when the load failed or reported errors.
    /// </summary>
    public sealed class CommandLineRunner
    {
        public async Task<bool> Run(string[] args)
        {
            DialogService.Headless = true;
            var settings = AppSettings.GetInstance();
            string path = null;
            foreach (var arg in args)
            {
                var option = arg.ToLowerInvariant();
                if (option == "/validate") settings.ValidationOnly = true;
                else if (option == "/continue") settings.ContinueOnErrors = true;
                else if (option == "/norefresh") settings.RefreshEnabled = false;
                else if (option == "/exclude") settings.ExclusionEnabled = true;
                else if (option.StartsWith("/allow:") && int.TryParse(option.Substring(7), out var allowables)) settings.AllowablesById = allowables;
                else path = arg;
            }

            if (path == null)
            {
                Console.Error.WriteLine("CALVAREN.Desktop.exe FILE [/validate] [/continue] [/norefresh] [/exclude] [/allow:N]");
                return true;
            }

            try
            {
                // The context is filled as the main window's Connect fills it; /norefresh leaves it, as the loader reads the switch.
                if (settings.IsRefreshEnabled())
                {
                    var context = ServiceLocator.GetFacade<IContextHandler>();
                    context.ProgressEvt -= ConsoleLoader.Report;
                    context.ProgressEvt += ConsoleLoader.Report;
                    await context.RefreshContext();
                }

                var records = await new ConsoleLoader().LoadAsync(null, Path.GetFullPath(path), DialogService.GetInstance());
                foreach (var error in ErrorLogger.Errors)
                {
                    Console.Error.WriteLine(error);
                }

                Console.WriteLine("{0}: {1} records {2}", path, records, settings.IsValidationOnly() ? "validated" : "loaded");
                return ErrorLogger.HasErrors();
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(path + ": " + exception.Message);
                return true;
            }
        }

        /// <summary>The loader without a window: progress goes to the console, questions are declined.</summary>
        private sealed class ConsoleLoader : MasterFileLoader
        {
            public ConsoleLoader()
            {
                this.ProgressEvt += Report;
            }

            internal static void Report(object sender, ProgressEventArgs e) => Console.WriteLine("{0,3}% {1}", e.Progress(), e.Message());

            public override bool ProcessFile(string masterFileName, bool isInsert) => false;
        }
    }
}
