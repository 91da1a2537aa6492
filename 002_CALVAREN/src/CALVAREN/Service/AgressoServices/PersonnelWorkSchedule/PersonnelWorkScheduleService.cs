/*
 * Maps incoming master-file records onto resource schedule entities and saves them through the
 * base master-file service. GetSelectQuery and GetFilterQuery locate existing rows by client,
 * resource, post and work schedule, with the filter query also matching the transaction date.
 * MapToEntity copies the key fields, turns clock-style time text into integers, then applies the
 * generic field mapping. BeforeSave makes sure a schedule header virtual entity exists in the
 * carrier before the base save runs. RetrieveScheduleData is separate: it loads every schedule row
 * of one resource into a carrier the caller supplies.
 */
using Meta = Agresso.Meta;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Common;
using Agresso.Interface.HRMS.WorkSchedule;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Definition.Structures;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.PersonnelWorkSchedule
{
    /// <summary>
    /// Service class for handling personnel work schedules.
    /// </summary>
    internal class PersonnelWorkScheduleService : BaseMasterFileService<IResSchedule, ResScheduleEntity>
    {
        internal PersonnelWorkScheduleService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Performs actions before saving the work schedule entity.
        /// </summary>
        /// <returns>True if the action is successful.</returns>
        protected internal override bool BeforeSave()
        {
            // The header row is added first, so it is already in the carrier when the base save
            // step runs.
            UpdateLocalWorkSchedulePeriod();

            return base.BeforeSave();
        }

        /// <summary>
        /// Creates an entity query for work schedule.
        /// </summary>
        /// <returns>An entity query for work schedule.</returns>
        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(ResScheduleEntity));

            query.AddFilter("client", Client);
            query.AddFilter("resource_id", BinOpType.Eq, GetIdFilter("ResourceId"));
            query.AddFilter("post_id", BinOpType.Eq, GetIdFilter("PostId"));
            query.AddFilter("work_schedule", BinOpType.Eq, GetIdFilter("WorkSchedule"));

            return query;
        }

        /// <summary>
        /// Creates a temp table query for work schedule.
        /// </summary>
        /// <param name="personnelWorkScheduleMasterFile">The master file representing work schedule.</param>
        /// <returns>A temp table query for work schedule.</returns>
        protected internal override Meta.TempTableQuery GetFilterQuery(IMasterFile personnelWorkScheduleMasterFile)
        {
            // Null PostId and WorkSchedule values become empty strings, so the filter compares
            // against an empty value; ResourceId and TransDate are passed exactly as read.
            return new Meta.TempTableQuery()
                .AppendExpression("client", Meta.TempTableOperator.Eq, Ctx.Client).And()
                .AppendExpression("resource_id", Meta.TempTableOperator.Eq, personnelWorkScheduleMasterFile.GetFieldValue<string>("ResourceId")).And()
                .AppendExpression("post_id", Meta.TempTableOperator.Eq, personnelWorkScheduleMasterFile.GetFieldValue<string>("PostId") ?? string.Empty).And()
                .AppendExpression("trans_date", Meta.TempTableOperator.Eq, personnelWorkScheduleMasterFile.GetFieldValue<System.DateTime>("TransDate")).And()
                .AppendExpression("work_schedule", Meta.TempTableOperator.Eq, personnelWorkScheduleMasterFile.GetFieldValue<string>("WorkSchedule") ?? string.Empty);
        }

        /// <summary>
        /// Maps Master data to a work schedule entity.
        /// </summary>
        /// <param name="personnelWorkScheduleMasterFile">The master file representing work schedule.</param>
        /// <param name="entity">The entity to which data is mapped.</param>
        protected internal override void MapToEntity(IMasterFile personnelWorkScheduleMasterFile, ResScheduleEntity entity)
        {
            base.MapToEntity(personnelWorkScheduleMasterFile, entity);

            SetAndValidateIfValueIsDifferent(entity, personnelWorkScheduleMasterFile, "ResourceId", "resource_id");
            SetAndValidateIfValueIsDifferent(entity, personnelWorkScheduleMasterFile, "PostId", "post_id");
            SetAndValidateIfValueIsDifferent(entity, personnelWorkScheduleMasterFile, "TransDate", "trans_date");
            SetAndValidateIfValueIsDifferent(entity, personnelWorkScheduleMasterFile, "WorkSchedule", "work_schedule");

            // Colons are stripped before parsing, so "08:30" becomes "0830" and is stored as 830.
            // Text that still is not numeric leaves TimeFrom unchanged. The field is removed
            // whether or not parsing succeeded, and this happens before the generic mapping at the
            // end runs.
            if (personnelWorkScheduleMasterFile.FieldExists("TimeFrom", true))
            {
                var time = personnelWorkScheduleMasterFile.GetFieldValue<string>("TimeFrom").Replace(":", "");
                if (int.TryParse(time, out var parsedTime))
                {
                    entity.TimeFrom = parsedTime;
                }
                RemoveField(personnelWorkScheduleMasterFile, "TimeFrom", false);
            }

            // Same conversion as TimeFrom: "17:45" is stored as 1745 in TimeTo.
            if (personnelWorkScheduleMasterFile.FieldExists("TimeTo", true))
            {
                var time = personnelWorkScheduleMasterFile.GetFieldValue<string>("TimeTo").Replace(":", "");
                if (int.TryParse(time, out var parsedTime))
                {
                    entity.TimeTo = parsedTime;
                }
                RemoveField(personnelWorkScheduleMasterFile, "TimeTo", false);
            }

            MapEntityFromMasterFile(entity, personnelWorkScheduleMasterFile);

            // This runs last, so it works on the fully mapped entity.
            entity.SetBFlagsFromCheckBox();
        }

        /// <summary>
        /// Fills the given carrier with all schedule rows for the client and resource. Unlike
        /// GetSelectQuery, it applies no post or work schedule filter.
        /// </summary>
        internal void RetrieveScheduleData(string resourceId, Meta.DataCarrier dataCarrier)
        {
            var query = new EntityQuery(typeof(ResScheduleEntity));

            query.AddFilter("client", Ctx.Client);
            query.AddFilter("resource_id", BinOpType.Eq, resourceId);

            UseCase.Select(Ctx.Client, query, dataCarrier);
        }

        /// <summary>
        /// Updates the local work schedule period.
        /// </summary>
        private void UpdateLocalWorkSchedulePeriod()
        {
            // The header is only created when the carrier holds none, so repeated saves do not add
            // duplicates.
            if (!CalvarenDataCarrier.GetEntities<ResScheduleHeaderVirtualEntity>().Any())
            {
                var entityTemp = (ResScheduleHeaderVirtualEntity)CalvarenDataCarrier.Create(typeof(ResScheduleHeaderVirtualEntity));

                // AcceptChanges clears the new row's change state, and SetAdded then marks it as
                // added again once it is attached.
                entityTemp.AcceptChanges();
                entityTemp.Attach();
                entityTemp.SetAdded();
            }
        }
    }
}
