// Stand-in for the ERP SDK (see README): the name of the data source the server process is configured
// for, which the ERP keeps in its configuration as ServerDataSource.
using Agresso.Foundation;

namespace Agresso.Driver.Database
{
    public static class ServerDataSourceReader
    {
        public static string GetConfiguredDataSourceName() => AppContext.Config.Get("ServerDataSource");
    }
}
