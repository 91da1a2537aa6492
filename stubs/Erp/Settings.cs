// Stand-in for the ERP SDK (see README): where the ERP reads its own settings (database, client, user,
// server environment), the stand-in reads an environment variable of that name, else the app setting.
using System;
using System.Configuration;

namespace Agresso.Foundation
{
    internal static class ErpSettings
    {
        /// <summary>ERP_DATABASE: path of the SQLite file that holds the ERP database.</summary>
        public const string Database = "ERP_DATABASE";
        public const string Client = "ERP_CLIENT";
        public const string User = "ERP_USER";

        public static string Get(string name, string fallback = null)
        {
            var value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
                value = ConfigurationManager.AppSettings[name];
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
