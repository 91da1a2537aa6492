// Stand-in for the ERP SDK (see README): the Requisition entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.ProcurementAndSales.Requisition
{
    public interface IRequisition : IUseCase
    {
    }

    internal sealed class RequisitionUseCase : EntityUseCase, IRequisition
    {
        public RequisitionUseCase() : base(typeof(Agresso.Interface.ProcurementAndSales.Requisition.ReqHeaderEntity)) { }
    }

    public class ReqHeaderEntity : EntityBase
    {
        public ReqHeaderEntity(IRow row) : base(row) { }
    }

    public class ReqSundryEntity : EntityBase
    {
        public ReqSundryEntity(IRow row) : base(row) { }
    }

    public class ReqTransDetailEntity : EntityBase
    {
        public ReqTransDetailEntity(IRow row) : base(row) { }
    }

    public class ReqdetailEntity : EntityBase
    {
        public ReqdetailEntity(IRow row) : base(row) { }
    }
}
