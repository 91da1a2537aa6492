/*
 * Syncs payroll relation rows from a register's "TransferFrom" related records. Rows are matched
 * on client, the parent register id as pd_rel and the record's Pd value. Entity fields are set
 * only when SuppressSetModified is true.
 */
using CALVAREN.Definition.Structures;
using Agresso.Interface.HRMS.Payroll;
using Agresso.Meta;

internal sealed class PdRelSync : RelatedEntitySyncBase<IPDRegister, PdrelEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "TransferFrom";
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal,
                GetServiceContext().Client)
            .And()
            .AppendExpression("pd_rel", TempTableOperator.Equal,
                relatedMasterFile.ParentMasterFile.Id)
            .And()
            .AppendExpression("pd", TempTableOperator.Equal,
                relatedMasterFile.GetFieldValue<string>("Pd"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, PdrelEntity entity)
    {
        // Outside this mode the entity is left unchanged. The base mapping is not called here in
        // either case.
        if (SuppressSetModified)
        {
            entity.PdRel = relatedMasterFile.ParentMasterFile.Id;
            entity.Pd = relatedMasterFile.GetFieldValue<string>("Pd");
        }
    }
}
