/*
 * Maps each "Detail" related master file of a work schedule onto a WorkScheduleEntity row keyed by
 * week and day number. Each row is found by client, parent schedule Id, WeekNo and DayNo. It also
 * takes its description, part-time percentage and status from the current parent header entity.
 */
using System;
using Agresso.Foundation;
using Agresso.Interface.HRMS.WorkSchedule;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.WorkSchedule
{
	internal sealed class WorkScheduleDetailService : Base.BaseMultipleRelationService<IWorkSchedule, WorkScheduleEntity>
	{
		internal WorkScheduleDetailService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

		protected override string RelatedMasterFileName { get { return "Detail"; } }

		/// <summary>
		/// New rows are added by UseCase.AddRow for Definition.TableName in the shared data
		/// carrier, with Ctx.Client cast to ClientContext.
		/// </summary>
		protected override IRow UseCaseAddRow(EntityBase entity) => UseCase.AddRow((ClientContext)Ctx.Client, CalvarenDataCarrier, Definition.TableName);
		protected override void BeforeEntityAction(WorkScheduleEntity entity)
		{
		}
		/// <summary>
		/// The key has four parts. For example, WeekNo 2 and DayNo 3 match only that day's row of
		/// that schedule.
		/// </summary>
		protected override TempTableQuery GetFilterQuery(IRelatedMasterFile currentRelatedMasterFile) => new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, Ctx.Client).And()
			.AppendExpression("work_schedule", TempTableOperator.Equals, currentRelatedMasterFile.ParentMasterFile.Id).And().AppendExpression("week_no", TempTableOperator.Equals, currentRelatedMasterFile.GetFieldValue<int>("WeekNo")).And().AppendExpression("day_no", TempTableOperator.Equals, currentRelatedMasterFile.GetFieldValue<int>("DayNo"));

		protected override void MapToRelatedEntity(IRelatedMasterFile currentRelatedMasterFile, WorkScheduleEntity relatedEntity)
		{
			relatedEntity.WorkSchedule = currentRelatedMasterFile.ParentMasterFile.Id;
			relatedEntity.WeekNo = currentRelatedMasterFile.GetFieldValue<int>("WeekNo");
			relatedEntity.DayNo = currentRelatedMasterFile.GetFieldValue<int>("DayNo");
			// The parent is cast through object to WorkScheduleHeaderEntity, which throws if it is
			// another type. The header values are copied onto every day row.
			relatedEntity.Description = ((WorkScheduleHeaderEntity)(object)CurrentParentEntity).Description;
			relatedEntity.PartTimePercentage = ((WorkScheduleHeaderEntity)(object)CurrentParentEntity).PartTimePercentage;
			relatedEntity.Status = ((WorkScheduleHeaderEntity)(object)CurrentParentEntity).Status;
			base.MapToRelatedEntity(currentRelatedMasterFile, relatedEntity);
		}
	}
}
