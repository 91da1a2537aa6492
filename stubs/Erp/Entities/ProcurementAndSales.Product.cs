// Stand-in for the ERP SDK (see README): the Product entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.ProcurementAndSales.Product
{
    [Table("algartdescr", "client", "article_id", "language", "text_type", "line_no")]
    public class ArtdescrEntity : EntityBase
    {
        public ArtdescrEntity(IRow row) : base(row) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Language { get => Get<string>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public string TextType { get => Get<string>(); set => Set(value); }
    }

    public class ArticleRelValueEntity : EntityBase
    {
        public ArticleRelValueEntity(IRow row) : base(row) { }
        public TCounter ArticleId { get => Get<TCounter>(); set => Set(value); }
        public string RelAttrId { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
    }

    [Table("algeancodes", "client", "article_id", "ean")]
    public class EanCodesEntity : EntityBase
    {
        public EanCodesEntity(IRow row) : base(row) { }
        public string AparId { get => Get<string>(); set => Set(value); }
        public string Ean { get => Get<string>(); set => Set(value); }
    }

    public interface IProductMasterfile : IUseCase
    {
    }

    internal sealed class ProductMasterfileUseCase : EntityUseCase, IProductMasterfile
    {
        public ProductMasterfileUseCase() : base(typeof(Agresso.Interface.ProcurementAndSales.Product.ProductEntity)) { }
        /// <summary>The selected articles come with their stored units (algunits).</summary>
        public override DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dataCarrier)
        {
            var dc = base.Select(client, query, dataCarrier);
            var ids = dc.GetEntities<ProductEntity>().Select(a => "'" + a.ArticleId.Value + "'");
            EntityStore.Load(dc, new EntityQuery(typeof(UnitEntity)).AddFilter("client", client.Client).AddFilter("article_id", BinOpType.In, "(" + string.Join(",", ids) + ")"));
            return dc;
        }
        /// <summary>A new article gets the client's next article_id when saved (a stored one keeps its own), and its rows with it.</summary>
        public override bool Save(DataCarrier dataCarrier)
        {
            // Rows added under a stored article (a new unit, charge, ...) take its article_id.
            foreach (RowBase article in dataCarrier.GetRows("algarticle"))
                foreach (var child in dataCarrier.ChildRows(article).Where(c => c.Row.RowState == System.Data.DataRowState.Added && c.Contains("article_id")))
                    child.SetValue("article_id", article.GetValue("article_id"));
            NumberNewRows(dataCarrier, "algarticle", "article_id", "article");
            return base.Save(dataCarrier);
        }
    }

    public class KitComponentEntity : EntityBase
    {
        public KitComponentEntity(IRow row) : base(row) { }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
    }

    [Table("algartcharges", "client", "article_id", "charge_code")]
    public class ProductChargesEntity : EntityBase
    {
        public ProductChargesEntity(IRow row) : base(row) { }
        public string ChargeCode { get => Get<string>(); set => Set(value); }
    }

    [Table("algarticle", "client", "article")]
    public class ProductEntity : EntityBase
    {
        public ProductEntity(IRow row) : base(row) { }
        public string ArtDescr { get => Get<string>(); set => Set(value); }
        public string UnitCode { get => Get<string>(); set => Set(value); }
        public TCounter ArticleId { get => Get<TCounter>(); set => Set(value); }
        public string Article { get => Get<string>(); set => Set(value); }
    }

    [Table("apoprice", "client", "article_id", "apar_id", "sort_order")]
    public class PurchasePriceEntity : EntityBase
    {
        public PurchasePriceEntity(IRow row) : base(row) { }
        public string AparId { get => Get<string>(); set => Set(value); }
        public DateTime Date { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public int SortOrder { get => Get<int>(); set => Set(value); }
    }

    [Table("asoprice", "client", "article_id", "date_from", "unit_code", "apar_gr_id", "apar_id")]
    public class SalesPriceEntity : EntityBase
    {
        public SalesPriceEntity(IRow row) : base(row) { }
        public string AparGrId { get => Get<string>(); set => Set(value); }
        public string AparId { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public string UnitCode { get => Get<string>(); set => Set(value); }
    }

    [Table("algunits", "client", "article_id", "unit_code")]
    public class UnitEntity : EntityBase
    {
        public UnitEntity(IRow row) : base(row) { }
        public string UnitCode { get => Get<string>(); set => Set(value); }
    }
}
