#region Using Directives

using Agresso.Interface.HRMS.Payroll;
using Agresso.Interface.HRMS.Position;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

#endregion Using Directives

#region Generated Code
internal sealed class WageRuleAlternativeParser : RelatedEntitySyncBase<IPayScale, WageRuleEntity>
{
	#region Protected/Internal Methods (4)

	[System.Runtime.CompilerServices.SpecialName]
	protected override string GetRelatedMasterFileName()
	{
		return "Alternative";
	}

	/// <summary>
	/// Filter query to use in the merge in `updating an entity` for related masterfile
	/// </summary>
	/// <param name="relatedMasterFile">Masterfile for the level to update</param>
	/// <returns>Filter query</returns>
	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		// An alternative is identified by its wage rule, variant and period number together, so
		// two rows that share all three values match the same record.
		return new TempTableQuery()
			.AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
			.And()
			.AppendExpression("wage_rule", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id)
			.And()
			.AppendExpression("variant", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("Variant"))
			.And()
			.AppendExpression("period_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("PeriodNo"));
	} // End of GetFilterQuery

	protected override void BeforeEntityAction(WageRuleEntity entity)
	{
		base.BeforeEntityAction(entity);
		// An existing row that arrives unchanged is removed while validation is skipped and
		// modification is not suppressed, so the alternatives end up matching the file.
		if (!SuppressSetModified && !ValueChanged && SkipValidation 
			&& entity.RowState == Agresso.Types.RowStateType.InDatabase)
		{
			entity.Remove();
		}
	}

	protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, WageRuleEntity entity)
	{
		// The key is switched off while the key columns are set, and switched back on afterwards.
		entity.GetDataCarrier().PrimaryKeyOff();
		entity.WageRule = relatedMasterFile.ParentMasterFile.Id;
		entity.Description = GetUseCaseEntity().GetString("description");
		// Variant and period number are taken from this row, not from the parent masterfile.
		entity.Variant = relatedMasterFile.GetFieldValue<int>("Variant");
		entity.PeriodNo = relatedMasterFile.GetFieldValue<int>("PeriodNo");
		entity.GetDataCarrier().PrimaryKeyOn();

		// Called last, so that the base mapping runs after the key columns have been filled.
		base.MapToRelatedEntity(relatedMasterFile, entity);
	}
	#endregion Protected/Internal Methods
}  // End of Class: WageRuleAlternativeParser
#endregion Generated Code
