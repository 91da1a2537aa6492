using Agresso.Meta;
using CALVAREN.Entity;
using CALVAREN.Definition.Structures;
using Agresso.Interface.Financials.CustomerSupplier;
using CALVAREN.Importer.EntityHandler;
using Agresso.Foundation;
using CALVAREN.Service.Base;
using CALVAREN.Common.ActExtension;

/// <summary>
/// Handler class for 'supplier_factoring' table
/// </summary>
internal sealed class SupplierFactorSaveUpdater : MasterFileImporter<ISupplierFactoring, SupplierFactoringEntity>
{
    /// <summary>
    /// Supplier client taken from the alternative clients. It stays null until BeforeStartParsing
    /// runs, so every factory and query below relies on that happening first.
    /// </summary>
    private string _calvarenEntityExtClient;

    protected internal override FlexiFieldManager<ISupplierFactoring, SupplierFactoringEntity> CreateEntityFactory()
    {
        return new FlexiFieldManager<ISupplierFactoring, SupplierFactoringEntity>(this.CreateContext(), this.CreateDataCarrier());
    }

    protected internal override AddressImport CreateWildcardQuery()
    {
        return new AddressImport(this.CreateContext(), this.CreateDataCarrier(), this._calvarenEntityExtClient);
    }

    protected internal override SupplierFactoringEntityFormatterBuilder CreateRowLoader()
    {
        return new SupplierFactoringEntityFormatterBuilder(this.CreateContext(), this.CreateDataCarrier(), this._calvarenEntityExtClient);
    }

    /// <summary>
    /// The client passed in is ignored. Counters are always taken for the supplier client.
    /// </summary>
    protected override void GetAutoNumbersBeforeSave(string client)
    {
        base.GetAutoNumbersBeforeSave(this._calvarenEntityExtClient);
    }

    /// <summary>
    /// Executed before Parsing is started
    /// </summary>
    /// <returns>bool</returns>
    protected internal override bool BeforeStartParsing()
    {
        _calvarenEntityExtClient = this.CreateContext().AlternativeClients.SuppClient;
        return base.BeforeStartParsing();
    }

    /// <summary>
    /// Creates EntityQuery for select on supplier_factoring table
    /// </summary>
    /// <returns>EntityQuery</returns>
    protected internal override EntityQuery GetSelectQuery()
    {
        EntityQuery entityQuery = new EntityQuery(typeof(SupplierFactoringEntity));
        entityQuery.AddFilter("client", this._calvarenEntityExtClient);
        // Selects factoring rows whose factor_short is one of the ids in the id filter.
        entityQuery.AddFilter("factor_short", BinOpType.In, GetIdFilter());

        return entityQuery;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile importEntity)
    {
        TempTableQuery filter = new TempTableQuery();

        // Finds an existing row by exact supplier client and the imported id.
        return filter
            .AppendExpression("client", TempTableOperator.Equal , this._calvarenEntityExtClient)
            .And().AppendExpression("factor_short", TempTableOperator.Equal, importEntity.Id);
    }

    /// <summary>
    /// Sets the entity field values from the imported master file
    /// </summary>
    /// <param name="importEntity">MasterFile set in current tuple</param>
    /// <param name="persistEntity">Entity returned by repository</param>
    protected internal override void MapToEntity(IMasterFile importEntity, SupplierFactoringEntity persistEntity)
    {
        base.MapToEntity(importEntity, persistEntity);

        // Set after the base mapping so the row is always stored under the supplier client,
        // whatever the base mapping assigned.
        persistEntity.Client = this._calvarenEntityExtClient;

        SetAndValidateIfValueIsDifferent(persistEntity, importEntity, "AparId", "apar_id");

        MapEntityFromMasterFile(persistEntity, importEntity);
    }
}
