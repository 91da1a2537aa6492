// Stand-in for the ERP SDK (see README): the ERP ships its SDK as several assemblies (Agresso.Base,
// Agresso.Module.Fundamentals, ...) that the plug-in also loads by name; here one assembly stands in for
// all of them, so a load of one of those names is answered with this assembly.
using System;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Agresso.Foundation
{
    internal static class ErpAssemblies
    {
        private static readonly string[] Names = { "Agresso.Base", "Agresso.Module.Fundamentals", "Agresso.Module.Fundamentals.Reporting" };

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                Array.IndexOf(Names, new AssemblyName(args.Name).Name) >= 0 ? typeof(ErpAssemblies).Assembly : null;
        }
    }
}
