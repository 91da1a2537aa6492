/*
 * Maps a work order's "Invoice" related master file onto one invoice info entity, found by client
 * and by a dim_value equal to the parent work order's Id.
 */
using Meta = Agresso.Meta;
using System;
using Agresso.Interface.PCB.Project;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.WorkOrder
{
    internal sealed class WorkOrderInvoiceService : Base.BaseSingleRelationService<ICustomWorkOrder, InvinfoEntity>

    {
        internal WorkOrderInvoiceService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName { get { return "Invoice"; } }
        /// <summary>
        /// dim_value is matched to the same parent Id that MapToRelatedEntity writes, so a row
        /// saved by this service is found again on a later update.
        /// </summary>
        protected override Meta.TempTableQuery GetFilterQuery(IRelatedMasterFile currentRelatedMasterFile) => new Meta.TempTableQuery().AppendExpression("client", Meta.TempTableOperator.Equals, Ctx.Client).And().AppendExpression("dim_value", Meta.TempTableOperator.Equals, currentRelatedMasterFile.ParentMasterFile.Id);

        protected override void MapToRelatedEntity(IRelatedMasterFile currentRelatedMasterFile, InvinfoEntity relatedEntity)
        {
            // DimValue is set from the parent before the base mapping; WorkOrderService replaces
            // it with the generated id when an autonumber is assigned.
            relatedEntity.DimValue = currentRelatedMasterFile.ParentMasterFile.Id;
            base.MapToRelatedEntity(currentRelatedMasterFile, relatedEntity);
        }
    }
}
