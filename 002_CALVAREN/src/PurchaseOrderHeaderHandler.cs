/*
 * Imports purchase order header master files into the purchase order registration through the
 * generic master-file importer. Before each master file is handled, the articles on its related
 * files that have amount_set = 1 are read and merged into the shared data container, and inserts
 * get the id "0". Mapping copies header fields, keeps the order type fixed after insert, requires
 * posting data on insert, validates seven dimensions and checks status transitions, pushing a
 * Terminated or Closed status down to the detail lines. Before saving, each header row records its
 * incoming order_id in an extra column, and a failed funds check can stop the save. After a
 * successful save, that column links document-archive master files and their index rows to the
 * order id the save produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;
using Agresso.CommitmentAccounting.FundsChecking.PublicInterface;
using Agresso.Interface.CommitmentAccounting;
using Agresso.Interface.ProcurementAndSales.PurchaseOrder;
using Agresso.Interface.Fundamentals.WorkFlow;

/// <summary>
/// Purchase Order service
/// </summary>
internal sealed class PurchaseOrderHeaderHandler : MasterFileImporter<IPurchaseOrderRegistration, PurchaseOrderHeaderEntity>
{
    /// <summary>
    /// Creates a funds checker typed to the purchase-order transaction detail view, which is the
    /// row type the funds check in BeforeSave works on.
    /// </summary>
    private static IFundChecking GetFundChecking()
    {
        return ObjectFactory.CreateInstance<IFundCheckingFactory>().Create<POTransDetailViewEntity>();
    }

    private static IFundsCheckAction GetFundsCheckAction()
    {
        return ObjectFactory.CreateInstance<IFundsCheckAction>();
    }

    private static ICreateWorkflow GetCreateWorkflow()
    {
        return ObjectFactory.CreateInstance<ICreateWorkflow>();
    }

    private static IPOCommitmentController GetPOCommitmentController()
    {
        return ObjectFactory.CreateInstance<IPOCommitmentController>();
    }

    /// <summary>
    /// The mapper shares this handler's service context and data container, so relations it sets
    /// land in the same container that is saved; it also decides whether a detail line may take a
    /// new status.
    /// </summary>
    private PurchaseOrderDetailMapper GetRelationController()
    {
        return new PurchaseOrderDetailMapper(GetServiceContext(), GetDataContainer());
    }

    private DocumentArchiveContainer GetDocumentArchiveContainer()
    {
        return new DocumentArchiveContainer(GetServiceContext(), GetDataContainer());
    }

    protected internal override void BeforeHandleMasterfile(IMasterFile masterFile, PurchaseOrderHeaderEntity entity)
    {
        base.BeforeHandleMasterfile(masterFile, entity);

        // Merges the ProductsAmountSet article lookup into the shared container before the master
        // file is mapped.
        GetDataContainer().Merge(MapToDataCarrier(masterFile));

        // New orders get the id "0" at this point; JustAfterSave replaces it with the saved
        // order_id only for master files that have DocumentArchive relations.
        if (masterFile.Operation == Operation.Insert)
            masterFile.SetNewId("0");
    }

    /// <summary>
    /// Generim metoda for at sætte relaterede entiteter, som skal gemmes, men ikke er angivet i fil
    /// </summary>
    protected internal override void CallCustomRelationServices(IMasterFile masterFile, PurchaseOrderHeaderEntity entity)
    {
        // Detail line relations are set before the document archive relations, both against the
        // same header entity.
        PurchaseOrderDetailMapper validator = GetRelationController();
        validator.SetRelations(masterFile, entity);

        DocumentArchiveContainer documentArchiveContainer = GetDocumentArchiveContainer();
        documentArchiveContainer.SetRelations(masterFile, entity);
    }

    /// <summary>
    /// Metoden returnerer en <see cref="TempTableQuery"/> med de værdier i masterfilen, som udgør dens unikke identitet.
    /// </summary>
    /// <remarks>Returns a <see cref="TempTableQuery"/> object with the values that make up the unique identity of a given <see cref="IMasterFile"/>.</remarks>
    /// <param name="masterFile">The <see cref="IMasterFile"/> being processed</param>
    /// <returns>A <see cref="TempTableQuery"/> object.</returns>
    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        // An order is identified by the current client together with the master file's id compared
        // against order_id.
        return new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, GetClient()).And().AppendExpression("order_id", TempTableOperator.Equals, masterFile.Id);
    }

    /// <summary>
    /// Metoden returnerer en <see cref="EntityQuery"/> for hovedentiteten i servicen.
    /// </summary>
    /// <remarks>Returns an <see cref="EntityQuery"/> for the main entity in this service.</remarks>
    /// <returns>An <see cref="EntityQuery"/>.</returns>
    protected internal override EntityQuery GetSelectQuery()
    {
        EntityQuery query = new EntityQuery(typeof(PurchaseOrderHeaderEntity));
        query.AddFilter("client", GetClient());
        query.AddFilter("order_id", BinOpType.Equal, GetIdFilter());
        return query;
    }

    /// <summary>
    /// Execute the IQ query
    /// </summary>
    /// <returns>DataCarrier</returns>
    protected internal override DataCarrier UseCaseSelect(EntityQuery query)
    {
        DataCarrier result = base.UseCaseSelect(query);
        IEntityCollection<PurchaseOrderHeaderEntity> headers = result.GetEntities<PurchaseOrderHeaderEntity>();

        // Flag "D" means the delivery is described by its date, so the display text is rebuilt
        // from DelivDate; AcceptChanges keeps this formatting from marking the row as modified.
        IEnumerable<PurchaseOrderHeaderEntity> headersWithDelivDate = headers.Where(h => h.DeliveryFlag == "D");

        foreach(PurchaseOrderHeaderEntity headerEntity in headersWithDelivDate)
        {
            headerEntity.DeliveryDescr = headerEntity.DelivDate.ToShortDateString();
            headerEntity.AcceptChanges();
        }

        return result;
    }

    /// <summary>
    /// Stores the original order id on each header row and runs the funds check before saving.
    /// </summary>
    protected internal override bool BeforeSave()
    {
        // The original order_id is copied into a new column so JustAfterSave can find each header
        // again after the save has assigned ids. Rows that were Unchanged get AcceptChanges again,
        // so that filling the column alone does not turn them into rows to be saved.
        GetDataContainer().GetTable<PurchaseOrderHeaderEntity>().AddColumn("old_calvaren_id", typeof(long));
        foreach(IRow row in GetDataContainer().GetRows("apoheader"))
        {
            RowStateType state = row.RowState;
            row.SetLong("old_calvaren_id", row.GetLong("order_id"));
            if(state == RowStateType.Unchanged)
                row.AcceptChanges();
        }

        // The check runs only when new funds checking is enabled for the client and the commitment
        // element type. A failed check stops the save only when the configured action is "2"; any
        // other action lets the save continue.
        if(GetFundChecking().IsNewFundsCheckingEnabled(GetServiceContext().Client, GetPOCommitmentController().ElementType))
        {
            if(!GetFundChecking().SimpleCheckTransactions(GetServiceContext().Client, GetDataContainer(), GetPOCommitmentController(), out string message, out int orderId))
            {
                if(GetFundsCheckAction().GetFundsCheckingAction<POTransDetailViewEntity>(GetDataContainer()) == "2")
                {
                    // Uses the header returned by Get; if there is none, the null-conditional
                    // leaves the id empty in the error text.
                    TCounter? orderOutId = GetDataContainer().Get<PurchaseOrderHeaderEntity>()?.OrderId;
                    GetServiceContext().AddError($"OrderId: {orderOutId}, {message}");
                    return false;
                }
            }
        }

        return base.BeforeSave();
    }

    /// <summary>
    /// Apply new CALVAREN id after save as well as creating an external reference between old and new mflid.
    /// </summary>
    /// <param name="saveSucceeded">Flag indicating whether or not data is saved.</param>
    protected internal override void JustAfterSave(bool saveSucceeded)
    {
        if(!saveSucceeded)
            return;

        // Only master files with DocumentArchive relations have their ids updated after the save.
        IEnumerable<IMasterFile> masterFilesWithDocuments = GetServiceContext().MasterFiles.Where(m => m.RelatedMasterFiles.Any(r => r.MasterFileName == "DocumentArchive"));

        foreach(IMasterFile file in masterFilesWithDocuments)
        {
            // Looks up the header whose old_calvaren_id equals the master file's id before the
            // save and reads the order_id the save gave it. The id goes into the filter unquoted,
            // so it is compared as a number.
            string newId = GetDataContainer().SelectOne("apoheader", "old_calvaren_id = " + file.Id).GetLong("order_id").ToString();

            // If no index value row holds the old id, the master file also keeps its old id.
            IRow row = GetDataContainer().SelectOne("adsVIRTUALindexvalue", "index_value = '" + file.Id + "'");

            if(row == null)
                continue;

            file.SetNewId(newId);
            row.SetString("index_value", newId);
        }
    }

    /// <summary>
    /// Map the MasterFile to the entity
    /// </summary>
    protected internal override void MapToEntity(IMasterFile masterFile, PurchaseOrderHeaderEntity entity)
    {
        // Keeps the status held before mapping so the later comparison can tell whether the master
        // file changed it.
        string existingStatus = entity.Status.Clone() as string;

        HandleTransactionData(entity, masterFile);

        SetAndValidateIfValueIsDifferent(entity, masterFile, "AparId", "apar_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ContractId", "contract_id");
        // Order type can only be set on insert; on update a differing OrderType only records a
        // column error and the entity keeps its stored type.
        if(masterFile.Operation == Operation.Insert)
        {
            SetAndValidateIfValueIsDifferent(entity, masterFile, "OrderType", "order_type");
        }
        else if(masterFile.FieldExists("OrderType", true) && entity.OrderType != masterFile.GetFieldValue<string>("OrderType"))
        {
            entity.SetColumnError("order_type", "Error you can't update the Order Type.");
        }

        SetAndValidateIfValueIsDifferent(entity, masterFile, "Period", "period");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "MainAparId", "main_apar_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AparDTypeCol", "apar_d_type");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AparRefType", "apar_ref_type");

        SetAndValidateIfValueIsDifferent(entity, masterFile, "AparDId", "apar_d_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AparRefId", "apar_ref_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "DeliveryFlag", "delivery_flag");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Warehouse", "warehouse");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ControlQuantityDelivered", "control_qty_delivered");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ControlAmountOrdered", "control_amt_ordered");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ControlAmountDelivered", "control_amt_delivered");

        SetAndValidateIfValueIsDifferent(entity, masterFile, "HeaderTextCode", "header_text");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "FooterTextCode", "footer_text");

        MapEntityFromMasterFile(entity, masterFile);

        // map header level dim
        base.MapToEntity(masterFile, entity);
        // Validates header dimensions dim_value_1 to dim_value_7 against the fields DimValue1 to
        // DimValue7.
        for(int i = 1; i <= 7; i++)
        {
            ValidateField(entity, masterFile, $"dim_value_{i}", $"DimValue{i}");
        }
        // The status held before mapping is passed as HandleStatusChanges' newStatus parameter and
        // compared there with the Status field of the master file.
        HandleStatusChanges(entity, masterFile, existingStatus);

        // Detail lines are only touched when the status actually changed to T or C. If that
        // handling fails, the delivery description normalising below is skipped.
        if(existingStatus != entity.Status)
        {
            switch(entity.Status)
            {
                case "T":
                case "C":
                    if(!HandleStatusChangesThroughDetailLines(entity, masterFile, existingStatus))
                        return;
                    break;
            }
        }

        // Text that does not parse as a date is left as it is.
        if(entity.DeliveryFlag == "D" && DateTime.TryParse(entity.DeliveryDescr, out DateTime delivDate))
        {
            entity.DeliveryDescr = delivDate.ToShortDateString();
        }
    }

    private void HandleTransactionData(PurchaseOrderHeaderEntity entity, IMasterFile masterFile)
    {
        // Both required fields are checked before either is applied, so a file missing both
        // reports two errors. Values are copied only if the entity has no errors so far, and
        // int.Parse throws if TransId is not a whole number.
        if(masterFile.Operation == Operation.Insert)
        {
            if(!masterFile.HasFieldWithValue("TransId"))
                entity.SetColumnError("trans_id", "You must specify a posting cycle when inserting a new order");

            if(!masterFile.HasFieldWithValue("VoucherType"))
                entity.SetColumnError("voucher_type", "You must specify a number type when inserting a new order");

            if(!entity.HasErrors)
            {
                entity.TransId = int.Parse(masterFile.GetFieldValue<string>("TransId"));
                entity.VoucherType = masterFile.GetFieldValue<string>("VoucherType");
            }
        }
        else
        {
            // On update the posting cycle and number type are dropped from the master file, so
            // they never change an existing order.
            RemoveField(masterFile, "TransId", false);
            RemoveField(masterFile, "VoucherType", false);
        }
    }

    /// <summary>
    /// Status held before mapping: C gives an error only for a modified row, while T or F always
    /// gives an error and stops. Then, with the requested status from the file: null, or equal on a
    /// non-new row, ends the check. C or T is rejected only on insert; A, O or F is rejected on
    /// insert and on update; other values pass. Example: a modified row going from "N" to "C" gets
    /// no error.
    /// </summary>
    private static void HandleStatusChanges(PurchaseOrderHeaderEntity entity, IMasterFile masterFile, string newStatus)
    {
        switch(newStatus)
        {
            case "C":
                if(entity.RowState == RowStateType.Modified)
                    entity.SetColumnError("status", "You can't update any field if the status is Closed.");
                break;
            case "T":
            case "F":
                entity.SetColumnError("status", "You can't update any field if the status is Finished or Terminated.");
                return;
        }

        string currentStatus = masterFile.GetFieldValue<string>("Status");

        if(currentStatus == null || newStatus == currentStatus && entity.RowState != RowStateType.New)
            return;

        switch(currentStatus)
        {
            case "C":
            case "T":
                if(entity.RowState == RowStateType.New)
                {
                    entity.SetColumnError("status", $"You can't insert a masterfile with status {currentStatus}. Insert first with status \"´N\" and then close or terminate it");
                }
                break;
            case "A":
            case "O":
            case "F":
                switch(entity.RowState)
                {
                    case RowStateType.New:
                    {
                        entity.SetColumnError("status", $"You can't insert a masterfile with status {currentStatus}.");
                        break;
                    }
                    case RowStateType.Modified:
                    {
                        entity.SetColumnError("status", $"You can't update the masterfile status to {currentStatus}.");
                        break;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Returns true when any transaction detail under any detail line has WfState "W" while PO
    /// workflow is in use for that detail's client; the caller treats true as still in workflow.
    /// </summary>
    private bool StatusOK(PurchaseOrderHeaderEntity entity)
    {
        foreach(POTransDetailViewEntity transDetails in entity.Details<PurchaseOrderDetailEntity>().SelectMany(detail => detail.Details<POTransDetailViewEntity>()))
        {
            if(!GetCreateWorkflow().IsWorkflowInUse(transDetails.Client, "PO"))
                continue;

            if(transDetails.WfState == "W")
                return true;
        }

        return false;
    }

    /// <summary>
    /// New rows need no detail handling. Otherwise the amendment detail files are removed, so the
    /// file's detail lines are ignored, and each detail line whose status differs takes the header
    /// status if the mapper allows it. One refusal puts the header back to its earlier status,
    /// while lines already changed keep the new one. False is returned only when workflow blocks
    /// the change.
    /// </summary>
    private bool HandleStatusChangesThroughDetailLines(PurchaseOrderHeaderEntity entity, IMasterFile masterFile, string existingStatus)
    {
        if(entity.RowState == RowStateType.New)
            return true;

        if(StatusOK(entity))
        {
            GetServiceContext().AddError($"Cannot set status \"{entity.Status}\" for order id \"{entity.OrderId}\" as it's still in workflow");
            return false;
        }

        bool amendment = false;

        GetServiceContext().AddMessage($"Purchase Order: {entity.OrderId} has a new status \"{entity.Status}\". Ignoring the detail lines");

        masterFile.RelatedMasterFiles.RemoveAll(r => r.MasterFileName == "PurchaseOrderAmendment_Details");

        foreach(PurchaseOrderDetailEntity detail in entity.Details<PurchaseOrderDetailEntity>().Where(e => e.Status != entity.Status))
        {
            if(GetRelationController().IsStatusChangeAllowed(detail, entity.Status))
                detail.Status = entity.Status;
            else
                amendment = true;
        }

        // If there's an amendment don't alter header status
        if(amendment)
            entity.Status = existingStatus;

        return true;
    }

    private DataCarrier MapToDataCarrier(IMasterFile masterFile)
    {
        // A related file without an Article contributes null, which string.Join writes as an empty
        // item. With no related files the IN list is ('').
        string[] articleArray = masterFile.RelatedMasterFiles.Select(r => r.GetFieldValue<string>("Article")).ToArray();
        // Single quotes in article values are doubled so each value stays inside its SQL string
        // literal.
        string sql = "SELECT article from algarticle WHERE client = '" + GetClient() + "' and amount_set = 1 and article in ('" + string.Join("','", articleArray.Select(article => article?.Replace("'", "''"))) + "')";

        DataCarrier dataCarrier = new DataCarrier();
        DatabaseContext.Current.Read(sql, dataCarrier, "ProductsAmountSet");
        return dataCarrier;
    }
}
