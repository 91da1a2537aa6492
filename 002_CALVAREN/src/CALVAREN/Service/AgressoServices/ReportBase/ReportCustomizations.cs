/*
 * Uses reflection on UBW platform assemblies to prepare a client context for running a report from
 * a custom menu entry. GetCustomClientContext first replaces the current request with a new one
 * bound to the menu id, then builds a context whose menu argument is 'reportName;menuId'.
 * HandleMasterFile registers the same argument in the application menu cache.
 * GetDefaultServerQueue falls back to a stored report parameter when no queue is given.
 */
using System;
using System.IO;
using System.Reflection;
using Agresso.Foundation;
using Agresso.Foundation.Caching;
using Agresso.Interface.CoreServices;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base.Exceptions;

// ReSharper disable once CheckNamespace
namespace CALVAREN.Service.AgressoServices.ReportBase
{
    internal sealed class ReportCustomizations
    {
        #region Methods
        internal static ClientContext GetCustomClientContext(string reportName, string menuId,
			string menuModule)
        {
			SetRequest(CreateRequest(menuId));

			var context = new ClientContext
			{
				MenuArgument = reportName + ";" + menuId,
				MenuModule = menuModule,
				Client = Agresso.Foundation.AppContext.Session.Client
			};

			return context;
		}

		internal static void HandleMasterFile(string reportName, string menuId)
		{
			RegisterMenuItem(reportName, menuId);
		}

        /// <summary>
        /// A non-empty serverQueue is returned as it is; otherwise column 6 of the reportdata row
        /// with param_id general_param_server_queue is used. Any failure is rethrown with the full
        /// text of the inner exception.
        /// </summary>
        internal static string GetDefaultServerQueue(DataCarrier dataCarrier, string serverQueue)
        {
            try
            {
				return string.IsNullOrEmpty(serverQueue)
                    ? dataCarrier.SelectOne("reportdata", "param_id = 'general_param_server_queue'")[6].ToString()
                    : serverQueue;
            }
            catch (Exception e)
            {
	            throw new Exception($"Could not load the default server queue. Details {e}");
			}
		}
		#endregion

		#region Helpers
		private static void SetRequest(object request)
		{
			// The binding flags cover both static and instance methods, and the method is invoked
			// on AppContext.Current; if no SetRequest taking IRequest is found, _method is null
			// and Invoke throws.
			var _method = typeof(Agresso.Foundation.AppContext).GetMethod("SetRequest",
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
				BindingFlags.InvokeMethod | BindingFlags.ExactBinding,
				null, new[] { typeof(Agresso.Foundation.IRequest) }, null);

			_method.Invoke(Agresso.Foundation.AppContext.Current, new[] { request });
		}
		
		private static object CreateRequest(string menuId)
		{
			// The new request copies Client and InRequest from the current request and takes
			// menuId between them; this argument order has to match the constructor it binds to.
			return Assembly.Load(Path.GetFileNameWithoutExtension("Agresso.Base.dll")).CreateInstance("Agresso.Foundation.Request",
				false,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null,
				new object[]
					{Agresso.Foundation.AppContext.Request.Client, menuId, Agresso.Foundation.AppContext.Request.InRequest},
				null, null);
		}
		
		private static void RegisterMenuItem(string reportName, string menuId)
		{
			// Two provider instances are created, one only to find the _cache field and the other
			// to read it from; if the type, the field or the cast fails, menuCache is null and
			// registration is skipped without error.
			var menuCache = Assembly.Load(Path.GetFileNameWithoutExtension("Agresso.Module.Fundamentals.dll")).CreateInstance(
					"Agresso.Module.Fundamentals.Menu.ApplicationMenuProvider")?.GetType()
				.GetField("_cache", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				?.GetValue(Assembly.Load(Path.GetFileNameWithoutExtension("Agresso.Module.Fundamentals.dll")).CreateInstance(
					"Agresso.Module.Fundamentals.Menu.ApplicationMenuProvider")) as IExtendedCacheManager<ExtendedMenuItem>;

			// The menu argument uses the same 'reportName;menuId' form as GetCustomClientContext.
			var argument = new ExtendedMenuItem(menuId)
			{
				MenuArgument = reportName + ";" + menuId,
				FunctionType = ApplicationFunctionType.CALVARENFunction,
				TreeType = ApplicationMenuTreeType.CALVARENConsole
			};

			menuCache?.SetValue(menuId, argument);
		}
		#endregion
	}
}
