// Stand-in for the ERP SDK (see README): the CommitmentAccounting entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.CommitmentAccounting
{
    public interface IFundChecking
    {
        bool IsNewFundsCheckingEnabled(string client, string elementType);
        bool SimpleCheckTransactions(string client, DataCarrier dataCarrier, ICommitmentController controller, out string errorMessage, out int resultCode);
    }

    internal sealed class ErpFundChecking : IFundChecking
    {
        public bool IsNewFundsCheckingEnabled(string client, string elementType) => false;
        public bool SimpleCheckTransactions(string client, DataCarrier dataCarrier, ICommitmentController controller, out string errorMessage, out int resultCode) { errorMessage = null; resultCode = 0; return true; }
    }

    public interface IFundCheckingFactory
    {
        IFundChecking Create<T>();
    }

    internal sealed class ErpFundCheckingFactory : IFundCheckingFactory
    {
        public IFundChecking Create<T>() => new ErpFundChecking();
    }

    public interface IFundsCheckAction
    {
        string GetFundsCheckingAction<T>(DataCarrier dataCarrier);
    }

    internal sealed class ErpFundsCheckAction : IFundsCheckAction
    {
        public string GetFundsCheckingAction<T>(DataCarrier dataCarrier) => "0";
    }

    public interface ICommitmentController
    {
        string ElementType { get; }
    }
}
