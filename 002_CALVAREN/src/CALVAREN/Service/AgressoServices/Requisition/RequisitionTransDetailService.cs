/*
 * Maps requisition detail records from a related master file onto transaction-detail rows, each
 * keyed by client, order id, line number and sequence number. Retrieval first loads the parent
 * requisition detail row by client, order and line and stores it as the current parent. It then
 * looks for the exact row, creating one if none is found, or marks the found row as added or
 * existing. Mapping sets the order id from the parent master file and runs the base mapping with a
 * fixed exclusion list. It then applies either a percentage or an amount and revalidates that one
 * field.
 */
using Agresso.Interface.AccountingStructure.Transactions;
using Agresso.Interface.ProcurementAndSales.Requisition;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Requisition
{
    internal sealed class RequisitionTransDetailService : BaseMultipleRelationService<IRequisition, ReqTransDetailEntity>
    {
        internal RequisitionTransDetailService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "Requisition_Details";

        /// <summary>
        /// Matches one transaction-detail row using all four key columns, with LineNo and
        /// SequenceNo read from the master file as Int32.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery().
                AppendExpression("client", TempTableOperator.Equal, Client).And().
                AppendExpression("order_id", TempTableOperator.Equal, relatedMasterFile.Id).And().
                AppendExpression("line_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<Int32>("LineNo")).And().
                AppendExpression("sequence_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<Int32>("SequenceNo"));
        }

        /// <summary>
        /// Leaves out sequence_no, so the query matches the requisition detail line that owns the
        /// transaction rows rather than one transaction row.
        /// </summary>
        private TempTableQuery GetParentFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery().
                AppendExpression("client", TempTableOperator.Equal, Client).And().
                AppendExpression("order_id", TempTableOperator.Equal, relatedMasterFile.Id).And().
                AppendExpression("line_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<Int32>("LineNo"));
        }

        protected override ReqTransDetailEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile)
        {
            // Mandatory to set parent entity.
            ITempTableQuery parentQuery = GetParentFilterQuery(relatedMasterFile);
            var parentEntity = CalvarenDataCarrier.SelectOne<ReqdetailEntity>(parentQuery, false);
            this.CurrentParentEntity = parentEntity;

            // Is it in the table already?
            TempTableQuery filterQuery = GetFilterQuery(relatedMasterFile);

            // Retrieve Entity. 
            var returnEntity = RetrieveEntityFromDataCarrier(relatedMasterFile, filterQuery);
            if (returnEntity == null)
            {
                returnEntity = CreateRowAndRetrieveAsEntity();

            }
            else
            {
                // A found row counts as added when the incoming operation is Insert or the row
                // itself already has Insert state; any other found row sets RowExists.
                if (relatedMasterFile.Operation == Operation.Insert ||
                    returnEntity.RowState == RowStateType.Insert)
                {
                    RowAdded = true;
                }
                else
                {
                    RowExists = true;
                }
            }

            return returnEntity;
        }

        /// <summary>
        /// Method to map all fields from a Master File to an Agresso Y/F/V entity.
        /// </summary>
        /// <param name="entity">Agresso Y/F/V entity.</param>
        /// <param name="masterFile">Master File.</param>
        /// <param name="excludedFields">Optional field names to exclude in the mapping.</param>
        protected internal override void MapEntityFromMasterFile(Agresso.Meta.EntityBase entity, IMasterFileBase masterFile, params string[] excludedFields)
        {
            // The caller's excludedFields are not forwarded; this fixed list is always passed
            // instead, so Percentage and Amount are left to MapToRelatedEntity.
            base.MapEntityFromMasterFile(entity, masterFile, "LineNo", "Article", "ArtDescr",
                "UnitCode", "AparId", "Responsible", "DelivDate", "RevVal", "Currency", "UnitPrice", "ProductText",
                "Status", "Percentage", "Amount", "ContractId", "DiscPercent");
        }

        /// <summary>
        /// The order id is the parent master file's Id parsed as an int, so a non-numeric parent id
        /// makes int.Parse throw before any mapping happens.
        /// </summary>
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ReqTransDetailEntity entity)
        {
            // Set parent no.
            entity.OrderId = int.Parse(relatedMasterFile.ParentMasterFile.Id);
            base.MapToRelatedEntity(relatedMasterFile, entity);
            // Mapping logic for 'Percentage' and 'Amount'
            double percentage = relatedMasterFile.GetFieldValue<double>("Percentage");
            // Percentage wins: with Percentage 25 and Amount 100, only the percentage is set.
            // Amount is used only when the percentage is zero or negative and the Amount field has
            // a value.
            if (percentage > 0)
            {
                // The field is validated only when the value changes, so sending the same
                // percentage again triggers no validation.
                if (entity.Percentage != percentage)
                {
                    entity.Percentage = percentage;
                    // Mirror row validation.
                    UseCase.ValidateField(Ctx.Client, entity, "percentage");
                }
            }
            else if (relatedMasterFile.HasFieldWithValue("Amount"))
            {
                double amount = relatedMasterFile.GetFieldValue<double>("Amount");
                // As with percentage, an unchanged amount is neither reassigned nor revalidated.
                if (entity.Amount != amount)
                {
                    entity.Amount = amount;
                    // Mirror row validation.
                    UseCase.ValidateField(Ctx.Client, entity, "amount");
                }
            }
        }
    }
}
