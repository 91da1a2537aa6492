using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Meta;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.ReportBase.Custom
{
    /// <summary>
    /// The use case the batch-input services order their ERP report through (implemented by
    /// CustomReportService).
    /// </summary>
    internal interface ICustomReportService : IUseCase, IRepOrderSetup
    {
        CalvarenServiceContext Ctx { get; set; }

        bool SaveReport(ClientContext client, DataCarrier dataCarrier, out int orderNo);

        DataCarrier GetRepParamData(ClientContext client, DataCarrier dataCarrier);

        bool SetServerQueue(ClientContext client, string serverQueue);
    }
}
