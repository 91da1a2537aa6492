// Stand-in for the ERP SDK (see README): the server-process API as far as parameters, server environment
// and the database (help and temp tables) go. The report-ordering members belong to the report stand-in.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Agresso.Foundation;

namespace Agresso.ServerExtension
{
    public interface IServerDatabaseAPI
    {
        string GetNextTempTableName();
        void CreateHelpTable(string tableName, DataTable structure);
        void DropTable(string tableName);
    }

    /// <summary>
    /// The API of the running server process. Parameters are the order's parameters; the server environment
    /// (AGRESSO_IMPORT, AGRESSO_EXPORT, ...) comes from the setting of that name.
    /// </summary>
    public partial class ServerAPI
    {
        [ThreadStatic] private static ServerAPI _current;

        public static ServerAPI Current
        {
            get => _current ??= new ServerAPI();
            set => _current = value;
        }

        public ServerParameters Parameters { get; } = new ServerParameters();

        public IServerDatabaseAPI DatabaseAPI { get; } = new ServerDatabaseAPI();

        public string GetParameter(string name) => Parameters[name];

        public void SetParameter(string name, string value) => Parameters[name] = value;

        public string GetServerEnv(string name) => ErpSettings.Get(name, string.Empty);
    }

    /// <summary>The order's parameters by name; a parameter the order does not have reads as empty.</summary>
    public sealed class ServerParameters : Dictionary<string, string>
    {
        public ServerParameters() : base(StringComparer.OrdinalIgnoreCase) { }

        public new string this[string name]
        {
            get => TryGetValue(name, out var value) ? value : string.Empty;
            set => base[name] = value;
        }
    }

    internal sealed class ServerDatabaseAPI : IServerDatabaseAPI
    {
        private static int _lastTempTable;

        /// <summary>Temp tables are real tables; the next name is the next number no table has yet.</summary>
        public string GetNextTempTableName()
        {
            while (true)
            {
                var name = "tmp_" + Interlocked.Increment(ref _lastTempTable);
                var sql = new Sql("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name");
                sql["name"] = name;
                if (DatabaseContext.Current.ReadValue(sql).GetInt() == 0)
                    return name;
            }
        }

        public void CreateHelpTable(string tableName, DataTable structure)
        {
            var columns = structure.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " " + ColumnType(c));
            DatabaseContext.Current.Execute("CREATE TABLE " + tableName + " (" + string.Join(", ", columns) + ")");
        }

        public void DropTable(string tableName) => DatabaseContext.Current.Execute("DROP TABLE " + tableName);

        private static string ColumnType(DataColumn column)
        {
            var type = column.DataType;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(bool))
                return "INTEGER";
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
                return "DECIMAL(28,8)";
            if (type == typeof(DateTime))
                return "DATETIME";
            if (type == typeof(byte[]))
                return "BLOB";
            return column.MaxLength > 0 ? "VARCHAR(" + column.MaxLength + ")" : "VARCHAR(255)";
        }
    }
}
