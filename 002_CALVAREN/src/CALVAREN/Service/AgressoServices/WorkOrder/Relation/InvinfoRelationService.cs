/*
 * Keeps the Invoice relation rows of a custom work order in step with the master file. Rows are
 * matched by client and by a dim_value equal to the parent work order id, and each mapped row
 * receives that id as its DimValue.
 */
using Agresso.Meta;
using Agresso.Foundation;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using CALVAREN.Service.Extensibility.Relationship;
using CALVAREN.Service.AgressoServices.WorkOrder.Custom;
using Agresso.Interface.PCB.Project;


namespace CALVAREN.Service.AgressoServices.WorkOrder.Relation
{
    /// <summary>
    /// The concrete relation service class for Invoice relations.
    /// </summary>
#pragma warning disable AGRC033
    internal sealed class InvinfoRelationService : CustomRelatedEntitySyncBase<ICustomWorkOrder, InvinfoEntity>
#pragma warning restore AGRC033
    {
        /// <inheritdoc />
        protected override string RelationName => "Invoice";

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
                .And()
                .AppendExpression("dim_value", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id);
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, InvinfoEntity relatedEntity)
        {
            // The parent id is set before the base mapping, so the row carries the same dim_value
            // that the filter query matches on.
            relatedEntity.DimValue = relatedMasterFile.ParentMasterFile.Id;
            base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
        }
    }
}
