/*
 * Builds a client context for a menu item and registers that item in the application menu cache,
 * reaching framework internals by reflection. CreateClientContext first swaps the current request
 * for a new one carrying the same client and in-request flag but the given menu id. Both the
 * context and the cached item use the argument format "menuName;menuId".
 */
using Agresso.Foundation;
using Agresso.Foundation.Caching;
using Agresso.Interface.CoreServices;
using Agresso.Meta;
using System;
using System.IO;
using System.Reflection;

internal sealed class MenuContextHelper
{
    internal static ClientContext CreateClientContext(string menuName, string menuId,
        string module)
    {
        SetRequest(CreateRequest(menuId));

        return new ClientContext()
        {
            MenuArgument = menuName + ";" + menuId,
            MenuModule = module,
            Client = AppContext.Session.Client
        };
    }

    internal static void RegisterMenuItem(string menuName, string menuId)
    {
        AddMenuItemToCache(menuName, menuId);
    }

    internal static string LoadDefaultServerQueue(DataCarrier dataCarrier, string serverQueue)
    {
        try
        {
            // A non-empty argument is returned as is; otherwise column index 6 of the reportdata
            // row for general_param_server_queue is read.
            return string.IsNullOrEmpty(serverQueue)
                ? dataCarrier.SelectOne("reportdata", "param_id = 'general_param_server_queue'")[6].ToString()
                : (string)serverQueue;
        }
        catch (Exception e)
        {
            // Any failure is rethrown as a plain Exception whose message embeds the original
            // exception text.
            throw new Exception($"Could not load the default server queue. Details {e}");
        }
    }

    private static void SetRequest(object request)
    {
        // The lookup needs the exact signature with a single IRequest parameter.
        var setRequetMethod = typeof(AppContext).GetMethod("SetRequest", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.ExactBinding | BindingFlags.Instance, null, new[] { typeof(IRequest) }, null);

        setRequetMethod.Invoke(AppContext.Current, new[] {request});
    }

    private static object CreateRequest(string menuId)
    {
        var args = new object[3] {
                AppContext.Request.Client,
                menuId,
                AppContext.Request.InRequest };

        // GetFileNameWithoutExtension turns "Agresso.Base.dll" into the assembly name that
        // Assembly.Load expects; args must follow the Request constructor's parameter order.
        var asm = System.Reflection.Assembly.Load(Path.GetFileNameWithoutExtension("Agresso.Base.dll"))
            .CreateInstance("Agresso.Foundation.Request", false,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance,
                null, args, null, null);

        return asm;
    }

    private static void AddMenuItemToCache(string menuName, string menuId)
    {
        var provider = System.Reflection.Assembly.Load(Path.GetFileNameWithoutExtension("Agresso.Module.Fundamentals.dll"))
            .CreateInstance("Agresso.Module.Fundamentals.Menu.ApplicationMenuProvider");

        // Each step is null-conditional, so if the provider or its _cache field cannot be found,
        // nothing is cached.
        var cacheFiled = provider?.GetType().GetField("_cache", BindingFlags.NonPublic |
            BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);

        var cache = (IExtendedCacheManager<ExtendedMenuItem>)cacheFiled?.GetValue(provider);

        var extendedMenuItem =
            new ExtendedMenuItem(menuId)
            {
                MenuArgument = menuName + ";" + menuId,
                FunctionType = ApplicationFunctionType.Old,
                TreeType = ApplicationMenuTreeType.System
            };

        cache?.SetValue(menuId, extendedMenuItem);
    }
}
