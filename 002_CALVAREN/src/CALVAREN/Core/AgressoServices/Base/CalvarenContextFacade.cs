/*
 * Points the application context at another database for a time while keeping the current client,
 * session, config and messages. The constructor records the previous context and factory and
 * installs itself as the factory. Dispose puts both back, so the object belongs in a using block.
 */
using Agresso.Driver.Database;
using Agresso.Foundation;
using System;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.Core.AgressoServices.Base
{
    internal class CalvarenContextFacade : DefaultApplicationContext, Agresso.Driver.Database.IDatabaseFactory, IApplicationContextFactory, IDisposable
    {
        private readonly IApplicationContextFactory _previousApplicationContextFactory;
        private readonly IApplicationContext _previousCurrentApplicationContext;
        private readonly string _database;
        private readonly string _client;

        public CalvarenContextFacade(string database)
        {
            _previousApplicationContextFactory = AppContext.ApplicationContextFactory;
            _previousCurrentApplicationContext = AppContext.Current;

            _database = database;
            _client = AppContext.Session.Client;

            AppContext.ApplicationContextFactory = this;
        }

        /// <summary>
        /// Each read builds a new request by reflection from the Agresso.Foundation.Request type in
        /// the previous request's assembly. It passes the saved client and the target database.
        /// </summary>
        public override IRequest Request => Activator.CreateInstance(_previousCurrentApplicationContext.Request.GetType().Assembly.GetType("Agresso.Foundation.Request"), new object[] { _client, _database, true }) as IRequest;

        public override IApplicationSettings Config => _previousCurrentApplicationContext.Config;

        public override IMessage Message => _previousCurrentApplicationContext.Message;

        public override IApplicationSession Session => _previousCurrentApplicationContext.Session;

        public virtual IApplicationContext CreateApplicationContext()
        {
            return this;
        }

        public virtual IDatabase CreateDatabase()
        {
            // Database creation is handed to the previous context, which must implement
            // IDatabaseFactory or the cast throws.
            return ((IDatabaseFactory)_previousCurrentApplicationContext).CreateDatabase();
        }

        public void Dispose()
        {
            AppContext.Current = _previousCurrentApplicationContext;
            AppContext.ApplicationContextFactory = _previousApplicationContextFactory;
        }
    }
}
