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
        /// <summary>A pay scale is kept as a value of attribute C20.</summary>
        public override IRow AddRow(ClientContext client, DataCarrier dataCarrier, string table, IRow parent = null)
        {
            var row = base.AddRow(client, dataCarrier, table, parent);
            if (table == "agldimvalue") ((RowBase)row).SetString("attribute_id", "C20");
            return row;
        }
    }

    [Table("aprpdregister", "client", "pd")]
    public class PDRegisterEntity : EntityBase
    {
        public PDRegisterEntity(IRow row) : base(row) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public string PdType { get => Get<string>(); set => Set(value); }
        public string Account { get => Get<string>(); set => Set(value); }
        [Column("dim_1_flag")] public int Dim1Flag { get => Get<int>(); set => Set(value); }
        [Column("dim_1")] public string Dim1 { get => Get<string>(); set => Set(value); }
        [Column("dim_1_flag2")] public int Dim1Flag2 { get => Get<int>(); set => Set(value); }
        [Column("dim_12")] public string Dim12 { get => Get<string>(); set => Set(value); }
        [Column("dim_2_flag")] public int Dim2Flag { get => Get<int>(); set => Set(value); }
        [Column("dim_2")] public string Dim2 { get => Get<string>(); set => Set(value); }
        [Column("dim_2_flag2")] public int Dim2Flag2 { get => Get<int>(); set => Set(value); }
        [Column("dim_22")] public string Dim22 { get => Get<string>(); set => Set(value); }
        [Column("dim_3_flag")] public int Dim3Flag { get => Get<int>(); set => Set(value); }
        [Column("dim_3")] public string Dim3 { get => Get<string>(); set => Set(value); }
        [Column("dim_3_flag2")] public int Dim3Flag2 { get => Get<int>(); set => Set(value); }
        [Column("dim_32")] public string Dim32 { get => Get<string>(); set => Set(value); }
        [Column("dim_4_flag")] public int Dim4Flag { get => Get<int>(); set => Set(value); }
        [Column("dim_4")] public string Dim4 { get => Get<string>(); set => Set(value); }
        [Column("dim_4_flag2")] public int Dim4Flag2 { get => Get<int>(); set => Set(value); }
        [Column("dim_42")] public string Dim42 { get => Get<string>(); set => Set(value); }
        [Column("dim_5_flag")] public int Dim5Flag { get => Get<int>(); set => Set(value); }
        [Column("dim_5")] public string Dim5 { get => Get<string>(); set => Set(value); }
        [Column("dim_5_flag2")] public int Dim5Flag2 { get => Get<int>(); set => Set(value); }
        [Column("dim_52")] public string Dim52 { get => Get<string>(); set => Set(value); }
        [Column("dim_6_flag")] public int Dim6Flag { get => Get<int>(); set => Set(value); }
        [Column("dim_6")] public string Dim6 { get => Get<string>(); set => Set(value); }
        [Column("dim_6_flag2")] public int Dim6Flag2 { get => Get<int>(); set => Set(value); }
        [Column("dim_62")] public string Dim62 { get => Get<string>(); set => Set(value); }
        [Column("dim_7_flag")] public int Dim7Flag { get => Get<int>(); set => Set(value); }
        [Column("dim_7")] public string Dim7 { get => Get<string>(); set => Set(value); }
        [Column("dim_7_flag2")] public int Dim7Flag2 { get => Get<int>(); set => Set(value); }
        [Column("dim_72")] public string Dim72 { get => Get<string>(); set => Set(value); }
        public string TaxCode { get => Get<string>(); set => Set(value); }
        public string TaxSystem { get => Get<string>(); set => Set(value); }
        public string SupplierId { get => Get<string>(); set => Set(value); }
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
        public string BalanceId { get => Get<string>(); set => Set(value); }
        public string LimitField { get => Get<string>(); set => Set(value); }
        [Column("alt_pd_value_ref")] public string AlternativePdAndValueReference { get => Get<string>(); set => Set(value); }
        public string Pd { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
    }

    [Table("agldimvalue", "client", "attribute_id", "dim_value")]
    public class PayScaleHeaderEntity : EntityBase
    {
        public PayScaleHeaderEntity(IRow row) : base(row) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public int PeriodFrom { get => Get<int>(); set => Set(value); }
        public int PeriodTo { get => Get<int>(); set => Set(value); }
        public int Variant { get => Get<int>(); set => Set(value); }
        public int PeriodNo { get => Get<int>(); set => Set(value); }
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
