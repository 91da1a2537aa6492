// Stand-in for the ERP SDK (see README): the application context (session, request, settings, messages,
// titles) and the current database. The session's client and user and the database file come from the
// settings ERP_CLIENT, ERP_USER, ERP_LANGUAGE and ERP_DATABASE (environment variable, else app setting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Agresso.Driver.Database;

namespace Agresso.Foundation
{
    public interface IApplicationSession
    {
        string Client { get; }
        string UserId { get; }
        string GetProperty(string name);
        void SetProperty(string name, string value);
        void RemoveProperty(string name);
        void RemoveData(string name);
    }

    public interface IRequestCache
    {
        void Set(string key, object value);
    }

    public interface IRequest
    {
        string Client { get; }
        string MenuId { get; }
        bool InRequest { get; }
        IRequestCache Cache { get; }
    }

    public interface IApplicationSettings
    {
        string Get(string name);
        void Set(string name, string value);
    }

    public class ApplicationMessage
    {
        public ApplicationMessage(string message) { Message = message; }

        public string Message { get; }
    }

    /// <summary>Messages the application raised; reading one takes it off the queue.</summary>
    public interface IMessage : IEnumerable<ApplicationMessage>
    {
        int Count { get; }
        ApplicationMessage GetNextMessage();
    }

    public interface ITitles
    {
        string GetTitle(int titleNo, string defaultTitle);
    }

    public interface IApplicationContext
    {
        IRequest Request { get; }
        IApplicationSettings Config { get; }
        IMessage Message { get; }
        IApplicationSession Session { get; }
    }

    public interface IApplicationContextFactory
    {
        IApplicationContext CreateApplicationContext();
    }

    /// <summary>The session of the user logged on to the ERP; client and user follow the settings unless set.</summary>
    public sealed class Session : IApplicationSession
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();
        private string _client, _userId;

        public string Client
        {
            get => _client ?? ErpSettings.Get(ErpSettings.Client);
            set => _client = value;
        }

        public string UserId
        {
            get => _userId ?? ErpSettings.Get(ErpSettings.User);
            set => _userId = value;
        }

        public string GetProperty(string name) => _properties.TryGetValue(name, out var value) ? value : string.Empty;

        public void SetProperty(string name, string value) => _properties[name] = value;

        public void RemoveProperty(string name) => _properties.Remove(name);

