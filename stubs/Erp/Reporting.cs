// Stand-in for the ERP SDK (see README): the report server's side of the server programs (the report a
// program runs under, its log, the reports it calls), report orders, and the report-result files.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Agresso.Foundation;
using Agresso.Interface.CommonExtension;

namespace Agresso.ServerExtension
{
    /// <summary>Marks a server program; the report server finds it by the function name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServerProgramAttribute : Attribute
    {
        public ServerProgramAttribute(string name) { Name = name; }

        public string Name { get; }
    }

    public interface IReportAPI
    {
        /// <summary>Writes to the report's log; with arguments the message is a format string.</summary>
        void WriteLog(string message, params object[] args);
    }

    public interface IServerDbAPI
    {
        string AgrDatabase { get; }
    }

    public interface IReport
    {
        IReportAPI API { get; }
        IServerDbAPI DbAPI { get; }
        string ReportName { get; }
        string Client { get; }
        void StopReport(string message);
        void SetMessage(string message);
    }

    public interface IServerProgram
    {
        void Initialize(IReport report);
        void Run();
        void End();
    }

    public abstract class ServerProgramBase : IServerProgram
    {
        protected IReport Report { get; private set; }

        public virtual void Initialize(IReport report) => Report = report;

        public virtual void Run() { }

        public virtual void End() { }
    }

    /// <summary>The report a server program runs under: its name, client, database and log.</summary>
    public sealed class StandInReport : IReport, IReportAPI, IServerDbAPI
    {
        private readonly TextWriter _log;

        public StandInReport(string reportName, string client, TextWriter log)
        {
            ReportName = reportName;
            Client = client;
            _log = log ?? TextWriter.Null;
        }

        public IReportAPI API => this;
        public IServerDbAPI DbAPI => this;
        public string ReportName { get; }
        public string Client { get; }
        public string AgrDatabase => Path.GetFileNameWithoutExtension(ErpSettings.Get(ErpSettings.Database, "agresso"));
        public StringBuilder Log { get; } = new StringBuilder();
        public string StopMessage { get; private set; }

        public void WriteLog(string message, params object[] args)
        {
            var text = args == null || args.Length == 0 ? message : string.Format(message, args);
            Log.Append(text);
            _log.Write(text);
        }

        /// <summary>The report's message, shown with the order once the report is done.</summary>
        public string Message { get; private set; }

        public void SetMessage(string message) => Message = message;

        public void StopReport(string message)
        {
            StopMessage = message;
            WriteLog("Report stopped: " + message + Environment.NewLine);
        }
    }

    public partial class ServerAPI
    {
        private readonly Dictionary<string, string> _reportParameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Where the report server prints the reports a program calls.</summary>
        public TextWriter ReportOutput { get; set; } = TextWriter.Null;

        public void InitReportParameters() => _reportParameters.Clear();

        public void SetReportParameter(string name, string value) => _reportParameters[name] = value;

        /// <summary>
        /// Prints the called report: a help report lists the rows of the help tables its parameters
        /// name, in line order.
        /// </summary>
        public void CallReport(string reportName)
        {
            ReportOutput.WriteLine("--- report " + reportName + " ---");
            foreach (var parameter in _reportParameters)
            {
                var table = new DataTable();
                DatabaseContext.Current.Read("SELECT * FROM " + parameter.Value, table);
                var rows = table.Columns.Contains("line") ? table.Select("", "line") : table.Select();
                foreach (var row in rows)
                    ReportOutput.WriteLine(table.Columns.Contains("description")
                        ? row["description"].ToString()
                        : string.Join(" | ", row.ItemArray));
            }
        }
    }

    /// <summary>Report-result files: what a report stored for its order (acrrepfile, blob in acrprintblob).</summary>
    public static class ReportResultFiles
    {
        public sealed class ResultFile
        {
            public string Description { get; set; }
            public byte[] Content { get; set; }
        }

        public static List<ResultFile> Get(string reportName, int orderNo)
        {
            var sql = new Sql("SELECT f.description, b.blob_image FROM acrrepfile f LEFT JOIN acrprintblob b ON b.blob_id = f.blob_id WHERE f.report_name = @report_name AND f.orderno = @orderno ORDER BY f.sequence_no");
            sql["report_name"] = reportName;
            sql["orderno"] = orderNo;
            var table = new DataTable();
            DatabaseContext.Current.Read(sql, table);
            return table.Rows.Cast<DataRow>().Select(row => new ResultFile
            {
                Description = row["description"].ToString(),
                Content = row["blob_image"] as byte[]
            }).ToList();
        }
    }
}

