// Stand-in for the ERP SDK (see README): the Payroll entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Payroll
{
    public interface IPDRegister : IUseCase
    {
    }

    internal sealed class PDRegisterUseCase : EntityUseCase, IPDRegister
    {
        public PDRegisterUseCase() : base(typeof(Agresso.Interface.HRMS.Payroll.PDRegisterEntity)) { }
    }

    public interface IPayScale : IUseCase
    {
    }

    internal sealed class PayScaleUseCase : EntityUseCase, IPayScale
    {
        public PayScaleUseCase() : base(typeof(Agresso.Interface.HRMS.Payroll.PayScaleHeaderEntity)) { }
    }

    [Table("aprpdregister", "client", "pd")]
    public class PDRegisterEntity : EntityBase
    {
        public PDRegisterEntity(IRow row) : base(row) { }
        public string Pd { get => Get<string>(); set => Set(value); }
        public static class ColumnNames
        {
            public const string Account = "account";
            public const string Client = "client";
            public const string Pd = "pd";
            public const string PdType = "pd_type";
        }
    }

    [Table("aprpdlimit", "client", "pd", "sequence_no")]
    public class PDRegisterLimitEntity : EntityBase
    {
        public PDRegisterLimitEntity(IRow row) : base(row) { }
        public string Pd { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
    }

    [Table("agldimvalue", "client", "attribute_id", "dim_value")]
    public class PayScaleHeaderEntity : EntityBase
    {
        public PayScaleHeaderEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
    }

    public class PdrelEntityBase : EntityBase
    {
        public PdrelEntityBase(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public DateTime LastUpdate { get => Get<DateTime>(); set => Set(value); }
        public string Pd { get => Get<string>(); set => Set(value); }
        public string PdRel { get => Get<string>(); set => Set(value); }
        public string UserId { get => Get<string>(); set => Set(value); }
        public static class ColumnNames
        {
            public const string Client = "client";
            public const string LastUpdate = "last_update";
            public const string Pd = "pd";
            public const string PdRel = "pd_rel";
            public const string UserId = "user_id";
        }
    }

    [Table("aprpdrel", "client", "pd", "pd_rel")]
    public class PdrelEntity : PdrelEntityBase
    {
        public PdrelEntity(IRow row) : base(row) { }
    }

    [Table("aprwagerule", "client", "wage_rule", "variant", "period_no")]
    public class WageRuleEntity : EntityBase
    {
        public WageRuleEntity(IRow row) : base(row) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public int PeriodNo { get => Get<int>(); set => Set(value); }
        public int Variant { get => Get<int>(); set => Set(value); }
        public string WageRule { get => Get<string>(); set => Set(value); }
    }
}
