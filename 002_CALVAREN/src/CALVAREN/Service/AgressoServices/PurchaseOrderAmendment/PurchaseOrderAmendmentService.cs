/*
 * Maps incoming purchase order header master files onto header entities, checks field and status
 * changes, and saves them together with their detail and transaction lines. Before mapping, a data
 * carrier of the referenced articles that have amount_set = 1 is merged in, and inserts get the id
 * "0". MapToEntity copies and validates fields, checks the status transition and, on close or
 * terminate, pushes the new status down to the detail entities. BeforeSave copies each header's
 * order_id into an extra old_calvaren_id column and runs funds checking. JustAfterSave then uses
 * that column to find each saved order_id and rewrites linked DocumentArchive index values and
 * master file ids.
 */
using Agresso.Interface.AccountingStructure.Transactions;
using Agresso.Interface.CommitmentAccounting;
using Agresso.Interface.Fundamentals.WorkFlow;
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.ProcurementAndSales.PurchaseOrder;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PurchaseOrderAmendment;

internal sealed class PurchaseOrderAmendmentService : BaseMasterFileService<IPurchaseOrderRegistration, PurchaseOrderHeaderEntity>
{
    internal PurchaseOrderAmendmentService(CalvarenServiceContext ctx) : base(ctx) { }

    /// <summary>
    /// Table name under which the article rows read in GetAttachmentArticlesDataCarrier are stored.
    /// </summary>
    internal const string ProductsAmountSet = "ProductsAmountSet";
    private static readonly IVoucherNumberGenerator _voucherNumberGenerator = ObjectFactory.CreateInstance<IVoucherNumberGenerator>();


    /// <summary>
    /// These properties create a new instance on every access, so each call in BeforeSave works
    /// with a fresh object.
    /// </summary>
    private static IFundChecking SimpleFundsCheckingFactory => ObjectFactory.CreateInstance<IFundCheckingFactory>().Create<POTransDetailViewEntity>();
    private static IFundsCheckAction FundsCheckActionFactory => ObjectFactory.CreateInstance<IFundsCheckAction>();
    private static ICreateWorkflow WorkflowCreatorFactory => ObjectFactory.CreateInstance<ICreateWorkflow>();
    private static IPOCommitmentController PoCommitmentControllerFactory => ObjectFactory.CreateInstance<IPOCommitmentController>();

    /// <summary>
    /// Both helpers are built on each access from the shared context and data carrier, so they see
    /// the same rows as this service.
    /// </summary>
    private PurchaseOrderDetailMapper PoAmendmentDetailService => new(Ctx, CalvarenDataCarrier);
    private PurchaseOrderAmendmentTransDetailService PurchaseOrderAmendmentTransDetailService => new(Ctx, CalvarenDataCarrier);

    protected internal override void BeforeHandleMasterfile(IMasterFile mf, PurchaseOrderHeaderEntity ent)
    {
     
        base.BeforeHandleMasterfile(mf,ent);
        CalvarenDataCarrier.Merge(GetAttachmentArticlesDataCarrier(mf));
        if (mf.Operation == Common.Operation.Insert)
        {
            // BeforeSave later copies this id into old_calvaren_id, which lets JustAfterSave find
            // the row again by it.
            mf.SetNewId("0"); // for the insert to work correctly
        }
    }

    protected internal override void CallCustomRelationServices(IMasterFile mf, PurchaseOrderHeaderEntity ent)
    {
        PoAmendmentDetailService.SetRelations(mf, ent);
        PurchaseOrderAmendmentTransDetailService.SetRelations(mf, ent);
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile mf)
    {
        TempTableQuery query = new TempTableQuery()
            .AppendExpression("client",TempTableOperator.Equal, Client)
            .And()
            .AppendExpression("order_id",TempTableOperator.Equal, mf.Id);
        return query;
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        EntityQuery query = new EntityQuery(typeof(PurchaseOrderHeaderEntity));
        query
            .AddFilter("client", Client)
            .AddFilter("order_id", BinOpType.IsIn, this.GetIdFilter());

        return query;
    }

