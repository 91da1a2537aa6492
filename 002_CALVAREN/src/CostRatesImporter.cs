/*
 * Imports cost-rate master files into CostRatesEntity rows through the MasterFileImporter base.
 * The select query narrows entities by client and five key columns. The filter query pins one
 * master file's key values. Mapping runs the base step and then a shared helper. The importer
 * stays off unless it is enabled.
 */
using Agresso.Foundation;
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
internal sealed class CostRatesImporter : MasterFileImporter<
    ICostRates, CostRatesEntity>
{
    protected override bool IsEnabledByDefault()
    {
        // Returning false keeps this importer disabled until it is switched on elsewhere.
        return false;
    }
    protected internal override EntityQuery GetSelectQuery()
    {
        var query = new EntityQuery(typeof(CostRatesEntity));
        query.AddFilter("client", GetClient());
        // Each key column is filtered with EqSft against the value GetIdFilter returns for the
        // matching master-file field name.
        query.AddFilter("unit_id", BinOpType.EqSft, GetIdFilter("UnitId"));
        query.AddFilter("price_elemnt", BinOpType.EqSft, GetIdFilter("PriceElemnt"));
        query.AddFilter("costcategory", BinOpType.EqSft, GetIdFilter("Costcategory"));
        query.AddFilter("resource_typ", BinOpType.EqSft, GetIdFilter("ResourceTyp"));
        query.AddFilter("period_from", BinOpType.EqSft, GetIdFilter("PeriodFrom"));
        return query;
    }
    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        // Matches a single stored row by client plus the five key values of this master file;
        // PeriodFrom is read as an int, the other keys as strings.
        var filterQuery =
            new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, GetServiceContext().Client)
                .And()
                .AppendExpression("unit_id", TempTableOperator.Equals, masterFile.GetFieldValue<string>("UnitId")).And()
                .AppendExpression("price_elemnt", TempTableOperator.Equals, masterFile.GetFieldValue<string>("PriceElemnt")).And()
                .AppendExpression("costcategory", TempTableOperator.Equals, masterFile.GetFieldValue<string>("Costcategory")).And()
                .AppendExpression("resource_typ", TempTableOperator.Equals, masterFile.GetFieldValue<string>("ResourceTyp")).And()
                .AppendExpression("period_from", TempTableOperator.Equals, masterFile.GetFieldValue<int>("PeriodFrom"));

        return filterQuery;
    }
    protected internal override void MapToEntity(IMasterFile masterFile, CostRatesEntity entity)
    {
        // Base mapping runs first, then MapEntityFromMasterFile copies the master-file values onto
        // the entity.
        base.MapToEntity(masterFile, entity);
        MapEntityFromMasterFile(entity, masterFile);
    }
    protected internal override IRow GetRow(IMasterFile masterFile)
    {
        return RetrieveEntity(masterFile);
    }
}