        public void RemoveData(string name) => _data.Remove(name);
    }

    public class Request : IRequest
    {
        private sealed class RequestCache : IRequestCache
        {
            private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
            public void Set(string key, object value) => _items[key] = value;
        }

        public Request(string client, string menuId, bool inRequest)
        {
            Client = client;
            MenuId = menuId;
            InRequest = inRequest;
        }

        public string Client { get; }
        public string MenuId { get; }
        public bool InRequest { get; }
        public IRequestCache Cache { get; } = new RequestCache();
    }

    internal sealed class ApplicationSettings : IApplicationSettings
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        public string Get(string name) => _values.TryGetValue(name, out var value) ? value : ErpSettings.Get(name);
        public void Set(string name, string value) => _values[name] = value;
    }

    internal sealed class MessageQueue : IMessage
    {
        private readonly Queue<ApplicationMessage> _messages = new Queue<ApplicationMessage>();

        public int Count => _messages.Count;

        public ApplicationMessage GetNextMessage() => _messages.Dequeue();

        /// <summary>Raised by the stand-in's own services.</summary>
        internal void Add(string message) => _messages.Enqueue(new ApplicationMessage(message));

        public IEnumerator<ApplicationMessage> GetEnumerator()
        {
            while (_messages.Count > 0)
                yield return _messages.Dequeue();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Titles (the ERP's texts by number) from asystitlesen; a missing title gives the default.</summary>
    internal sealed class Titles : ITitles
    {
        public string GetTitle(int titleNo, string defaultTitle)
        {
            var sql = new Sql("SELECT title FROM asystitlesen WHERE title_no = @title_no");
            sql["title_no"] = titleNo;
            string title = null;
            return DatabaseContext.Current.ReadValue(sql, ref title) ? title : defaultTitle;
        }
    }

    /// <summary>The context of one request: session, request, settings and messages.</summary>
    public abstract class DefaultApplicationContext : IApplicationContext
    {
        public abstract IRequest Request { get; }
        public abstract IApplicationSettings Config { get; }
        public abstract IMessage Message { get; }
        public abstract IApplicationSession Session { get; }
    }

    /// <summary>The stand-in ERP's own context: session, request, settings and messages of one thread.</summary>
    internal sealed class ErpApplicationContext : DefaultApplicationContext, IDatabaseFactory
    {
        private readonly Session _session = new Session();
        private readonly ApplicationSettings _config = new ApplicationSettings();
        private readonly MessageQueue _message = new MessageQueue();
        internal IRequest CurrentRequest;

        public override IRequest Request => CurrentRequest ??= new Request(_session.Client, null, true);
        public override IApplicationSettings Config => _config;
        public override IMessage Message => _message;
        public override IApplicationSession Session => _session;

        public IDatabase CreateDatabase() => new SqliteDatabaseFactory(null).CreateDatabase();
    }

    /// <summary>The ERP's own factory: each thread (request) has its context.</summary>
    internal sealed class ErpApplicationContextFactory : IApplicationContextFactory
    {
        [ThreadStatic] private static ErpApplicationContext _context;

        public IApplicationContext CreateApplicationContext() => _context ??= new ErpApplicationContext();
    }

    public static class AppContext
    {
        private static IApplicationContextFactory _factory = new ErpApplicationContextFactory();
        [ThreadStatic] private static IApplicationContext _current;

        /// <summary>Setting a factory makes the following reads of Current ask it for the context.</summary>
        public static IApplicationContextFactory ApplicationContextFactory
        {
            get => _factory;
            set
            {
                _factory = value;
                _current = null;
            }
        }

        public static IApplicationContext Current
        {
            get => _current ?? _factory.CreateApplicationContext();
            set => _current = value;
        }

        public static IApplicationSession Session => Current.Session;
        public static IRequest Request => Current.Request;
        public static IApplicationSettings Config => Current.Config;
        public static IMessage Message => Current.Message;
        public static ITitles Titles { get; } = new Titles();

        internal static void SetRequest(IRequest request)
        {
            if (Current is ErpApplicationContext context)
                context.CurrentRequest = request;
        }
    }

    /// <summary>The database of the current context (or of the innermost managed-connection scope).</summary>
    public static class DatabaseContext
    {
        [ThreadStatic] private static IDatabase _current;
        [ThreadStatic] private static IDatabaseFactory _factory;

        public static IDatabaseFactory Factory
        {
            get => _factory ?? AppContext.Current as IDatabaseFactory ?? new SqliteDatabaseFactory(null);
            set => _factory = value;
        }

        public static IDatabase Current
        {
            get
            {
                var scoped = ManagedConnectionBehaviourScope.Active;
                if (scoped != null)
                    return scoped;
                // A connection closed, or opened on the database the setting named before it changed, is replaced.
                if (_current is SqliteDatabase open && (open.IsDisposed || (open.FollowsSetting && open.Path != SqliteDatabaseFactory.ResolvePath(null))))
                {
                    open.Dispose();
                    _current = null;
                }
                return _current ??= Factory.CreateDatabase();
            }
            set => _current = value;
        }

        /// <summary>A second connection to the same database, for work outside the current transaction.</summary>
        public static IDatabase CreateNestedConnection() => Factory.CreateDatabase();
    }

    /// <summary>A transaction on the current database: committed by Commit, rolled back if disposed before.</summary>
    public sealed class DatabaseTransaction : IDisposable
    {
        private readonly IDatabase _database;
        private bool _done;

        public DatabaseTransaction()
        {
            _database = DatabaseContext.Current;
            _database.BeginTransaction();
        }

        public void Commit()
        {
            _database.CommitTransaction();
            _done = true;
        }

        public void Dispose()
        {
            if (!_done)
                _database.AbortTransaction();
            _done = true;
        }
    }
}
