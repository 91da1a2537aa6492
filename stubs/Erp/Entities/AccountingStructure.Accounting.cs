// Stand-in for the ERP SDK (see README): the Accounting entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.AccountingStructure.Accounting
{
    [Table("aglaccounts", "client", "account", "period_from")]
    public class AccountEntity : EntityBase
    {
        public AccountEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string Account { get => Get<string>(); set => Set(value); }
        public int PeriodFrom { get => Get<int>(); set => Set(value); }
        public int PeriodTo { get => Get<int>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string AccountType { get => Get<string>(); set => Set(value); }
    }

    public interface IAccount : IUseCase
    {
    }

    internal sealed class AccountUseCase : EntityUseCase, IAccount
    {
        public AccountUseCase() : base(typeof(Agresso.Interface.AccountingStructure.Accounting.AccountEntity)) { }
    }
}
