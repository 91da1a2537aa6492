using System.Linq;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Product
{
    /// <summary>
    /// Adds or updates the attribute relation values of the current product.
    /// </summary>
    internal sealed class ProductRelationService : BaseMultipleRelationService<IProductMasterfile, ArticleRelValueEntity>
    {
        internal ProductRelationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        #region Overrides of BaseMultipleRelationService<IProductMasterfile,ArticleRelValueEntity>

        protected override string RelatedMasterFileName { get { return "_Relation"; } }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ArticleRelValueEntity entity)
        {
            entity.ArticleId = ProductService.ArticleId;
            // ArticleId and RelAttrId are set before the base mapping, so they form the part of
            // the key that can be set directly.
            entity.RelAttrId = relatedMasterFile.GetFieldValue<string>("RelAttrId");

            // LineNo is not set, because it is calculated by DLL logic.
            RemoveField(relatedMasterFile, "LineNo", false);

            base.MapToRelatedEntity(relatedMasterFile, entity);
        }

        protected override void BeforeEntityAction(ArticleRelValueEntity entity) { }

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
                .AppendExpression("article_id", TempTableOperator.Equal, ProductService.ArticleId).And()
                .AppendExpression("rel_attr_id", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("RelAttrId"));
        }

        protected override ArticleRelValueEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile relatedMasterFile, TempTableQuery filterQuery)
        {
            // Since _Relation entities do not have a unique key, we must first select the entities and then match it based on LineNo.
            // We order them by RelValue (Key column), so that the LineNo is deterministic.
            var entities = CalvarenDataCarrier.SelectEntities<ArticleRelValueEntity>(filterQuery, false).OrderBy(x => x.RelValue).ToList();

            // LineNo is used here as a zero-based index into the sorted list, not as a stored
            // column value.
            var lineNo = relatedMasterFile.GetFieldValue<int>("LineNo");

            // An index at or past the end returns null, e.g. 2 existing entities with LineNo 2
            // gives null; a negative LineNo would throw.
            return entities.Count > lineNo ? entities[lineNo] : null;
        }
        #endregion
    }
}
