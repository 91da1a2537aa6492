/*
 * Maps purchase-order amendment detail records onto detail-view entities, one entity per related
 * record of the "PurchaseOrderAmendment_Details" kind. GetRelatedMasterFiles hands the related
 * records over in SequenceNo order. For each record, RetrieveRelatedEntity first loads the parent
 * order line into CurrentParentEntity, then finds the detail row by client, order, line and
 * sequence, creating a row when none exists. MapToRelatedEntity then fills the order id, runs the
 * base mapping, checks seven dimensions and applies either a percentage or an amount.
 */
using System.Collections.Generic;
using System.Linq;
using Agresso.Interface.ProcurementAndSales.PurchaseOrder;
using Agresso.Meta;

namespace CALVAREN.Service.AgressoServices.PurchaseOrderAmendment
{
    using CALVAREN.Definition.Structures;
    using global::CALVAREN.Service.AgressoServices.Base;

    internal sealed class PurchaseOrderAmendmentTransDetailService : BaseMultipleRelationService<IPurchaseOrderRegistration, POTransDetailViewEntity>
    {
        internal PurchaseOrderAmendmentTransDetailService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName
        {
            get { return "PurchaseOrderAmendment_Details"; }
        }

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, Client).And()
                .AppendExpression("order_id", TempTableOperator.Equal, relatedMasterFile.Id).And()
                .AppendExpression("line_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("LineNo")).And()
                .AppendExpression("sequence_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("SequenceNo"));
        }

        /// <summary>
        /// Same key as GetFilterQuery but without sequence_no, so it matches the order line itself
        /// rather than one of its detail rows.
        /// </summary>
        private TempTableQuery GetLineQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, Client).And()
                .AppendExpression("order_id", TempTableOperator.Equal, relatedMasterFile.Id).And()
                .AppendExpression("line_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("LineNo"));
        }

        /// <summary>
        /// Sorts the base result ascending by SequenceNo so details are retrieved and mapped in
        /// sequence order.
        /// </summary>
        protected override IEnumerable<IRelatedMasterFile> GetRelatedMasterFiles(IMasterFile masterFile)
        {
            return base.GetRelatedMasterFiles(masterFile).OrderBy(r => r.GetFieldValue<int>("SequenceNo"));
        }

        protected override POTransDetailViewEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile)
        {
            var f = this.GetLineQuery(relatedMasterFile);
            // The parent line is loaded before the detail lookup, so CurrentParentEntity already
            // holds it when the detail entity is retrieved or created.
            CurrentParentEntity = CalvarenDataCarrier.SelectOne<PurchaseOrderDetailEntity>(f, false);

            var query = this.GetFilterQuery(relatedMasterFile);
            var entity = RetrieveEntityFromDataCarrier(relatedMasterFile, query);

            // Three outcomes: with no matching row, a new row is created; a row found for an
            // Insert operation sets RowAdded; a row found for any other operation sets RowExists.
            if (entity == null)
            {
                entity = CreateRowAndRetrieveAsEntity();
            }
            else if (relatedMasterFile.Operation == CALVAREN.Common.Operation.Insert)
            {
                RowAdded = true;
            }
            else
            {
                RowExists = true;
            }

            return entity;
        }

        protected internal override void MapEntityFromMasterFile(EntityBase entity, IMasterFileBase masterFile, params string[] exclude)
        {
            // Passes its own fixed list of master-file fields to skip in the generic mapping;
            // Percentage and Amount among them are set explicitly in MapToRelatedEntity.
            base.MapEntityFromMasterFile(entity, masterFile, "LineNo", "Article", "ArtDescr", "UnitCode", "RevPrice", "DiscPercent", "SupArticle", "TemplateId", "Warehouse", "Location", "RevVal", "RevDelDate", "ProductText", "Period", "Status", "Percentage", "Amount");
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile fileType, POTransDetailViewEntity entity)
        {
            // The parent record's id must be numeric text, because long.Parse throws on anything
            // else.
            entity.OrderId = (Agresso.Types.TCounter) long.Parse(fileType.ParentMasterFile.Id);
            base.MapToRelatedEntity(fileType, entity);

            // Runs i from 1 to 7, pairing dim_1 with Dim1 through dim_7 with Dim7.
            for (int i = 1; i <= 7; i++)
            {
                ValidateField(entity, fileType, string.Format("dim_{0}", i), $"Dim{i}");
            }

            // A positive percentage takes precedence; Amount is only looked at when Percentage is
            // zero or negative and Amount has a value. For example, Percentage 0 and Amount 250
            // set entity.Amount to 250. Either way the field is validated only when the new value
            // differs from the entity's.
            double percentage = fileType.GetFieldValue<double>("Percentage");
            if (percentage > 0)
            {
                if (entity.Percentage != percentage)
                {
                    entity.Percentage = percentage;
                    UseCase.ValidateField(Ctx.Client, entity, "percentage");
                }
            }
            else
            {
                if (fileType.HasFieldWithValue("Amount"))
                {
                    double amount = fileType.GetFieldValue<double>("Amount");
                    if (entity.Amount != amount)
                    {
                        entity.Amount = amount;
                        UseCase.ValidateField(Ctx.Client, entity, "amount");
                    }
                }
            }
        }
    }
}
