// Stand-in for the ERP SDK (see README): the Product entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.ProcurementAndSales.Product
{
    public class ArtdescrEntity : EntityBase
    {
        public ArtdescrEntity(IRow row) : base(row) { }
    }

    public class ArticleRelValueEntity : EntityBase
    {
        public ArticleRelValueEntity(IRow row) : base(row) { }
    }

    public class EanCodesEntity : EntityBase
    {
        public EanCodesEntity(IRow row) : base(row) { }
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
    }

    public class ProductChargesEntity : EntityBase
    {
        public ProductChargesEntity(IRow row) : base(row) { }
    }

    public class ProductEntity : EntityBase
    {
        public ProductEntity(IRow row) : base(row) { }
    }

    public class PurchasePriceEntity : EntityBase
    {
        public PurchasePriceEntity(IRow row) : base(row) { }
    }

    public class SalesPriceEntity : EntityBase
    {
        public SalesPriceEntity(IRow row) : base(row) { }
    }

    public class UnitEntity : EntityBase
    {
        public UnitEntity(IRow row) : base(row) { }
    }
}
