/*
 * Maps a related "Limit" master file of a PD register onto a PDRegisterLimitEntity. The filter
 * query finds the existing row by client, parent register id and sequence number, and the mapping
 * copies those same key values before setting the other fields.
 */
using System.CodeDom.Compiler;

internal sealed class PdRegisterLimitMapping : RelatedEntitySyncBase<Agresso.Interface.HRMS.Payroll.IPDRegister, Agresso.Interface.HRMS.Payroll.PDRegisterLimitEntity>
{
    /// <inheritdoc />
    [System.Runtime.CompilerServices.SpecialName]
    protected override string GetRelatedMasterFileName()
    {
        return "Limit";
    }
    /// <summary>
    /// Gets the context-sensitive query.
    /// </summary>
    protected override Agresso.Meta.TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IRelatedMasterFile masterFile)
    {
        // The three expressions are joined with And, so a row matches only when the client, the
        // parent master file's Id and the integer SequenceNo all agree.
        return new Agresso.Meta.TempTableQuery ().AppendExpression("client", Agresso.Meta.TempTableOperator.EqualTo, GetServiceContext().Client).And().AppendExpression("pd", Agresso.Meta.TempTableOperator.EqualTo, masterFile.ParentMasterFile.Id).And().AppendExpression("sequence_no", Agresso.Meta.TempTableOperator.EqualTo, masterFile.GetFieldValue<int>("SequenceNo"));
    }
    /// <summary>
    /// Maps to entity.
    /// </summary>
    protected override void MapToRelatedEntity(CALVAREN.Definition.Structures.IRelatedMasterFile masterFile, Agresso.Interface.HRMS.Payroll.PDRegisterLimitEntity entity)
    {
        entity.Pd = masterFile.ParentMasterFile.Id;
        entity.SequenceNo = masterFile.GetFieldValue<int>("SequenceNo");
     	// The key values above are assigned directly. The other fields go through
     	// SetAndValidateIfValueIsDifferent, each pairing a master-file field name with a column
     	// name, and the base mapping runs last.
     	SetAndValidateIfValueIsDifferent(entity, masterFile, "BalanceId", "balance_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "LimitField", "limit_field");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AlternativePdAndValueReference", "alt_pd_value_ref");
     	base.MapToRelatedEntity(masterFile, entity);
    }
}
