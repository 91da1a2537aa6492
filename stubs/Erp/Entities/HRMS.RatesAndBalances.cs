// Stand-in for the ERP SDK (see README): the RatesAndBalances entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.RatesAndBalances
{
    [Table("ahsbalance", "client", "dim_value", "value_id", "date_from", "attribute_id2", "dim_value2")]
    public class BalanceEntity : EntityBase
    {
        public BalanceEntity(IRow row) : base(row) { }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public string ValueId { get => Get<string>(); set => Set(value); }
    }

    public interface IBalance : IUseCase
    {
    }

    internal sealed class BalanceUseCase : EntityUseCase, IBalance
    {
        public BalanceUseCase() : base(typeof(Agresso.Interface.HRMS.RatesAndBalances.BalanceEntity)) { }
    }

    public interface IRate : IUseCase
    {
    }

    internal sealed class RateUseCase : EntityUseCase, IRate
    {
        public RateUseCase() : base(typeof(Agresso.Interface.HRMS.RatesAndBalances.RateEntity)) { }
    }

    public interface IValuedef : IUseCase
    {
    }

    internal sealed class ValuedefUseCase : EntityUseCase, IValuedef
    {
        public ValuedefUseCase() : base(typeof(Agresso.Interface.HRMS.RatesAndBalances.ValuedefEntity)) { }
    }

    [Table("ahsrates", "client", "value_id", "attribute_id", "dim_value", "attribute_id2", "dim_value2", "date_from")]
    public class RateEntity : EntityBase
    {
        public RateEntity(IRow row) : base(row) { }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string ValueId { get => Get<string>(); set => Set(value); }
        public string DimValue2 { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public string AttributeId2 { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
    }

    [Table("ahsvaluedef", "client", "value_id")]
    public class ValuedefEntity : EntityBase
    {
        public ValuedefEntity(IRow row) : base(row) { }
        public int ValueType { get => Get<int>(); set => Set(value); }
    }
}
