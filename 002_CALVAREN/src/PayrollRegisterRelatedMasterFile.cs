/*
 * Syncs "TransferTo" related master file entries to PdrelEntity rows keyed by client, parent
 * master file id and PdRel.
 */
using Agresso.Foundation;
using Agresso.Interface.HRMS.Payroll;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;

internal sealed class PayrollRegisterRelatedMasterFile : RelatedEntitySyncBase<IPDRegister, PdrelEntity>
{
    protected override string GetRelatedMasterFileName => "TransferTo";

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile rmf) {
        return new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equals, GetServiceContext().Client).And()
            .AppendExpression("pd", TempTableOperator.Equals, rmf.ParentMasterFile.Id).And()
            .AppendExpression("pd_rel", TempTableOperator.Equals, rmf.GetFieldValue<string>("PdRel"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile rmf, PdrelEntity ent) {

        // When SuppressSetModified is false the entity is left unchanged, so Pd and PdRel are
        // written only when it is true.
        if (!SuppressSetModified)
            return;

        ent.Pd = rmf.ParentMasterFile.Id;
        ent.PdRel = rmf.GetFieldValue<string>("PdRel");
    }
}
