// Stand-in for the ERP SDK (see README): the CoreServices entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.CoreServices
{
    public interface ISystemParameter
    {
        bool Get(string name, string client, string setupCode, out string error);
        bool Get(string name, string client, out int value);
    }

    internal sealed class ErpSystemParameter : ISystemParameter
    {
        /// <summary>A parameter is on when its value is 1 (table aagparameter).</summary>
        public bool Get(string name, string client, string setupCode, out string error) { error = null; return Value(name, client) == "1"; }
        public bool Get(string name, string client, out int value) { var v = Value(name, client); return int.TryParse(v, out value); }
        private static string Value(string name, string client) { if (!ErpTables.Exists("aagparameter")) return null; var t = ErpTables.Read("SELECT value FROM aagparameter WHERE client = @client AND name = @name", "client", client, "name", name); return t.Rows.Count == 0 ? null : Convert.ToString(t.Rows[0][0]); }
    }

    public interface IClientUseCase
    {
        string GetSystemSetupCode(string client);
    }

    internal sealed class ErpClientUseCase : IClientUseCase
    {
        public string GetSystemSetupCode(string client) { if (!ErpTables.Exists("acrclient")) return ""; var t = ErpTables.Read("SELECT sys_setup_code FROM acrclient WHERE client = @client", "client", client); return t.Rows.Count == 0 ? "" : Convert.ToString(t.Rows[0][0]); }
    }
}
