using System.Collections.Generic;
using System.Linq;
using Agresso.Interface.ProcurementAndSales.Requisition;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;

/// <summary>
/// Maps requisition detail master files to requisition detail entities.
/// </summary>
internal sealed class RequisitionDetailMapper : RelatedEntitySyncBase<IRequisition, ReqdetailEntity>
{
    /// <summary>
    /// Gets the name of XMLNode entity
    /// </summary>
    /// <returns>The XMLNode name of Entity</returns>
    protected override string GetRelatedMasterFileName()
    {
        return "Requisition_Details";
    }

    /// <summary>
    /// Gets SQL filter to retrieve the data related to a parent
    /// </summary>
    /// <param name="parentMasterFile">The Master File Object</param>
    /// <returns>The IQueryBuilder</returns>
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile parentMasterFile)
    {
        // Rows match on client, parent id and LineNo, so each filter targets a single requisition
        // line.
        return new TempTableQuery()
        .AppendExpression("client", TempTableOperator.Equals, GetClient())
        .And()
        .AppendExpression("order_id", TempTableOperator.Equals, parentMasterFile.Id)
        .And()
        .AppendExpression("line_no", TempTableOperator.Equals, parentMasterFile.GetFieldValue<int>("LineNo"));
    }

    /// <summary>
    /// Returns the order in wich fields are imported
    /// </summary>
    /// <param name="parentMasterFile">The Requisition parent master file</param>
    /// <returns>The first master file of every LineNo group, ordered by LineNo</returns>
    protected override IEnumerable<IRelatedMasterFile> GetRelatedMasterFiles(IMasterFile parentMasterFile)
    {
        // Only the first master file per LineNo is imported, so duplicate line numbers beyond the
        // first are ignored. Lines are returned in ascending LineNo order, e.g. LineNo 3, 1, 3
        // yields the first 1 and the first 3.
        var orderedList = from masterFile
                          in parentMasterFile.RelatedMasterFiles.Where(x => x.MasterFileName.Contains(GetRelatedMasterFileName()))
                          group masterFile by masterFile.GetFieldValue<int>("LineNo") into newGroup
                          orderby newGroup.Key
                          select newGroup.First();

        return orderedList;
    }

    /// <summary>
    /// Assigns a Master File value to the Entity record
    /// </summary>
    /// <param name="requisitionDetail">An entity instance</param>
    /// <param name="masterFile">The MasterFile</param>
    protected internal override void MapEntityFromMasterFile(EntityBase requisitionDetail, IMasterFileBase masterFile, params string[] columnCoverageExclusions)
    {
        // These columns are excluded from the column coverage check of the base mapping.
        base.MapEntityFromMasterFile(requisitionDetail, masterFile, "SequenceNo", "Account", "Dim1", "Dim2", "Dim3", "Dim4", "Dim5", "Dim6", "Dim7", "TaxCode", "TaxSystem", "Percentage", "Amount");
    }

    /// <summary>
    /// Sets the values in the MF to the raw data/ entity row.
    /// Also set the import validations to the related files
    /// </summary>
    /// <param name="relatedMasterFile">Related master file</param>
    /// <param name="requisitionDetail">Entity requisition detail</param>
    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ReqdetailEntity requisitionDetail)
    {
        // Captured before any mapping so that CheckStatus compares the incoming status with the
        // value the line had before this import.
        var previousStatus = requisitionDetail.Status;
        SetReqTransDetailsLineNo(requisitionDetail, relatedMasterFile);

        // int.Parse throws when the parent id is not numeric.
        requisitionDetail.OrderId = int.Parse(relatedMasterFile.ParentMasterFile.Id);
        requisitionDetail.SetValue("client", GetServiceContext().Client);

        // AparId is set and validated only when the field exists in the master file.
        if(relatedMasterFile.FieldExists("AparId", true))
        {
            requisitionDetail.AparId = relatedMasterFile.GetFieldValue<string>("AparId");
            ValidateField(requisitionDetail, relatedMasterFile, "apar_id", relatedMasterFile.GetFieldDisplayName("AparId"));
        }

        SetAndValidateIfValueIsDifferent(requisitionDetail, relatedMasterFile, "Article", "article");
        SetAndValidateIfValueIsDifferent(requisitionDetail, relatedMasterFile, "UnitCode", "unit_code");
        SetAndValidateIfValueIsDifferent(requisitionDetail, relatedMasterFile, "RevVal", "rev_val");
        SetAndValidateIfValueIsDifferent(requisitionDetail, relatedMasterFile, "DiscPercent", "disc_percent");
        SetAndValidateIfValueIsDifferent(requisitionDetail, relatedMasterFile, "Currency", "currency");

        var parentReqStatus = GetUseCaseEntity().GetString("status");

        // Status is only importable while the parent requisition has status N or P. Otherwise the
        // field is dropped before the base mapping, so the existing status is kept.
        if(parentReqStatus != "N" && parentReqStatus != "P")
        {
            RemoveField(relatedMasterFile, "Status", failIfFieldMissing: false);
        }

        // A negative unit price is removed from the master file, so the base mapping never writes
        // it and the entity keeps its current price.
        var isUnitPriceNagative = relatedMasterFile.GetFieldValue<double>("UnitPrice") < 0;

        if(isUnitPriceNagative)
        {
            RemoveField(relatedMasterFile, "UnitPrice", true);
        }
        else
        {
            SetAndValidateIfValueIsDifferent(requisitionDetail, relatedMasterFile, "UnitPrice", "unit_price");
        }

        base.MapToRelatedEntity(relatedMasterFile, requisitionDetail);

        // With the price dropped, RevVal is validated again, and the row is flagged as changed
        // unless modification flags are suppressed.
        if(isUnitPriceNagative)
        {
            ValidateField(requisitionDetail, relatedMasterFile, "rev_val", "RevVal");

            if(!ValueChanged && !SuppressSetModified)
                ValueChanged = true;
        }

        CheckStatus(requisitionDetail, relatedMasterFile, previousStatus);
    }

    /// <summary>
    /// Check the status value validations
    /// </summary>
    /// <param name="requisitionDetail">Requisition detail entity</param>
    /// <param name="relatedMasterFile">Requisition detail related master file</param>
    /// <param name="reqDetailPreviousStatus">the value of requisition detail status before update.</param>
    private static void CheckStatus(ReqdetailEntity requisitionDetail, IRelatedMasterFile relatedMasterFile, string reqDetailPreviousStatus)
    {
        var reqDetailStatus = relatedMasterFile.GetFieldValue<string>("Status");

        switch(reqDetailPreviousStatus)
        {
            case "F":
            case "T":
            case "G":
            case "A":
                requisitionDetail.SetColumnError("status", "You can't update any field if the status is Finished, Terminated, GeneratedProposal or RejectedFromProposal.");
                // Lines in a final status reject every change. The return skips the target-status
                // checks.
                return;

            case "C":
                // A Closed line blocks both a modified row and any status change. An unchanged,
                // unmodified Closed line passes on to the checks below.
                if(requisitionDetail.RowState == RowStateType.Modified || reqDetailStatus != null && reqDetailPreviousStatus != reqDetailStatus)
                {
                    requisitionDetail.SetColumnError("status", "You can't update any field if the status is Closed.");
                }
                break;
        }

        // Returns early when the file has no status, or when an existing line keeps its status. A
        // new line always reaches the target-status checks, even when its status equals the
        // previous value.
        if(reqDetailStatus == null || reqDetailStatus == reqDetailPreviousStatus && requisitionDetail.RowState != RowStateType.New)
        {
            return;
        }

        switch(reqDetailStatus)
        {
            case "T":
            case "G":
            case "A":
            case "F":
                // Setting a final status is rejected for new and modified rows. Rows in other
                // states are let through.
                switch(requisitionDetail.RowState)
                {
                    case RowStateType.New:
                        {
                            requisitionDetail.SetColumnError("status", $"You can't insert a line with status {reqDetailStatus}.");
                            return;
                        }
                    case RowStateType.Modified:
                        {
                            requisitionDetail.SetColumnError("status", $"You can't update the status to {reqDetailStatus}.");
                            return;
                        }
                    default:
                        return;
                }
        }
    }

    /// <summary>
    /// Sets the Line_No value of the master file on the requisition detail and on its transaction details.
    /// </summary>
    /// <param name="requisitionDetail"></param>
    /// <param name="relatedMasterFile"></param>
    private void SetReqTransDetailsLineNo(ReqdetailEntity requisitionDetail, IRelatedMasterFile relatedMasterFile)
    {
        // LineNo is copied only when SuppressSetModified is set. Otherwise the line and its
        // transaction details keep their own LineNo.
        if(!SuppressSetModified)
            return;

        var lineNoVale = relatedMasterFile.GetFieldValue<int>("LineNo");

        // Transaction details get the same LineNo as their parent line, keeping them aligned with
        // it.
        foreach(var item in requisitionDetail.Details<ReqTransDetailEntity>())
        {
            item.LineNo = lineNoVale;
        }

        requisitionDetail.LineNo = lineNoVale;
    }
}