    protected internal override DataCarrier UseCaseSelect(EntityQuery query)
    {
        DataCarrier dc = base.UseCaseSelect(query);
        // Rows with delivery flag D show the delivery date as their description. AcceptChanges
        // keeps this display change from marking the row modified, which ValidateStatus would
        // otherwise treat as an update.
        foreach (PurchaseOrderHeaderEntity ent in dc.GetEntities<PurchaseOrderHeaderEntity>()
                     .Where(a => a.DeliveryFlag == "D"))
        {
            ent.DeliveryDescr = ent.DelivDate.ToShortDateString();
            ent.AcceptChanges();
        }
        return dc;
    }

    protected internal override bool BeforeSave()
    {
        // Helper column that keeps the pre-save order_id of each header row, so JustAfterSave can
        // match master file ids to the order_id the row has after saving.
        CalvarenDataCarrier.GetTable<PurchaseOrderHeaderEntity>().AddColumn("old_calvaren_id", typeof(long));
        foreach (IRow row in CalvarenDataCarrier.GetRows("apoheader"))
        {
            // Setting the helper column changes the row state, so rows that were unchanged are
            // reset and are not saved as edits.
            RowStateType beforeState = row.RowState;
            row.SetLong("old_calvaren_id", row.GetLong("order_id"));
			if (beforeState == RowStateType.Unchanged)
			{
				row.AcceptChanges();
			}
		}
        string requestDescription;
        int amount;
        // The save is blocked only when the new funds checking is enabled, the simple check fails,
        // and the configured action is "2". requestDescription is used only when all three hold,
        // so it is always assigned by then.
        if (SimpleFundsCheckingFactory.IsNewFundsCheckingEnabled(Ctx.Client, PoCommitmentControllerFactory.ElementType) 
            && !SimpleFundsCheckingFactory.SimpleCheckTransactions(Ctx.Client, CalvarenDataCarrier, PoCommitmentControllerFactory, out requestDescription, out amount) 
            && FundsCheckActionFactory.GetFundsCheckingAction<POTransDetailViewEntity>(CalvarenDataCarrier) == "2")
        {
            // The error names the order id of the first header in the carrier, or is empty if
            // there is none.
            Ctx.AddError(string.Format("OrderId: {0}, {1}", CalvarenDataCarrier.Get<PurchaseOrderHeaderEntity>()?.OrderId, requestDescription));
            return false;
        }

        return base.BeforeSave();
    }


    protected internal override void JustAfterSave(bool savedReally)
    {
        if (!savedReally)
        {
            return;
        }
        // Only master files that carry a DocumentArchive related master file need their id and
        // archive index updated.
        foreach (var ent in Ctx.MasterFiles
                     .Where(a => a.RelatedMasterFiles.Any(related => related.MasterFileName == "DocumentArchive")))
        {
            // Example: an insert has master file id 0, so the row with old_calvaren_id = 0 is
            // found. If its order_id is 1234 after saving, the index value '0' becomes "1234" and
            // the master file id is set to "1234".
            long oldId = CalvarenDataCarrier.SelectOne("apoheader", "old_calvaren_id = "+ ent.Id).GetLong("order_id");
            string newId = oldId.ToString();
            IRow msgRow = CalvarenDataCarrier.SelectOne("adsVIRTUALindexvalue", "index_value = '" + ent.Id + "'");
            // When no archive index row matches, the master file keeps its old id.
            if (msgRow == null) continue;
            ent.SetNewId(newId);
            msgRow.SetString("index_value", newId);
        }
        
    }

