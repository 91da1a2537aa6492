/*
 * Builds a license operation request of a caller-chosen type. It fills the request with the
 * database name, the customer name from the active license, a processor id read through WMI, and
 * the given client. Values that cannot be obtained become empty strings, except the client, which
 * is passed through unchanged.
 */
using System.Data.Common;
using Agresso.ServerExtension;
using Agresso.Server.Foundation;
using Agresso.Foundation;
using CALVAREN.Service.Base.Types;
using System.Management;
using System.Linq;


namespace CALVAREN.Common
{
    public static class CalvarenConstants
    {
        public static string[] AttributeIdsWithMandatoryAddress =
        {
			"A5",
            "A4",
            "C0",
            "GN",
            "GJ",
            "A18",
            "IA"
        };
    }

    public static class OperationRequestBuilder
    {
        internal static T CreateOperation<T>(IServerDbAPI db, string client) where T : CALVAREN.License.OperationBase, new()
        {
            // The license may be null; the customer name then falls back to an empty string below.
            var license = ObjectFactory.CreateInstance<IApplicationInfoService>().GetActiveLicense();
            var hardwareId = string.Empty;
            ManagementClass cpu = null;
            try
            {
                cpu = new ManagementClass("win32_processor");
            }
            catch (System.NotImplementedException)
            {
                // A platform without WMI has no processor id to report; like any missing value it
                // stays empty.
            }

            // A using block on a null reference is allowed and simply skips Dispose, so the no-WMI
            // case needs no separate path.
            using (cpu)
            {
                foreach (var o in cpu == null ? new ManagementObject[0] : cpu.GetInstances().Cast<ManagementObject>())
                {
                    // With several processors the loop keeps going, so the last instance reporting
                    // a non-empty id is the one used.
                    if (!string.IsNullOrEmpty(o.Properties["processorID"].Value?.ToString()))
                    {
                        hardwareId = o.Properties["processorID"].Value.ToString();
                    }
                }

                var result = new T
                {
                    UbwDatasource = db.AgrDatabase ?? string.Empty,
                    UbwCustomerName = license?.CustomerName ?? string.Empty,
                    UbwHardwareId = hardwareId,
                    UbwClient = client
                };

                return result;
            }
        }
    }
}
