// Stand-in for the ERP SDK (see README): the PurchaseOrder entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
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
    }

    public class PurchaseOrderHeaderEntity : EntityBase
    {
        public PurchaseOrderHeaderEntity(IRow row) : base(row) { }
    }
}