    protected internal override void MapToEntity(IMasterFile mf, PurchaseOrderHeaderEntity ent)
    {
        // The status before mapping is kept so the transition can be checked and reverted later.
        string oldStatus = ent.Status.Clone() as string;

        // Inserts require a posting cycle and a number type. Updates drop both fields so they are
        // not mapped.
        SetNewPOTranIdAndVoucherType(ent, mf);
        SetAndValidateIfValueIsDifferent(ent, mf, "AparId", "apar_id");
        SetAndValidateIfValueIsDifferent(ent, mf, "ContractId", "contract_id");
        // The order type can only be set on insert. An update that sends a different value gets a
        // column error instead.
        if (mf.Operation == Operation.Insert)
        {
            SetAndValidateIfValueIsDifferent(ent, mf, "OrderType", "order_type");
        }
        else if (mf.FieldExists("OrderType", true) && ent.OrderType != mf.GetFieldValue<string>("OrderType"))
        {
            ent.SetColumnError("order_type", "Error you can't update the Order Type.");
        }

        SetAndValidateIfValueIsDifferent(ent, mf, "Period", "period");
        SetAndValidateIfValueIsDifferent(ent, mf, "MainAparId", "main_apar_id");
        SetAndValidateIfValueIsDifferent(ent, mf, "AparDTypeCol", "apar_d_type");
        SetAndValidateIfValueIsDifferent(ent, mf, "AparRefType", "apar_ref_type");
        SetAndValidateIfValueIsDifferent(ent, mf, "AparDId", "apar_d_id");
        SetAndValidateIfValueIsDifferent(ent, mf, "AparRefId", "apar_ref_id");
        SetAndValidateIfValueIsDifferent(ent, mf, "DeliveryFlag", "delivery_flag");
        SetAndValidateIfValueIsDifferent(ent, mf, "Warehouse", "warehouse");
        SetAndValidateIfValueIsDifferent(ent, mf, "ControlQuantityDelivered", "control_qty_delivered");
        SetAndValidateIfValueIsDifferent(ent, mf, "ControlAmountOrdered", "control_amt_ordered");
        SetAndValidateIfValueIsDifferent(ent, mf, "ControlAmountDelivered", "control_amt_delivered");
        SetAndValidateIfValueIsDifferent(ent, mf, "HeaderTextCode", "header_text");
        SetAndValidateIfValueIsDifferent(ent, mf, "FooterTextCode", "footer_text");
        MapEntityFromMasterFile(ent, mf);
        base.MapToEntity(mf, ent);
        // Validates the seven dimension value columns, dim_value_1 to dim_value_7, against their
        // DimValue master file fields.
        for (int dimNumber = 1; dimNumber <= 7; dimNumber++)
            ValidateField(ent, mf, $"dim_value_{dimNumber}", $"DimValue{dimNumber}");

        ValidateStatus(ent, mf, oldStatus);
        if (oldStatus != ent.Status)
        {
            switch (ent.Status)
            {
                case "T":
                case "C":
                    // A close or terminate is only cascaded to existing orders. New rows cannot
                    // reach this status because ValidateStatus rejects C or T on insert.
                    if (ent.RowState != RowStateType.Added)
                    {
                        //Close or terminate POTran if they are not in a workflow
                        if ((ent.Status == "T" || ent.Status == "C") && HasWorkflowActionInProgress(ent))
                        {
                            Ctx.AddError(
                                $"Cannot set status \"{ent.Status}\" for order id \"{ent.OrderId}\" as it's still in workflow");
                            return;
                        }

                        bool ignore = false;
                        Ctx.AddMessage(
                            $"Purchase Order: {ent.OrderId} has a new status \"{ent.Status}\". Ignoring the detail lines");
                        // The incoming detail master files are dropped, and the header status is
                        // applied directly to the detail entities instead.
                        mf.RelatedMasterFiles.RemoveAll(a => a.MasterFileName == "PurchaseOrderAmendment_Details");
                        //Block POTran closing if some PO details are not fitted
                        foreach (PurchaseOrderDetailEntity poDet in ent.Details<PurchaseOrderDetailEntity>()
                                     .Where(detail => detail.Status != ent.Status))
                        {
                            // Any detail that may not take the new status makes the header fall
                            // back to its old status. Details updated earlier in the loop keep
                            // their new status.
                            if (PoAmendmentDetailService.IsStatusChangeAllowed(poDet, ent.Status))
                            {
                                poDet.Status = ent.Status;
                            }
                            else
                            {
                                ignore = true;
                            }
                        }

                        if (ignore)
                        {
                            ent.Status = oldStatus;
                        }
                    }

                    break;
                default:
                    break;
            }
        }
        //This bit is only valid for Delivery Flag = D
        if (ent.DeliveryFlag == "D" && DateTime.TryParse(ent.DeliveryDescr, out DateTime dt))
        {
            ent.DeliveryDescr = dt.ToShortDateString();
        }
    }

