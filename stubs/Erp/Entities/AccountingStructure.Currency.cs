// Stand-in for the ERP SDK (see README): the Currency entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.AccountingStructure.Currency
{
    [Table("acrexchrates", "client", "cur_type", "currency", "date_from")]
    public class ExchangeRateEntity : EntityBase
    {
        public ExchangeRateEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string CurType { get => Get<string>(); set => Set(value); }
        public string Currency { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public int RateExp { get => Get<int>(); set => Set(value); }
        public double RegRate { get => Get<double>(); set => Set(value); }
        public int CurUnit { get => Get<int>(); set => Set(value); }
        public double ExchRate { get => Get<double>(); set => Set(value); }
    }

}
