using Agresso.Interface.CoreServices;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.ReportBase.Custom
{
    /// <summary>
    /// The ICustomReportService the batch-input services order their report through. CustomReportService
    /// passes these calls on to the ERP's report-order setup through the ERP's manager framework
    /// (CustomReportManager), which is not in the build; this one calls the ERP's report-order setup
    /// use case directly and keeps the service context as CustomReportService does.
    /// </summary>
    internal sealed class ReportOrderSetupService : CustomReportUseCase, ICustomReportService
    {
        public CalvarenServiceContext Ctx { get; set; }
    }
}
