// --------------------------------------------------------------------
//  Service     StockEntryService
//  ENVIRONMENT
//	Language	:	C#
//  DESCRIPTION
//      Service for Stock Entry.
// --------------------------------------------------------------------
using CALVAREN.Service.AgressoServices.ReportBase;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.StockEntry
{
    // --------------------------------------------------------------------
    /// <summary>
    /// Report service for stock entry. It supplies the report handler, the batch input parser
    /// and the validation handler used to process stock entry batch input.
    /// </summary>
    internal sealed class StockEntryService : ReportService
    {
        /// <summary>
        /// One handler, parser and validator per service instance, returned unchanged by the
        /// properties below.
        /// </summary>
        private readonly ReportHandler m_ReportHandler = new StockEntryReportHandler();
        private readonly BatchInputParser m_BatchInputParser = new StockEntryBatchInputParser();
        private readonly ValidationHandler m_ValidationHandler = new ValidationHandler();

        // --------------------------------------------------------------------
        /// <summary>
        /// Sets the Base storage properties on construction.
        /// </summary>
        /// <param name="ctx">The context.</param>
        // --------------------------------------------------------------------
        public StockEntryService(CalvarenServiceContext ctx) : base(ctx)
        {
            // The use case shares this service's context, so client and error reporting go through
            // the same context.
            UseCase.Ctx = ctx;
        }

        // --------------------------------------------------------------------
        /// <summary> 
        /// Report name.
        /// </summary>
        internal override string ReportName => "LG04";

        /// <summary> 
        /// Table name. 
        /// </summary>   
        internal override string TableName => "algbatchinput";

        /// <summary> 
        /// Menu Module. 
        /// </summary>   
        internal override string MenuModule => "ST";

        /// <summary> 
        /// Menu Id. 
        /// </summary>   
        internal override string MenuId => "ST48";

        /// <summary> 
        /// Func Id. 
        /// </summary>   
        internal override string FuncId => "48";

        /// <summary>
        /// The report handler fills the LG04 job parameters with trans_type 49.
        /// </summary>
        internal override ReportHandler ReportHandler => m_ReportHandler;

        /// <summary>
        /// The parser writes stock entry rows with trans_type 49.
        /// </summary>
        internal override BatchInputParser BatchInputParser => m_BatchInputParser;

        internal override ValidationHandler ValidationHandler => m_ValidationHandler;

    } // eoc
} // eon
