/*
 * Imports supplier group master files by filling in the hooks of a generic master-file importer.
 * BeforeStartParsing reads the supplier client from the service context into _client. The row
 * loader, the select and temp-table filters, auto-number retrieval and entity mapping all then use
 * that value. BeforeStartParsing must therefore run before the other hooks, or they see a null
 * client.
 */
using Agresso.Interface.Financials.CustomerSupplier;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using Agresso.Meta;
using Agresso.Foundation;

internal sealed class SupplierGroupParser : MasterFileImporter<ISupplierGroup, SupplierGroupEntity> {
    private string _client;

    protected internal override FlexiFieldManager<ISupplierGroup, SupplierGroupEntity> CreateEntityFactory() {
        var context = GetServiceContext();
        var handler = new FlexiFieldManager<ISupplierGroup, SupplierGroupEntity>(context, GetDataCarrier());
        return handler;
    }

    protected internal override ClientRowLoader CreateRowLoader() {
        var context = GetServiceContext();
        var reader = new ClientRowLoader(context, GetDataCarrier(), _client);
        return reader;
    }

    /// <summary>
    /// The client argument is ignored and _client is passed instead, so auto-numbers are fetched
    /// for the supplier client rather than the caller's.
    /// </summary>
    protected override void GetAutoNumbersBeforeSave(string client) {
        base.GetAutoNumbersBeforeSave(_client);
    }

    protected internal override bool BeforeStartParsing() {
        // Assigned before the base call so that any hook the base reaches during start-up already
        // sees the client.
        _client = GetServiceContext().AlternativeClients.SuppClient;
        return base.BeforeStartParsing();
    }

    protected internal override EntityQuery GetSelectQuery() {
        var entityQuery = new EntityQuery(typeof(SupplierGroupEntity))
            .AddFilter("client", _client)
            .AddFilter("apar_gr_id", BinOpType.IN, GetIdFilter());
        return entityQuery;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile entity) {
        var query = new TempTableQuery()
            .AppendExpression("client", TempTableOperator.EQUALS, _client).And()
            .AppendExpression("apar_gr_id", TempTableOperator.EQUALS, entity.Id);
        return query;
    }

    protected internal override void MapToEntity(IMasterFile mf, SupplierGroupEntity newEntity) {
        base.MapToEntity(mf, newEntity);
        newEntity.Client = _client;
        // Copies the master file's apar_gr_id into AparGrId through the validating setter before
        // the general field mapping runs.
        SetAndValidateIfValueIsDifferent(newEntity, mf, "AparGrId", "apar_gr_id");
        MapEntityFromMasterFile(newEntity, mf);
    }
}
