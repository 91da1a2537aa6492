/*
 * Stores information rows for a course event as related entities under attribute id "IG". The
 * filter query finds an existing row by client, that attribute, the related master file's Type
 * field and the parent event id. Mapping fills those same keys, so saved rows line up with the
 * filter.
 */
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.CourseEvent;
/// <summary>
/// Course Event Information bean
/// </summary>
internal sealed class CourseEventInformationService : BaseMultipleRelationService<ICourseEvent, OutlineInfoEntity>
{
    internal CourseEventInformationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

	private const TempTableOperator EqualsOperator = (TempTableOperator)5;

	protected override string RelatedMasterFileName => "Information";

	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		TempTableQuery query = new TempTableQuery();
		return query.AppendExpression("client", EqualsOperator, (object)Ctx.Client).And()
			.AppendExpression("attribute_id", EqualsOperator, (object)"IG").And()
			.AppendExpression("type", EqualsOperator, (object)((IMasterFileBase)relatedMasterFile).GetFieldValue<string>("Type")).And()
			.AppendExpression("dim_value", EqualsOperator, (object)relatedMasterFile.ParentMasterFile.Id);
	}

	protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, OutlineInfoEntity entity)
	{
		// Key fields are filled before the base mapping runs, and the sequence number is fixed at
		// 0.
		entity.DimValue = relatedMasterFile.ParentMasterFile.Id;
		entity.Type = ((IMasterFileBase)relatedMasterFile).GetFieldValue<string>("Type");
		entity.AttributeId = "IG";
		entity.SequenceNo = 0;
		base.MapToRelatedEntity(relatedMasterFile, entity);
	}
}
