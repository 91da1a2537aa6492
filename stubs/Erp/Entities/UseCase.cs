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
            NumberNewKeys(dataCarrier);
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

        /// <summary>
        /// The number series the carrier names (its aagidheader row, set up by the autonumber
        /// service) numbers the new main rows whose key still holds the new-row title: each takes the
        /// series' next number not yet used in its table, every row holding the title takes that
        /// number, and the counter moves on. The series row itself is not saved.
        /// </summary>
        private void NumberNewKeys(DataCarrier dataCarrier)
        {
            if (!dataCarrier.Contains("aagidheader")) return;
            var header = dataCarrier.Set.Tables["aagidheader"];
            var series = header.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted)
                .Select(r => Convert.ToString(r["no_series_id"])).FirstOrDefault();
            header.AcceptChanges();
            var meta = EntityMeta.Of(MainEntity);
            if (string.IsNullOrEmpty(series) || !dataCarrier.Contains(meta.TableName)) return;
            var placeholder = AppContext.Titles.GetTitle(44922, "[NEW]");
            var rows = dataCarrier.Set.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>())
                .Where(r => r.RowState == DataRowState.Added || r.RowState == DataRowState.Modified).Select(r => new RowBase(r)).ToList();
            foreach (var row in rows.Where(r => r.InternalTableName == meta.TableName))
                foreach (var key in meta.Keys.Where(k => row.Contains(k) && row.GetString(k) == placeholder))
                {
                    var number = NextNumber(row.GetString("client"), series, meta.TableName, key);
                    foreach (var r in rows)
                        foreach (var column in r.Columns.Where(c => r.GetString(c) == placeholder).ToList())
                            r.SetValue(column, number);
                }
        }

        private static string NextNumber(string client, string series, string table, string column)
        {
            var db = DatabaseContext.Current;
            var counter = new Sql("SELECT line_no, next_no FROM aagiddetail WHERE client = @client AND no_series_id = @series ORDER BY line_no");
            counter["client"] = client;
            counter["series"] = series;
            var lines = new DataTable();
            db.Read(counter, lines);
            if (lines.Rows.Count == 0) throw new AgressoException("Number series " + series + " has no counter");
            var next = Convert.ToInt64(lines.Rows[0]["next_no"]);
            while (true)
            {
                var used = new Sql("SELECT COUNT(*) FROM " + table + " WHERE client = @client AND " + column + " = @value");
                used["client"] = client;
                used["value"] = next.ToString(CultureInfo.InvariantCulture);
                var count = new DataTable();
                db.Read(used, count);
                if (Convert.ToInt64(count.Rows[0][0]) == 0) break;
                next++;
            }
            var move = new Sql("UPDATE aagiddetail SET next_no = @next WHERE client = @client AND no_series_id = @series AND line_no = @line_no");
            move["next"] = next + 1;
            move["client"] = client;
            move["series"] = series;
            move["line_no"] = lines.Rows[0]["line_no"];
            db.Execute(move);
            return next.ToString(CultureInfo.InvariantCulture);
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
            EntityStore.SetDbDefaults((RowBase)row);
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

        /// <summary>
        /// Gives each new row of the table the client's next number in the column (the ERP numbers
        /// new orders, employments and articles on save), and the rows created under it the same
        /// number. With storedBy, a new row whose key is already stored keeps the stored number.
        /// </summary>
        protected static void NumberNewRows(DataCarrier dataCarrier, string table, string column, params string[] storedBy)
        {
            if (!dataCarrier.Contains(table)) return;
            var rows = dataCarrier.Set.Tables[table].Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Added).Select(r => new RowBase(r)).ToList();
            if (rows.Count == 0) return;
            var sql = new Sql("SELECT COALESCE(MAX(CAST(" + column + " AS INTEGER)), 0) FROM " + table + " WHERE client = @client");
            sql["client"] = rows[0].GetString("client");
            var max = new DataTable();
            DatabaseContext.Current.Read(sql, max);
            var next = Convert.ToInt64(max.Rows[0][0]);
            foreach (var row in rows)
            {
                long number;
                var stored = new DataTable();
                if (storedBy.Length > 0)
                {
                    var find = new Sql("SELECT " + column + " FROM " + table + " WHERE client = @client" + string.Concat(storedBy.Select(k => " AND " + k + " = @" + k)));
                    find["client"] = row.GetString("client");
                    foreach (var k in storedBy) find[k] = row.GetValue(k);
                    DatabaseContext.Current.Read(find, stored);
                }
                number = stored.Rows.Count > 0 ? Convert.ToInt64(stored.Rows[0][0]) : ++next;
                row.SetValue(column, number);
                foreach (var child in dataCarrier.ChildRows(row).Where(c => c.Contains(column)))
                    child.SetValue(column, number);
            }
        }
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
            // The carrier table gets the result's columns even when no row is read.
            foreach (DataColumn c in read.Columns)
                if (!table.Columns.Contains(c.ColumnName))
                {
                    var added = table.Columns.Add(c.ColumnName, c.DataType == typeof(DBNull) ? typeof(string) : c.DataType);
                    added.DefaultValue = EntityMeta.DefaultFor(added.DataType);
                }
            foreach (DataRow source in read.Rows)
            {
                var row = dc.NewRow(tableName, null);
                foreach (DataColumn c in read.Columns)
                {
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

        /// <summary>A new row takes the database's column defaults (such as status 'N') for the columns it holds.</summary>
        internal static void SetDbDefaults(RowBase row)
        {
            foreach (DataRow column in TableInfo(DatabaseContext.Current, row.InternalTableName).Rows)
            {
                var name = Convert.ToString(column["name"]);
                var value = column["dflt_value"] as string;
                if (value == null || !row.Contains(name)) continue;
                double number;
                object stored;
                if (value.Length > 1 && value[0] == '\'' && value[value.Length - 1] == '\'')
                    stored = value.Substring(1, value.Length - 2).Replace("''", "'");
                else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    stored = number;
                else continue;
                var type = row.GetColumnType(name);
                if (type == typeof(DateTime) && stored is string date && DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                    stored = day;
                else if (type != typeof(string) && stored is string text && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    continue;
                row.SetValue(name, stored);
            }
        }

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
                    {
                        if (row.RowState == DataRowState.Added) AddAttributeValue(db, table.TableName, row);
                        Write(db, row, target);
                    }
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

        /// <summary>
        /// The ERP keeps each row of these master-file tables as a value of its attribute in
        /// agldimvalue: table, attribute, key column and description column.
        /// </summary>
        private static readonly Dictionary<string, (string attribute, string key, string description)> AttributeValueTables =
            new Dictionary<string, (string, string, string)>(StringComparer.OrdinalIgnoreCase)
            {
                ["aglaccounts"] = ("A0", "account", "description"),
                ["acuheader"] = ("A4", "apar_id", "apar_name"),
                ["asuheader"] = ("A5", "apar_id", "apar_name"),
                ["acugrparid"] = ("AJ", "apar_gr_id", "description"),
                ["asugrparid"] = ("GA", "apar_gr_id", "description"),
                ["acufactor"] = ("A18", "factor_short", "description"),
                ["asufactor"] = ("GJ", "factor_short", "description"),
                ["aprpdregister"] = ("AV", "pd", "description"),
                ["atsproject"] = ("B0", "project", "description"),
                ["atsworkorder"] = ("BF", "work_order", "description"),
                ["ahsresources"] = ("C0", "resource_id", "name"),
                ["ahsworkschedule"] = ("C5", "work_schedule", "description"),
                ["apsapplicant"] = ("C7", "applicant", "name"),
                ["aprposcode"] = ("C14", "post_code", "description"),
                ["aprpost"] = ("CG", "post_id", "description"),
                ["algarticle"] = ("D0", "article", "art_descr"),
                ["atacourse"] = ("IA", "course", "description"),
                ["atacalendar"] = ("IG", "course_id", "description"),
            };

        /// <summary>Adds the attribute value of a new master-file row when the attribute has none of that value.</summary>
        private static void AddAttributeValue(IDatabase db, string table, DataRow row)
        {
            if (!AttributeValueTables.TryGetValue(table, out var value) || !row.Table.Columns.Contains("client") || !row.Table.Columns.Contains(value.key))
                return;
            var sql = new Sql("INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) SELECT @client, @attribute_id, @dim_value, @description, 'N' " +
                              "WHERE NOT EXISTS (SELECT 1 FROM agldimvalue WHERE client = @client AND attribute_id = @attribute_id AND dim_value = @dim_value)");
            sql["client"] = Convert.ToString(row["client"]);
            sql["attribute_id"] = value.attribute;
            sql["dim_value"] = Convert.ToString(row[value.key]);
            sql["description"] = row.Table.Columns.Contains(value.description) ? Convert.ToString(row[value.description]) : "";
            db.Execute(sql);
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
