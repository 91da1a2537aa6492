// Stand-in for the ERP SDK's use cases (see README): each master-file use case selects its entity
// rows from the ERP database into a data carrier, adds rows, checks fields and saves the carrier back.
// One generic implementation does this for every entity; the per-use-case classes only name their
// entity type.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Agresso.Meta;
using Agresso.Types;
using Agresso.Driver.Database;

namespace Agresso.Foundation
{
    /// <summary>A client id as the use cases take it, with the menu it is called from.</summary>
    public class ClientContext
    {
        public string Client { get; set; }
        public string MenuArgument { get; set; }
        public string MenuModule { get; set; }
        public ClientContext() { }
        public ClientContext(string client) { Client = client; }
        public static implicit operator ClientContext(string client) => new ClientContext(client);
        public static explicit operator string(ClientContext c) => c?.Client;
        public override string ToString() => Client;
    }

    public interface IUseCase
    {
        DataCarrier GetEmpty(ClientContext client);
        DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dataCarrier);
        bool Save(DataCarrier dataCarrier);
        bool Save(ClientContext client, DataCarrier dataCarrier);
        IRow AddRow(ClientContext client, DataCarrier dataCarrier, string table, IRow parent = null);
        bool ValidateField(IRow row, string propertyName);
        bool ValidateField(ClientContext client, IRow row, string propertyName);
        void SetDefaultValues(IRow row, bool newRow);
    }

    /// <summary>The generic use case over one main entity type (and any table put in its carrier).</summary>
    public class EntityUseCase : IUseCase
    {
        protected Type MainEntity { get; }

        public EntityUseCase(Type mainEntity) { MainEntity = mainEntity; }

        public virtual DataCarrier GetEmpty(ClientContext client)
        {
            var dc = new DataCarrier();
            dc.CreateTable(MainEntity);
            return dc;
        }

        public virtual DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dataCarrier)
        {
            var dc = dataCarrier ?? GetEmpty(client);
            EntityStore.Load(dc, query);
            return dc;
        }

        public virtual bool Save(ClientContext client, DataCarrier dataCarrier) => Save(dataCarrier);

        /// <summary>
        /// Checks every new or changed row; when one fails, its column errors stay on the carrier and
        /// nothing is written. Otherwise all changes are written in one transaction.
        /// </summary>
        public virtual bool Save(DataCarrier dataCarrier)
        {
            bool valid = true;
            foreach (DataTable table in dataCarrier.Set.Tables)
            {
                var meta = EntityMeta.OfTable(table.TableName);
                if (meta == null) continue;
                foreach (DataRow row in table.Rows)
                    if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                        valid &= ValidateRow(meta, new RowBase(row));
            }
            if (!valid) return false;
            EntityStore.Save(dataCarrier);
            return true;
        }

        protected virtual bool ValidateRow(EntityMeta meta, RowBase row)
        {
            bool valid = true;
            foreach (var column in meta.Mandatory)
                if (string.IsNullOrEmpty(row.GetString(column)))
                {
                    row.SetColumnError(column, "Field " + column + " is mandatory.");
                    valid = false;
                }
            return valid;
        }

        public virtual IRow AddRow(ClientContext client, DataCarrier dataCarrier, string table, IRow parent = null)
        {
            var row = dataCarrier.AddRow(table, parent);
            if (row.Columns.Contains("client")) row.SetString("client", client.Client);
            return row;
        }

        public virtual bool ValidateField(IRow row, string propertyName)
        {
            var rb = (RowBase)row;
            var meta = EntityMeta.Of(rb.GetType());
            var column = meta.ColumnOf(propertyName);
            if (meta.Mandatory.Contains(column) && string.IsNullOrEmpty(rb.GetString(column)))
            {
                rb.SetColumnError(column, "Field " + column + " is mandatory.");
                return false;
            }
            return true;
        }

        public bool ValidateField(ClientContext client, IRow row, string propertyName) => ValidateField(row, propertyName);

        public virtual void SetDefaultValues(IRow row, bool newRow) { }
    }

    /// <summary>Turns an entity query into its SQL select.</summary>
    public class EntityQueryAdapter
    {
        private readonly EntityQuery _query;
        public EntityQueryAdapter(EntityQuery query) { _query = query; }
        public ISql CreateQuery() => EntityStore.BuildSelect(_query);
    }

    public static class DatabaseCarrierExtensions
    {
        /// <summary>Reads the select's rows into the carrier's table of that name.</summary>
        public static int Read(this IDatabase database, ISql sql, DataCarrier dataCarrier, string table)
        {
            var before = dataCarrier.Count(table);
            EntityStore.LoadTable(dataCarrier, table, sql);
            return dataCarrier.Count(table) - before;
        }

        public static int Read(this IDatabase database, string sql, DataCarrier dataCarrier, string table) =>
            database.Read(new Sql(sql), dataCarrier, table);
    }

    public class AgressoException : Exception
    {
        public AgressoException(string message) : base(message) { }
    }

    /// <summary>Reads and writes data carrier tables in the ERP database (the current database context).</summary>
    public static class EntityStore
    {
        public static void Load(DataCarrier dc, EntityQuery query)
        {
            LoadTable(dc, EntityMeta.Of(query.EntityType).TableName, BuildSelect(query), query.EntityType);
        }

        /// <summary>The select of the query's entity table with its filters as parameters.</summary>
        public static Sql BuildSelect(EntityQuery query)
        {
            var meta = EntityMeta.Of(query.EntityType);
            var sql = new Sql("SELECT * FROM " + meta.TableName);
            int n = 0;
            foreach (var f in query.Filters)
            {
                sql.Append(n == 0 ? " WHERE " : " AND ");
                List<string> items;
                if ((f.Operator == BinOpType.In || f.Operator == BinOpType.Equal || f.Operator == BinOpType.Like) && EntityQuery.TryParseList(f.Value, out items))
                {
                    var names = items.Select(v => Param(sql, "p" + n++, v)).ToList();
                    sql.Append(names.Count == 0 ? "1 = 0" : f.Column + " IN (" + string.Join(", ", names) + ")");
                    continue;
                }
                var p = Param(sql, "p" + n++, ToDb(f.Value));
                switch (f.Operator)
                {
                    case BinOpType.Like: sql.Append(f.Column + " LIKE " + p); break;
                    case BinOpType.NotEqual: sql.Append(f.Column + " <> " + p); break;
                    case BinOpType.LessThan: sql.Append(f.Column + " < " + p); break;
                    case BinOpType.LessThanOrEqual: sql.Append(f.Column + " <= " + p); break;
                    case BinOpType.GreaterThan: sql.Append(f.Column + " > " + p); break;
                    case BinOpType.GreaterThanOrEqual: sql.Append(f.Column + " >= " + p); break;
                    default: sql.Append(f.Column + " = " + p); break;
                }
            }
            return sql;
        }

        /// <summary>Reads the rows the select returns into the carrier's table, as stored rows.</summary>
        public static void LoadTable(DataCarrier dc, string tableName, ISql sql, Type entityType = null)
        {
            var meta = entityType != null ? EntityMeta.Of(entityType) : EntityMeta.OfTable(tableName);
            var table = dc.EnsureTable(tableName, meta);
            var read = new DataTable();
            DatabaseContext.Current.Read(sql, read);
            foreach (DataRow source in read.Rows)
            {
                var row = dc.NewRow(tableName, null);
                foreach (DataColumn c in read.Columns)
                {
                    if (!table.Columns.Contains(c.ColumnName)) table.Columns.Add(c.ColumnName, c.DataType == typeof(DBNull) ? typeof(string) : c.DataType);
                    var v = source[c];
                    var type = table.Columns[c.ColumnName].DataType;
                    row[c.ColumnName] = v is DBNull ? EntityMeta.DefaultFor(type) : FromDb(v, type);
                }
                table.Rows.Add(row);
                row.AcceptChanges();
            }
        }

        private static string Param(Sql sql, string name, object value)
        {
            sql[name] = value;
            return "@" + name;
        }

        internal static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case DBNull _: return value;
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case bool b: return b ? 1 : 0;
                case Guid g: return g.ToString();
                case TCounter c: return c.Value;
                default: return value;
            }
        }

        private static object FromDb(object value, Type type)
        {
            if (type == typeof(bool)) return Convert.ToInt64(value) != 0;
            return RowBase.ConvertTo(value, type);
        }

        private static DataTable TableInfo(IDatabase db, string table)
        {
            var info = new DataTable();
            db.Read("PRAGMA table_info(" + table + ")", info);
            return info;
        }

        private static HashSet<string> DbColumns(IDatabase db, string table) =>
            new HashSet<string>(TableInfo(db, table).Rows.Cast<DataRow>().Select(r => Convert.ToString(r["name"])), StringComparer.OrdinalIgnoreCase);

        /// <summary>The table's primary key columns in the database, in key order.</summary>
        private static string[] DbKeys(IDatabase db, string table) =>
            TableInfo(db, table).Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["pk"]) > 0)
                .OrderBy(r => Convert.ToInt32(r["pk"])).Select(r => Convert.ToString(r["name"])).ToArray();

        /// <summary>
        /// Adds the database table's columns (with their types) to the carrier's table of that name,
        /// for tables no entity declares (such as flexi-field tables).
        /// </summary>
        public static void AddDbColumns(DataCarrier dc, string table)
        {
            var target = dc.EnsureTable(table, EntityMeta.OfTable(table));
            foreach (DataRow column in TableInfo(DatabaseContext.Current, table).Rows)
            {
                var name = Convert.ToString(column["name"]);
                if (target.Columns.Contains(name)) continue;
                var type = Convert.ToString(column["type"]).ToUpperInvariant();
                var clr = type.StartsWith("INT") ? typeof(int)
                    : type.StartsWith("DATE") ? typeof(DateTime)
                    : type.StartsWith("FLOAT") || type.StartsWith("DECIMAL") || type.StartsWith("REAL") ? typeof(double)
                    : typeof(string);
                target.Columns.Add(name, clr).DefaultValue = EntityMeta.DefaultFor(clr);
            }
        }

        /// <summary>
        /// Writes the carrier's changes: a new row updates the stored row with its key or is
        /// inserted; a changed row updates the stored row (inserted when missing); a removed row is
        /// deleted. Tables the database does not hold are left alone.
        /// </summary>
        public static void Save(DataCarrier dc)
        {
            var db = DatabaseContext.Current;
            db.BeginTransaction();
            try
            {
                foreach (DataTable table in dc.Set.Tables)
                {
                    var target = Target(db, table);
                    foreach (DataRow row in table.Rows)
                        Write(db, row, target);
                }
                db.CommitTransaction();
            }
            catch
            {
                db.AbortTransaction();
                throw;
            }
            dc.Set.AcceptChanges();
        }

        /// <summary>Writes one row's change (as Save does for every row) and marks it stored.</summary>
        public static void SaveRow(DataRow row)
        {
            var db = DatabaseContext.Current;
            Write(db, row, Target(db, row.Table));
            row.AcceptChanges();
        }

        /// <summary>The table's columns the database holds (none when it holds no such table) and its keys.</summary>
        private static (List<string> columns, string[] keys) Target(IDatabase db, DataTable table)
        {
            var dbColumns = DbColumns(db, table.TableName);
            var keys = dbColumns.Count == 0 ? new string[0] : EntityMeta.OfTable(table.TableName)?.Keys ?? DbKeys(db, table.TableName);
            return (table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(dbColumns.Contains).ToList(), keys);
        }

        private static void Write(IDatabase db, DataRow row, (List<string> columns, string[] keys) target)
        {
            if (target.columns.Count == 0) return;
            var table = row.Table;
            var (columns, keys) = target;
            switch (row.RowState)
            {
                case DataRowState.Added:
                case DataRowState.Modified:
                    if (keys.Length == 0 || Update(db, table.TableName, columns, keys, row) == 0)
                        Insert(db, table.TableName, columns, row);
                    break;
                case DataRowState.Deleted:
                    if (keys.Length > 0) Delete(db, table.TableName, keys, row);
                    break;
            }
        }

        private static int Update(IDatabase db, string table, List<string> columns, string[] keys, DataRow row)
        {
            var sql = new Sql();
            var version = row.RowState == DataRowState.Modified ? DataRowVersion.Original : DataRowVersion.Current;
            var sets = columns.Select((c, i) => c + " = " + Param(sql, "v" + i, ToDb(row[c]))).ToList();
            var where = keys.Select((k, i) => k + " = " + Param(sql, "k" + i, ToDb(row[k, version]))).ToList();
            sql.Append("UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", where));
            return db.Execute(sql);
        }

        private static void Insert(IDatabase db, string table, List<string> columns, DataRow row)
        {
            var sql = new Sql();
            var values = columns.Select((c, i) => Param(sql, "v" + i, ToDb(row[c]))).ToList();
            sql.Append("INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")");
            db.Execute(sql);
        }

        private static void Delete(IDatabase db, string table, string[] keys, DataRow row)
        {
            var sql = new Sql();
            var where = keys.Select((k, i) => k + " = " + Param(sql, "k" + i, ToDb(row[k, DataRowVersion.Original]))).ToList();
            sql.Append("DELETE FROM " + table + " WHERE " + string.Join(" AND ", where));
            db.Execute(sql);
        }
    }
}
