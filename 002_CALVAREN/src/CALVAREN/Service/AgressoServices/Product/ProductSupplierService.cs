/*
 * Maps each related "Supplier" entry of a product onto a PurchasePriceEntity. It finds an existing
 * purchase price by client, the static ProductService.ArticleId, supplier id and sort order. Key
 * fields are written with the apoprice primary key switched off, and after the base mapping the
 * Date field is copied from DateFrom.
 */
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductSupplierService : BaseMultipleRelationService<IProductMasterfile, PurchasePriceEntity>
    {
        internal ProductSupplierService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName
        {
            get { return "Supplier"; }
        }
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                        .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                        .And()
                        .AppendExpression("article_id", TempTableOperator.Equals, ProductService.ArticleId)
                        .And()
                        .AppendExpression("apar_id", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty)
                        .And()
                        .AppendExpression("sort_order", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<int>("SortOrder"));
        }

        /// <summary>
        /// Nothing runs before entity actions here, because MapToRelatedEntity already switches the
        /// apoprice key back on itself.
        /// </summary>
        protected override void BeforeEntityAction(PurchasePriceEntity entity)
        {
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, PurchasePriceEntity entity)
        {
            CalvarenDataCarrier.PrimaryKeyOff("apoprice");
            entity.AparId = relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty;
            entity.SortOrder = relatedMasterFile.GetFieldValue<int>("SortOrder");
            CalvarenDataCarrier.PrimaryKeyOn("apoprice");

            base.MapToRelatedEntity(relatedMasterFile, entity);

            // Copied after the base mapping, so Date matches whatever DateFrom the base mapping
            // left on the entity.
            entity.Date = entity.DateFrom;
        }
    }
}
