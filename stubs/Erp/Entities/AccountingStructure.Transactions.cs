// Stand-in for the ERP SDK (see README): the Transactions entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.AccountingStructure.Transactions
{
    public interface IVoucherNumberGenerator
    {
    }

    internal sealed class ErpVoucherNumberGenerator : IVoucherNumberGenerator
    {
    }
}
