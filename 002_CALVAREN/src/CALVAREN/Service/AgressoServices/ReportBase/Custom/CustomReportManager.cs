/*
 * Exposes the reporting module's order-setup manager through typed methods. Dll and Instance give
 * the assembly file and type name handed to the base class. Each method forwards to a member of
 * that object by name and exact parameter-type list through CallOriginalMethod, so the Type array
 * must match the wanted overload. SetServerQueue also writes through ReportOrderMgr, which is read
 * from the same object.
 */
using System;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Interface.CoreServices;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.ReportBase.Custom
{
    internal sealed class CustomReportManager : CustomManagerBase
    {
        internal override string Dll { get { return "Agresso.Module.Fundamentals.Reporting.dll"; } }
        internal override string Instance { get { return "Agresso.Module.Fundamentals.Reporting.RepOrderSetupManager"; } }

        public IReportOrdering ReportOrderMgr
        {
            // Fetched anew on every access, so assignments go to whatever ordering object the
            // wrapped manager holds at that moment.
            get { return GetOriginalManagerPropertyValue("ReportOrderMgr"); }
        }

        public bool SaveReport(ClientContext client, DataCarrier dc, out int orderNo)
        {
            // The middle slot is a placeholder for the by-ref int parameter; the array is kept so
            // the value written back into it can be read after the call.
            object[] objParams = { client, null, dc };

            bool result = CallOriginalMethod(
                "OrderReport",
                new Type[] { typeof(ClientContext), typeof(int).MakeByRefType(), typeof(DataCarrier) },
                objParams
            );

            // If that slot is still null, Convert.ToInt32 yields 0.
            orderNo = Convert.ToInt32(objParams[1]);
            return result;
        }

        /// <summary>
        /// Forwards to the same original GetVariantData overload, with the same arguments, as the
        /// three-argument GetVariantData below.
        /// </summary>
        public DataCarrier GetVariantInfo(ClientContext client, int variant, bool bUseRepCntMacro)
        {
            return CallOriginalMethod(
                "GetVariantData",
                new Type[] { typeof(ClientContext), typeof(int), typeof(bool) },
                new object[] { client, variant, bUseRepCntMacro }
            );
        }

        public DataCarrier GetRepParamData(ClientContext client, DataCarrier dc)
        {
            return CallOriginalMethod(
                "GetRepParamData",
                new Type[] { typeof(ClientContext), typeof(DataCarrier) },
                new object[] { client, dc }
            );
        }

        public bool LoadReport(ClientContext client, int variant, string officeMenuId, bool bUseRepCntMacro)
        {
            return CallOriginalMethod(
                "LoadReport",
                new Type[] { typeof(ClientContext), typeof(int), typeof(string), typeof(bool) },
                new object[] { client, variant, officeMenuId, bUseRepCntMacro }
            );
        }

        public bool SetServerQueue(ClientContext client, string serverQueue)
        {
            // A null or empty queue returns false without touching the wrapped manager or the
            // session.
            if (string.IsNullOrEmpty(serverQueue))
                return false;

            CallOriginalMethod(
                "SetValidatedParameters",
                new Type[] { typeof(ClientContext) },
                new object[] { client }
            );

            // The queue is stored both on the ordering object and as a session property, after
            // SetValidatedParameters has run.
            ReportOrderMgr.ServerQueue = serverQueue;
            Agresso.Foundation.AppContext.Session.SetProperty("general_param_server_queue", serverQueue);
            return true;
        }

        public DataCarrier GetVariantData(ClientContext client, int variant, bool bUseRepCntMacro)
        {
            return CallOriginalMethod(
                "GetVariantData",
                new Type[] { typeof(ClientContext), typeof(int), typeof(bool) },
                new object[] { client, variant, bUseRepCntMacro }
            );
        }

        public DataCarrier GetVariantData(ClientContext client, int variant, bool bUseRepCntMacro, bool increaseCounter)
        {
            // The extra increaseCounter flag selects the four-parameter overload of the original
            // method.
            return CallOriginalMethod(
                "GetVariantData",
                new Type[] { typeof(ClientContext), typeof(int), typeof(bool), typeof(bool) },
                new object[] { client, variant, bUseRepCntMacro, increaseCounter }
            );
        }

        public void SetVariantId(int variant)
        {
            CallOriginalMethod(
                "SetVariantId",
                new Type[] { typeof(int) },
                new object[] { variant }
            );
        }

        public void SetProperties(ClientContext client)
        {
            CallOriginalMethod(
                "SetProperties",
                new Type[] { typeof(ClientContext) },
                new object[] { client }
            );
        }
    }
}
