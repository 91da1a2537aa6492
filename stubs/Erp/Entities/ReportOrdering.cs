// Stand-in for the ERP SDK's report-ordering use case the batch-input services call (see README):
// the report's variant and parameters are read into the carrier and the report is ordered through
// the report-order tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Foundation.Caching
{
    public interface IExtendedCacheManager<T>
    {
        void SetValue(string key, T value);
    }

    public class ExtendedMenuItem
    {
        public ExtendedMenuItem(string menuId) { MenuId = menuId; }
        public string MenuId { get; }
        public string MenuArgument { get; set; }
        public Agresso.Interface.CoreServices.ApplicationFunctionType FunctionType { get; set; }
        public Agresso.Interface.CoreServices.ApplicationMenuTreeType TreeType { get; set; }
    }
}

namespace Agresso.Interface.CoreServices
{
    public enum ApplicationFunctionType { CALVARENFunction }

    public enum ApplicationMenuTreeType { CALVARENConsole }

    /// <summary>The report variant and its session properties.</summary>
    public interface IRepOrderSetup
    {
        void SetProperties(ClientContext client);
        DataCarrier GetVariantData(ClientContext client, int variant, bool useRepCntMacro);
    }

    /// <summary>Orders an ERP report for the rows a batch-input service has written.</summary>
    public class CustomReportUseCase : EntityUseCase, IRepOrderSetup
    {
        private int _variant;
        private string _serverQueue;

        public CustomReportUseCase() : base(typeof(AttributeEntity)) { }

        public void SetVariantId(int variant) => _variant = variant;

        public void SetProperties(ClientContext client) { }

        /// <summary>The parameters of the report's variant (aagrepparam) as rows of "reportdata".</summary>
        public DataCarrier GetVariantData(ClientContext client, int variant, bool useRepCntMacro)
        {
            var dc = new DataCarrier();
            if (ErpTables.Exists("aagrepparam"))
                EntityStore.LoadTable(dc, "reportdata", new Sql("SELECT * FROM aagrepparam WHERE variant = @variant AND report_name = @report_name")
                    { ["variant"] = variant, ["report_name"] = client.MenuArgument?.Split(';')[0] ?? string.Empty });
            return dc;
        }

        /// <summary>The report's parameters as one "repparamdata" row, one column per variant parameter.</summary>
        public DataCarrier GetRepParamData(ClientContext client, DataCarrier dataCarrier)
        {
            var row = dataCarrier.Get("repparamdata") ?? dataCarrier.AddRow("repparamdata");
            foreach (var parameter in dataCarrier.GetRows("reportdata"))
                row[parameter.GetString("param_id")] = parameter.GetString("param_def");
            return dataCarrier;
        }

        public void SetServerQueue(ClientContext client, string serverQueue) => _serverQueue = serverQueue;

        /// <summary>Orders the menu's report with the repparamdata values as its parameters.</summary>
        public bool SaveReport(ClientContext client, DataCarrier dataCarrier, out int orderNo)
        {
            orderNo = -1;
            var menuId = client.MenuArgument?.Split(';').Last();
            var order = new ReportOrder();
            if (!order.Load(Agresso.Foundation.AppContext.Session.UserId, client.Client, menuId, _variant)) return false;
            var parameters = dataCarrier.GetRows("repparamdata").FirstOrDefault();
            if (parameters != null)
                foreach (var column in parameters.Columns)
                    order.SetParam(column, parameters.GetString(column));
            if (_serverQueue != null) order.SetParam("server_queue", _serverQueue);
            if (!order.Order(ref orderNo)) return false;
            // The order goes on the server queue, where the report server takes it.
            Agresso.ServerExtension.ReportServer.Run(orderNo);
            return true;
        }
    }
}

namespace Agresso.Interface.Fundamentals.Reporting
{
    public class RepfileEntity : EntityBase
    {
        public RepfileEntity(IRow row) : base(row) { }
        public long BlobId { get => Get<long>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
    }

    /// <summary>The result files (log, output) of a report run.</summary>
    public interface IReportFile
    {
        DataCarrier GetReportFileDetails(string client, string reportName, int orderNo, string fileType);
        byte[] GetReportAsBytes(long blobId);
    }

    internal sealed class ReportFile : IReportFile
    {
        private static readonly Dictionary<long, byte[]> Contents = new Dictionary<long, byte[]>();

        /// <summary>The run's result files; blob ids number them per order.</summary>
        public DataCarrier GetReportFileDetails(string client, string reportName, int orderNo, string fileType)
        {
            var dc = new DataCarrier();
            var files = Agresso.ServerExtension.ReportResultFiles.Get(reportName, orderNo);
            for (int i = 0; i < files.Count; i++)
            {
                var file = dc.Create<RepfileEntity>();
                file.BlobId = (long)orderNo * 1000 + i;
                file.Description = files[i].Description;
                lock (Contents) Contents[file.BlobId] = files[i].Content;
            }
            return dc;
        }

        public byte[] GetReportAsBytes(long blobId)
        {
            lock (Contents) return Contents.TryGetValue(blobId, out var content) ? content : null;
        }
    }
}