namespace Agresso.Interface.Fundamentals.Reporting
{
    public interface IReportOrder
    {
        bool Load(string userId, string client, string menuId, int variant);
        void SetParam(string name, string value);
        bool Order(ref int orderNo);
    }

    /// <summary>
    /// Orders a report: the order (report, variant, client, user) and its parameters are recorded in
    /// acrrepord / acrrepordpar, numbered by the ORDERNO counter, for the report server to run.
    /// </summary>
    public sealed class ReportOrder : IReportOrder
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();
        private string _userId, _client, _reportName;
        private int _variant;

        public bool Load(string userId, string client, string menuId, int variant)
        {
            var sql = new Sql("SELECT func_name FROM asysmenu WHERE menu_id = @menu_id");
            sql["menu_id"] = menuId;
            string reportName = null;
            if (!DatabaseContext.Current.ReadValue(sql, ref reportName) || string.IsNullOrEmpty(reportName))
                return false;
            _userId = userId;
            _client = client;
            _reportName = reportName;
            _variant = variant;
            _parameters.Clear();
            return true;
        }

        public void SetParam(string name, string value) => _parameters[name] = value;

        public bool Order(ref int orderNo)
        {
            if (_reportName == null)
                return false;
            var number = (int)CurrentContext.Services.GetCounter().Get("ORDERNO", _client);
            var order = new Sql("INSERT INTO acrrepord (orderno, report_name, variant, client, user_id, status) VALUES (@orderno, @report_name, @variant, @client, @user_id, 'N')");
            order["orderno"] = number;
            order["report_name"] = _reportName;
            order["variant"] = _variant;
            order["client"] = _client;
            order["user_id"] = _userId;
            DatabaseContext.Current.Execute(order);
            foreach (var parameter in _parameters)
            {
                var par = new Sql("INSERT INTO acrrepordpar (orderno, param_name, param_value) VALUES (@orderno, @param_name, @param_value)");
                par["orderno"] = number;
                par["param_name"] = parameter.Key;
                par["param_value"] = parameter.Value;
                DatabaseContext.Current.Execute(par);
            }
            orderNo = number;
            return true;
        }

        /// <summary>The recorded order's report name, client, user and parameters (for the report server).</summary>
        public static bool Read(int orderNo, out string reportName, out string client, out string userId, Dictionary<string, string> parameters)
        {
            var table = new DataTable();
            var sql = new Sql("SELECT report_name, client, user_id FROM acrrepord WHERE orderno = @orderno");
            sql["orderno"] = orderNo;
            DatabaseContext.Current.Read(sql, table);
            reportName = client = userId = null;
            if (table.Rows.Count == 0)
                return false;
            reportName = table.Rows[0]["report_name"].ToString();
            client = table.Rows[0]["client"].ToString();
            userId = table.Rows[0]["user_id"].ToString();
            var pars = new DataTable();
            var parSql = new Sql("SELECT param_name, param_value FROM acrrepordpar WHERE orderno = @orderno");
            parSql["orderno"] = orderNo;
            DatabaseContext.Current.Read(parSql, pars);
            foreach (DataRow row in pars.Rows)
                parameters[row["param_name"].ToString()] = row["param_value"].ToString();
            return true;
        }

        /// <summary>Marks the order as done once the report server has run it.</summary>
        public static void Complete(int orderNo)
        {
            var sql = new Sql("UPDATE acrrepord SET status = 'T' WHERE orderno = @orderno");
            sql["orderno"] = orderNo;
            DatabaseContext.Current.Execute(sql);
        }
    }
}

namespace Agresso.Server.Foundation
{
    /// <summary>The ERP's own licence: the customer it is licensed to.</summary>
    public sealed class ActiveLicense
    {
        public string CustomerName { get; set; }
    }

    public interface IApplicationInfoService
    {
        ActiveLicense GetActiveLicense();
    }

    /// <summary>The customer name comes from the setting ERP_CUSTOMER, as the ERP's installation records it.</summary>
    internal sealed class ApplicationInfoService : IApplicationInfoService
    {
        public ActiveLicense GetActiveLicense() => new ActiveLicense { CustomerName = ErpSettings.Get("ERP_CUSTOMER", string.Empty) };
    }
}

namespace Agresso.Types
{
    public static partial class ValueUtil
    {
        public static byte[] ConvertStreamToByteArray(Stream stream)
        {
            if (stream is MemoryStream memory)
                return memory.ToArray();
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
