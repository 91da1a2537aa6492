// Stand-in for the ERP SDK (see README): the CommitmentAccounting entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.CommitmentAccounting
{
    public interface IFundChecking
    {
    }

    public interface IFundCheckingFactory
    {
    }

    internal sealed class ErpFundCheckingFactory : IFundCheckingFactory
    {
    }

    public interface IFundsCheckAction
    {
    }

    internal sealed class ErpFundsCheckAction : IFundsCheckAction
    {
    }

    public interface ICommitmentController
    {
    }
}
