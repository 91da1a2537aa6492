// Stand-in for the ERP SDK (see README): the PurchaseOrder entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.ProcurementAndSales
{
    /// <summary>The accounting columns an order or requisition line and its split rows share.</summary>
    public abstract class AccountingLineEntityBase : EntityBase
    {
        protected AccountingLineEntityBase(IRow row) : base(row) { }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public string Account { get => Get<string>(); set => Set(value); }
        [Column("dim_1")] public string Dim1 { get => Get<string>(); set => Set(value); }
        [Column("dim_2")] public string Dim2 { get => Get<string>(); set => Set(value); }
        [Column("dim_3")] public string Dim3 { get => Get<string>(); set => Set(value); }
        [Column("dim_4")] public string Dim4 { get => Get<string>(); set => Set(value); }
        [Column("dim_5")] public string Dim5 { get => Get<string>(); set => Set(value); }
        [Column("dim_6")] public string Dim6 { get => Get<string>(); set => Set(value); }
        [Column("dim_7")] public string Dim7 { get => Get<string>(); set => Set(value); }
        public string TaxCode { get => Get<string>(); set => Set(value); }
        public string TaxSystem { get => Get<string>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
        public double Amount { get => Get<double>(); set => Set(value); }
    }
}

namespace Agresso.Interface.ProcurementAndSales.PurchaseOrder
{
    public interface IPurchaseOrderRegistration : IUseCase
    {
    }

    internal sealed class PurchaseOrderRegistrationUseCase : EntityUseCase, IPurchaseOrderRegistration
    {
        public PurchaseOrderRegistrationUseCase() : base(typeof(Agresso.Interface.ProcurementAndSales.PurchaseOrder.PurchaseOrderHeaderEntity)) { }
        /// <summary>A new order gets the client's next order number when saved, and its lines with it.</summary>
        public override bool Save(DataCarrier dataCarrier)
        {
            NumberNewRows(dataCarrier, "apoheader", "order_id");
            return base.Save(dataCarrier);
        }
    }

    public class POTransDetailViewEntity : AccountingLineEntityBase
    {
        public POTransDetailViewEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string WfState { get => Get<string>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public TCounter OrderId { get => Get<TCounter>(); set => Set(value); }
    }

    [Table("apoheader", "client", "order_id")]
    public class PurchaseOrderHeaderEntity : EntityBase
    {
        public PurchaseOrderHeaderEntity(IRow row) : base(row) { }
        public string AparId { get => Get<string>(); set => Set(value); }
        public string MainAparId { get => Get<string>(); set => Set(value); }
        public string ContractId { get => Get<string>(); set => Set(value); }
        public int Period { get => Get<int>(); set => Set(value); }
        [Column("apar_d_type")] public string AparDTypeCol { get => Get<string>(); set => Set(value); }
        public string AparDId { get => Get<string>(); set => Set(value); }
        public string AparRefType { get => Get<string>(); set => Set(value); }
        public string AparRefId { get => Get<string>(); set => Set(value); }
        public string Warehouse { get => Get<string>(); set => Set(value); }
        [Column("control_qty_delivered")] public int ControlQuantityDelivered { get => Get<int>(); set => Set(value); }
        [Column("control_amt_ordered")] public int ControlAmountOrdered { get => Get<int>(); set => Set(value); }
        [Column("control_amt_delivered")] public int ControlAmountDelivered { get => Get<int>(); set => Set(value); }
        [Column("header_text")] public string HeaderTextCode { get => Get<string>(); set => Set(value); }
        [Column("footer_text")] public string FooterTextCode { get => Get<string>(); set => Set(value); }
        public string Client { get => Get<string>(); set => Set(value); }
        public long OrderId { get => Get<long>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string DeliveryDescr { get => Get<string>(); set => Set(value); }
        public string DeliveryFlag { get => Get<string>(); set => Set(value); }
        public DateTime DelivDate { get => Get<DateTime>(); set => Set(value); }
        public string OrderType { get => Get<string>(); set => Set(value); }
        public TCounter TransId { get => Get<TCounter>(); set => Set(value); }
        public string VoucherType { get => Get<string>(); set => Set(value); }
    }

    [Table("apodetail", "client", "order_id", "line_no")]
    public class PurchaseOrderDetailEntity : AccountingLineEntityBase
    {
        public PurchaseOrderDetailEntity(IRow row) : base(row) { }
        public string ArtDescr { get => Get<string>(); set => Set(value); }
        public string SupArticle { get => Get<string>(); set => Set(value); }
        public double DiscPercent { get => Get<double>(); set => Set(value); }
        public DateTime RevDelDate { get => Get<DateTime>(); set => Set(value); }
        public int TemplateId { get => Get<int>(); set => Set(value); }
        public string Warehouse { get => Get<string>(); set => Set(value); }
        public string Location { get => Get<string>(); set => Set(value); }
        public string ProductText { get => Get<string>(); set => Set(value); }
        public int Period { get => Get<int>(); set => Set(value); }
        public string Client { get => Get<string>(); set => Set(value); }
        public long OrderId { get => Get<long>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string Article { get => Get<string>(); set => Set(value); }
        public string UnitCode { get => Get<string>(); set => Set(value); }
        public double RevPrice { get => Get<double>(); set => Set(value); }
        public double RevVal { get => Get<double>(); set => Set(value); }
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
