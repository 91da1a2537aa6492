/*
 * Maps purchase order amendment detail lines from related master files onto
 * PurchaseOrderDetailEntity objects. GetRelatedMasterFiles picks one detail file per line number,
 * and GetFilterQuery locates the stored row by client, order id and line number.
 * MapToRelatedEntity then sets the order id, client, line number, article, unit, revalue flag and
 * price. Next it checks the status change, and it runs the base field mapping only when no column
 * error was raised. Status checks for existing lines go through one static amendment object that
 * is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Interface.ProcurementAndSales.PurchaseOrder;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using Agresso.Foundation;
using Agresso.Types;
using Agresso.Interface.AccountingStructure.Transactions;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;

internal sealed class PurchaseOrderDetailMapper : BaseMultipleRelationService<IPurchaseOrderRegistration, PurchaseOrderDetailEntity>
{
    /// <summary>
    /// Created once for the type and shared by IsStatusChangeAllowed and UpdateDetailStatus, which
    /// both call ValidateNewDetailStatus on it.
    /// </summary>
    private static readonly IPurchaseOrderEntryAmendment IPOAMendment = (IPurchaseOrderEntryAmendment)ObjectFactory.CreateInstance<IPurchaseOrderEntryAmendment>();

    private static IPurchaseOrderEntryAmendment GetIPOAMendment()
    {
        return IPOAMendment;
    }

    /// <summary>
    /// Gets the related master file name.
    /// </summary>
    internal PurchaseOrderDetailMapper(CalvarenServiceContext ctx, DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

    protected override string RelatedMasterFileName => GetRelatedMasterFileName();

    private string GetRelatedMasterFileName()
    {
        return "PurchaseOrderAmendment_Details";
    }

    /// <summary>
    /// Gets the filter query.
    /// </summary>
    /// <param name="mainMasterFile">The master file.</param>
    /// <returns></returns>
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile mainMasterFile)
    {
        // Matches the current client, an order_id equal to the given file's Id, and the line_no
        // taken from its LineNo field.
        return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, Ctx.Client)
            .And().AppendExpression("order_id", TempTableOperator.Equal, mainMasterFile.Id)
            .And().AppendExpression("line_no", TempTableOperator.Equal, mainMasterFile.GetFieldValue<int>("LineNo"));
    }

    /// <summary>
    /// Gets the related master files.
    /// </summary>
    /// <param name="masterFile">The master file.</param>
    /// <returns></returns>
    protected override IEnumerable<IRelatedMasterFile> GetRelatedMasterFiles(IMasterFile masterFile)
    {
        var relatedMasterFiles = masterFile.RelatedMasterFiles
                        .Where(x => x.MasterFileName.Contains(GetRelatedMasterFileName()));

        var orderedRelatedMasterFiles = relatedMasterFiles.GroupBy(x => x.GetFieldValue<int>("LineNo"))
                        .OrderBy(x => x.Key)
                        .Select(x => x.First());

        return orderedRelatedMasterFiles;
    }

    /// <summary>
    /// Before entity action
    /// </summary>
    /// <param name="detail"></param>
    protected override void BeforeEntityAction(PurchaseOrderDetailEntity detail)
    {

    }

    protected internal override void MapEntityFromMasterFile(EntityBase entity, IMasterFileBase masterFile, params string[] fieldNames)
    {
        // The field names passed by the caller are replaced by this fixed list of 13 fields, so
        // only these fields are copied from the master file.
        base.MapEntityFromMasterFile(entity, masterFile, new string[]{ "SequenceNo", "Account", 
                "Dim1", "Dim2", "Dim3", "Dim4", "Dim5", "Dim6", "Dim7", "TaxCode", "TaxSystem", "Percentage", "Amount"});
    }

    /// <summary>
    /// Maps to related entity
    /// </summary>
    /// <param name="relatedMasterFile"></param>
    /// <param name="detail"></param>
    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, PurchaseOrderDetailEntity detail)
    {
        // The parent id must be numeric text, because long.Parse throws on any other value.
        detail.OrderId = long.Parse(relatedMasterFile.ParentMasterFile.Id);

        // The status is captured before anything is set, so SetChildStatus compares against the
        // status the entity had on entry.
        string orignalStatus = detail.Status;

        detail.SetValue("client", Ctx.Client);
        UpdateLineNo(detail, relatedMasterFile);
        SetAndValidateIfValueIsDifferent(detail, relatedMasterFile, "Article", "article");

        SetAndValidateIfValueIsDifferent(detail, relatedMasterFile, "UnitCode", "unit_code");

        UpdateRevalueRate(relatedMasterFile, detail);

        SetAndValidateIfValueIsDifferent(detail, relatedMasterFile, "RevPrice", "rev_price");

        SetChildStatus(detail, relatedMasterFile, orignalStatus);

        // Any column error set by the steps above skips the generic field mapping.
        if (!detail.HasErrors)
        {
            base.MapToRelatedEntity(relatedMasterFile, detail);
        }
    }

    /// <summary>
    /// Returns true without validation for a row being inserted or for an unchanged status.
    /// Otherwise it validates with the shared amendment object and returns true if the new status
    /// is accepted or a validation message was produced.
    /// </summary>
    public bool IsStatusChangeAllowed(PurchaseOrderDetailEntity detailInPermanentTable, string delStatusId)
    {
        if (detailInPermanentTable.RowState == RowStateType.Insert
            || detailInPermanentTable.Status == delStatusId)
        {
            return true;
        }
        else
        {
            GetIPOAMendment().ValidateNewDetailStatus(detailInPermanentTable, delStatusId);

            return detailInPermanentTable.NewStatusOk || !string.IsNullOrEmpty(detailInPermanentTable.ValidationOfStatusMessage);
        }
    }

    private void SetChildStatus(PurchaseOrderDetailEntity detail, IRelatedMasterFile masterFile, string orignalStatus)
    {
        string keyDetailStatus = masterFile.GetFieldValue<string>("Status");
        // With an original status of T or F, any change is rejected and the method returns early,
        // so UpdateDetailStatus is not reached. With C, the line is rejected on update or when the
        // file gives a different status, and validation still follows.
        switch (orignalStatus)
        {
            case "T":
            case "F":
                //Don't let user to change anthing if status is Finished or Terminated
                detail.SetColumnError("status", "You can't update any field if the status is Finished or Terminated.");
                return;

            case "C":
                if (detail.RowState == RowStateType.Update || (keyDetailStatus != null && orignalStatus != keyDetailStatus))
                {
                    detail.SetColumnError("status", "You can't update any field if the status is Closed.");
                }
                ValidateNewChildStatus(detail, keyDetailStatus, orignalStatus);
                break;

            default:
                ValidateNewChildStatus(detail, keyDetailStatus, orignalStatus);
                break;
        }

        // This also runs after a column error from the switch above, except in the early-return
        // case.
        UpdateDetailStatus(detail, keyDetailStatus);
    }

    private void ValidateNewChildStatus(PurchaseOrderDetailEntity detail, string keyDetailStatus, string orignalStatus)
    {
        // A null Status in the file skips the check. Otherwise the check applies only when the
        // status changes or the row is new, and a target of A, O or F is refused. For example,
        // inserting a line with status O sets "You can't insert a line with status O."
        if (keyDetailStatus != null)
        {
            if (orignalStatus != keyDetailStatus || detail.RowState == RowStateType.Insert)
            {
                if (keyDetailStatus == "A" || keyDetailStatus == "O" || keyDetailStatus == "F")
                {
                    switch (detail.RowState)
                    {
                        case RowStateType.Insert:
                            detail.SetColumnError("status", "You can't insert a line with status " + keyDetailStatus + ".");
                            break;

                        case RowStateType.Update:
                            detail.SetColumnError("status", "You can't update the status to " + keyDetailStatus + ".");
                            break;
                    }
                }
            }
        }
    }

    private void UpdateLineNo(PurchaseOrderDetailEntity detail, IRelatedMasterFile masterFile)
    {
        // RowAdded comes from the base class, so line numbers are set only for added rows.
        // Transaction details get the line number only inside the loop over view entities, so with
        // no view entities they keep their value.
        if (RowAdded)
        {
            int lineNo = masterFile.GetFieldValue<int>("LineNo");

            foreach (POTransDetailViewEntity poTransDetailView in detail.Details<POTransDetailViewEntity>())
            {
                foreach (POTransDetailEntity poTransDetail in detail.Details<POTransDetailEntity>())
                {
                    poTransDetailView.LineNo = lineNo;
                    poTransDetail.LineNo = lineNo;
                }
            }
            detail.LineNo = lineNo;
        }
    }

    private void UpdateRevalueRate(IRelatedMasterFile masterFile, PurchaseOrderDetailEntity detail)
    {
        // Single quotes are doubled so that the article can be embedded in the filter expression
        // string.
        string article = detail.Article == null ? null : detail.Article.Replace("'", "''");
        // An article found in ProductsAmountSet forces RevVal to 1. Otherwise RevVal is taken from
        // the file.
        if (CalvarenDataCarrier.SelectOne("ProductsAmountSet", "article = '" + article + "'") != null)
        {
            detail.RevVal = 1;
        }
        else
        {
            SetAndValidateIfValueIsDifferent(detail, masterFile, "RevVal", "rev_val");
        }
    }

    /// <summary>
    /// Updates the detail status.
    /// </summary>
    /// <param name="orderDetailEntity">The order detail entity.</param>
    /// <param name="detailForOrderLinesStatus">The detail for order lines status.</param>
    private void UpdateDetailStatus(PurchaseOrderDetailEntity orderDetailEntity, string detailForOrderLinesStatus)
    {
        // Only existing rows whose status differs from the file's status are validated, and a null
        // file status counts as different whenever the row's status is not null.
        if (orderDetailEntity.RowState != RowStateType.Insert && orderDetailEntity.Status != detailForOrderLinesStatus)
        {
            GetIPOAMendment().ValidateNewDetailStatus(orderDetailEntity, detailForOrderLinesStatus);

            if (!orderDetailEntity.NewStatusOk && string.IsNullOrEmpty(orderDetailEntity.ValidationOfStatusMessage))
            {
                // Uses the next queued application message if there is one, otherwise a generic
                // text built from NewStatus. The error is set only when the status was refused and
                // no validation message was produced.
                orderDetailEntity.SetColumnError("status", Agresso.Foundation.AppContext.Message.Count > 0 ? Agresso.Foundation.AppContext.Message.GetNextMessage().Message : "You can't update the status to " + orderDetailEntity.NewStatus + ".");
            }
        }
    }
}
