/*
 * Syncs the Detail rows of a work schedule, one per week and day, into WorkScheduleEntity rows.
 * Each row is found by client, parent schedule id, week number and day number. Mapping copies
 * those keys onto the row, together with the header's description, part-time percentage and
 * status.
 */
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.CommonProperties;
using CALVAREN.Service.Base;
using CALVAREN.Service.Extensibility.Relationship;
using Agresso.Interface.HRMS;
using Agresso.Interface.HRMS.WorkSchedule;
using Agresso.Types;
using Agresso.Meta;
using Agresso.Foundation;


namespace CALVAREN.Service.AgressoServices.WorkSchedule.Relation
{
    /// <summary>
    /// The concrete relation service class for WorkSchedule relations.
    /// </summary>
#pragma warning disable AGRC033
    internal sealed class WorkScheduleRelationService : RelatedEntitySyncBase<IWorkSchedule, WorkScheduleEntity>
#pragma warning restore AGRC033
    {
        /// <inheritdoc />
        protected override string GetRelatedMasterFileName() => "Detail";

        /// <inheritdoc />
        protected override IRow UseCaseAddRow(EntityBase entity)
        {
            // Adds new rows to the entity definition's table in the shared data carrier for the
            // current client; the entity argument is not used.
            return GetUseCase().AddRow(GetServiceContext().Client, GetDataCarrier(), GetEntityDefinition().TableName, null);
        }

        /// <inheritdoc/>
        protected override void BeforeEntityAction(WorkScheduleEntity entity)
        {
        }

        /// <inheritdoc />
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            // All four terms must match, so a detail with WeekNo 2 and DayNo 5 finds only that
            // day's row within its schedule.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
                .And()
                .AppendExpression("work_schedule", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id)
                .And()
                .AppendExpression("week_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("WeekNo")).And()
                .AppendExpression("day_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("DayNo"));
        }

        /// <inheritdoc />
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, WorkScheduleEntity relatedEntity)
        {
            relatedEntity.WorkSchedule = relatedMasterFile.ParentMasterFile.Id;
            relatedEntity.WeekNo = relatedMasterFile.GetFieldValue<int>("WeekNo");
            relatedEntity.DayNo = relatedMasterFile.GetFieldValue<int>("DayNo");
            // The header values come from the use-case entity; the cast through object lets this
            // compile, and it throws InvalidCastException at run time if that entity is not a
            // WorkScheduleHeaderEntity.
            relatedEntity.Description = ((WorkScheduleHeaderEntity)(object)GetUseCaseEntity()).Description;
            relatedEntity.PartTimePercentage = ((WorkScheduleHeaderEntity)(object)GetUseCaseEntity()).PartTimePercentage;
            relatedEntity.Status = ((WorkScheduleHeaderEntity)(object)GetUseCaseEntity()).Status;
            base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
        }
    }
}
