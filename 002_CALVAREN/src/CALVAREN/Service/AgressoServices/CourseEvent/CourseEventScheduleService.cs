using Agresso.Foundation;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.CourseEvent
{
	/// <seealso cref="CALVAREN.Service.AgressoServices.Base.BaseMultipleRelationService{Agresso.Interface.HRMS.Training.ICourseEvent, Agresso.Interface.HRMS.Training.CourseScheduleEntity}" />
	internal sealed class CourseEventScheduleService : BaseMultipleRelationService<ICourseEvent, CourseScheduleEntity>
	{
		internal CourseEventScheduleService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

		protected override string RelatedMasterFileName => "Schedule";

		protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
		{
			// An existing row is matched on client, course id and date, so two schedule lines on
			// the same date resolve to the same row.
			return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And().AppendExpression("course_id", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id).And()
				 .AppendExpression("date_1", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<DateTime>(nameof(CourseScheduleEntity.Date1)));
		}

		protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, CourseScheduleEntity entity)
		{
			entity.CourseId = relatedMasterFile.ParentMasterFile.Id;
			entity.LastUpdate = DateTime.Now;
			entity.Date1 = relatedMasterFile.GetFieldValue<DateTime>(nameof(CourseScheduleEntity.Date1));
			// This runs before the base mapping, so the time fields are already removed when it
			// starts.
			MapTimes(relatedMasterFile, entity);
			// As for participants, only new rows get a number; an existing row keeps the one stored.
			if (RowAdded)
			{
				SetSequenceNo(entity); //Get SequenceNo
			}
			base.MapToRelatedEntity(relatedMasterFile, entity);
		}

		private void MapTimes(IRelatedMasterFile relatedMasterFile, CourseScheduleEntity entity)
		{
			if (relatedMasterFile.FieldExists("TimeFrom"))
			{
				// "09:30" becomes "0930" and then 930. Text that still fails to parse leaves
				// TimeFrom unchanged. The base mapping no longer sees the field, so a changed time
				// marks the row modified here.
				if (int.TryParse(relatedMasterFile.GetFieldValue<string>("TimeFrom").Replace(":", ""), out int timeFrom))
				{
					RowModified |= entity.TimeFrom != timeFrom;
					entity.TimeFrom = timeFrom;
				}

				// The field is removed even when parsing fails.
				RemoveField(relatedMasterFile, "TimeFrom");
			}

			if (relatedMasterFile.FieldExists("TimeTo"))
			{
				if (int.TryParse(relatedMasterFile.GetFieldValue<string>("TimeTo").Replace(":", ""), out int timeTo))
				{
					RowModified |= entity.TimeTo != timeTo;
					entity.TimeTo = timeTo;
				}

				RemoveField(relatedMasterFile, "TimeTo");
			}
		}

		private void SetSequenceNo(CourseScheduleEntity entity)
		{
			var cache = CalvarenDataCarrier.GetEntities<CourseScheduleEntity>();
			int max = cache.Max(x => x.SequenceNo);
			if (max == 0)
			{
				var sequenceNoInDb = GetMaxSequenceNoFromDatabase();
				// A cached maximum of 0 falls back to the client-wide database maximum, so 12
				// gives 13 and no rows gives 1.
				entity.SequenceNo = sequenceNoInDb + 1;
				return;
			}
			entity.SequenceNo = max + 1;
		}

		private int GetMaxSequenceNoFromDatabase() 
		{
			var sql = new Sql($"SELECT MAX(sequence_no) FROM ataschedule WHERE client = '{Ctx.Client?.Replace("'", "''")}' ");
			var result = DatabaseContext.Current.ReadValue(sql);
			if (result.IsNull) return 0;
			else return result.GetInt();
		}
	}
}
