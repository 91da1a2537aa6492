// Stand-in for the ERP SDK (see README): the WorkFlow entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Fundamentals.WorkFlow
{
    public interface ICreateWorkflow
    {
    }

    internal sealed class ErpCreateWorkflow : ICreateWorkflow
    {
    }

    public interface IObjectId
    {
    }

    internal sealed class ErpObjectId : IObjectId
    {
    }
}
