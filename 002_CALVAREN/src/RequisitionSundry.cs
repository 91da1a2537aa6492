/*
 * Syncs a requisition's sundry related master file into ReqSundryEntity rows, finding the row by
 * client, voucher number and sequence number, or creating one. Mapping first sets the key fields,
 * then copies AparName, Place and ZipCode, and then runs the base mapping. PrimaryKeyOff and
 * PrimaryKeyOn are called on algaparonce around row creation and key assignment, and PrimaryKeyOn
 * again before the entity action.
 */
using Agresso.Meta;
using Agresso.Types;
using Agresso.Interface.ProcurementAndSales.Requisition;

using CALVAREN.Definition.Structures;

/// <summary>
/// A class to map the requisition sundry fields to the ReqSundryEntity
/// </summary>
internal sealed class RequisitionSundry : RelatedEntitySyncBase<IRequisition, ReqSundryEntity>
{
    protected override string GetRelatedMasterFileName() => "Requisition_Sundry";

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile masterFile) =>
            new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, GetClient()).And()
                .AppendExpression("voucher_no", TempTableOperator.Equal, masterFile.Id).And()
                .AppendExpression("sequence_no", TempTableOperator.Equal, masterFile.GetFieldValue<int>("SequenceNo"));

    protected override IRow UseCaseAddRow(EntityBase entity)
    {
        var isPrimaryKeyOff = GetFactory().PrimaryKeyOff("algaparonce");
        var res = base.UseCaseAddRow(entity);
        return res;
    }
    
    protected override void BeforeEntityAction(ReqSundryEntity entity)
    {
        var isPrimaryKeyOn = GetFactory().PrimaryKeyOn("algaparonce");
    }
    
    protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, ReqSundryEntity entity)
    {
        GetFactory().PrimaryKeyOff("algaparonce");

        // int.Parse throws a FormatException when the parent Id is not numeric; an Id of "1042"
        // gives 1042.
        entity.VoucherNo = int.Parse(masterFile.ParentMasterFile.Id);
        entity.SequenceNo = masterFile.GetFieldValue<int>("SequenceNo");
        
        GetFactory().PrimaryKeyOn("algaparonce");

        // These calls run after PrimaryKeyOn, unlike the key fields set above.
        SetAndValidateIfValueIsDifferent(entity, masterFile, "AparName", "apar_name");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Place", "place");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ZipCode", "zip_code");

        base.MapToRelatedEntity(masterFile, entity);            
    }

    protected override ReqSundryEntity RetrieveRelatedEntity(IRelatedMasterFile masterFile)
    {
        var q = GetFilterQuery(masterFile);
        var entity = RetrieveEntityFromDataCarrier(masterFile, q);
        
        if (entity != null)
        {
            // A row found in the New state is filled without being marked modified. A row that
            // already existed skips validation instead.
            if (entity.RowState == RowStateType.New)
            {
                SuppressSetModified = true;
            }
            if (entity.RowState != RowStateType.New)
            {
                SkipValidation = true;
            }
        }
        else
        {
            // With no matching row, a fresh row is created and, like a New row found above, is
            // filled without being marked modified.
            entity = CreateRowAndRetrieveAsEntity();
            SuppressSetModified = true;
        }

        return entity;
    }
}
