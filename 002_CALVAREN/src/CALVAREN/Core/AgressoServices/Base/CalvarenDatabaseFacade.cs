/*
 * Switches DatabaseContext to the database named by the static DataSource for the lifetime of the
 * instance. On Dispose it restores the previous database and factory. DataSource must be set
 * before construction.
 */
using Agresso.Driver.Database;
using Agresso.Driver.Database.Linq.Entities;
using Agresso.Foundation;
using System;
using System.Reflection;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.Core.AgressoServices.Base
{
    internal class CalvarenDatabaseFacade : IDisposable
    {
        private readonly IDatabaseFactory _agressoDatabaseFactory;
        private readonly IDatabase _agressoDatabase;

        public static string DataSource { get; set; }

        public CalvarenDatabaseFacade()
        {
            // The config value is written before the empty check, so it changes even when the
            // constructor then throws.
            AppContext.Config.Set("ServerDataSource", DataSource);

            if (string.IsNullOrEmpty(DataSource))
                throw new Exception("Parameter 'datasource' of the server process cannot be empty");

            _agressoDatabaseFactory = DatabaseContext.Factory;
            _agressoDatabase = DatabaseContext.Current;

            var registryDatabaseResolver = new RegistryDatabaseResolver(DataSource);
            // The resolver's non-public Factory property is read by reflection and installed
            // together with the database the resolver creates.
            IDatabaseFactory factory = (Agresso.Driver.Database.IDatabaseFactory)registryDatabaseResolver.GetType().GetProperty("Factory", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(registryDatabaseResolver);
            typeof(LinqDatabaseCursor).GetField("_server", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);


            DatabaseContext.Current = registryDatabaseResolver.CreateDatabase();
            DatabaseContext.Factory = factory;
        }
        public void Dispose()
        {
            DatabaseContext.Current = _agressoDatabase;
            DatabaseContext.Factory = _agressoDatabaseFactory;
            // The private static _server field is set to null here and in the constructor. If the
            // field cannot be found, GetField returns null and this line throws.
            typeof(LinqDatabaseCursor).GetField("_server", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        }
    }
}
