/*
 * Keeps the "_Relation" rows of an employment in step with related master file records.
 * RetrieveRelatedEntity looks for an existing EmploymentRelValueEntity in the data carrier using
 * GetFilterQuery, and creates a row with metadata defaults when none matches. MapToRelatedEntity
 * then fills keys from the employment row and values from the master file. It runs base mapping
 * and validation, and packs five boolean properties into Bflag.
 */
using System.Data;

using Agresso.Meta;
using Agresso.Types;

using CALVAREN.Definition.Structures;

using Agresso.Interface.HRMS.Personnel;

internal sealed class EmploymentRelValueHandler : RelatedEntitySyncBase<IEmployment, EmploymentRelValueEntity>
{

	protected override string GetRelatedMasterFileName() => "_Relation";

	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relSourceMasterFile)
	{
		TempTableQuery filter;

		// While the employment is being inserted, rows are matched on original_sequence_ref and
		// RelAttrId; otherwise they are matched on sequence_ref and SequenceNo. Both cases compare
		// against the master file Id.
		if (this.GetUseCaseEntity().RowState == RowStateType.Insert)
		{
			filter = new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, this.GetServiceContext().Client)
										 .And()
										 .AppendExpression("original_sequence_ref", TempTableOperator.Equal, relSourceMasterFile.Id)
										 .And()
										 .AppendExpression("rel_attr_id", TempTableOperator.Equal, relSourceMasterFile.GetFieldValue<string>("RelAttrId"));
		}
		else
		{
			filter = new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, this.GetServiceContext().Client)
										 .And()
										 .AppendExpression("sequence_ref", TempTableOperator.Equal, relSourceMasterFile.Id)
										 .And()
										 .AppendExpression("sequence_no", TempTableOperator.Equal, relSourceMasterFile.GetFieldValue<int>("SequenceNo"));
		}

		return filter;
	}

	protected override EmploymentRelValueEntity RetrieveRelatedEntity(IRelatedMasterFile relSourceMasterFile)
	{
		//Create a where query on tempTable
		TempTableQuery filter = this.GetFilterQuery(relSourceMasterFile);

		EmploymentRelValueEntity entity = this.RetrieveEntityFromDataCarrier(relSourceMasterFile, filter);

		if (entity == null)
		{
			//Here the row is created with default values from Meta data, and retrieved
			entity = this.CreateRowAndRetrieveAsEntity();
		}
		else
		{
			// An existing row turns SkipValidation on, and nothing shown here turns it off again.
			this.SkipValidation = true;
		}

		return entity;
	}

	protected override void BeforeEntityAction(EmploymentRelValueEntity entity)
	{

	}

	protected override void MapToRelatedEntity(IRelatedMasterFile rightRelation, EmploymentRelValueEntity entRelation)
	{
		// SequenceRef comes from the employment row below rather than from the master file.
		this.RemoveField(rightRelation, "SequenceRef", false);

		//RowFields
		entRelation.SequenceRef = this.GetUseCaseEntity().GetInt("sequence_ref");
		entRelation.PostId = this.GetUseCaseEntity().GetString("post_id");
		entRelation.ResourceId = this.GetUseCaseEntity().GetString("resource_id");

		//MasterFileFields
		entRelation.RelAttrId = rightRelation.GetFieldValue<string>("RelAttrId");
		entRelation.SequenceNo = rightRelation.GetFieldValue<int>("SequenceNo");

		//link fields
		this.ValidateField(entRelation, rightRelation, "post_id", "Position");

		base.MapToRelatedEntity(rightRelation, entRelation);

		// Date from is validated only after base mapping has run.
		ValidateField(entRelation, rightRelation, "date_from", "Date from");

		SetBFlagValues(entRelation);
	}

	private static void SetBFlagValues(EmploymentRelValueEntity entRelation)
	{
		// Masks 128, 1, 2, 4 and 8 are separate bits, and each call starts from the previous
		// Bflag, so the five flags accumulate without overlapping.
		entRelation.Bflag = BFlagConverter.SetBit(entRelation.Bflag, 128, entRelation.DefaultRelation);
		entRelation.Bflag = BFlagConverter.SetBit(entRelation.Bflag, 1, entRelation.BFlag1);
		entRelation.Bflag = BFlagConverter.SetBit(entRelation.Bflag, 2, entRelation.BFlag2);
		entRelation.Bflag = BFlagConverter.SetBit(entRelation.Bflag, 4, entRelation.BFlag3);
		entRelation.Bflag = BFlagConverter.SetBit(entRelation.Bflag, 8, entRelation.BFlag4);
	}
}
