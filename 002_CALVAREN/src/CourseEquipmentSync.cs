/*
 * Keeps a course's equipment rows in step with the course's related master-file records. The
 * filter finds a row by client, a fixed attribute id, the parent's id as dim value and the
 * record's SequenceNo field. The mapping writes the same key values, so a row it fills matches
 * that filter.
 */
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

internal sealed class CourseEquipmentSync : RelatedEntitySyncBase<ICourse, EquipmentEntity>
{
	[System.Runtime.CompilerServices.SpecialName]
	protected override string GetRelatedMasterFileName()
	{
		return "Equipment";
	}

	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		return new TempTableQuery().AppendExpression("client", TempTableOperator.EQUAL, (object)GetServiceContext().Client).And()
			.AppendExpression("attribute_id", TempTableOperator.EQUAL, (object)"IA")
			.And()
			.AppendExpression("dim_value", TempTableOperator.EQUAL, (object)relatedMasterFile.ParentMasterFile.Id)
			.And()
			.AppendExpression("sequence_no", TempTableOperator.EQUAL, (object)((IMasterFileBase)relatedMasterFile).GetFieldValue<int>("SequenceNo"));
	}

	protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, EquipmentEntity equipment)
	{
		equipment.DimValue = relatedMasterFile.ParentMasterFile.Id;
		equipment.AttributeId = "IA";
		equipment.SequenceNo = ((IMasterFileBase)relatedMasterFile).GetFieldValue<int>("SequenceNo");
		// Key fields are set before the base mapping, and SetBFlagsFromCheckBox runs only after
		// it.
		base.MapToRelatedEntity(relatedMasterFile, equipment);
		equipment.SetBFlagsFromCheckBox();
	}

	protected override void BeforeEntityAction(EquipmentEntity equipment)
	{
	}
}
