/*
 * Maps each related "Sales" entry of a product master file onto a SalesPriceEntity in the shared
 * data carrier. It also supplies the filter that finds an existing price row by client, the
 * current article id, start date, unit, customer group and customer. The article id is read from
 * the static ProductService.ArticleId, so ProductService must set it before this service's
 * relations are handled. The asoprice primary key is switched off while key fields are written or
 * a row is added, and switched back on before entity actions. It can also add one
 * salesprice_filter row dated today to a carrier that has none.
 */
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;
using System;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductSalesService : BaseMultipleRelationService<IProductMasterfile, SalesPriceEntity>
    {
        internal ProductSalesService(CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName
        {
            get { return "Sales"; }
        }
        /// <summary>
        /// AparId is compared as an empty string when the field returns null, the same value
        /// MapToRelatedEntity stores, so a mapped row and its lookup use the same key.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                .And()
                .AppendExpression("article_id", TempTableOperator.Equals, ProductService.ArticleId)
                .And()
                .AppendExpression("date_from", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<DateTime>("DateFrom"))
                .And()
                .AppendExpression("unit_code", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("UnitCode"))
                .And()
                .AppendExpression("apar_gr_id", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("AparGrId"))
                .And()
                .AppendExpression("apar_id", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty);
        }
        /// <summary>
        /// Turns the asoprice primary key back on before each entity action; UseCaseAddRow leaves
        /// it off after adding a row.
        /// </summary>
        protected override void BeforeEntityAction(SalesPriceEntity entity)
        {
            CalvarenDataCarrier.PrimaryKeyOn("asoprice");
        }
        protected override IRow UseCaseAddRow(EntityBase masterEntity)
        {
            // The key is switched off before the base class adds the row and is not switched on
            // again here.
            CalvarenDataCarrier.PrimaryKeyOff("asoprice");
            return base.UseCaseAddRow(masterEntity);
        }
        internal void AddSalesPriceFilterToDataCarrier(DataCarrier dataCarrier)
        {
            // If a salesprice_filter entity already exists in the DataCarrier we don't need to do anything
            if (dataCarrier.Count("salesprice_filter") != 0)
                return;

            //The entity is not referenced directly,
            //therefore we use Type.GetType and call the CreateDefault method of the DataCarrier class
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("Agresso.Interface.ProcurementAndSales.Logistics.SalesPriceFilterEntity"))
                .FirstOrDefault(t => t != null);
            // If no loaded assembly defines the type, the method returns without adding anything.
            if (type == null)
                return;

            // The result is cast with as, so an object that is not an IRow also ends the method
            // quietly.
            var salesPriceFilterEntity = dataCarrier.CreateDefault(type) as IRow;
            if (salesPriceFilterEntity == null)
                return;

            // Only the date field is set, to today's date at midnight.
            salesPriceFilterEntity["date"] = DateTime.Today;
            salesPriceFilterEntity.Attach();
            salesPriceFilterEntity.AcceptChanges();
        }
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, SalesPriceEntity entity)
        {
            // DateFrom, AparId and UnitCode are written with the asoprice key off, and the key is
            // switched on again before the base mapping runs.
            CalvarenDataCarrier.PrimaryKeyOff("asoprice");
            entity.DateFrom = relatedMasterFile.GetFieldValue<DateTime>("DateFrom");
            // A null AparId becomes an empty string, matching the filter in GetFilterQuery.
            entity.AparId = relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty;
            entity.UnitCode = relatedMasterFile.GetFieldValue<string>("UnitCode");
            CalvarenDataCarrier.PrimaryKeyOn("asoprice");

            base.MapToRelatedEntity(relatedMasterFile, entity);
        }
    }
}
