/*
 * Turns each master file into a report order. HandleMasterFile registers the menu item, loads the
 * report variant into the current carrier, creates a record from the record set, and then inserts
 * the related rows into the result table. UseCaseSave then processes the carrier, saves the report
 * through the use case and logs the returned order number, or reports why ordering failed.
 * Subclasses supply the report, table, template, output kind and culture names, the record set and
 * the result table. BeforeStartParsing resets the save flag and order number that UseCaseSave and
 * ExtractErrors read.
 */
using System;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Utils;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase.Custom;
using CALVAREN.Service.Base;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Meta;
using Agresso.Types;
abstract class ReportOrderBase : MasterFileImporter<ICustomReportService, AttributeEntity>
{
    internal abstract string GetReportName();
    internal abstract string GetTableName();
    internal abstract string GetOutputKind();
    internal abstract string GetTemplateName();
    internal abstract string GetCulture();
    internal abstract ReportJobBase GetRecordSet();
    internal abstract BatchRecordBase GetResultTable();

    private readonly string reportTitle;
    private readonly ReportCarrierBuilder dataCarrierBuilder = new ReportCarrierBuilder();
    /// <summary>
    /// Created on first use by GetVariantLoader and then reused for the life of this instance.
    /// </summary>
    private ReportVariantLoader variantLoader;

    private bool shouldSave = true;
    /// <summary>
    /// Stays -1 until SaveReport writes it through its out parameter; it appears in the success,
    /// exception and ExtractErrors messages.
    /// </summary>
    private int orderNumber = -1;

    protected ReportOrderBase(CalvarenServiceContext context) : base(context)
    {
	}

    internal virtual string GetReportTitle()
    {
        return reportTitle;
    }

    internal virtual ReportCarrierBuilder GetDataCarrier()
    {
        return dataCarrierBuilder;
    }

    private bool ShouldSave()
    {
        return shouldSave;
    }

    private void SetShouldSave(bool value)
    {
        shouldSave = value;
    }

    private ReportVariantLoader GetVariantLoader()
	{
		// The four subclass values are read only on the first call, so later changes to them do
		// not reach the cached loader.
		return variantLoader ?? (variantLoader = new ReportVariantLoader(GetReportName(), GetTemplateName(), GetOutputKind(), GetCulture()));
	}

    protected internal override void GetEmptyDataCarrier()
    {
        base.GetEmptyDataCarrier();

        // Adds the builder's client-specific carrier contents to the empty carrier the base class
        // prepared.
        GetCurrentCarrier().Merge(GetDataCarrier().CreateCarrier(GetServiceContext().Client));
    }

    protected internal override bool BeforeStartParsing()
    {
        SetShouldSave(true);

        // Clears the number from any earlier save so that messages from this run cannot show it.
        orderNumber = -1;

        return base.BeforeStartParsing();
    }

    protected internal override Agresso.Foundation.EntityQuery GetSelectQuery()
    {
        return null;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        return null;
    }

    protected override bool UseCaseSave()
    {
        if (ShouldSave())
        {
            // The builder processes the carrier before the save, so SaveReport receives the
            // processed contents.
            GetDataCarrier().ProcessCarrier(GetCurrentCarrier());
            try
            {
                // On a successful save, orderNumber is then used to process the report log for
                // this table; if that returns false, UseCaseSave returns false without adding the
                // order-number message.
                if (GetUseCase().SaveReport(MenuContextHelper.CreateClientContext(GetReportName(), GetTemplateName(), GetOutputKind()), this.GetCurrentCarrier(), out orderNumber))
                {
                    if (!ReportLogProcessor.ProcessReportLog(GetServiceContext(), GetReportName(), GetTableName(), orderNumber))
                        return false;
                    GetServiceContext().AddMessage($"{GetReportName()} Order number: {orderNumber}");
                    return true;
                }
                var message = string.Empty;
                // Drains every pending AppContext message into one newline-separated string; if
                // none is pending, the generic "could not extract the reason" text is used.
                while (Agresso.Foundation.AppContext.Message.Count > 0)
                    message += Agresso.Foundation.AppContext.Message.GetNextMessage().Message + Environment.NewLine;

			    GetServiceContext().AddMessage(!string.IsNullOrEmpty(message)
		        ? "Error: The report was not ordered. Details: " + message
		        : "Error: The report was not ordered. Could not extract the reason");
			    return false;
		    }
			catch (Exception e)
            {
				// orderNumber is still -1 here unless SaveReport assigned it before the exception.
				GetServiceContext().AddError(new Exception($"Error: The report threw an unexpected error in order number {orderNumber}, see the UBW log. Details {e}"));
				return false;
			}
        }
        // Reaching this line means saving is disabled, so the result reflects that setting.
        return ShouldSave();
    }

