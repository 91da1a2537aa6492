// Stand-in for the ERP SDK (see README): the database driver. It runs the plug-in's SQL Server-flavoured
// SQL on a SQLite file through Mono.Data.Sqlite, rewriting only what SQLite cannot read.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Agresso.Foundation;
using Mono.Data.Sqlite;

namespace Agresso.Driver.Database
{
    public enum DatabaseProviderType
    {
        SqlServer = 0,
        Sql = SqlServer,
        Mssql = SqlServer,
        Oracle = 1
    }

    public enum ManagedConnectionBehaviour
    {
        Default,
        ForceNested
    }

    public sealed class DatabaseInfo
    {
        public DatabaseProviderType Provider => DatabaseProviderType.SqlServer;
    }

    public interface IDatabaseFactory
    {
        IDatabase CreateDatabase();
    }

    public interface IDatabase : IDisposable
    {
        DatabaseInfo Info { get; }
        int Read(ISql sql, DataTable table);
        int Read(string sql, DataTable table);
        bool ReadValue<T>(ISql sql, ref T value);
        bool ReadValue<T>(string sql, ref T value);
        ValueHolder ReadValue(ISql sql);
        ValueHolder ReadValue(string sql);
        int Execute(ISql sql);
        int Execute(string sql);
        void BeginTransaction();
        void CommitTransaction();
        void AbortTransaction();
        void UpdateBlob(string table, string column, string where, byte[] data);
        byte[] GetBlob(string table, string column, string where);
    }

    /// <summary>One connection to the SQLite file named by a data source.</summary>
    internal sealed class SqliteDatabase : IDatabase
    {
        private readonly SqliteConnection _connection;
        private SqliteTransaction _transaction;
        private int _transactionDepth;

        public SqliteDatabase(string path, bool followsSetting)
        {
            Path = path;
            FollowsSetting = followsSetting;
            Info = new DatabaseInfo();
            _connection = new SqliteConnection("Data Source=" + path + ";Version=3;FailIfMissing=True;Default Timeout=30");
            _connection.Open();
            using var pragma = _connection.CreateCommand();
            pragma.CommandText = "PRAGMA busy_timeout = 30000";
            pragma.ExecuteNonQuery();
        }

        public string Path { get; }

        /// <summary>Opened on the ERP's own database as the setting named it (not on a chosen data source).</summary>
        public bool FollowsSetting { get; }

        public DatabaseInfo Info { get; }

        public bool IsDisposed { get; private set; }

        public int Read(ISql sql, DataTable table) => Fill(((Sql)sql).Text, sql.Parameters, table);

        public int Read(string sql, DataTable table) => Fill(sql, null, table);

        public bool ReadValue<T>(ISql sql, ref T value) => ToValue(Scalar(((Sql)sql).Text, sql.Parameters), ref value);

        public bool ReadValue<T>(string sql, ref T value) => ToValue(Scalar(sql, null), ref value);

        public ValueHolder ReadValue(ISql sql) => new ValueHolder(Scalar(((Sql)sql).Text, sql.Parameters));

        public ValueHolder ReadValue(string sql) => new ValueHolder(Scalar(sql, null));

        public int Execute(ISql sql) => NonQuery(((Sql)sql).Text, sql.Parameters);

        public int Execute(string sql) => NonQuery(sql, null);

        public void BeginTransaction()
        {
            if (_transactionDepth++ == 0)
                _transaction = _connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            if (_transactionDepth == 0)
                return;
            if (--_transactionDepth == 0)
            {
                _transaction.Commit();
                _transaction = null;
            }
        }

        public void AbortTransaction()
        {
            if (_transactionDepth == 0)
                return;
            _transactionDepth = 0;
            _transaction.Rollback();
            _transaction = null;
        }

        public void UpdateBlob(string table, string column, string where, byte[] data)
        {
            var parameters = new Dictionary<string, object> { ["blob"] = data };
            NonQuery("UPDATE " + table + " SET " + column + " = @blob WHERE " + where, parameters);
        }

        public byte[] GetBlob(string table, string column, string where)
        {
            var value = Scalar("SELECT " + column + " FROM " + table + " WHERE " + where, null);
            return value as byte[];
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            _transaction?.Rollback();
            _connection.Dispose();
        }

