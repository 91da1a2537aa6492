/*
 * Loads, maps and saves course event master files against CourseEventEntity rows, filtered by
 * client and course_id. Parsing is refused when the input asks for autonumbering. MapToEntity
 * copies course and course_id, parses the time fields, and then lets the generic mapping handle
 * the remaining fields. CallCustomRelationServices passes the same master file and entity to four
 * relation services that share one data carrier. When a new id is assigned, the id is rewritten
 * across the relation, participant, schedule and outline detail rows.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using System;

namespace CALVAREN.Service.AgressoServices.CourseEvent
{
	/// <seealso cref="CALVAREN.Service.AgressoServices.Base.BaseMasterFileService{Agresso.Interface.HRMS.Training.ICourseEvent, Agresso.Interface.HRMS.Training.CourseEventEntity}" />
	internal sealed class CourseEventService : BaseMasterFileService<ICourseEvent, CourseEventEntity>
	{
		internal CourseEventService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

		/// <summary>
		/// Each property access builds a new service, but every one wraps the same
		/// CalvarenDataCarrier, so entities cached by one stage are visible to the sequence-number
		/// lookups of the participant and schedule services.
		/// </summary>
		private CourseEventInformationService InformationService => new CourseEventInformationService(Ctx, CalvarenDataCarrier);

		private CourseEventParticipantService ParticipantService => new CourseEventParticipantService(Ctx, CalvarenDataCarrier);

		private CourseEventScheduleService ScheduleService => new CourseEventScheduleService(Ctx, CalvarenDataCarrier);

		private CourseEventWaitService WaitService => new CourseEventWaitService(Ctx, CalvarenDataCarrier);

		protected override string AutoNumberEntityTable => "atacalendar";

		protected override string AutoNumberField => "course_id";

		protected internal override bool AllowAutonumber => true;

		protected internal override FlexiFieldService<ICourseEvent, CourseEventEntity> FlexiFieldService => new FlexiFieldService<ICourseEvent, CourseEventEntity>(Ctx, CalvarenDataCarrier);

		protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier);

		protected internal override CALVAREN.Service.AgressoServices.Base.Interface.IRelationService RelationService => new RelationService(Ctx, CalvarenDataCarrier);

		protected internal override bool BeforeStartParsing()
		{
			// AllowAutonumber is true, but autonumbered input is still refused here. The error is
			// recorded on the context and false is returned without running the base checks.
			if (HasAutoNumbering)
			{
				Ctx.AddError(new Exception($"Due to UBW limitations, this masterfile does not accept autonumbering"));
				return false;
			}
			return base.BeforeStartParsing();
		}

		protected internal override void CallCustomRelationServices(IMasterFile masterFile, CourseEventEntity entity)
		{
			// Each service handles its own related master file against the same course event
			// entity, one after another.
			InformationService.SetRelations(masterFile, entity);
			ParticipantService.SetRelations(masterFile, entity);
			ScheduleService.SetRelations(masterFile, entity);
			WaitService.SetRelations(masterFile, entity);
		}

		protected internal override EntityQuery GetSelectQuery()
		{
			var query = new EntityQuery(typeof(CourseEventEntity));
			query.AddFilter("client", Client);
			query.AddFilter("course_id", BinOpType.Equal, GetIdFilter());
			return query;
		}

		protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile) => new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, Client).And().AppendExpression("course_id", TempTableOperator.Equal, masterFile.Id);

		protected internal override void MapToEntity(IMasterFile masterFile, CourseEventEntity entity)
		{
			base.MapToEntity(masterFile, entity);
			SetAndValidateIfValueIsDifferent(entity, masterFile, nameof(CourseEventEntity.Course), "course");
			SetAndValidateIfValueIsDifferent(entity, masterFile, nameof(CourseEventEntity.CourseId), "course_id");
			// As for schedule rows, "08:15" becomes 815. Text that fails to parse leaves the
			// entity's time unchanged, and the field is removed either way so the generic mapping
			// below never receives it.
			if (masterFile.FieldExists("TimeFrom"))
			{
				if (int.TryParse(masterFile.GetFieldValue<string>("TimeFrom").Replace(":", ""), out int timeFrom))
				{
					entity.TimeFrom = timeFrom;
				}

				RemoveField(masterFile, "TimeFrom");
			}

			if (masterFile.FieldExists("TimeTo"))
			{
				if (int.TryParse(masterFile.GetFieldValue<string>("TimeTo").Replace(":", ""), out int timeTo))
				{
					entity.TimeTo = timeTo;
				}

				RemoveField(masterFile, "TimeTo");
			}

			// Runs last, so it sees only the fields that were not removed above.
			MapEntityFromMasterFile(entity, masterFile);
		}

		protected override void SetAutonumberIdOnMainAndRelatedEntities(CourseEventEntity mainEntity, string newId, IMasterFile masterFile)
		{
			// Every relation value gets newId in AttValFrom, AttValTo and AttValue. RelValue is
			// replaced only where the relation points at this master file's attribute and still
			// holds the old id.
			foreach (var ent in mainEntity.Details<RelValueEntity>())
			{
				if (ent.RelAttrId == masterFile.AttributeId)
				{
					if (ent.RelValue == masterFile.Id)
					{
						ent.RelValue = newId;
					}
				}
				ent.AttValFrom = newId;
				ent.AttValTo = newId;
				ent.AttValue = newId;
			}
			// Participant, schedule and outline rows take the new id so they stay linked to the
			// renumbered course event.
			foreach (var ent in mainEntity.Details<CourseParticipantEntity>())
			{
				ent.CourseId = newId;
			}
			foreach (var ent in mainEntity.Details<CourseScheduleEntity>())
			{
				ent.CourseId = newId;
			}

			foreach (var ent in mainEntity.Details<OutlineInfoEntity>())
			{
				ent.DimValue = newId;
			}

			mainEntity.CourseId = newId;
		}
	}
}
