/*
 * Syncs a related "Unit" master file into a UnitEntity, finding the existing entity through a
 * temp-table filter on client, current article and unit code.
 */
using Agresso.Interface.ProcurementAndSales.Logistics;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

internal sealed class UnitMapper : RelatedEntitySyncBase<IProductMasterfile,UnitEntity>
{
	protected override string GetRelatedMasterFileName()
	{
		return "Unit";
	}

	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		TempTableQuery filterQuery = new TempTableQuery();
		// A unit is matched only within the current client and the article currently being
		// imported, so equal unit codes on other articles stay separate.
		filterQuery.AppendExpression("client", TempTableOperator.Eq, GetServiceContext().Client)
				   .And().AppendExpression("article_id", TempTableOperator.Eq, ProductArticleImporter.GetCurrentArticleId())
				   .And().AppendExpression("unit_code", TempTableOperator.Eq, relatedMasterFile.GetFieldValue<string>("UnitCode"));

		return filterQuery;
	}

    protected override void MapToRelatedEntity(IRelatedMasterFile fromMasterFile, UnitEntity toEntity)
    {
        toEntity.UnitCode = fromMasterFile.GetFieldValue<string>("UnitCode");
        // UnitCode is set before the base mapping runs.
        base.MapToRelatedEntity(fromMasterFile, toEntity);
    }
}
