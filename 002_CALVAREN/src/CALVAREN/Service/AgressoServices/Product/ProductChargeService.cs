/*
 * Maps the Charges entries of a product master file onto product charge entities for the shared
 * multiple-relation base class. A charge row is matched by client, the current article id from
 * ProductService and the entry's ChargeCode. MapToRelatedEntity handles the charge code itself and
 * then lets the base class map the remaining fields. Nothing is done before an entity action.
 */
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductChargeService : BaseMultipleRelationService<IProductMasterfile, ProductChargesEntity>
    {
        internal ProductChargeService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        #region Overrides of BaseMultipleRelationService<IProductMasterfile,ProductChargesEntity>

        protected override string RelatedMasterFileName { get { return "Charges"; } }

        /// <summary>
        /// Matches rows where client, article_id and charge_code all equal the given values. For
        /// article A1 and ChargeCode C1, only rows of that client with A1 and C1 are selected, so
        /// ProductService.ArticleId must already hold the current article.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
                .AppendExpression("article_id", TempTableOperator.Equal, ProductService.ArticleId).And()
                .AppendExpression("charge_code", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("ChargeCode"));
        }

        protected override void BeforeEntityAction(ProductChargesEntity entity) { }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ProductChargesEntity entity)
        {
            // The charge code is part of the filter key, so it is set before the remaining fields
            // are mapped by the base class. It is compared and validated before it is assigned.
            SetAndValidateIfValueIsDifferent(entity, relatedMasterFile, "ChargeCode", "charge_code");
            entity.ChargeCode = relatedMasterFile.GetFieldValue<string>("ChargeCode");

            // Runs after the charge code is set, so the base mapping sees the key field already in
            // place.
            base.MapToRelatedEntity(relatedMasterFile, entity);
        }

        #endregion
    }
}
