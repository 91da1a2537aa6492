/*
 * Maps requisition detail lines from related master files onto ReqdetailEntity rows, validating
 * changed fields and enforcing status rules. GetRelatedMasterFiles selects one related master file
 * per LineNo, and GetFilterQuery finds the stored row by client, order id and line number.
 * MapToRelatedEntity then copies fields and removes the status or unit price field depending on
 * the parent status and the sign of the price. It then calls the base mapping and finally checks
 * status transitions against the status held before mapping. RowAdded and RowModified, shared with
 * the base class, decide whether line numbers are assigned and whether a row counts as changed.
 */
using Agresso.Interface.AccountingStructure.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Interface.ProcurementAndSales.Requisition;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Requisition
{
    /// <summary>
    /// Application service for updating requisition details
    /// </summary>
    internal sealed class RequisitionDetailService : BaseMultipleRelationService<IRequisition, ReqdetailEntity>
    {
        internal RequisitionDetailService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "Requisition_Details";

        /// <summary>
        /// Matches client, the related master's Id as order_id and its LineNo field as line_no, so
        /// the query targets the stored detail line for that order and line.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMaster)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.EqualTo, Client)
                .And()
                .AppendExpression("order_id", TempTableOperator.EqualTo, relatedMaster.Id)
                .And()
                .AppendExpression("line_no", TempTableOperator.EqualTo, relatedMaster.GetFieldValue<int>("LineNo"));
        }

        protected override IEnumerable<IRelatedMasterFile> GetRelatedMasterFiles(IMasterFile masterFile)
        {
            // Only master files whose name contains "Requisition_Details" are kept, and duplicates
            // with the same LineNo collapse to the first in source order; for example LineNo
            // values 3, 1, 3 yield two files, ordered 1 then 3.
            return masterFile.RelatedMasterFiles.Where(IsRelatedToParentEntity)
                                                .GroupBy(rmf => rmf.GetFieldValue<int>("LineNo"))
                                                .OrderBy(g => g.Key)
                                                .Select(g => g.First());
        }

        protected internal override void MapEntityFromMasterFile(EntityBase entity, IMasterFileBase masterFile, params string[] restrictedFields)
        {
            // Passes a fixed list of posting fields (account, Dim1 to Dim7, tax, percentage,
            // amount) as restrictedFields to the base mapping; any restrictedFields supplied by
            // the caller are not forwarded.
            base.MapEntityFromMasterFile(entity, masterFile,
                                         "SequenceNo",
                                         "Account",
                                         "Dim1",
                                         "Dim2",
                                         "Dim3",
                                         "Dim4",
                                         "Dim5",
                                         "Dim6",
                                         "Dim7",
                                         "TaxCode",
                                         "TaxSystem",
                                         "Percentage",
                                         "Amount");
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, ReqdetailEntity entity)
        {
            // Captured before any mapping so ValidateStatus compares the incoming status with the
            // value the row had before this call changed it.
            string previousStatus = entity.Status;
            
            SetOrderId(entity, masterFile);

            // int.Parse throws a FormatException if the parent master file Id is not an integer.
            entity.OrderId = int.Parse(masterFile.ParentMasterFile.Id);

            entity.SetValue(ReqdetailEntity.Columns.CLIENT, Ctx.Client);

            // The supplier id is only assigned and validated when the master file carries that
            // field.
            if (masterFile.FieldExists(ReqdetailEntity.APAR_ID, true))
            {
                entity.AparId = masterFile.GetFieldValue<string>(ReqdetailEntity.APAR_ID);
                ValidateField(entity, masterFile, ReqdetailEntity.Columns.APAR_ID, masterFile.GetFieldDisplayName(ReqdetailEntity.APAR_ID));
            }
            SetAndValidateIfValueIsDifferent(entity, masterFile, ReqdetailEntity.ARTICLE, ReqdetailEntity.Columns.ARTICLE);
            SetAndValidateIfValueIsDifferent(entity, masterFile, ReqdetailEntity.UNIT_CODE, ReqdetailEntity.Columns.UNIT_CODE);
            SetAndValidateIfValueIsDifferent(entity, masterFile, ReqdetailEntity.REV_VAL, ReqdetailEntity.Columns.REV_VAL);
            SetAndValidateIfValueIsDifferent(entity, masterFile, ReqdetailEntity.DISC_PERCENT, ReqdetailEntity.Columns.DISC_PERCENT);
            SetAndValidateIfValueIsDifferent(entity, masterFile, ReqdetailEntity.CURRENCY, ReqdetailEntity.Columns.CURRENCY);

            // While the parent requisition is NEW or APPROVED the line keeps its status field; for
            // any other parent status the field is removed so the line status is not mapped.
            string parentStatus = CurrentParentEntity.GetString(RequisitionEntity.Columns.STATUS);
            switch (parentStatus)
            {
                case RequisitionEntity.StatusCode.NEW:
                case RequisitionEntity.StatusCode.APPROVED:
                    break;

                default: RemoveField(masterFile, ReqdetailEntity.STATUS);
                    break;
            }

            // A negative unit price acts as a flag: for example -1 removes the unit price field so
            // it is not mapped, and REV_VAL is validated after the base mapping instead.
            bool lineNoBasedVatUsed = masterFile.GetFieldValue<double>(ReqdetailEntity.UNIT_PRICE) < 0;

            if (lineNoBasedVatUsed)
            {
                RemoveField(masterFile, ReqdetailEntity.UNIT_PRICE, true);
            }
            else
            {
                SetAndValidateIfValueIsDifferent(entity, masterFile, ReqdetailEntity.UNIT_PRICE, ReqdetailEntity.Columns.UNIT_PRICE);
            }

            base.MapToRelatedEntity(masterFile, entity);

            if (lineNoBasedVatUsed)
            {
                ValidateField(entity, masterFile, ReqdetailEntity.Columns.REV_VAL, ReqdetailEntity.REV_VAL);

                // Forces the row to count as changed when the base mapping saw no difference, so
                // the flagged line is still processed.
                if (RowModified == false && RowAdded == false)
                {
                    RowModified = true;
                }
            }

            // Runs last so its errors reflect the fully mapped row state and status.
            ValidateStatus(entity, masterFile, previousStatus);
        }

        /// <summary>
        /// Records errors with SetColumnError instead of throwing. Rows previously T, F, G or A
        /// reject every change and return early. C rejects an updated row or a change to a
        /// different non-null status. Changing to T, G, A or F, or inserting with one of them, is
        /// rejected with a message chosen by row state; other row states get no error.
        /// </summary>
        private static void ValidateStatus(ReqdetailEntity entity, IRelatedMasterFile masterFile, string previousStatus)
        {
            string newStatus = masterFile.GetFieldValue<string>("Status");

            switch (previousStatus)
            {
                case "T":
                case "F":
                case "G":
                case "A":
                    entity.SetColumnError("status", "You can't update any field if the status is Finished, Terminated, GeneratedProposal or RejectedFromProposal.");
                    return;
                case "C":
                    if (entity.RowState == Agresso.Types.RowStateType.Updated || 
                        (newStatus != null && previousStatus != newStatus))
                    {
                        entity.SetColumnError("status", "You can't update any field if the status is Closed.");
                    }
                    break;
            }
            
            // With a null new status no transition check is made.
            if (newStatus != null)
            {
                if (previousStatus != newStatus || entity.RowState == Agresso.Types.RowStateType.Inserted)
                {
                    if (newStatus == "T" ||
                        newStatus == "G" ||
                        newStatus == "A" ||
                        newStatus == "F")
                    {
                        switch (entity.RowState)
                        {
                            case Agresso.Types.RowStateType.Inserted:
                                entity.SetColumnError("status",
                                    $"You can't insert a line with status {newStatus}.");
                                break;
                            case Agresso.Types.RowStateType.Updated:
                                entity.SetColumnError("status",
                                    $"You can't update the status to {newStatus}.");
                                break;
                        }
                    }
                }
            }
        }

        private void SetOrderId(ReqdetailEntity entity, IRelatedMasterFile masterFile)
        {
            // It needs to set manually when the row is added because the framework is doing it when the extension has finished executing
            if (RowAdded == false)
            {
                return;
            }

            // Copies the line number to every ReqTransDetailEntity child and to the entity itself;
            // for example LineNo 4 gives all of them 4.
            int lineNo = masterFile.GetFieldValue<int>("LineNo");
            foreach (ReqTransDetailEntity reqTrans in entity.Details<ReqTransDetailEntity>())
            {
                reqTrans.LineNo = lineNo;
            }
            entity.LineNo = lineNo;
        }
        
        private bool IsRelatedToParentEntity(IRelatedMasterFile relatedMasterFile)
        {
            // Uses a substring match, so any master file name containing "Requisition_Details"
            // counts as related.
            return relatedMasterFile.MasterFileName.Contains(RelatedMasterFileName);
        }
    }
}
