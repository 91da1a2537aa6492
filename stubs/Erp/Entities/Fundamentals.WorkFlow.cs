// Stand-in for the ERP SDK (see README): the WorkFlow entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Fundamentals.WorkFlow
{
    public interface ICreateWorkflow
    {
        bool IsWorkflowInUse(string client, string processType);
    }

    internal sealed class ErpCreateWorkflow : ICreateWorkflow
    {
        public bool IsWorkflowInUse(string client, string processType) => ErpTables.Exists("aagwfprocess") && ErpTables.Read("SELECT 1 FROM aagwfprocess WHERE client = @client AND process_type = @type", "client", client, "type", processType).Rows.Count > 0;
    }

    public interface IObjectId
    {
        string GetMappingTable(string table);
    }

    internal sealed class ErpObjectId : IObjectId
    {
        public string GetMappingTable(string table) => table;
    }
}