        internal bool TableExists(string name)
        {
            var parameters = new Dictionary<string, object> { ["name"] = name };
            return Convert.ToInt64(Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name", parameters)) > 0;
        }

        private SqliteCommand Command(string sql, IDictionary<string, object> parameters)
        {
            var command = _connection.CreateCommand();
            command.Transaction = _transaction;
            command.CommandText = SqlRewriter.Rewrite(sql);
            if (parameters != null)
                foreach (var parameter in parameters)
                    command.Parameters.Add(new SqliteParameter("@" + parameter.Key, ToDb(parameter.Value)));
            return command;
        }

        private int Fill(string sql, IDictionary<string, object> parameters, DataTable table)
        {
            using var command = Command(sql, parameters);
            using var adapter = new SqliteDataAdapter(command);
            if (table.Columns.Count > 0)
                return adapter.Fill(table);
            // A computed column (COUNT(*), ...) has no declared type: SQLite gives its integers as 64-bit
            // numbers, the ERP's database as int. Such a column is read as int when all its values fit.
            var read = new DataTable();
            var count = adapter.Fill(read);
            var computed = new List<string>();
            using (var reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
                for (int i = 0; i < reader.FieldCount; i++)
                    if (string.IsNullOrEmpty(reader.GetDataTypeName(i)))
                        computed.Add(reader.GetName(i));
            var typed = read.Clone();
            foreach (DataColumn column in read.Columns)
                if (column.DataType == typeof(long) && computed.Contains(column.ColumnName) &&
                    read.Rows.Cast<DataRow>().All(r => r.IsNull(column) || ((long)r[column] >= int.MinValue && (long)r[column] <= int.MaxValue)))
                    typed.Columns[column.ColumnName].DataType = typeof(int);
            foreach (DataRow row in read.Rows)
                typed.Rows.Add(row.ItemArray);
            typed.AcceptChanges();
            table.Merge(typed);
            return count;
        }

        private object Scalar(string sql, IDictionary<string, object> parameters)
        {
            using var command = Command(sql, parameters);
            return command.ExecuteScalar();
        }

        private int NonQuery(string sql, IDictionary<string, object> parameters)
        {
            if (SqlRewriter.TrySplitSelectInto(sql, out var table, out var select))
                return SelectInto(table, select, parameters);
            using var command = Command(sql, parameters);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// SELECT ... INTO: creates the table with the columns (and declared types) of the select, then
        /// fills it, so reads of the new table give the same types as reads of its sources.
        /// </summary>
        private int SelectInto(string table, string select, IDictionary<string, object> parameters)
        {
            var columns = new List<string>();
            using (var command = Command(select, parameters))
            using (var reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    var type = reader.GetDataTypeName(i);
                    columns.Add("\"" + reader.GetName(i) + "\"" + (string.IsNullOrEmpty(type) ? string.Empty : " " + type));
                }
            }
            using (var create = Command("CREATE TABLE " + table + " (" + string.Join(", ", columns) + ")", null))
                create.ExecuteNonQuery();
            using var insert = Command("INSERT INTO " + table + " " + select, parameters);
            return insert.ExecuteNonQuery();
        }

        private static object ToDb(object value)
        {
            switch (value)
            {
                case null:
                    return DBNull.Value;
                case bool b:
                    return b ? 1 : 0;
                case DateTime d:
                    return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        private static bool ToValue<T>(object result, ref T value)
        {
            if (result == null || result is DBNull)
                return false;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // SDK value types (TCounter, ...) are read through their implicit conversion from the stored value.
            var implicitFrom = type.GetMethod("op_Implicit", new[] { result.GetType() });
            if (implicitFrom != null && implicitFrom.ReturnType == type)
            {
                value = (T)implicitFrom.Invoke(null, new[] { result });
                return true;
            }
            value = type == typeof(object) ? (T)result : (T)Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
            return true;
        }
    }

    /// <summary>
    /// Rewrites the SQL Server / ODBC forms the plug-in writes into forms SQLite reads, as a driver would:
    /// ODBC <c>{fn MOD(a, b)}</c> escapes and date literals; <c>SELECT ... INTO table FROM</c> is run by SqliteDatabase.
    /// </summary>
    internal static class SqlRewriter
    {
        private static readonly Regex SelectInto = new Regex(@"^\s*SELECT\s+(?<cols>.*?)\s+INTO\s+(?<table>[A-Za-z_#][A-Za-z0-9_#]*)\s+FROM\b",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // Date literals as the plug-in writes them: SQL Server's typed literal Date 'yyyy-MM-dd' and the
        // British dd/MM/yyyy text SQL Server converts when it meets a datetime column. Both become the
        // text the stand-in stores dates as (yyyy-MM-dd HH:mm:ss).
        private static readonly Regex TypedDate = new Regex(@"\bDATE\s+'(\d{4}-\d{2}-\d{2})'", RegexOptions.IgnoreCase);
        private static readonly Regex BritishDate = new Regex(@"'(\d{2})/(\d{2})/(\d{4})'");

        public static string Rewrite(string sql)
        {
            sql = RewriteFunctions(sql);
            sql = TypedDate.Replace(sql, "'$1 00:00:00'");
            return BritishDate.Replace(sql, "'$3-$2-$1 00:00:00'");
        }

        /// <summary>Splits <c>SELECT cols INTO table FROM ...</c> into the table and the plain select.</summary>
        public static bool TrySplitSelectInto(string sql, out string table, out string select)
        {
            var match = SelectInto.Match(sql);
            table = match.Success ? match.Groups["table"].Value : null;
            select = match.Success ? "SELECT " + match.Groups["cols"].Value + " FROM" + sql.Substring(match.Length) : null;
            return match.Success;
        }

        private static string RewriteFunctions(string sql)
        {
            int start;
            while ((start = sql.IndexOf("{fn ", StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                int end = ClosingBrace(sql, start);
                var inner = sql.Substring(start + 4, end - start - 4).Trim();
                sql = sql.Substring(0, start) + Function(inner) + sql.Substring(end + 1);
            }
            return sql;
        }

        private static string Function(string call)
        {
            int open = call.IndexOf('(');
            var name = call.Substring(0, open).Trim().ToUpperInvariant();
            var args = SplitArguments(call.Substring(open + 1, call.LastIndexOf(')') - open - 1));
            switch (name)
            {
                case "MOD":
                    return "((" + args[0] + ") % (" + args[1] + "))";
                default:
                    return name + "(" + string.Join(", ", args) + ")";
            }
        }

        private static int ClosingBrace(string sql, int start)
        {
            int depth = 0;
            for (int i = start; i < sql.Length; i++)
            {
                if (sql[i] == '{') depth++;
                else if (sql[i] == '}' && --depth == 0) return i;
            }
            throw new ArgumentException("Unterminated ODBC escape in: " + sql);
        }

        private static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            foreach (var c in text)
            {
                if (c == ',' && depth == 0)
                {
                    result.Add(current.ToString().Trim());
                    current.Clear();
                    continue;
                }
                if (c == '(') depth++;
                else if (c == ')') depth--;
                current.Append(c);
            }
            result.Add(current.ToString().Trim());
            return result;
        }
    }

    /// <summary>Opens the database a data source names: the stand-in's data sources are SQLite files.</summary>
    internal sealed class SqliteDatabaseFactory : IDatabaseFactory
    {
        private readonly string _dataSource;

        public SqliteDatabaseFactory(string dataSource) { _dataSource = dataSource; }

        public IDatabase CreateDatabase() => new SqliteDatabase(ResolvePath(_dataSource), _dataSource == null);

        /// <summary>
        /// No data source is the ERP's own database (ERP_DATABASE), which is also known by its file name
        /// without extension; another data source named in the settings (ERP_DATABASE_name) maps to its
        /// file; otherwise the name is the file.
        /// </summary>
        internal static string ResolvePath(string dataSource)
        {
            var own = ErpSettings.Get(ErpSettings.Database);
            if (string.IsNullOrEmpty(dataSource))
                return own ?? throw new InvalidOperationException("No ERP database: set " + ErpSettings.Database);
            if (own != null && dataSource == System.IO.Path.GetFileNameWithoutExtension(own))
                return own;
            return ErpSettings.Get(ErpSettings.Database + "_" + dataSource, dataSource);
        }
    }

    /// <summary>Resolves a data source name to its database, as the ERP's registry does.</summary>
    public class RegistryDatabaseResolver
    {
        public RegistryDatabaseResolver(string dataSource)
        {
            Factory = new SqliteDatabaseFactory(dataSource);
        }

        internal IDatabaseFactory Factory { get; }

        public IDatabase CreateDatabase() => Factory.CreateDatabase();
    }

    /// <summary>Routes DatabaseContext.Current (on the thread that opened it) to the given database while the scope lives.</summary>
    public sealed class ManagedConnectionBehaviourScope : IDisposable
    {
        [ThreadStatic] private static List<IDatabase> _scopes;
        private readonly List<IDatabase> _owner;
        private readonly IDatabase _database;

        public ManagedConnectionBehaviourScope(IDatabase database, ManagedConnectionBehaviour behaviour)
        {
            _owner = _scopes ??= new List<IDatabase>();
            _database = database;
            _owner.Add(database);
        }

        internal static IDatabase Active => _scopes != null && _scopes.Count > 0 ? _scopes[_scopes.Count - 1] : null;

        public void Dispose()
        {
            lock (_owner)
                _owner.Remove(_database);
        }
    }
}

namespace Agresso.Driver.Database.Linq.Entities
{
    /// <summary>Cursor over entity queries; it caches the server it last read from.</summary>
    public class LinqDatabaseCursor
    {
#pragma warning disable CS0169, CS0649
        private static object _server;
#pragma warning restore CS0169, CS0649
    }
}
