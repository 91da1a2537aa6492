using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.AccountingStructure.Transactions;
using Agresso.Interface.ProcurementAndSales.PurchaseOrder;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PurchaseOrderAmendment
{
    /// <summary>
    /// Amended purchase order lines (the PurchaseOrderAmendment_Details related master file),
    /// mapped onto the order detail rows; changes the line's current status forbids are rejected.
    /// The same job as the loose PurchaseOrderDetailMapper, on this tree's relation base.
    /// </summary>
    internal sealed class PurchaseOrderAmendmentDetailService : BaseMultipleRelationService<IPurchaseOrderRegistration, PurchaseOrderDetailEntity>
    {
        /// <summary>
        /// One amendment validator is created once and shared by every service instance and call.
        /// </summary>
        private static readonly IPurchaseOrderEntryAmendment IPOAmendment = ObjectFactory.CreateInstance<IPurchaseOrderEntryAmendment>();

        internal PurchaseOrderAmendmentDetailService(CalvarenServiceContext ctx, DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "PurchaseOrderAmendment_Details";

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile mainMasterFile)
        {
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, Ctx.Client)
                .And().AppendExpression("order_id", TempTableOperator.Equal, mainMasterFile.Id)
                .And().AppendExpression("line_no", TempTableOperator.Equal, mainMasterFile.GetFieldValue<int>("LineNo"));
        }

        /// <summary>
        /// Only the first related record for each LineNo is kept, in ascending LineNo order, so
        /// duplicate line numbers are dropped.
        /// </summary>
        protected override IEnumerable<IRelatedMasterFile> GetRelatedMasterFiles(IMasterFile masterFile)
        {
            return base.GetRelatedMasterFiles(masterFile)
                .GroupBy(x => x.GetFieldValue<int>("LineNo"))
                .OrderBy(x => x.Key)
                .Select(x => x.First());
        }

        protected override void BeforeEntityAction(PurchaseOrderDetailEntity detail)
        {
        }

        /// <summary>
        /// The field names passed in are ignored; this fixed list is never copied by the generic
        /// mapping.
        /// </summary>
        protected internal override void MapEntityFromMasterFile(EntityBase entity, IMasterFileBase masterFile, params string[] fieldNames)
        {
            base.MapEntityFromMasterFile(entity, masterFile, new[] { "SequenceNo", "Account",
                "Dim1", "Dim2", "Dim3", "Dim4", "Dim5", "Dim6", "Dim7", "TaxCode", "TaxSystem", "Percentage", "Amount" });
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, PurchaseOrderDetailEntity detail)
        {
            detail.OrderId = long.Parse(relatedMasterFile.ParentMasterFile.Id);

            // The status is read before any value is mapped, so the checks compare against the
            // stored status.
            string originalStatus = detail.Status;

            detail.SetValue("client", Ctx.Client);
            UpdateLineNo(detail, relatedMasterFile);
            SetAndValidateIfValueIsDifferent(detail, relatedMasterFile, "Article", "article");
            SetAndValidateIfValueIsDifferent(detail, relatedMasterFile, "UnitCode", "unit_code");
            UpdateRevalueRate(relatedMasterFile, detail);
            SetAndValidateIfValueIsDifferent(detail, relatedMasterFile, "RevPrice", "rev_price");
            SetChildStatus(detail, relatedMasterFile, originalStatus);

            // Nothing is mapped onto the record once any check above has set an error.
            if (!detail.HasErrors)
            {
                base.MapToRelatedEntity(relatedMasterFile, detail);
            }
        }

        /// <summary>
        /// New rows and unchanged statuses always pass. Otherwise a status counts as allowed when
        /// the validator accepts it or returns a message.
        /// </summary>
        internal bool CanSetNewStatus(PurchaseOrderDetailEntity detail, string newStatus)
        {
            if (detail.RowState == RowStateType.Insert || detail.Status == newStatus)
            {
                return true;
            }

            IPOAmendment.ValidateNewDetailStatus(detail, newStatus);
            return detail.NewStatusOk || !string.IsNullOrEmpty(detail.ValidationOfStatusMessage);
        }

        private void SetChildStatus(PurchaseOrderDetailEntity detail, IRelatedMasterFile masterFile, string originalStatus)
        {
            string keyDetailStatus = masterFile.GetFieldValue<string>("Status");
            switch (originalStatus)
            {
                case "T":
                case "F":
                    // Finished or terminated lines can't be changed at all.
                    detail.SetColumnError("status", "You can't update any field if the status is Finished or Terminated.");
                    return;

                case "C":
                    if (detail.RowState == RowStateType.Update || originalStatus != keyDetailStatus)
                    {
                        detail.SetColumnError("status", "You can't update any field if the status is Closed.");
                    }
                    ValidateNewChildStatus(detail, keyDetailStatus, originalStatus);
                    break;

                default:
                    ValidateNewChildStatus(detail, keyDetailStatus, originalStatus);
                    break;
            }

            UpdateDetailStatus(detail, keyDetailStatus);
        }

        private static void ValidateNewChildStatus(PurchaseOrderDetailEntity detail, string keyDetailStatus, string originalStatus)
        {
            if (keyDetailStatus != null && (originalStatus != keyDetailStatus || detail.RowState == RowStateType.Insert))
            {
                // These statuses can't be set by a load, whether inserting or updating.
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

        /// <summary>Line numbers are rewritten only on a new row.</summary>
        private void UpdateLineNo(PurchaseOrderDetailEntity detail, IRelatedMasterFile masterFile)
        {
            int lineNo = masterFile.GetFieldValue<int>("LineNo");
            if (RowAdded)
            {
                foreach (POTransDetailViewEntity poTransDetailView in detail.Details<POTransDetailViewEntity>())
                {
                    foreach (POTransDetailEntity poTransDetail in detail.Details<POTransDetailEntity>())
                    {
                        poTransDetailView.LineNo = lineNo;
                        poTransDetail.LineNo = lineNo;
                    }
                }
            }
            detail.LineNo = lineNo;
        }

        private void UpdateRevalueRate(IRelatedMasterFile masterFile, PurchaseOrderDetailEntity detail)
        {
            string article = detail.Article?.Replace("'", "''");
            if (CalvarenDataCarrier.SelectOne("ProductsAmountSet", "article = '" + article + "'") != null)
            {
                // Articles found in ProductsAmountSet always get a revaluation flag of 1.
                detail.RevVal = 1;
            }
            else
            {
                SetAndValidateIfValueIsDifferent(detail, masterFile, "RevVal", "rev_val");
            }
        }

        private static void UpdateDetailStatus(PurchaseOrderDetailEntity detail, string newStatus)
        {
            if (detail.RowState != RowStateType.Insert && detail.Status != newStatus)
            {
                IPOAmendment.ValidateNewDetailStatus(detail, newStatus);

                if (!detail.NewStatusOk && string.IsNullOrEmpty(detail.ValidationOfStatusMessage))
                {
                    detail.SetColumnError("status", Agresso.Foundation.AppContext.Message.Count > 0
                        ? Agresso.Foundation.AppContext.Message.GetNextMessage().Message
                        : "You can't update the status to " + detail.NewStatus + ".");
                }
            }
        }
    }
}
