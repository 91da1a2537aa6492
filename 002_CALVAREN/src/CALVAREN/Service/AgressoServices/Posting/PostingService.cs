/*
 * Sets up the posting report service. It gives the base ReportService fixed identifiers: report
 * GL07, a table name, menu module, menu id and function id. It also supplies the three helpers the
 * base works with: a PostingReportHandler for the parameter row, a PostingBatchInputParser and a
 * ValidationHandler.
 */
using CALVAREN.Service.AgressoServices.ReportBase;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Posting
{
    internal sealed class PostingService : ReportService
    {
        /// <summary>
        /// Each service instance creates its handler, parser and validator once. The override
        /// properties below return these same instances on every call.
        /// </summary>
        private readonly ReportHandler _reportHandler = new PostingReportHandler();
        private readonly BatchInputParser _batchInputParser = new PostingBatchInputParser();
        private readonly ValidationHandler _validationHandler = new ValidationHandler();

        public PostingService(CalvarenServiceContext calvarenContext) : base(calvarenContext)
        {
            UseCase.Ctx = calvarenContext;
        }

        #region Overrides of ReportService

        internal override string ReportName { get { return "GL07"; } }
        
        internal override string TableName { get { return "acrbatchinput"; } }
        
        internal override string MenuModule { get { return "BI"; } }
        
        internal override string MenuId { get { return "BI88"; } }

        internal override string FuncId { get { return "88"; } }
        
        internal override ReportHandler ReportHandler { get { return _reportHandler; } }
        
        internal override BatchInputParser BatchInputParser { get { return _batchInputParser; } }
        
        internal override ValidationHandler ValidationHandler { get { return _validationHandler; } }

        #endregion
    }
}
