/*
 * Synchronises work orders related to a project. The filter selects rows for the current client,
 * the parent project's id and the master file's WorkOrder value. Mapping copies those keys onto
 * the entity before the base mapping runs.
 */
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

internal sealed class WorkOrderRelateLoader : RelatedEntitySyncBase<IProject, WorkOrderEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "WorkOrder";
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile entityInfo)
    {
        return new TempTableQuery().AppendExpression("client", TempTableOperator.EqualTo, GetServiceContext().Client).And()
            .AppendExpression("project", TempTableOperator.EqualTo, entityInfo.ParentMasterFile.Id).And()
            .AppendExpression("work_order", TempTableOperator.EqualTo, entityInfo.GetFieldValue<string>("WorkOrder"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedEntity, WorkOrderEntity entity)
    {
        (entity).Project = relatedEntity.ParentMasterFile.Id;
        // Project is set from the parent before WorkOrder and the base mapping, so both keys are
        // in place when the base runs.
        SetAndValidateIfValueIsDifferent(entity, relatedEntity, "WorkOrder", "work_order");
        base.MapToRelatedEntity(relatedEntity, entity);
    }
}
