/*
 * Maps the Ean entries of a product master file onto EAN code entities. Rows are matched by
 * client, current article id, AparId and Ean. A null AparId or Ean becomes string.Empty both in
 * the filter and when written, so the lookup uses the same values that are stored. The two key
 * fields are written with the primary key check on algeancodes switched off, and then the base
 * class maps the rest.
 */
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductEanService : BaseMultipleRelationService<IProductMasterfile, EanCodesEntity>
    {
        internal ProductEanService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        #region Overrides of BaseMultipleRelationService<IProductMasterfile,EanCodesEntity>

        protected override string RelatedMasterFileName { get { return "Ean"; } }

        /// <summary>
        /// The null-to-empty rule here is the same one used in MapToRelatedEntity. An entry with
        /// AparId S1 and no Ean is looked up with the same two values that mapping would write for
        /// it.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
                .AppendExpression("article_id", TempTableOperator.Equal, ProductService.ArticleId).And()
                .AppendExpression("apar_id", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty).And()
                .AppendExpression("ean", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("Ean") ?? string.Empty);
        }

        protected override void BeforeEntityAction(EanCodesEntity entity) { }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, EanCodesEntity entity)
        {
            // Skip Primary Key-Check, because Ean can be null. Primary key is set manually below.
            CalvarenDataCarrier.PrimaryKeyOff("algeancodes");

            entity.Ean = relatedMasterFile.GetFieldValue<string>("Ean") ?? string.Empty;
            entity.AparId = relatedMasterFile.GetFieldValue<string>("AparId") ?? string.Empty;
            
            // The check is turned back on before the base mapping, so only the two key assignments
            // run without it.
            CalvarenDataCarrier.PrimaryKeyOn("algeancodes");

            base.MapToRelatedEntity(relatedMasterFile, entity);
        }

        #endregion
    }
}
