/*
 * Sets itself as the application context factory until disposed, so contexts made in that time
 * carry a request built from the given string. Config, message, session and databases still come
 * from the context that was current at construction. Dispose puts both back.
 */
using Agresso.Driver.Database;
using Agresso.Foundation;
using System;
using AppContext = Agresso.Foundation.AppContext;

internal sealed class ScopedApplicationContext : DefaultApplicationContext, IDatabaseFactory, IApplicationContextFactory, IDisposable
{
    private readonly IApplicationContextFactory _original;
    private readonly IApplicationContext _originalContext;

    private readonly String? _request;
    private readonly String? _client;

    public ScopedApplicationContext(String? request)
    {
        _original = AppContext.ApplicationContextFactory;
        _originalContext = AppContext.Current;

        _request = request;
        // The client is read once here and reused for every Request.
        _client = AppContext.Session.Client;

        AppContext.ApplicationContextFactory = this;
    }

    #region Properties
    public override IRequest Request
    {
        get
        {
            // The request type is found by name in the original request's assembly. Each get makes
            // a new instance from client, request string and true.
            var type = _originalContext.Request.GetType().Assembly.GetType("Agresso.Foundation.Request");

            var request = Activator.CreateInstance(type, new Object?[] {
                _client, _request, true });

            return request as IRequest;
        }
    }

    public override IApplicationSettings Config => _originalContext.Config;

    public override IMessage Message => _originalContext.Message;

    public override IApplicationSession Session => _originalContext.Session;
    #endregion


    public IApplicationContext CreateApplicationContext()
    {
        // Every context this factory creates is this same object.
        return this;
    }

    public IDatabase CreateDatabase()
    {
        return ((IDatabaseFactory)_originalContext).CreateDatabase();
    }

    public void Dispose()
    {
        // Restores the context and the factory saved in the constructor.
        AppContext.Current = _originalContext;
        AppContext.ApplicationContextFactory = _original;
    }
}
