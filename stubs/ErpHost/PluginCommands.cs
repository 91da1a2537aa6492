// Stand-in for the ERP host program (see README): the `screen` and `run` commands. The host finds the
// plug-in's screen controller or server program by its attribute, as the ERP does, drives it and
// prints what the ERP would show: the form after the user's actions, or the server program's log.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.TopGenExtension;
using Agresso.Interface.TopGenExtension.UseCase;
using Agresso.ServerExtension;
using AppContext = Agresso.Foundation.AppContext;

namespace ErpHost
{
    internal static class PluginCommands
    {
        private static Assembly Plugin => Assembly.Load("CALVAREN");

        private static Type FindType<TAttribute>(Func<TAttribute, bool> match) where TAttribute : Attribute =>
            Plugin.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<TAttribute>().Any(match));

        /// <summary>screen TMFL0n ACTIONS...: opens the screen, performs the actions in order, prints the form.</summary>
        public static int Screen(string[] args)
        {
            if (args.Length < 2)
                return Usage();
            var screenId = args[1];
            var controllerType = FindType<TopGenAttribute>(a => a.ScreenId == screenId);
            if (controllerType == null)
            {
                Console.Error.WriteLine("ErpHost: no screen " + screenId);
                return 2;
            }
            var useCaseType = FindType<TopGenUseCaseAttribute>(a => a.ScreenId == screenId);
            var controller = (IProjectTopGen)Activator.CreateInstance(controllerType);
            var useCase = useCaseType == null ? null : (IProjectUseCase)Activator.CreateInstance(useCaseType);

            var form = TopGenScreen.Open(screenId, useCase, controller, AppContext.Session.Client);
            foreach (var action in args.Skip(2))
            {
                Console.WriteLine("> " + action);
                try
                {
                    Perform(form, action);
                }
                catch (Exception e)
                {
                    // The ERP shows an error the screen's code did not handle and keeps the screen open.
                    Console.WriteLine("  error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                }
            }
            Print(form);
            return 0;
        }

        /// <summary>
        /// One user action: set TABLE.FIELD[#ROW]=VALUE, action NAME, save, clear, addrow TABLE,
        /// delete TABLE#ROW, mark/unmark TABLE#ROW, open TABLE#ROW, list TABLE.FIELD[#ROW],
        /// upload SECTION=FILE, download FILE.
        /// </summary>
        private static void Perform(StandInForm form, string action)
        {
            var space = action.IndexOf(' ');
            var verb = space < 0 ? action : action.Substring(0, space);
            var rest = space < 0 ? string.Empty : action.Substring(space + 1);
            switch (verb)
            {
                case "set":
                {
                    var eq = rest.IndexOf('=');
                    var (table, field, row) = Cell(rest.Substring(0, eq));
                    form.SetValue(table, field, row, rest.Substring(eq + 1));
                    break;
                }
                case "action":
                    form.CallAction(rest);
                    break;
                case "save":
                    form.Save();
                    break;
                case "clear":
                    form.Clear();
                    break;
                case "addrow":
                    form.AddRow(rest);
                    break;
                case "delete":
                {
                    var (table, _, row) = Cell(rest);
                    form.DeleteRow(table, row);
                    break;
                }
                case "mark":
                case "unmark":
                {
                    var (table, _, row) = Cell(rest);
                    form.MarkRow(table, row, verb == "mark");
                    break;
                }
                case "open":
                {
                    var (table, _, row) = Cell(rest);
                    form.OpenRow(table, row);
                    break;
                }
                case "list":
                {
                    var (table, field, row) = Cell(rest);
                    foreach (var item in form.RequestList(table, field, row))
                        Console.WriteLine("  " + item.Value + " = " + item.Description);
                    break;
                }
                case "upload":
                {
                    var eq = rest.IndexOf('=');
                    var path = rest.Substring(eq + 1);
                    form.UploadFile(rest.Substring(0, eq), Path.GetFileName(path), File.ReadAllBytes(path));
                    break;
                }
                case "download":
                    Download(form, rest);
                    break;
                default:
                    throw new ArgumentException("unknown action: " + action);
            }
        }

        /// <summary>TABLE.FIELD#ROW, TABLE#ROW or TABLE.FIELD (row 0).</summary>
        private static (string table, string field, int row) Cell(string text)
        {
            var hash = text.IndexOf('#');
            var row = hash < 0 ? 0 : int.Parse(text.Substring(hash + 1));
            var name = hash < 0 ? text : text.Substring(0, hash);
            var dot = name.IndexOf('.');
            return dot < 0 ? (name, null, row) : (name.Substring(0, dot), name.Substring(dot + 1), row);
        }

        /// <summary>
        /// Clicks the link of the open download dialog, as the browser does; the controller writes
        /// the file to the HTTP response, which the host saves.
        /// </summary>
        private static void Download(StandInForm form, string path)
        {
            var node = form.AllSections().OfType<StandInSection>().SelectMany(s => s.TreeNodes).FirstOrDefault();
            if (node == null)
            {
                Console.WriteLine("  (no download link)");
                return;
            }
            var request = new DownloadRequest();
            HttpContext.Current = new HttpContext(request);
            try
            {
                form.ClickTree(node.Command);
            }
            finally
            {
                HttpContext.Current = null;
            }
            File.WriteAllBytes(path, request.Body.ToArray());
            Console.WriteLine("  downloaded " + request.Body.Length + " bytes to " + path + " (" + string.Join("; ", request.Headers) + ")");
        }

        private sealed class DownloadRequest : SimpleWorkerRequest
        {
            public readonly MemoryStream Body = new MemoryStream();
            public readonly List<string> Headers = new List<string>();

            public DownloadRequest() : base("/", Directory.GetCurrentDirectory(), "download", string.Empty, new StringWriter()) { }

            public override bool IsClientConnected() => true;
            public override void SendResponseFromMemory(byte[] data, int length) => Body.Write(data, 0, length);
            public override void SendKnownResponseHeader(int index, string value) => Headers.Add(GetKnownResponseHeaderName(index) + ": " + value);
            public override void SendUnknownResponseHeader(string name, string value) => Headers.Add(name + ": " + value);
        }

        private static void Print(StandInForm form)
        {
            Console.WriteLine("== form " + form.Client);
            foreach (var section in form.Sections)
                Print(form, section, "");
        }

        private static void Print(StandInForm form, ISection section, string indent)
        {
            var standIn = (StandInSection)section;
            if (section.SectionType == SectionType.Dialog && !standIn.IsOpen)
                return;
            var flags = new List<string> { section.SectionType.ToString() };
            if (section.IsReadOnly) flags.Add("read-only");
            if (section.SectionType == SectionType.Dialog) flags.Add("open");
            Console.WriteLine(indent + "[" + section.SectionName + "] " + section.Title + " (" + string.Join(", ", flags) + ")");
            var hidden = standIn.Fields.Where(f => f.IsHidden).Select(f => f.Name).ToList();
            if (hidden.Count > 0)
                Console.WriteLine(indent + "  hidden: " + string.Join(", ", hidden));
            var readOnly = standIn.Fields.Where(f => f.IsReadOnly && f.ControlType != ControlType.Button).Select(f => f.Name).ToList();
            if (readOnly.Count > 0)
                Console.WriteLine(indent + "  read-only: " + string.Join(", ", readOnly));
            if (section.TableName != null && form.Data.Tables.Contains(section.TableName))
            {
                var table = form.Data.Tables[section.TableName];
                for (var i = 0; i < table.Rows.Count; i++)
                {
                    if (table.Rows[i].RowState == DataRowState.Deleted) continue;
                    var cells = table.Columns.Cast<DataColumn>().Select(c =>
                        c.ColumnName + "=" + table.Rows[i][c] + (form.ReadOnlyCells.Contains(table.TableName + "." + c.ColumnName + "#" + i) ? "(ro)" : ""));
                    Console.WriteLine(indent + "  #" + i + " " + string.Join(" | ", cells));
                }
            }
            foreach (var node in standIn.TreeNodes)
                Console.WriteLine(indent + "  link: " + node.Text);
            foreach (var child in section.Sections)
                Print(form, child, indent + "  ");
        }

        /// <summary>
        /// run CALVAREN0n NAME=VALUE...: runs the server program as the report server does, under an
        /// order (orderno=N runs that recorded order, with its parameters), printing its log and the
        /// reports it calls, and saves the report-result files it stores.
        /// </summary>
        public static int Run(string[] args)
        {
            if (args.Length < 2)
                return Usage();
            var name = args[1];
            var programType = FindType<ServerProgramAttribute>(a => a.Name == name);
            if (programType == null)
            {
                Console.Error.WriteLine("ErpHost: no server program " + name);
                return 2;
            }

            var parameters = args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty);
            var server = new ServerAPI { ReportOutput = Console.Out };
            int orderNo;
            if (parameters.TryGetValue("orderno", out var order))
            {
                orderNo = int.Parse(order);
                var recorded = new Dictionary<string, string>();
                if (ReportOrder.Read(orderNo, out var reportName, out var client, out var userId, recorded))
                {
                    if (reportName != name)
                    {
                        Console.Error.WriteLine("ErpHost: order " + orderNo + " is for " + reportName);
                        return 2;
                    }
                    server.Parameters["client"] = client;
                    foreach (var p in recorded)
                        server.Parameters[p.Key] = p.Value;
                }
            }
            else
            {
                orderNo = (int)Agresso.Interface.CommonExtension.CurrentContext.Services.GetCounter().Get("ORDERNO", AppContext.Session.Client);
            }
            if (!server.Parameters.ContainsKey("client"))
                server.Parameters["client"] = AppContext.Session.Client;
            foreach (var p in parameters)
                server.Parameters[p.Key] = p.Value;
            server.Parameters["orderno"] = orderNo.ToString();
            ServerAPI.Current = server;

            Console.WriteLine("== " + name + " order " + orderNo);
            var report = new StandInReport(name, server.Parameters["client"], Console.Out);
            var program = (IServerProgram)Activator.CreateInstance(programType);
            program.Initialize(report);
            program.Run();
            program.End();
            ReportOrder.Complete(orderNo);

            foreach (var file in ReportResultFiles.Get(name, orderNo))
            {
                var path = Path.Combine(ErpResultsDirectory(), file.Description);
                File.WriteAllBytes(path, file.Content);
                Console.WriteLine("== result file " + file.Description + " (" + file.Content.Length + " bytes) saved to " + path);
            }
            return 0;
        }

        /// <summary>Where the host saves report-result files: the setting ERP_RESULTS, else the current folder.</summary>
        private static string ErpResultsDirectory()
        {
            var dir = Environment.GetEnvironmentVariable("ERP_RESULTS");
            if (string.IsNullOrEmpty(dir))
                dir = System.Configuration.ConfigurationManager.AppSettings["ERP_RESULTS"];
            if (string.IsNullOrEmpty(dir))
                dir = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: ErpHost serve | screen TMFL0n ACTIONS... | run CALVAREN0n NAME=VALUE...");
            return 2;
        }
    }
}
