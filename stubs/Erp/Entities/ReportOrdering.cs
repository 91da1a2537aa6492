// Stand-in for the ERP SDK's report-ordering types the batch-input services use (see README): the
// report-order setup interface, menu items and the result files of a report run (the setup manager
// itself is in Managers/OriginalManagers.cs).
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
}

namespace Agresso.Interface.CoreServices
{
    public enum ApplicationFunctionType { CALVARENFunction }

    public enum ApplicationMenuTreeType { CALVARENConsole, Menu }

    public class ExtendedMenuItem
    {
        public ExtendedMenuItem(string menuId) { MenuId = menuId; }
        public string MenuId { get; }
        public string MenuArgument { get; set; }
        public Agresso.Interface.CoreServices.ApplicationFunctionType FunctionType { get; set; }
        public Agresso.Interface.CoreServices.ApplicationMenuTreeType TreeType { get; set; }
    }


    /// <summary>The report variant and its session properties.</summary>
    public interface IRepOrderSetup
    {
        void SetProperties(ClientContext client);
        DataCarrier GetVariantData(ClientContext client, int variant, bool useRepCntMacro);
    }
}

namespace Agresso.Interface.Fundamentals.Reporting
{
    public interface IReportParam { }

    public enum ValidationType { None, CodeDescription }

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