    /// <summary>
    /// Returns true at the first PO transaction line, across all details, that is in workflow state
    /// "W" while the PO workflow is in use for its client.
    /// </summary>
    private bool HasWorkflowActionInProgress(PurchaseOrderHeaderEntity ent)
    {
        foreach (POTransDetailViewEntity poTran in ent.Details<PurchaseOrderDetailEntity>()
                     .SelectMany(detail => detail.Details<POTransDetailViewEntity>()))
        {
            if (WorkflowCreatorFactory.IsWorkflowInUse(poTran.Client, "PO")
                && poTran.WfState == "W")
            {
                return true;
            }
        }
        return false;
    }
    
    private void SetNewPOTranIdAndVoucherType(PurchaseOrderHeaderEntity ent, IMasterFile mf)
    {
        if (mf.Operation == Operation.Insert)
        {
            if (!mf.HasFieldWithValue("TransId"))
            {
                ent.SetColumnError("trans_id", "You must specify a posting cycle when inserting a new order");
            }

            if (!mf.HasFieldWithValue("VoucherType"))
            {
                ent.SetColumnError("voucher_type", "You must specify a number type when inserting a new order");
            }

            if (!ent.HasErrors)
            {
                // Runs only when both fields are present. int.Parse throws if TransId is not an
                // integer.
                ent.TransId = int.Parse(mf.GetFieldValue<string>("TransId"));
                ent.VoucherType = mf.GetFieldValue<string>("VoucherType");
            }
        }
        else if (mf.Operation != Operation.Insert)
        {
            RemoveField(mf, "TransId", false);
            RemoveField(mf, "VoucherType", false);
        }
    }

    /// <summary>
    /// Example: an existing order with status "N" and incoming "C" passes. The same order with
    /// incoming "O" gets an error. Any order already "T" or "F" gets an error whatever is sent. A
    /// "C" order gets an error only if mapping modified it.
    /// </summary>
    private static void ValidateStatus(PurchaseOrderHeaderEntity ent, IMasterFile mf, string currentStatus)
    {
        switch (currentStatus)
        {
            case "C":
                if (ent.RowState == RowStateType.Modified)
                {
                    ent.SetColumnError("status",
                        "You can't update any field if the status is Closed.");
                }
                break;
            
            case "T":
            case "F":
                ent.SetColumnError("status",
                    "You can't update any field if the status is Finished or Terminated.");
                return;
        }

        // When no status is sent, only the checks on the current status apply.
        string mfNewStatus = mf.GetFieldValue<string>("Status");
        if (mfNewStatus == null)
        {
            return;
        }

        if (currentStatus == mfNewStatus && ent.RowState != RowStateType.Added)
        {
            return;
        }
        // Statuses not listed below, such as "N", pass without further checks.
        if (mfNewStatus is "C" or "T")
        {
            if (ent.RowState == RowStateType.Added)
            {
                ent.SetColumnError("status",
                    "You can't insert a masterfile with status " + mfNewStatus +
                    ". Insert first with status \"´N\" and then close or terminate it");
                return;
            }
        }
        else if (mfNewStatus is "A" or "O" or "F")
        {
            switch (ent.RowState)
            {
                case RowStateType.Added:
                    ent.SetColumnError("status",
                        "You can't insert a masterfile with status " + mfNewStatus + ".");
                    return;
                case RowStateType.Modified:
                    ent.SetColumnError("status",
                        "You can't update the masterfile status to " + mfNewStatus + ".");
                    break;
            }
        }
    }

    private DataCarrier GetAttachmentArticlesDataCarrier(IMasterFile mf)
    {
        // Quotes in article codes are doubled so they stay inside the SQL string literals of the
        // IN list.
        var articles = mf.RelatedMasterFiles
            .Select(related => related.GetFieldValue<string>("Article"))
            .Select(article => article?.Replace("'", "''"))
            .ToArray();
        string sql = "SELECT article from algarticle WHERE client = '" + Client + "' and amount_set = 1 and article in ('" + string.Join("','", articles) + "')";
        DataCarrier dc = new DataCarrier();
        DatabaseContext.Current.Read(sql, dc, ProductsAmountSet);
        return dc;
    }
}
