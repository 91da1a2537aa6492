// Stand-in for the ERP SDK (see README): the CoreServices entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.CoreServices
{
    public interface ISystemParameter
    {
    }

    internal sealed class ErpSystemParameter : ISystemParameter
    {
    }

    public interface IClientUseCase
    {
    }

    internal sealed class ErpClientUseCase : IClientUseCase
    {
    }
}
