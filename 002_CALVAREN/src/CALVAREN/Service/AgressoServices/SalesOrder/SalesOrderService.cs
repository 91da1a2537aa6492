/*
 * Ties the sales-order pieces together for the ReportService base: the LG04 report name, the
 * algbatchinput and asoheader tables, the SO103 menu entry, and one parser, report handler and
 * validation handler per service object.
 */
using CALVAREN.Service.AgressoServices.ReportBase;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.SalesOrder
{
    internal sealed class SalesOrderService : ReportService
    {
        /// <summary>
        /// Each service object creates its handlers once and returns the same instances from the
        /// properties below.
        /// </summary>
        private readonly ReportHandler _reportHandler = new SalesOrderReportHandler();
        private readonly BatchInputParser _batchInputParser = new SalesOrderBatchInputParser();
        private readonly ValidationHandler _validationHandler = new SalesOrderValidationHandler();

        public SalesOrderService(CalvarenServiceContext ctx) : base(ctx)
        {
            // Stores the context on UseCase as well as passing it to the base.
            UseCase.Ctx = ctx;
        }

        internal override string ReportName => "LG04";
        internal override string TableName => "algbatchinput";
        internal override string MasterFileTableName => "asoheader";
        internal override string MenuModule => "SO";
        internal override string MenuId => "SO103";
        internal override string FuncId => "103";
        internal override ReportHandler ReportHandler => _reportHandler;
        internal override BatchInputParser BatchInputParser => _batchInputParser;

        internal override ValidationHandler ValidationHandler => _validationHandler;
    }
}
