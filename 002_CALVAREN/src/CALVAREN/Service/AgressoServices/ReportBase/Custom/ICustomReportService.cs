using Agresso.Foundation;
using Agresso.Meta;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.ReportBase.Custom
{
    /// <summary>
    /// The use case the batch-input services order their ERP report through (implemented by
    /// CustomReportService).
    /// </summary>
    internal interface ICustomReportService : IUseCase
    {
        CalvarenServiceContext Ctx { get; set; }

        bool SaveReport(ClientContext client, DataCarrier dataCarrier, out int orderNo);

        DataCarrier GetRepParamData(ClientContext client, DataCarrier dataCarrier);

        void SetServerQueue(ClientContext client, string serverQueue);
    }
}
