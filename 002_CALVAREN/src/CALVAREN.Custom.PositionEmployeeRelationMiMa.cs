/*
 * Imports pay transfer master files keyed by resource id and sequence number. The importer is
 * disabled unless it is enabled elsewhere. The select query loads rows for the client whose
 * resource id is in the ID filter. The per-record filter then picks the single row matching the
 * master file's id and SequenceNo. Mapping runs the base step first, then the two key fields, then
 * the remaining fields.
 */
using Agresso.Meta;
using Agresso.Foundation;
using CALVAREN.Definition.Structures;
using Agresso.Interface.HRMS.Personnel;

internal sealed class PaytransferSync : MasterFileImporter<IPaytransfer, PaytransferEntity>
{
    protected override bool IsEnabledByDefault()
    {
        return false;
    }

    protected override string GetIdFilter()
    {
        // The ID filter is built from the ResourceId field, so selection works on resource ids.
        return GetIdFilter("ResourceId");
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        var filter = new EntityQuery(typeof(PaytransferEntity));
        {
            filter.AddFilter("client", GetClient());
            filter.AddFilter("resource_id", BinOpType.IN, GetIdFilter());
            return filter;
        }
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        // Together, client, resource id and sequence number identify one pay transfer row. A
        // resource with several sequence numbers therefore maps to several rows.
        return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal,
                                                     GetClient())
            .And()
            .AppendExpression("resource_id", TempTableOperator.Equal, masterFile.Id)
            .And()
            .AppendExpression("sequence_no", TempTableOperator.Equal,
                              masterFile.GetFieldValue<int>("SequenceNo"));
    }

    protected internal override void MapToEntity(IMasterFile masterFile, PaytransferEntity entity)
    {
        base.MapToEntity(masterFile, entity);
        // The key columns are set from the master file after the base mapping, and before
        // MapEntityFromMasterFile fills in the rest.
        SetAndValidateIfValueIsDifferent(entity, masterFile, "SequenceNo",
                                         "sequence_no");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "ResourceId",
                                         "resource_id");

        MapEntityFromMasterFile(entity, masterFile);
    }
}
