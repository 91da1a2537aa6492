/*
 * Maps the Kit entries of a product master file onto kit component entities. They are matched by
 * client, the current article id held in main_article_id, and SequenceNo. MapToRelatedEntity sets
 * SequenceNo from the entry and then lets the base class map the remaining fields.
 */
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductKitService : BaseMultipleRelationService<IProductMasterfile, KitComponentEntity>
    {
        internal ProductKitService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        #region Overrides of BaseMultipleRelationService<IProductMasterfile,KitComponentEntity>

        protected override string RelatedMasterFileName { get { return "Kit"; } }

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            // The current article goes into main_article_id here, not article_id. For article A
            // and SequenceNo 2, the filter selects this client's row with main_article_id A and
            // sequence_no 2.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
                .AppendExpression("main_article_id", TempTableOperator.Equal, ProductService.ArticleId).And()
                .AppendExpression("sequence_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("SequenceNo"));
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, KitComponentEntity entity)
        {
            // The key field is set before the base mapping runs.
            entity.SequenceNo = relatedMasterFile.GetFieldValue<int>("SequenceNo");

            base.MapToRelatedEntity(relatedMasterFile, entity);
        }

        #endregion
    }
}
