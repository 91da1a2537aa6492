/*
 * Configures the shared report service for the stock withdrawal report: report name, table name,
 * menu module, menu id and function id. It also supplies the report handler, batch-input parser
 * and validation handler. Each of these three is created once per service instance, so the base
 * class gets the same object on every read of the property.
 */
using CALVAREN.Service.AgressoServices.ReportBase;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.StockWithdrawal
{
    internal sealed class StockWithdrawalService : ReportService
    {
        private readonly ReportHandler _stockWithdrawalReportHandler = new StockWithdrawalReportHandler();
        private readonly BatchInputParser _stockWithdrawalBatchInputParser = new StockWithdrawalBatchInputParser();
        private readonly ValidationHandler _stockWithdrawalValidationHandler = new ValidationHandler();

        public StockWithdrawalService(CalvarenServiceContext ctx) : base(ctx)
        {
            // The context goes to the base constructor and is also stored on UseCase.Ctx.
            UseCase.Ctx = ctx;
        }

        internal override string ReportName => "LG04";

        internal override string TableName => "algbatchinput";

        // Ange reportmodul.
        internal override string MenuModule => "ST";

        // Ange menyalternativ.
        internal override string MenuId => "ST48";

        /// <summary>
        /// Matches the numeric part of the ST48 menu id above.
        /// </summary>
        internal override string FuncId => "48";

        internal override ReportHandler ReportHandler => _stockWithdrawalReportHandler;

        internal override BatchInputParser BatchInputParser => _stockWithdrawalBatchInputParser;

        internal override ValidationHandler ValidationHandler => _stockWithdrawalValidationHandler;
    }
}
