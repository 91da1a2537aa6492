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
    public class ArtdescrEntity : EntityBase
    {
        public ArtdescrEntity(IRow row) : base(row) { }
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
    }

    public class KitComponentEntity : EntityBase
    {
        public KitComponentEntity(IRow row) : base(row) { }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
    }

    public class ProductChargesEntity : EntityBase
    {
        public ProductChargesEntity(IRow row) : base(row) { }
        public string ChargeCode { get => Get<string>(); set => Set(value); }
    }

    [Table("algarticle", "client", "article")]
    public class ProductEntity : EntityBase
    {
        public ProductEntity(IRow row) : base(row) { }
        public TCounter ArticleId { get => Get<TCounter>(); set => Set(value); }
        public string Article { get => Get<string>(); set => Set(value); }
    }

    public class PurchasePriceEntity : EntityBase
    {
        public PurchasePriceEntity(IRow row) : base(row) { }
        public string AparId { get => Get<string>(); set => Set(value); }
        public DateTime Date { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public int SortOrder { get => Get<int>(); set => Set(value); }
    }

    public class SalesPriceEntity : EntityBase
    {
        public SalesPriceEntity(IRow row) : base(row) { }
        public string AparId { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public string UnitCode { get => Get<string>(); set => Set(value); }
    }

    public class UnitEntity : EntityBase
    {
        public UnitEntity(IRow row) : base(row) { }
        public string UnitCode { get => Get<string>(); set => Set(value); }
    }
}
