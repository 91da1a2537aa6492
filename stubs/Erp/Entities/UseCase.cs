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

namespace Agresso.Foundation
{
    /// <summary>A client id as the use cases take it.</summary>
    public struct ClientContext
    {
        public string Client { get; }
        public ClientContext(string client) { Client = client; }
        public static implicit operator ClientContext(string client) => new ClientContext(client);
        public static explicit operator string(ClientContext c) => c.Client;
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

        public virtual void SetDefaultValues(IRow row, bool newRow) { }
    }

    /// <summary>Reads and writes data carrier tables in the ERP database.</summary>
    public static class EntityStore
    {
        /// <summary>Opens a connection to the ERP database.</summary>
        public static Func<IDbConnection> Connect;

        public static void Load(DataCarrier dc, EntityQuery query)
        {
            var meta = EntityMeta.Of(query.EntityType);
            var table = dc.EnsureTable(meta.TableName, meta);
            using (var con = Connect())
            using (var cmd = con.CreateCommand())
            {
                var where = new List<string>();
                int n = 0;
                foreach (var f in query.Filters)
                {
                    List<string> items;
                    if ((f.Operator == BinOpType.In || f.Operator == BinOpType.Equal) && EntityQuery.TryParseList(f.Value, out items))
                    {
                        var names = items.Select(v => AddParameter(cmd, "p" + n++, v)).ToList();
                        where.Add(names.Count == 0 ? "1 = 0" : f.Column + " IN (" + string.Join(", ", names) + ")");
                        continue;
                    }
                    var p = AddParameter(cmd, "p" + n++, ToDb(f.Value));
                    switch (f.Operator)
                    {
                        case BinOpType.Like: where.Add(f.Column + " LIKE " + p); break;
                        case BinOpType.NotEqual: where.Add(f.Column + " <> " + p); break;
                        case BinOpType.LessThan: where.Add(f.Column + " < " + p); break;
                        case BinOpType.LessThanOrEqual: where.Add(f.Column + " <= " + p); break;
                        case BinOpType.GreaterThan: where.Add(f.Column + " > " + p); break;
                        case BinOpType.GreaterThanOrEqual: where.Add(f.Column + " >= " + p); break;
                        default: where.Add(f.Column + " = " + p); break;
                    }
                }
                cmd.CommandText = "SELECT * FROM " + meta.TableName + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "");
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = dc.NewRow(query.EntityType, null);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var name = reader.GetName(i);
                            if (!table.Columns.Contains(name)) table.Columns.Add(name, typeof(string));
                            var v = reader.GetValue(i);
                            row[name] = v is DBNull ? EntityMeta.DefaultFor(table.Columns[name].DataType) : FromDb(v, table.Columns[name].DataType);
                        }
                        table.Rows.Add(row);
                        row.AcceptChanges();
                    }
                }
            }
        }

        private static string AddParameter(IDbCommand cmd, string name, object value)
        {
            var p = cmd.CreateParameter();
            p.ParameterName = "@" + name;
            p.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(p);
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

        private static HashSet<string> DbColumns(IDbConnection con, string table)
        {
            var columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_info(" + table + ")";
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) columns.Add(r.GetString(1));
            }
            return columns;
        }

        /// <summary>
        /// Writes the carrier's changes: a new row updates the stored row with its key or is
        /// inserted; a changed row updates the stored row (inserted when missing); a removed row is
        /// deleted. Tables the database does not hold are left alone.
        /// </summary>
        public static void Save(DataCarrier dc)
        {
            using (var con = Connect())
            using (var tx = con.BeginTransaction())
            {
                foreach (DataTable table in dc.Set.Tables)
                {
                    var dbColumns = DbColumns(con, table.TableName);
                    if (dbColumns.Count == 0) continue;
                    var keys = EntityMeta.OfTable(table.TableName)?.Keys ?? new string[0];
                    var columns = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(dbColumns.Contains).ToList();
                    foreach (DataRow row in table.Rows)
                    {
                        switch (row.RowState)
                        {
                            case DataRowState.Added:
                            case DataRowState.Modified:
                                if (keys.Length == 0 || Update(con, tx, table.TableName, columns, keys, row) == 0)
                                    Insert(con, tx, table.TableName, columns, row);
                                break;
                            case DataRowState.Deleted:
                                if (keys.Length > 0) Delete(con, tx, table.TableName, keys, row);
                                break;
                        }
                    }
                }
                tx.Commit();
            }
            dc.Set.AcceptChanges();
        }

        private static int Update(IDbConnection con, IDbTransaction tx, string table, List<string> columns, string[] keys, DataRow row)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.Transaction = tx;
                var version = row.RowState == DataRowState.Modified ? DataRowVersion.Original : DataRowVersion.Current;
                var sets = columns.Select((c, i) => c + " = " + AddParameter(cmd, "v" + i, ToDb(row[c]))).ToList();
                var where = keys.Select((k, i) => k + " = " + AddParameter(cmd, "k" + i, ToDb(row[k, version]))).ToList();
                cmd.CommandText = "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", where);
                return cmd.ExecuteNonQuery();
            }
        }

        private static void Insert(IDbConnection con, IDbTransaction tx, string table, List<string> columns, DataRow row)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.Transaction = tx;
                var values = columns.Select((c, i) => AddParameter(cmd, "v" + i, ToDb(row[c]))).ToList();
                cmd.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
                cmd.ExecuteNonQuery();
            }
        }

        private static void Delete(IDbConnection con, IDbTransaction tx, string table, string[] keys, DataRow row)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.Transaction = tx;
                var where = keys.Select((k, i) => k + " = " + AddParameter(cmd, "k" + i, ToDb(row[k, DataRowVersion.Original]))).ToList();
                cmd.CommandText = "DELETE FROM " + table + " WHERE " + string.Join(" AND ", where);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
