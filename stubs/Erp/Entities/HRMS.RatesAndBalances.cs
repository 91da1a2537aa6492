// Stand-in for the ERP SDK (see README): the RatesAndBalances entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.RatesAndBalances
{
    public class BalanceEntity : EntityBase
    {
        public BalanceEntity(IRow row) : base(row) { }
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

    public class RateEntity : EntityBase
    {
        public RateEntity(IRow row) : base(row) { }
    }

    public class ValuedefEntity : EntityBase
    {
        public ValuedefEntity(IRow row) : base(row) { }
    }
}
