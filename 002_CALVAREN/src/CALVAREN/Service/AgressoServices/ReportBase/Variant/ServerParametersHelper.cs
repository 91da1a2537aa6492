/*
 * Prepares the report service for one master file. It checks that the requested variant exists for
 * the function id and module, then sets up the service with the custom client context. Next it
 * records the variant on the session and on the service, merges the variant data into the shared
 * carrier, picks a server queue, and loads report parameters into the carrier. The service and
 * carrier are stored on each HandleServerParameters call, and every private helper reads those
 * stored values.
 */
using CALVAREN.Service.AgressoServices.ReportBase.Custom;
using Agresso.Interface.CoreServices;
using System;
using System.Reflection;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base.Exceptions;

namespace CALVAREN.Service.AgressoServices.ReportBase.Variant
{
    internal sealed class ServerParametersHelper
    {
        /// <summary>
        /// Overwritten on every HandleServerParameters call; the helpers below read it.
        /// </summary>
        private ICustomReportService customReportService;
        private DataCarrier calvarenDataCarrier;

        private readonly string ReportName;
        private readonly string MenuId;
        private readonly string MenuModule;
        private readonly string FuncId;


        internal ServerParametersHelper(string reportName, string menuId, string menuModule, string funcId)
        {
            ReportName = reportName;
            MenuId = menuId;
            MenuModule = menuModule;
            FuncId = funcId;
        }

        private ICustomReportService Services()
        {
            return customReportService;
        }

        private void SetService(ICustomReportService customReportServiceParam)
        {
            customReportService = customReportServiceParam;
        }

        private DataCarrier CalvarenDataCarrier()
        {
            return this.calvarenDataCarrier;
        }

        private void SetDataCarrier(DataCarrier calvarenDataCarrierParam)
        {
            this.calvarenDataCarrier = calvarenDataCarrierParam;
        }

        private string ReportNv()
        {
            return ReportName;
        }

        private string MenuIv()
        {
            return MenuId;
        }

        private string MenuMv()
        {
            return MenuModule;
        }

        private string FuncIv()
        {
            return FuncId;
        }

        private ClientContext GetCustomerClientContext()
        {
            return ReportCustomizations.GetCustomClientContext(ReportNv(), MenuIv(), MenuMv());
        }

        internal void HandleServerParameters(ICustomReportService service, DataCarrier dataCarrier, IMasterFile mf)
        {
            SetService(service);
            SetDataCarrier(dataCarrier);
            // Convert.ToInt32 leaves this int unchanged; a missing variant ends in a service
            // exception naming the value.
            var variant = mf.GetFieldValue<int>("Variant");
            if (VariantExist(Convert.ToInt32(variant)))
            {
                ((IRepOrderSetup) Services()).SetProperties(GetCustomerClientContext());

                Agresso.Foundation.AppContext.Session.SetProperty("tra015_variant", variant.ToString());
                // SetVariantId is looked up by reflection on the runtime type; if it has no public
                // instance method of that name, the null-conditional call is skipped without
                // error.
                Services().GetType().GetMethod("SetVariantId", BindingFlags.Public | BindingFlags.Instance)?.Invoke(Services(), new object[] { variant });
                var variantData =
                    ((IRepOrderSetup) Services()).GetVariantData(GetCustomerClientContext(), variant, true);

                // The variant data must be merged before SetServerQueue, because the default queue
                // is resolved from this carrier.
                CalvarenDataCarrier().Merge(variantData);

                SetServerQueue(mf);
                // Report parameters are loaded last, after the variant and server queue have been
                // set on the service.
                Services().GetRepParamData(GetCustomerClientContext(), CalvarenDataCarrier());
            }
            else
            {
                throw new CalvarenServiceException(mf.Id, string.Format("Error, the variant {0} doesn't exist", variant));
            }
        }

        private bool VariantExist(int variant)
        {
            var sql = string.Format
                ("SELECT * FROM aagvireportvariants WHERE variant = {0} and func_id ='{1}' and module = '{2}'", variant,
                    FuncIv(), MenuMv());
            // The first value of the query is enough: a non-null result means at least one variant
            // row matches.
            return !DatabaseContext.Current.ReadValue(sql).IsNull;
        }

        private void SetServerQueue(IMasterFile mf)
        {
            // The queue named on the master file is passed, together with the carrier, to
            // GetDefaultServerQueue to get the queue to use.
            var serverQueue = ReportCustomizations.GetDefaultServerQueue
                (CalvarenDataCarrier(), mf.GetFieldValue<string>("ServerQueue"));
            if (!ValidateServerQueue(serverQueue))
            {
                // Fallback: for example, if "Q1" fails the check, "DEFAULT" is tried; if that
                // fails too, the master file is rejected.
                serverQueue = "DEFAULT";
            }

            if (ValidateServerQueue(serverQueue))
            {
                Services().SetServerQueue(GetCustomerClientContext(), serverQueue);
            }
            else
            {
                throw new CalvarenServiceException(mf.Id, "Could not find a server queue");
            }
        }

        private static bool ValidateServerQueue(string serverQueue)
        {
            // A queue is valid only if its status is 'N', its type is 'P' or 'S', and it is not
            // "DIRECT". A null name is treated as empty, and quotes are doubled.
            var sql =
                "SELECT COUNT(*) FROM aagserverqueue WHERE server_queue = '" + (serverQueue ?? string.Empty).Replace("'", "''") +
                "' AND status = 'N' " +
                "AND type IN('P', 'S') " +
                "AND server_queue != 'DIRECT' ";

            int count = 0;
            DatabaseContext.Current.ReadValue(new Sql(sql),
                ref count);
            return count > 0;
        }
    }
}
