/*
 * Maps each related "Unit" entry of a product onto a UnitEntity, found by client, the static
 * ProductService.ArticleId and unit code. Unlike the sales and supplier services, it writes its
 * key field without switching any primary key off.
 */
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductUnitService : BaseMultipleRelationService<IProductMasterfile, UnitEntity>
    {
        internal ProductUnitService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName
        {
            get { return "Unit"; }
        }
        /// <summary>
        /// UnitCode is passed exactly as returned, so a null is compared as null with no
        /// empty-string substitution.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                        .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                        .And()
                        .AppendExpression("article_id", TempTableOperator.Equals, ProductService.ArticleId)
                        .And()
                        .AppendExpression("unit_code", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("UnitCode"));
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, UnitEntity entity)
        {
            // The unit code is set before the base mapping runs, so the entity already carries its
            // key.
            entity.UnitCode = relatedMasterFile.GetFieldValue<string>("UnitCode");

            base.MapToRelatedEntity(relatedMasterFile, entity);
        }
    }
}
