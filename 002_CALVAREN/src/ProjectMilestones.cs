/*
 * Maps a project's "Milestone" records onto milestone entities. A row is found by client, parent
 * project id as dim_value and the Milestone text, so each milestone name has one row per project.
 * The mapping writes those same keys before calling the base mapping.
 */
using Agresso.Interface.PCB.Project;
using CALVAREN.Definition.Structures;
using System;
using Agresso.Meta;

sealed class ProjectMilestones : RelatedEntitySyncBase<IProject, MilestoneEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "Milestone";
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        return new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equals, GetServiceContext().Client).And()
            .AppendExpression("dim_value", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id).And()
            .AppendExpression("milestone", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("Milestone"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, MilestoneEntity relatedEntity)
    {
        relatedEntity.DimValue = relatedMasterFile.ParentMasterFile.Id;
        // The attribute id is not in the filter, so a matched row is given "B0" whatever attribute
        // id it had stored.
        relatedEntity.AttributeId = "B0";
        relatedEntity.Milestone = relatedMasterFile.GetFieldValue<string>("Milestone");

        base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
    }
}
