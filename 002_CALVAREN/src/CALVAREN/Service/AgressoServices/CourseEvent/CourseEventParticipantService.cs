/*
 * Maps participant rows of an incoming course event onto CourseParticipantEntity records, matching
 * stored rows by client, course id and participant. Each mapping copies the parent course's id and
 * name, turns an optional AparType field into a one-letter code and removes it, then passes the
 * remaining fields to the base relation mapping. Added rows are numbered one above the highest
 * sequence number found in the shared data carrier, falling back to the database when that maximum
 * is 0.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System;
using System.Linq;
using System.Text;

namespace CALVAREN.Service.AgressoServices.CourseEvent
{
	/// <seealso cref="CALVAREN.Service.AgressoServices.Base.BaseMultipleRelationService{Agresso.Interface.HRMS.Training.ICourseEvent, Agresso.Interface.HRMS.Training.CourseParticipantEntity}" />
	internal sealed class CourseEventParticipantService : BaseMultipleRelationService<ICourseEvent, CourseParticipantEntity>
	{
		internal CourseEventParticipantService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

		protected override void BeforeEntityAction(CourseParticipantEntity entity)
		{
		}

		protected override string RelatedMasterFileName => "Participant";

		/// <summary>
		/// An incoming row matches a stored one only when client, the parent course event's id and
		/// the participant value are all equal, and this match decides whether the row is updated
		/// or added.
		/// </summary>
		protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
		{
			return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And().AppendExpression("course_id", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id).And()
				.AppendExpression("participant", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>(nameof(CourseParticipantEntity.Participant)));
		}

		protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
		{
			entity.CourseId = relatedMasterFile.ParentMasterFile.Id;
			entity.Course = CurrentParentEntity.GetString("course");
			entity.Participant = relatedMasterFile.GetFieldValue<string>(nameof(CourseParticipantEntity.Participant));
			entity.ChangeType = 1;

			// Only added rows are numbered, so an existing participant keeps its stored sequence
			// number.
			if (RowAdded)
			{
				SetSequenceNo(relatedMasterFile, entity);
			}

			// AparType is converted and removed before the base mapping runs, so the base call
			// never sees the raw value.
			MapAparType(relatedMasterFile, entity);
			base.MapToRelatedEntity(relatedMasterFile, entity);
		}

		private void SetSequenceNo(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
		{
			var cache = CalvarenDataCarrier.GetEntities<CourseParticipantEntity>();
			// The maximum comes from participant entities already held in the shared data carrier,
			// so a cached maximum of 4 gives 5.
			int max = cache.Max(x => x.SequenceNo);
			if (max == 0)
			{
				var sequenceNoInDb = GetMaxSequenceNoFromDatabase();
				// Falls back to the client-wide database maximum, so 7 gives 8. A maximum of 0 or
				// no rows gives 1.
				entity.SequenceNo = sequenceNoInDb + 1;
				return;
			}
			entity.SequenceNo = max + 1;
		}

		private void MapAparType(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
		{
			if(relatedMasterFile.FieldExists("AparType"))
			{
				var value = relatedMasterFile.GetFieldValue<string>("AparType");
				// Only the exact text C0 gives H, and any other value, including lowercase c0,
				// gives R.
				entity.AparType = value.Equals("C0") ? "H" : "R";
				RemoveField(relatedMasterFile, "AparType");
			}
		}

		private int GetMaxSequenceNoFromDatabase() 
		{
			// Apostrophes in the client are doubled so the value stays inside the SQL string
			// literal.
			var sql = new Sql($"SELECT MAX(sequence_no) FROM ataparticipants WHERE client = '{Ctx.Client?.Replace("'", "''")}' ");
			var result = DatabaseContext.Current.ReadValue(sql);
			// MAX over no rows reads as null, which is returned as 0.
			if (result.IsNull) return 0;
			else return result.GetInt();
		}
	}
}
