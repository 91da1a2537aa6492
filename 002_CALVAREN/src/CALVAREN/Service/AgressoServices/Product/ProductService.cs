/*
 * Imports product master files. It checks the batch size, then empties or merges the data carrier,
 * assigns auto-numbered article ids and maps the product fields. It then passes the same carrier
 * to seven relation services, one each for charges, EAN codes, kits, product information,
 * suppliers, units and sales prices. Before those services run, the product's Article and
 * ArticleId go into static properties, which the supplier, unit and sales services read when they
 * build their filters. A carrier is emptied for anything but an update and merged for anything but
 * an insert, and in both cases a sales price filter row is added.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;
using System;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductService : BaseMasterFileService<IProductMasterfile, ProductEntity>
    {
        internal ProductService(CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Static, so every ProductService instance and the relation services share one value,
        /// which is overwritten for each entity in CallCustomRelationServices.
        /// </summary>
        internal static string Article { get; set; }
        internal static TCounter ArticleId { get; set; }
        /// <summary>
        /// Auto-numbering targets the article field of algarticle. ArticleRelValueEntity is the
        /// relation entity whose rows GetRelationValueCarrier collects.
        /// </summary>
        protected override string AutoNumberEntityTable
        {
            get { return "algarticle"; }
        }
        protected override string AutoNumberField
        {
            get { return "article"; }
        }
        protected override Type AutoNumberRelationEntity
        {
            get { return typeof(ArticleRelValueEntity); }
        }
        // Charge
        private ProductChargeService ProductChargeService()
        {
            // Each factory call builds a new service over the current CalvarenDataCarrier, so it
            // sees the carrier as it is at that moment, including after MergeRetrievedDataCarrier
            // replaces it.
            return new ProductChargeService(Ctx, CalvarenDataCarrier);
        }
        // Ean
        private ProductEanService ProductEanService()
        {
            return new ProductEanService(Ctx, CalvarenDataCarrier);
        }
        // Kit
        private ProductKitService ProductKitService()
        {
            return new ProductKitService(Ctx, CalvarenDataCarrier);
        }
        // Product information
        private ProductInformationService ProductInformationService()
        {
            return new ProductInformationService(Ctx, CalvarenDataCarrier);
        }
        // ProductSupplier relationservice
        private ProductSupplierService ProductSupplierService()
        {
            return new ProductSupplierService(Ctx, CalvarenDataCarrier);
        }
        // ProductUnit relationservice
        private ProductUnitService ProductUnitService()
        {
            return new ProductUnitService(Ctx, CalvarenDataCarrier);
        }
        // Sales relationservice
        private ProductSalesService ProductSalesService()
        {
            return new ProductSalesService(Ctx, CalvarenDataCarrier);
        }
        /// <summary>
        /// Returning true lets this service generate article numbers through the auto-numbering
        /// settings above.
        /// </summary>
        protected internal override bool AllowAutonumber { get { return true; } }
        protected internal override bool BeforeStartParsing()
        {
            // With more than one master file, the First() checks below and the static article
            // values would cover only one of them, so an error is recorded and parsing stops.
            if (NumberOfMasterFiles > 1)
            {
                Ctx.AddError(new Exception("Batch size must be set to 1"));
                return false;
            }

            return base.BeforeStartParsing();
        }
        protected internal override void GetEmptyDataCarrier()
        {
            //No need to get a new empty dataCarrier on update, because we do not perform a select
            if (Ctx.MasterFiles.First().Operation == Operation.Update)
                return;

            // The base class empties the carrier first, so the filter row is added to the fresh
            // carrier afterwards.
            base.GetEmptyDataCarrier();
            ProductSalesService().AddSalesPriceFilterToDataCarrier(CalvarenDataCarrier);
        }
        protected internal override void MergeRetrievedDataCarrier(DataCarrier dataCarrier)
        {
            //No need to merge the dataCarrier on insert, because we do not perform a select
            if (Ctx.MasterFiles.First().Operation == Operation.Insert)
                return;

            // The retrieved carrier replaces the current one, so services created after this line
            // work on it.
            CalvarenDataCarrier = dataCarrier;
            // add sales price filter
            ProductSalesService().AddSalesPriceFilterToDataCarrier(CalvarenDataCarrier);

            //This method is called for each article/masterfile - therefore we only need to create the IDHeader for single masterfiles (ie. batch size = 1), since
            //the IdHeader already exists for multiple articles. Since this class inherits from BaseMasterFileService we also have to 
            //check that the dataCarrier doesn't already have an idHeader with id for the current article, since this class could
            //also be used for multiple articles from a log file
            if (HasAutoNumbering && Ctx.MasterFiles.Count <= 1 && CalvarenDataCarrier.Count("aagidheader") < 1)
            {
                // Creates the idheader table and attaches a single IdHeaderEntity to it.
                CalvarenDataCarrier.CreateTable<IdHeaderEntity>().CreateEntity<IdHeaderEntity>(true).Attach();
            }

        }
        protected internal override FlexiFieldService<IProductMasterfile, ProductEntity> FlexiFieldService
        {
            // A new service is created on every access, bound to whichever carrier is current.
            get { return new FlexiFieldService<IProductMasterfile, ProductEntity>(Ctx, CalvarenDataCarrier); }
        }
        protected internal override IRelationService RelationService
        {
            get
            {
                return new ProductRelationService(Ctx, CalvarenDataCarrier);
            }
        }
        protected internal override DataCarrier GetRelationValueCarrier(DataCarrier dataCarrier, string referenceId)
        {
            // Builds a separate carrier holding only the AutoNumberRelationEntity rows, here
            // ArticleRelValueEntity, copied from the given carrier.
            var relationValueCarrier = new DataCarrier();
            relationValueCarrier.Merge(dataCarrier.GetEntities(AutoNumberRelationEntity, false).ToArray());
            return relationValueCarrier;
        }

        protected override void SetAutonumberIdOnMainAndRelatedEntities(ProductEntity mainEntity, string referenceId, IMasterFile masterFile)
        {
            // Only the product's Article receives the generated id; no related entity is changed
            // here.
            mainEntity.Article = referenceId;
        }

        protected internal override void CallCustomRelationServices(IMasterFile masterFile, ProductEntity entity)
        {
            // These must be set before the SetRelations calls, because the relation services build
            // their filters from these static values.
            Article = entity.Article;
            ArticleId = entity.ArticleId;
            // The relation services run one after another on the same carrier, with sales prices
            // handled last.
            ProductKitService().SetRelations(masterFile, entity);
            ProductChargeService().SetRelations(masterFile, entity);
            ProductEanService().SetRelations(masterFile, entity);
            ProductInformationService().SetRelations(masterFile, entity);
            ProductSupplierService().SetRelations(masterFile, entity);
            ProductUnitService().SetRelations(masterFile, entity);
            ProductSalesService().SetRelations(masterFile, entity);
        }
        protected internal override EntityQuery GetSelectQuery()
        {
            var entityQuery = new EntityQuery(typeof(ProductEntity));
            // Selects the client's products whose article matches GetIdFilter through a Like
            // comparison.
            entityQuery.AddFilter("client", Client);
            entityQuery.AddFilter("article", BinOpType.Like, GetIdFilter());
            return entityQuery;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // Finds one product by client, using the master file's Id as the article.
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, Client).And()
                                       .AppendExpression("article", TempTableOperator.Equals, masterFile.Id);
        }
        protected internal override void MapToEntity(IMasterFile masterFile, ProductEntity entity)
        {
            // The base mapping runs first. Article and UnitCode then go through
            // SetAndValidateIfValueIsDifferent with their column names, and the remaining fields
            // are mapped last.
            base.MapToEntity(masterFile, entity);
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Article", "article");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "UnitCode", "unit_code");
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
