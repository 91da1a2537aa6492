/*
 * Loads a saved report variant into a report order before it is shown. LoadVariant stores the
 * report service and the caller's parameter carrier, reads the master file's Variant field and
 * checks that the variant exists for this function and module. It then sets up the service, stores
 * the variant in the session, merges the variant data into the parameters, picks a server queue
 * and finally asks the service for the report parameter data. The client, menu and module ids from
 * the constructor are combined into a fresh ClientContext on each GetC call. Failures surface as
 * IdMessageException carrying the master file's id.
 */
using CALVAREN.Service.AgressoServices.ReportBase.Custom;
using System;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Reporting;
using CALVAREN.Definition.Structures;

internal sealed class T01_BeforeShowRepOrderLog
{
   /// <summary>
   /// Set only by LoadVariant, so CustomReportService and GetReportParameters return null until it
   /// has run.
   /// </summary>
   private ICustomReportService _customReportService;
   private Agresso.Meta.DataCarrier _dataCarrier;
   private readonly string _client;
   private readonly string _menuId;
   private readonly string _moduleId;
   private readonly string _functionId;

   internal T01_BeforeShowRepOrderLog(string client, string menuId, string moduleId, string functionId)
   {
      _client = client;
      _menuId = menuId;
      _moduleId = moduleId;
      _functionId = functionId;
   }

   private ICustomReportService CustomReportService => _customReportService;

   private Agresso.Meta.DataCarrier GetReportParameters() => _dataCarrier;

   private string GetClient() => _client;

   private string GetMenuId() => _menuId;

   private string GetModuleId() => _moduleId;

   private string GetFunctionId() => _functionId;

   private ClientContext GetC() => MenuContextHelper.CreateClientContext(GetClient(), GetMenuId(), GetModuleId());

   internal void LoadVariant(ICustomReportService crs, Agresso.Meta.DataCarrier returnData, IMasterFile masterFile)
   {
      _customReportService = crs;
      _dataCarrier = returnData;

      int variant = ((IMasterFileBase)masterFile).GetFieldValue<int>("Variant");

      if (VariantExists(Convert.ToInt32(variant)))
      {
         ((IRepOrderSetup)CustomReportService).SetProperties(GetC());
         // The variant is stored as text in the session, for example 5 becomes "5".
         Agresso.Foundation.AppContext.Session.SetProperty("tra015_variant", variant.ToString());

         // Invoked through reflection only when the runtime type has a public instance
         // SetVariantId; otherwise the null-conditional call is skipped.
         CustomReportService.GetType().GetMethod("SetVariantId", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)?.Invoke(CustomReportService, new object[] { variant });

         Agresso.Meta.DataCarrier variantData = ((IRepOrderSetup)CustomReportService).GetVariantData(GetC(), variant, true, true);
         // Merging into the caller's carrier must happen before SetServerQueue, because
         // LoadDefaultServerQueue reads these parameters.
         GetReportParameters().Merge(variantData);
         SetServerQueue(masterFile);
         CustomReportService.GetRepParamData(GetC(), GetReportParameters());
      }
      else
      {
         throw new IdMessageException(masterFile.Id, $"Error, the variant {variant} doesn't exist");
      }
   }

   private bool VariantExists(int variantId)
   {
      string sql = $"SELECT * FROM aagvireportvariants WHERE variant = {variantId} and func_id ='{GetFunctionId()?.Replace("'", "''")}' and module = '{GetModuleId()?.Replace("'", "''")}'";
      return !DatabaseContext.Current.ReadValue(sql).IsNull;
   }

   private void SetServerQueue(IMasterFile masterFile)
   {
      // If the chosen queue fails the check, "DEFAULT" is tried. For example, an inactive "NIGHT"
      // falls back to "DEFAULT", and if that fails too, an exception is thrown.
      string qu = MenuContextHelper.LoadDefaultServerQueue(GetReportParameters(), ((IMasterFileBase)masterFile).GetFieldValue<string>("ServerQueue"));

      if (!ExistServerQueue(qu))
      {
         qu = "DEFAULT";
      }

      if (ExistServerQueue(qu))
      {
         CustomReportService.SetServerQueue(GetC(), qu);
      }
      else
      {
         throw new IdMessageException(masterFile.Id, "Could not find a server queue");
      }
   }
   
   private static bool ExistServerQueue(string queue)
   {
      int count = 0;
      // Only queues with status 'N' and type 'P' or 'S' count, and "DIRECT" is always excluded, so
      // it never passes.
      string query = $@"SELECT COUNT(*) FROM aagserverqueue WHERE server_queue = '{queue?.Replace("'", "''")}' AND status = 'N' AND type IN('P', 'S') AND server_queue != 'DIRECT' ";
      DatabaseContext.Current.ReadValue(new Sql(query), ref count);
      return count > 0;
   }
}
