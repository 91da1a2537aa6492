/*
 * Keeps sales price rows for the article currently being imported in step with the "Sales" related
 * records. A row is matched on client, article, start date, unit, customer group and customer. The
 * "asoprice" primary key setting on the data carrier is switched off and back on around mapping
 * and row creation. AssignProductFilter separately adds one filter row dated today if the carrier
 * has none.
 */
using CALVAREN.Definition.Structures;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Interface.ProcurementAndSales.Logistics;
using Agresso.Meta;
using Agresso.Types;
using Agresso.Foundation;
using System;
using System.Linq;

internal sealed class SalesPriceSync : RelatedEntitySyncBase<IProductMasterfile, SalesPriceEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "Sales";
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        // A missing AparId is compared as an empty string, the same value MapToRelatedEntity
        // writes. A stored row and its source record therefore still match when the source has no
        // customer.
        return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal,
                GetServiceContext().Client)
            .And().AppendExpression("article_id", TempTableOperator.Equal,
                ProductArticleImporter.GetCurrentArticleId())
            .And()
            .AppendExpression("date_from", TempTableOperator.Equal,
                relatedMasterFile.GetFieldValue<DateTime>("DateFrom"))
            .And()
            .AppendExpression("unit_code", TempTableOperator.Equal,
                relatedMasterFile.GetFieldValue<string>("UnitCode"))
            .And()
            .AppendExpression("apar_gr_id", TempTableOperator.Equal,
                relatedMasterFile.GetFieldValue<string>("AparGrId"))
            .And()
            .AppendExpression("apar_id", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty);
    }

    protected override void BeforeEntityAction(SalesPriceEntity entity)
    {
        // The "asoprice" key is switched back on before each entity action. UseCaseAddRow and
        // MapToRelatedEntity switch it off again while they work.
        DataCarrier().PrimaryKeyOn("asoprice");
    }
    protected override IRow UseCaseAddRow(EntityBase entity)
    {
        // The key is off while the new row is created, and no step here switches it back on.
        DataCarrier().PrimaryKeyOff("asoprice");
        return base.UseCaseAddRow(entity);
    }

    internal void AssignProductFilter(DataCarrier dataCarrier)
    {
        // Runs at most once per carrier: any existing filter row means nothing is added.
        if (dataCarrier.Count("salesprice_filter") != 0) return;

        // The filter type is looked up by name across every loaded assembly. If no assembly
        // defines it, the method returns quietly.
        var salesPriceType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Agresso.Interface.ProcurementAndSales.Logistics.SalesPriceFilterEntity")).FirstOrDefault(t => t != null);
        if (salesPriceType == null) return;

        var salesPriceFilterEntity = dataCarrier.CreateDefault(salesPriceType) as IRow;
        if (salesPriceFilterEntity == null) return;

        salesPriceFilterEntity["date"] = DateTime.Today;
        // AcceptChanges right after Attach leaves the default row with no pending changes.
        salesPriceFilterEntity.Attach();
        salesPriceFilterEntity.AcceptChanges();
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, SalesPriceEntity entity)
    {
        // The key fields are written with the key off, and the key is back on before the base
        // mapping runs. A null AparId is stored as an empty string so that it agrees with the
        // filter.
        DataCarrier().PrimaryKeyOff("asoprice");
        entity.DateFrom = relatedMasterFile.GetFieldValue<DateTime>("DateFrom");
        entity.AparId = relatedMasterFile.GetFieldValue<string>("AparId") ??string.Empty ;
        entity.UnitCode = relatedMasterFile.GetFieldValue<string>("UnitCode");
        DataCarrier().PrimaryKeyOn("asoprice");
        base.MapToRelatedEntity(relatedMasterFile, entity);
    }
}
