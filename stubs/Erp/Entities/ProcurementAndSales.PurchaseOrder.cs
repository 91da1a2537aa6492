// Stand-in for the ERP SDK (see README): the PurchaseOrder entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.ProcurementAndSales.PurchaseOrder
{
    public interface IPurchaseOrderRegistration : IUseCase
    {
    }

    internal sealed class PurchaseOrderRegistrationUseCase : EntityUseCase, IPurchaseOrderRegistration
    {
        public PurchaseOrderRegistrationUseCase() : base(typeof(Agresso.Interface.ProcurementAndSales.PurchaseOrder.PurchaseOrderHeaderEntity)) { }
    }

    public class POTransDetailViewEntity : EntityBase
    {
        public POTransDetailViewEntity(IRow row) : base(row) { }
        public TCounter OrderId { get => Get<TCounter>(); set => Set(value); }
        public double Amount { get => Get<double>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
    }

    public class PurchaseOrderHeaderEntity : EntityBase
    {
        public PurchaseOrderHeaderEntity(IRow row) : base(row) { }
    }

    public class PurchaseOrderDetailEntity : EntityBase
    {
        public PurchaseOrderDetailEntity(IRow row) : base(row) { }
    }

    public interface IPOCommitmentController : Agresso.Interface.CommitmentAccounting.ICommitmentController
    {
    }

    internal sealed class ErpPOCommitmentController : IPOCommitmentController
    {
        public string ElementType => "PO";
    }
}
