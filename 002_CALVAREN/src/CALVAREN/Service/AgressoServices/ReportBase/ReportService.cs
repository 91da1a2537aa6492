/*
 * Orders a report from incoming master files. For each master file, HandleMasterFile prepares the
 * server parameters, report info and validation data, then writes the related rows as batch input
 * rows once the batch id is known to be new for the client. After parsing, UseCaseSave orders the
 * report only on its first call in a run, checks the output log and reports the order number.
 * BeforeStartParsing re-arms that single call, and ExtractErrors rewrites the base error text for
 * this flow.
 */
using CALVAREN.Service.AgressoServices.ReportBase.Custom;
using Agresso.Interface.Fundamentals.Attributes;
using System;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.ReportBase.DataBaseHelper;
using CALVAREN.Service.AgressoServices.ReportBase.Log;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;
using CALVAREN.Service.AgressoServices.ReportBase.Variant;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Exceptions;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.ReportBase
{
    internal abstract class ReportService : BaseMasterFileService<ICustomReportService, AttributeEntity>
    {
        protected ReportService(CalvarenServiceContext dataCarrier) : base(dataCarrier)
        {
        }

		/// <summary>
		/// Stays null unless a subclass overrides it; the value is passed unchanged to
		/// ValidateBeforeInsert as the table name.
		/// </summary>
		internal virtual string MasterFileTableName { get; }

		/// <summary>
		/// The default instance accepts every row and loads no data; subclasses swap in a handler
		/// that loads lookup data.
		/// </summary>
		internal virtual ValidationHandler ValidationHandler { get; } = new ValidationHandler();

		internal abstract string ReportName { get; }
        internal abstract string TableName { get; }

        internal abstract string MenuModule { get; }
        internal abstract string MenuId { get; }
        internal abstract string FuncId { get; }

        internal abstract ReportHandler ReportHandler { get; }
        internal abstract BatchInputParser BatchInputParser { get; }

        /// <summary>
        /// Once-per-run guard for ordering the report: true until UseCaseSave's first call, and
        /// reset to true by BeforeStartParsing.
        /// </summary>
        private bool doInit = true;

        private bool DoInit()
        {
            return doInit;
        }

        private void SetDoInit(bool initFinished)
        {
            doInit = initFinished;
        }

        /// <summary>
        /// Holds -1 until SaveReport writes the new order number through its out argument;
        /// ExtractErrors and the error messages read it.
        /// </summary>
        private int orderNumber = -1;

        private ServerParametersHelper cparameters;
        private ServerParametersHelper ServerParameters()
        {
            // Created on first use and then reused, so ReportName, MenuId, MenuModule and FuncId
            // are read only once per service instance.
            return cparameters ?? (cparameters = new ServerParametersHelper(ReportName, MenuId, MenuModule, FuncId));
        }

        protected internal override void GetEmptyDataCarrier()
        {
            base.GetEmptyDataCarrier();
            // Adds the client's validation data to the empty carrier so ValidateBeforeInsert can
            // read it while rows are inserted.
            CalvarenDataCarrier.Merge
                (ValidationHandler.SetValidationData(Ctx.Client));
        }

        protected internal override bool BeforeStartParsing()
        {
            // Re-arms ordering and clears the previous order number for each new parse run.
            SetDoInit(true);
            orderNumber = -1;
            return base.BeforeStartParsing();
        }

        // The method IBaseMasterFileService/BaseMasterFileService-> Select() cannot be used to fetch data, only TempTableQuery can be used
        protected internal override EntityQuery GetSelectQuery()
        {
            return null;
        }

        protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(IMasterFile mf)
        {
            return null;
        }

        protected override bool UseCaseSave()
        {
            // Later calls in the same run skip this block and return false.
            if (DoInit())
            {
                SetDoInit(false);
                // Removes the lookup data loaded for validation from the carrier before the
                // carrier is passed to SaveReport.
                ValidationHandler.DeleteValidationData(CalvarenDataCarrier);
                try
                {
                    if (UseCase.SaveReport
                        (ReportCustomizations.GetCustomClientContext
                            (ReportName, MenuId, MenuModule), CalvarenDataCarrier,
                            out orderNumber))
                    {
                        // If the output log check fails, the method returns false without adding
                        // the order-number message.
                        if (!LogFileReader.ProcessOutputLog(Ctx, ReportName, TableName, orderNumber))
                        {
                            return false;
                        }

                        Ctx.AddMessage
                            (string.Format
                                ("{0} Order number: {1}", ReportName,
                                    orderNumber));
                        return true;
                    }

                    // Empties the framework message queue, one message per line, to explain why
                    // SaveReport returned false; execution then falls through to return false.
                    var errorMessages = string.Empty;
                    while (Agresso.Foundation.AppContext.Message.Count > 0)
                    {
                        errorMessages += Agresso.Foundation.AppContext.Message.GetNextMessage().Message + Environment.NewLine;
                    }
                    Ctx.AddMessage(!string.IsNullOrEmpty(errorMessages) 
                        ? "Error: The report was not ordered. Details: " + errorMessages
                        : "Error: The report was not ordered. Could not extract the reason");
                }
                catch (Exception e)
                {
                    // The order number shown may still be -1 if the exception occurred before one
                    // was assigned.
                    Ctx.AddError(new Exception
                        (string.Format
                            ("Error: The report threw an unexpected error in order number {0}, see the UBW log. Details {1}",
                                orderNumber, e)));
                    return false;
                }
            }

            // Returns false here, because the guard is false after the first call.
            return DoInit();
        }

        protected override string ExtractErrors()
        {
            var errorMessages = base.ExtractErrors();

            if (Ctx.HasErrors())
            {
                // Errors already recorded on the context are reported there, so no extra text is
                // returned.
                return "";
            }

            // The base text can carry this success phrase; it is turned into a not-finished
            // message that includes the order number.
            if (errorMessages.Contains("Successfully saved. The report output has order number"))
            {
                return string.Format
                    ("Error the {0} process is not finished jet for the order number {1}, see the UBW log.",
                        ReportName, orderNumber);
            }

            return errorMessages;
        }

        internal override void HandleMasterFile(int instanceNumber, IMasterFile mf)
        {
            ReportCustomizations.HandleMasterFile(ReportName, MenuId);
            // Server parameters are set first, because they merge the variant data and report
            // parameters into the carrier that SetReportInfo then reads.
            ServerParameters().HandleServerParameters(UseCase, CalvarenDataCarrier, mf); // Handle ServerParameters
            ReportHandler.SetReportInfo(CalvarenDataCarrier, mf);
            ValidationHandler.SetValidationData(Ctx.Client);
            InsertReportMasterFile(mf);
        }

        private void InsertReportMasterFile(IMasterFile mf)
        {
            // A duplicate batch id for this client aborts the master file with a service exception
            // and inserts nothing.
            var batchId = mf.GetFieldValue<string>("BatchID");
            if (!BatchIdAlreadyExists(batchId))
            {
                InsertMasterFileWithRelatedData(mf);
            }
            else
            {
                throw new CalvarenServiceException(mf.Id,
                    "Error creating record, the batch id: " + batchId + ", is duplicated");
            }
        }

        private void InsertMasterFileWithRelatedData(IMasterFile mf)
        {
            // All related rows of one master file go in a single transaction, so a failure on any
            // row leaves none of them stored.
            DatabaseContext.Current.BeginTransaction();
            try
            {
                foreach (var row in mf.RelatedMasterFiles)
                {
                    // Rows rejected by validation are skipped silently and do not fail the master
                    // file.
                    if (!ValidationHandler.ValidateBeforeInsert(mf, row, CalvarenDataCarrier, MasterFileTableName, Ctx.Client))
                    {
                        continue;
                    }

                    var sql = BatchInputParser.GetBatchInputRowQuery(mf, row, CalvarenDataCarrier);
                    DatabaseContext.Current.Execute(sql);
                }

                DatabaseContext.Current.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Any exception from validation, query building or execution undoes the whole
                // transaction and is rethrown with the table name.
                DatabaseContext.Current.AbortTransaction();
                throw new CalvarenServiceException(mf.Id,
                    "Error creating record in " + TableName + "." + Environment.NewLine +
                    "Details: " + ex.Message);
            }
        }

        internal bool BatchIdAlreadyExists(string batchId)
        {
            // A null id is treated as empty, and single quotes are doubled, so A'1 becomes 'A''1';
            // the count is limited to the current client.
            var sqlString = "SELECT COUNT(*) from " + TableName + " WHERE batch_id = '" + (batchId ?? string.Empty).Replace("'", "''") +
                            "' AND client = '" + Ctx.Client + "'";
            int count = 0;
            DatabaseContext.Current.ReadValue(new Sql(sqlString),
                ref count);
            return count > 0;
        }
    }
}
