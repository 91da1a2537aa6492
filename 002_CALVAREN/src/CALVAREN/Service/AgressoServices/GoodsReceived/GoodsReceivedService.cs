/*
 * Sets up the goods-received report service. It supplies the report name, the batch input table,
 * the menu module, the menu id and the function id for the ReportService base. Each instance
 * creates its own report handler, batch input parser and validation handler. The constructor also
 * assigns the context to UseCase.Ctx.
 */
using Agresso.Types;
using CALVAREN.Service.AgressoServices.ReportBase;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.GoodsReceived
{
    internal sealed class GoodsReceivedService : ReportService
    {
        private readonly ReportHandler _reportHandler = new GoodsReceivedReportHandler();
        private readonly BatchInputParser _batchInputParser = new GoodsReceivedBatchInputParser();
        /// <summary>
        /// The validation handler checks each received quantity against what is still open on the
        /// purchase order line, when that check is switched on.
        /// </summary>
        private readonly ValidationHandler _goodsReceivedValidationHandler = new GoodsReceivedValidationHandler();

        public GoodsReceivedService(CalvarenServiceContext ctx) : base(ctx)
        {
            UseCase.Ctx = ctx;
        }

        #region Report Constants

        internal override string ReportName
        {
            get { return "LG04"; }
        }

        internal override string TableName
        {
            get { return "algbatchinput"; }
        }

        internal override string MenuModule
        {
            get { return "PO"; }
        }

        internal override string MenuId
        {
            get { return "PO320"; }
        }

        internal override string FuncId
        {
            get { return "320"; }
        }

        #endregion

        internal override ReportHandler ReportHandler
        {
            get { return _reportHandler; }
        }

        internal override BatchInputParser BatchInputParser
        {
            get { return _batchInputParser; }
        }

        internal override ValidationHandler ValidationHandler
        {
            get { return _goodsReceivedValidationHandler; }
        }
    }
}
