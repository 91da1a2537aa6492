// Stand-in for the ERP SDK (see README): the extension API's view of the current session and database
// (statements with parameters, reads, blobs, transactions) and its counters.
using System.Collections.Generic;
using System.Data;
using Agresso.Foundation;

namespace Agresso.Interface.CommonExtension
{
    public enum DbProviderType
    {
        SqlServer = 0,
        Oracle = 1
    }

    public interface IStatement
    {
        object this[string name] { get; set; }
        void Assign(string text);
        void Append(string text);
    }

    public interface IDatabaseInfo
    {
        DbProviderType Provider { get; }
    }

    public interface IExtensionDatabase
    {
        IDatabaseInfo Info { get; }
        IStatement CreateStatement();
        int Read(IStatement statement, DataTable table);
        int Read(string sql, DataTable table);
        bool ReadValue<T>(IStatement statement, ref T value);
        bool ReadValue<T>(string sql, ref T value);
        int Execute(IStatement statement);
        int Execute(string sql);
        void BeginTransaction();
        void CommitTransaction();
        void UpdateBlob(string table, string column, string where, byte[] data);
        byte[] GetBlob(string table, string column, string where);
    }

    public interface ISession
    {
        string Client { get; }
        string UserId { get; }
    }

    public interface ICounter
    {
        /// <summary>Takes the next number of the named counter for the client.</summary>
        long Get(string counterName, string client);
    }

    public interface IServices
    {
        ICounter GetCounter();
    }

    public static class CurrentContext
    {
        public static IExtensionDatabase Database { get; } = new ExtensionDatabase();
        public static ISession Session { get; } = new ExtensionSession();
        public static IServices Services { get; } = new ExtensionServices();
    }

    internal sealed class Statement : IStatement
    {
        internal readonly Sql Sql = new Sql();

        public object this[string name]
        {
            get => Sql[name];
            set => Sql[name] = value;
        }

        public void Assign(string text)
        {
            Sql.Parameters.Clear();
            Sql.Clear();
            Sql.Append(text);
        }

        public void Append(string text) => Sql.Append(text);
    }

    /// <summary>Works on DatabaseContext.Current, the same connection the Foundation API uses.</summary>
    internal sealed class ExtensionDatabase : IExtensionDatabase, IDatabaseInfo
    {
        public IDatabaseInfo Info => this;

        public DbProviderType Provider => (DbProviderType)(int)DatabaseContext.Current.Info.Provider;

        public IStatement CreateStatement() => new Statement();

        public int Read(IStatement statement, DataTable table) => DatabaseContext.Current.Read(((Statement)statement).Sql, table);

        public int Read(string sql, DataTable table) => DatabaseContext.Current.Read(sql, table);

        public bool ReadValue<T>(IStatement statement, ref T value) => DatabaseContext.Current.ReadValue(((Statement)statement).Sql, ref value);

        public bool ReadValue<T>(string sql, ref T value) => DatabaseContext.Current.ReadValue(sql, ref value);

        public int Execute(IStatement statement) => DatabaseContext.Current.Execute(((Statement)statement).Sql);

        public int Execute(string sql) => DatabaseContext.Current.Execute(sql);

        public void BeginTransaction() => DatabaseContext.Current.BeginTransaction();

        public void CommitTransaction() => DatabaseContext.Current.CommitTransaction();

        public void UpdateBlob(string table, string column, string where, byte[] data) => DatabaseContext.Current.UpdateBlob(table, column, where, data);

        public byte[] GetBlob(string table, string column, string where) => DatabaseContext.Current.GetBlob(table, column, where);
    }

    internal sealed class ExtensionSession : ISession
    {
        public string Client => AppContext.Session.Client;
        public string UserId => AppContext.Session.UserId;
    }

    internal sealed class ExtensionServices : IServices, ICounter
    {
        public ICounter GetCounter() => this;

        /// <summary>Counters live in asyscounter (one row per counter and client); each call takes the next number.</summary>
        public long Get(string counterName, string client)
        {
            var database = DatabaseContext.Current;
            database.BeginTransaction();
            try
            {
                var update = new Sql("UPDATE asyscounter SET last_value = last_value + 1 WHERE counter_name = @counter_name AND client = @client");
                update["counter_name"] = counterName;
                update["client"] = client;
                if (database.Execute(update) == 0)
                {
                    var insert = new Sql("INSERT INTO asyscounter (counter_name, client, last_value) VALUES (@counter_name, @client, 1)");
                    insert["counter_name"] = counterName;
                    insert["client"] = client;
                    database.Execute(insert);
                }
                var read = new Sql("SELECT last_value FROM asyscounter WHERE counter_name = @counter_name AND client = @client");
                read["counter_name"] = counterName;
                read["client"] = client;
                long value = 0;
                database.ReadValue(read, ref value);
                database.CommitTransaction();
                return value;
            }
            catch
            {
                database.AbortTransaction();
                throw;
            }
        }
    }
}
