/*
 * Copies one "Activity" record under a project into an ActivityEntity, working through the
 * RelatedEntitySyncBase hooks. GetFilterQuery finds the matching row by client, the parent
 * project's id and the activity code. MapToRelatedEntity sets those same keys on the entity before
 * handing off to the base mapping.
 */
using System.Runtime.CompilerServices;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using Agresso.Interface.PCB.Project;

internal sealed class ActivityMasterFileMapper : RelatedEntitySyncBase<IProject, ActivityEntity>
{
	[SpecialName]
	protected override string GetRelatedMasterFileName() => "Activity";

	protected override Agresso.Meta.TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		return new Agresso.Meta.TempTableQuery()
			.AppendExpression("client", Agresso.Meta.TempTableOperator.Equals, GetServiceContext().Client).And()
			.AppendExpression("project", Agresso.Meta.TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id).And()
			.AppendExpression("activity", Agresso.Meta.TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("Activity"));
	}

	protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, ActivityEntity entity)
	{
		entity.Project = masterFile.ParentMasterFile.Id;
		entity.Activity = masterFile.GetFieldValue<string>("Activity");

		// The activity field is validated only when a new record is inserted.
		if (masterFile.Operation == Operation.Insert)
			ValidateField(entity, masterFile, "activity", masterFile.GetFieldDisplayName("Activity"));

		// The project and activity keys are set before the base mapping runs.
		base.MapToRelatedEntity(masterFile, entity);
	}
}
