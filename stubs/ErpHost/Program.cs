// Stand-in for the ERP host program (see README): it does for the plug-in only what the ERP does.
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Agresso.ServerExtension;
using CALVAREN.Desktop.CALVARENServiceProxy;
using CALVAREN.Service.Web;
using ErpStandIn;

namespace ErpHost
{
    public static class Program
    {
        /// <summary>The setting (environment variable or app setting) that names the web service's port.</summary>
        public const string ServicePortSetting = "SERVICE_PORT";

        /// <summary>SOAP 1.1 over HTTP, with room for the DataSets and workbooks' records the service moves.</summary>
        public static BasicHttpBinding Binding() => new BasicHttpBinding
        {
            MaxReceivedMessageSize = int.MaxValue,
            ReaderQuotas = { MaxStringContentLength = int.MaxValue, MaxArrayLength = int.MaxValue }
        };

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

        /// <summary>
        /// Creates the ERP database named by the ERP_DATABASE setting if it is missing, then hosts the
        /// CALVAREN web service on http://127.0.0.1:PORT/CALVARENService (PORT: the SERVICE_PORT setting)
        /// until stopped, logging each caller on against the database's users.
        /// </summary>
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
            Environment.SetEnvironmentVariable(ErpDatabase.Setting, Path.GetFullPath(path));

            var port = Environment.GetEnvironmentVariable(ServicePortSetting);
            if (string.IsNullOrEmpty(port))
                port = ConfigurationManager.AppSettings[ServicePortSetting];
            var address = new Uri("http://127.0.0.1:" + port + "/CALVARENService");
            var service = new CALVARENWebService(WebServiceLogon.Logon, new StandInReport("CALVARENService", null, null));
            using var host = new ServiceHost(service, address);
            host.AddServiceEndpoint(typeof(ICALVARENService), Binding(), string.Empty);
            host.Open();
            Console.WriteLine("ErpHost: CALVAREN web service on " + address);
            using var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            host.Close();
            return 0;
        }
    }
}
