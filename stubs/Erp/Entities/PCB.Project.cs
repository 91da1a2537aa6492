// Stand-in for the ERP SDK (see README): the Project entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.PCB.Project
{
    [Table("atsactivity", "client", "project", "activity")]
    public class ActivityEntity : EntityBase
    {
        public ActivityEntity(IRow row) : base(row) { }
        public string Activity { get => Get<string>(); set => Set(value); }
        public string Project { get => Get<string>(); set => Set(value); }
    }

    [Table("atsconnect", "client", "project", "activity", "work_order", "attribute_id", "dim_value")]
    public class ConnectEntity : EntityBase
    {
        public ConnectEntity(IRow row) : base(row) { }
        public string Activity { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public string Project { get => Get<string>(); set => Set(value); }
        public string WorkOrder { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Department { get => Get<string>(); set => Set(value); }
        [Column("dim1")] public string Dimension1 { get => Get<string>(); set => Set(value); }
        [Column("dim2")] public string Dimension2 { get => Get<string>(); set => Set(value); }
        [Column("dim3")] public string Dimension3 { get => Get<string>(); set => Set(value); }
        [Column("dim4")] public string Dimension4 { get => Get<string>(); set => Set(value); }
        public string CustomerId { get => Get<string>(); set => Set(value); }
        public string InvAttrId { get => Get<string>(); set => Set(value); }
        public string InvoiceCode { get => Get<string>(); set => Set(value); }
    }

    [Table("atscostrates", "client", "unit_id", "price_elemnt", "costcategory", "resource_typ", "period_from")]
    public class CostRatesEntity : EntityBase
    {
        public CostRatesEntity(IRow row) : base(row) { }
        public static class ColumnNames
        {
            public const string Client = "client";
            public const string Costcategory = "costcategory";
            public const string PeriodFrom = "period_from";
            public const string PriceElemnt = "price_elemnt";
            public const string ResourceTyp = "resource_typ";
            public const string UnitId = "unit_id";
        }
    }

    public interface ICostRates : IUseCase
    {
    }

    internal sealed class CostRatesUseCase : EntityUseCase, ICostRates
    {
        public CostRatesUseCase() : base(typeof(Agresso.Interface.PCB.Project.CostRatesEntity)) { }
    }

    public interface IProject : IUseCase
    {
    }

    internal sealed class ProjectUseCase : EntityUseCase, IProject
    {
        public ProjectUseCase() : base(typeof(Agresso.Interface.PCB.Project.ProjectEntity)) { }
    }

    [Table("atsinvinfo", "client", "dim_value")]
    public class InvinfoEntity : EntityBase
    {
        public InvinfoEntity(IRow row) : base(row) { }
        public string DimValue { get => Get<string>(); set => Set(value); }
    }

    [Table("atsmilestone", "client", "dim_value", "milestone")]
    public class MilestoneEntity : EntityBase
    {
        public MilestoneEntity(IRow row) : base(row) { }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public string Milestone { get => Get<string>(); set => Set(value); }
    }

    [Table("atsproject", "client", "project")]
    public class ProjectEntity : EntityBase
    {
        public ProjectEntity(IRow row) : base(row) { }
        public string HeadProject { get => Get<string>(); set => Set(value); }
        public string InvStatus { get => Get<string>(); set => Set(value); }
        public string InvoiceCode { get => Get<string>(); set => Set(value); }
        public string Project { get => Get<string>(); set => Set(value); }
    }

    [Table("atsworkorder", "client", "work_order")]
    public class WorkOrderEntity : EntityBase
    {
        public WorkOrderEntity(IRow row) : base(row) { }
        public bool InvFlag { get => Get<bool>(); set => Set(value); }
        public string Project { get => Get<string>(); set => Set(value); }
        public string WorkOrder { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Department { get => Get<string>(); set => Set(value); }
        [Column("dim1")] public string Dimension1 { get => Get<string>(); set => Set(value); }
        [Column("dim2")] public string Dimension2 { get => Get<string>(); set => Set(value); }
        [Column("dim3")] public string Dimension3 { get => Get<string>(); set => Set(value); }
        [Column("dim4")] public string Dimension4 { get => Get<string>(); set => Set(value); }
        public string CustomerId { get => Get<string>(); set => Set(value); }
        public string InvAttrId { get => Get<string>(); set => Set(value); }
        public string InvoiceCode { get => Get<string>(); set => Set(value); }
    }
}
