// Stand-in for the ERP SDK (see README): the Requisition entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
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
        public string OrderId { get => Get<string>(); set => Set(value); }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        public string ResourceId2 { get => Get<string>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
    }

    public class ReqSundryEntity : EntityBase
    {
        public ReqSundryEntity(IRow row) : base(row) { }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public int VoucherNo { get => Get<int>(); set => Set(value); }
    }

    public class ReqTransDetailEntity : EntityBase
    {
        public ReqTransDetailEntity(IRow row) : base(row) { }
        public double Amount { get => Get<double>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public string OrderId { get => Get<string>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
    }

    public class ReqdetailEntity : EntityBase
    {
        public ReqdetailEntity(IRow row) : base(row) { }
        public string AparId { get => Get<string>(); set => Set(value); }
        public string Article { get => Get<string>(); set => Set(value); }
        public string Currency { get => Get<string>(); set => Set(value); }
        public double DiscPercent { get => Get<double>(); set => Set(value); }
        public double RevVal { get => Get<double>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string UnitCode { get => Get<string>(); set => Set(value); }
        public double UnitPrice { get => Get<double>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public string OrderId { get => Get<string>(); set => Set(value); }
    }

    public interface IRequisitionCommitmentController : Agresso.Interface.CommitmentAccounting.ICommitmentController
    {
    }

    internal sealed class ErpRequisitionCommitmentController : IRequisitionCommitmentController
    {
        public string ElementType => "RQ";
    }
}
