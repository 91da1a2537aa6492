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
        public string Client { get => Get<string>(); set => Set(value); }
        public string WfState { get => Get<string>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public TCounter OrderId { get => Get<TCounter>(); set => Set(value); }
        public double Amount { get => Get<double>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
    }

    [Table("apoheader", "client", "order_id")]
    public class PurchaseOrderHeaderEntity : EntityBase
    {
        public PurchaseOrderHeaderEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public long OrderId { get => Get<long>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string DeliveryDescr { get => Get<string>(); set => Set(value); }
        public string DeliveryFlag { get => Get<string>(); set => Set(value); }
        public DateTime DelivDate { get => Get<DateTime>(); set => Set(value); }
        public string OrderType { get => Get<string>(); set => Set(value); }
        public int TransId { get => Get<int>(); set => Set(value); }
        public string VoucherType { get => Get<string>(); set => Set(value); }
    }

    [Table("apodetail", "client", "order_id", "line_no")]
    public class PurchaseOrderDetailEntity : EntityBase
    {
        public PurchaseOrderDetailEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public long OrderId { get => Get<long>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string Article { get => Get<string>(); set => Set(value); }
        public string UnitCode { get => Get<string>(); set => Set(value); }
        public double RevPrice { get => Get<double>(); set => Set(value); }
        public int RevVal { get => Get<int>(); set => Set(value); }
        public string NewStatus { get => Get<string>(); set => Set(value); }
        public bool NewStatusOk { get => Get<bool>(); set => Set(value); }
        public string ValidationOfStatusMessage { get => Get<string>(); set => Set(value); }
    }

    public class POTransDetailEntity : EntityBase
    {
        public POTransDetailEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public long OrderId { get => Get<long>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
    }

    public interface IPurchaseOrderEntryAmendment
    {
        void ValidateNewDetailStatus(PurchaseOrderDetailEntity detail, string newStatus);
    }

    internal sealed class ErpPurchaseOrderEntryAmendment : IPurchaseOrderEntryAmendment
    {
        /// <summary>A finished or terminated line takes no new status; any other line does.</summary>
        public void ValidateNewDetailStatus(PurchaseOrderDetailEntity detail, string newStatus) { detail.NewStatus = newStatus; detail.NewStatusOk = detail.Status != "F" && detail.Status != "T"; detail.ValidationOfStatusMessage = detail.NewStatusOk ? "" : "Status " + detail.Status + " can not be changed."; }
    }

    public interface IPOCommitmentController : Agresso.Interface.CommitmentAccounting.ICommitmentController
    {
    }

    internal sealed class ErpPOCommitmentController : IPOCommitmentController
    {
        public string ElementType => "PO";
    }
}
