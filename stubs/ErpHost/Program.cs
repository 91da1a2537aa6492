// Stand-in for the ERP host program (see README): it does for the plug-in only what the ERP does.
using System;

namespace ErpHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "screen")
                return PluginCommands.Screen(args);
            if (args.Length > 0 && args[0] == "run")
                return PluginCommands.Run(args);
            Console.Error.WriteLine("usage: ErpHost serve | screen TMFL0n ACTIONS... | run CALVAREN0n NAME=VALUE...");
            return 2;
        }
    }
}
