/*
 * Holds three client codes shared by the whole process, one each for supplier, customer and
 * exchange-rate data. Each ...Different property compares its code with the client of the current
 * AppContext session.
 */
using Agresso.Foundation;

namespace CALVAREN.Common.Context
{
    public sealed class CalvarenContextAlternativeClient
    {
        private static string _supplierClient;
        private static string _customerClient;
        private static string _exchangeRateClient;

        public static bool SupplierClientDifferent
        {
            // The string != operator compares ordinally and is case-sensitive; a SupplierClient
            // that was never set is null and so counts as different unless the session client is
            // also null.
            get { return SupplierClient != AppContext.Session.Client; }
        }

        public static bool CustomerClientDifferent
        {
            get { return CustomerClient != AppContext.Session.Client; }
        }

        public static bool ExchangeRateClientDifferent
        {
            get { return ExchangeRateClient != AppContext.Session.Client; }
        }
        
        public static string SupplierClient
        {
            get { return _supplierClient; }
            set { _supplierClient = value; }
        }

        public static string CustomerClient
        {
            get { return _customerClient; }
            set { _customerClient = value; }
        }

        public static string ExchangeRateClient
        {
            get { return _exchangeRateClient; }
            set { _exchangeRateClient = value; }
        }

    }
}