    protected override string ExtractErrors()
    {
        var result = base.ExtractErrors();
        // When the service context already holds errors, the base text is dropped and an empty
        // string is returned.
        if (GetServiceContext().HasErrors())
        {
	        return "";
        }

        // A base result that contains the success phrase is replaced by a message naming the
        // report and the current orderNumber.
        if (result.Contains("Successfully saved. The report output has order number"))
	        return $"Error the {GetReportName()} process is not finished jet for the order number {orderNumber}, see the UBW log.";

        return result;
    }

    internal override void HandleMasterFile(int lineNumber, IMasterFile masterFile)
    {
        // The steps run in this order: menu registration, variant load, record creation, carrier
        // creation, then order parameters.
        MenuContextHelper.RegisterMenuItem(GetReportName(), GetTemplateName());
        GetVariantLoader().LoadVariant(GetUseCase(), GetCurrentCarrier(), masterFile);
        GetRecordSet().CreateRecord(GetCurrentCarrier(), masterFile);
        GetDataCarrier().CreateCarrier(GetServiceContext().Client);

        // Insert into orderParamreter
        InsertOrderParameters(masterFile);
    }

    private void InsertOrderParameters(IMasterFile masterFile)
    {
	    var batchId = masterFile.GetFieldValue<string>("BatchID");
	    // A batch id already used for this client throws IdMessageException with the master file
	    // id, so no related rows are inserted.
	    if (!BatchIdExists(batchId))
	    {
		    // Successful
		    InsertRelatedRecords(masterFile);
	    }
	    else
	    {
		    throw new IdMessageException(masterFile.Id, $"Error creating record, the batch id: {batchId}, is duplicated");
	    }
    }

	private void InsertRelatedRecords(IMasterFile masterFile)
    {
        // All related rows of one master file share a transaction, and any failure aborts it and
        // rethrows with the table name and the inner message.
        Agresso.Foundation.DatabaseContext.Current.BeginTransaction();
        try
        {
            foreach (var item in masterFile.RelatedMasterFiles)
            {
                // Rows that CanApplyRow rejects are skipped without any message.
                if (!GetDataCarrier().CanApplyRow(masterFile, item, GetCurrentCarrier(), GetReportTitle(), GetServiceContext().Client))
                    continue;
                var sql = GetResultTable().BuildInsertSql(masterFile, item,
                    GetCurrentCarrier());
                Agresso.Foundation.DatabaseContext.Current.Execute(sql);
            }
            Agresso.Foundation.DatabaseContext.Current.CommitTransaction();
        }
        catch (Exception ex)
        {
            Agresso.Foundation.DatabaseContext.Current.AbortTransaction();
            throw new IdMessageException(masterFile.Id, "Error creating record in " + GetTableName() + "." + Environment.NewLine + "Details: " + ex.Message);
        }
    }

    /// <summary>
    /// Check if this batchid is already used by an other order
    /// </summary>
    /// <returns>True if there exist orders with this batch id</returns>
    internal bool BatchIdExists(string batchId)
    {
        // A null batch id is matched as an empty string, and quotes are doubled, so "A'1" becomes
        // 'A''1'; a count above zero means the id is already taken for this client.
        string sql = "SELECT COUNT(*) from " + GetTableName() + " WHERE batch_id = '" + (batchId ?? string.Empty).Replace("'", "''") + "' AND client = '" + GetServiceContext().Client + "'";
        int count = 0;
        Agresso.Foundation.DatabaseContext.Current.ReadValue(new Agresso.Foundation.Sql(sql), ref count);
        return count > 0;
    }
}
