// Stand-in for the ERP host program (see README): it does for the plug-in only what the ERP does.
using System;
using System.Configuration;
using System.IO;
using ErpStandIn;

namespace ErpHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "serve")
                return Serve();
            if (args.Length > 0 && args[0] == "screen")
                return PluginCommands.Screen(args);
            if (args.Length > 0 && args[0] == "run")
                return PluginCommands.Run(args);
            Console.Error.WriteLine("usage: ErpHost serve | screen TMFL0n ACTIONS... | run CALVAREN0n NAME=VALUE...");
            return 2;
        }

        /// <summary>Creates the ERP database named by the ERP_DATABASE setting if it is missing.</summary>
        private static int Serve()
        {
            var path = Environment.GetEnvironmentVariable(ErpDatabase.Setting);
            if (string.IsNullOrEmpty(path))
                path = ConfigurationManager.AppSettings[ErpDatabase.Setting];
            if (string.IsNullOrEmpty(path))
            {
                Console.Error.WriteLine("ErpHost: no database; set " + ErpDatabase.Setting);
                return 2;
            }
            if (File.Exists(path))
            {
                Console.WriteLine("ErpHost: database " + path);
            }
            else
            {
                ErpDatabase.Create(path);
                Console.WriteLine("ErpHost: created database " + path);
            }
            return 0;
        }
    }
}
