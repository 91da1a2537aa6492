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
        /// <summary>A new order gets the client's next order number when saved, and its lines with it.</summary>
        public override bool Save(DataCarrier dataCarrier)
        {
            NumberNewRows(dataCarrier, "aporeqheader", "order_id");
            return base.Save(dataCarrier);
        }
    }

    public class RequisitionEntity : EntityBase
    {
        public RequisitionEntity(IRow row) : base(row) { }
        public new static class Columns
        {
            public const string STATUS = "status";
        }
        public static class StatusCode
        {
            public const string NEW = "N";
            public const string APPROVED = "A";
        }
    }

    [Table("aporeqheader", "client", "order_id")]
    public class ReqHeaderEntity : EntityBase
    {
        public ReqHeaderEntity(IRow row) : base(row) { }
        public string AparId { get => Get<string>(); set => Set(value); }
        public string ContractId { get => Get<string>(); set => Set(value); }
        public string TransId { get => Get<string>(); set => Set(value); }
        public long OrderId { get => Get<long>(); set => Set(value); }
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

    public class ReqTransDetailEntity : AccountingLineEntityBase
    {
        public ReqTransDetailEntity(IRow row) : base(row) { }
        public int OrderId { get => Get<int>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public string SupArticle { get => Get<string>(); set => Set(value); }
        public double RevPrice { get => Get<double>(); set => Set(value); }
        public DateTime RevDelDate { get => Get<DateTime>(); set => Set(value); }
        public int TemplateId { get => Get<int>(); set => Set(value); }
        public string Warehouse { get => Get<string>(); set => Set(value); }
        public string Location { get => Get<string>(); set => Set(value); }
        public int Period { get => Get<int>(); set => Set(value); }
    }

    [Table("aporeqdetail", "client", "order_id", "line_no")]
    public class ReqdetailEntity : AccountingLineEntityBase
    {
        public ReqdetailEntity(IRow row) : base(row) { }
        public string ArtDescr { get => Get<string>(); set => Set(value); }
        public string SupArticle { get => Get<string>(); set => Set(value); }
        public double RevPrice { get => Get<double>(); set => Set(value); }
        public DateTime RevDelDate { get => Get<DateTime>(); set => Set(value); }
        public int TemplateId { get => Get<int>(); set => Set(value); }
        public string Warehouse { get => Get<string>(); set => Set(value); }
        public string Location { get => Get<string>(); set => Set(value); }
        public string ProductText { get => Get<string>(); set => Set(value); }
        public int Period { get => Get<int>(); set => Set(value); }
        public DateTime DelivDate { get => Get<DateTime>(); set => Set(value); }
        public string Responsible { get => Get<string>(); set => Set(value); }
        public string ContractId { get => Get<string>(); set => Set(value); }
        public int OrderId { get => Get<int>(); set => Set(value); }
        public int LineNo { get => Get<int>(); set => Set(value); }
        public string AparId { get => Get<string>(); set => Set(value); }
        public string Article { get => Get<string>(); set => Set(value); }
        public string Currency { get => Get<string>(); set => Set(value); }
        public double DiscPercent { get => Get<double>(); set => Set(value); }
        public double RevVal { get => Get<double>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string UnitCode { get => Get<string>(); set => Set(value); }
        public double UnitPrice { get => Get<double>(); set => Set(value); }
        public const string APAR_ID = "AparId";
        public const string ARTICLE = "Article";
        public const string CURRENCY = "Currency";
        public const string DISC_PERCENT = "DiscPercent";
        public const string REV_VAL = "RevVal";
        public const string STATUS = "Status";
        public const string UNIT_CODE = "UnitCode";
        public const string UNIT_PRICE = "UnitPrice";
        public new static class Columns
        {
            public const string APAR_ID = "apar_id";
            public const string ARTICLE = "article";
            public const string CLIENT = "client";
            public const string CURRENCY = "currency";
            public const string DISC_PERCENT = "disc_percent";
            public const string REV_VAL = "rev_val";
            public const string UNIT_CODE = "unit_code";
            public const string UNIT_PRICE = "unit_price";
        }
    }

    public interface IRequisitionCommitmentController : Agresso.Interface.CommitmentAccounting.ICommitmentController
    {
    }

    internal sealed class ErpRequisitionCommitmentController : IRequisitionCommitmentController
    {
        public string ElementType => "RQ";
    }
}
