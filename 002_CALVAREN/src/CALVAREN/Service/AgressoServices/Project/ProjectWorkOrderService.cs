using Agresso.Interface.PCB.Project;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Project
{
    /// <summary>
    /// Provides services relating to syncronising <see cref="Agresso.Interface.PCB.Project.IProject"/> and <see cref="IWorkOrder"/> with other Agresso data.
    /// </summary>
    internal sealed class ProjectWorkOrderService : BaseMultipleRelationService<Agresso.Interface.PCB.Project.IProject, WorkOrderEntity>
    {
        internal ProjectWorkOrderService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <inheritdoc/>
        protected override string RelatedMasterFileName => "WorkOrder";

        /// <inheritdoc/>
        protected override Agresso.Meta.TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            // Work orders are matched by client, parent project id and work order code, so the
            // same code under a different project is treated as a separate record.
            var filter = new Agresso.Meta.TempTableQuery()
                .AppendExpression("client", Agresso.Meta.TempTableOperator.EqualTo, Ctx.Client)
                    .And()
                .AppendExpression("project", Agresso.Meta.TempTableOperator.EqualTo, relatedMasterFile.ParentMasterFile.Id)
                    .And()
                .AppendExpression("work_order", Agresso.Meta.TempTableOperator.EqualTo, relatedMasterFile.GetFieldValue<string>("WorkOrder"));
            return filter;
        }
        /// <summary>
        /// Maps the SYNCMFL work order to the db format.
        /// </summary>
        /// <param name="relatedMasterFile">The work order representation used by SYNCMFL</param>
        /// <param name="entity">The work order representation used by the db.</param>
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, WorkOrderEntity entity)
        {
            // The project is taken from the parent master file and set before the base mapping
            // runs. When autonumbering assigns a new project id, ProjectService later overwrites
            // this value.
            entity.Project = relatedMasterFile.ParentMasterFile.Id;
            SetAndValidateIfValueIsDifferent(entity, relatedMasterFile, "WorkOrder", "work_order");
            
            base.MapToRelatedEntity(relatedMasterFile, entity);
        }
    }
}
