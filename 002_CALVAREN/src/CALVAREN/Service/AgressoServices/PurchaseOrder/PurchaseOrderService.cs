/*
 * Configures the shared ReportService for purchase orders. It names the LG04 report, the
 * batch-input and master tables, and the menu module, menu id and function id. It also hands the
 * base class one handler each for report parameters, batch-input rows and validation. The
 * constructor stores the service context in UseCase.Ctx.
 */
using CALVAREN.Service.AgressoServices.ReportBase;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PurchaseOrder
{
    internal sealed class PurchaseOrderService : ReportService
    {
        public PurchaseOrderService(CalvarenServiceContext ctx)
            : base(ctx)
        {
            // This runs after the base constructor, so any code reading UseCase.Ctx afterwards
            // sees this service's context.
            UseCase.Ctx = ctx;
        }

        internal override string ReportName
        {
            get
            {
                return "LG04";
            }
        }

        /// <summary>
        /// The parser returns the same table name, so the two should be changed together.
        /// </summary>
        internal override string TableName
        {
            get
            {
                return "algbatchinput";
            }
        }

        internal override string MasterFileTableName
        {
            get
            {
                return "apoheader";
            }
        }

        internal override string MenuModule
        {
            get
            {
                return "PO";
            }
        }

        internal override string MenuId
        {
            get
            {
                return "PO117";
            }
        }

        internal override string FuncId
        {
            get
            {
                return "117";
            }
        }

        internal override ReportHandler ReportHandler
        {
            get
            {
                return this.reportHandler;
            }
        }

        internal override BatchInputParser BatchInputParser
        {
            get
            {
                return this.batchInputParser;
            }
        }

        internal override ValidationHandler ValidationHandler
        {
            get
            {
                return this.validationHandler;
            }
        }

        /// <summary>
        /// Each service instance creates its three handlers once, and the properties above return
        /// those same instances on every call.
        /// </summary>
        private readonly ReportHandler reportHandler = new PurchaseOrderReportHandler();
        private readonly BatchInputParser batchInputParser = new PurchaseOrderBatchInputParser();
        private readonly ValidationHandler validationHandler = new PurchaseOrderValidationHandler();
    }
}
