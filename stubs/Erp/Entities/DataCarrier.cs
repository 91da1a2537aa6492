// Stand-in for the ERP SDK's data carrier (see README): a set of in-memory tables (a DataSet)
// that a use case fills from the database, the caller edits, and the use case saves back.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Types;

namespace Agresso.Meta
{
    public class TempTable
    {
        internal DataTable Table { get; }
        internal TempTable(DataTable table) { Table = table; }

        public string TableName => Table.TableName;
        public bool ContainsColumn(string column) => Table.Columns.Contains(column);
        public void AddColumn(string column, Type type)
        {
            if (!ContainsColumn(column)) Table.Columns.Add(column, type);
        }
        public IEnumerable<IRow> GetRows() => Table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => (IRow)new RowBase(r)).ToArray();
        public bool HasErrors() => Table.HasErrors;
        public IEnumerable<RowBase> GetRowsInError() => Table.GetErrors().Select(r => new RowBase(r)).ToArray();
        public bool HasMessages() => false;
        public IEnumerable<RowBase> GetRowsWithMessages() => new RowBase[0];
        public int Count => GetRows().Count();
        public TempColumn GetColumn(string column) => Table.Columns.Contains(column) ? new TempColumn(Table.Columns[column]) : null;

        /// <summary>A new detached row of the table as T.</summary>
        public T CreateEntity<T>(bool withDefaults) where T : EntityBase
        {
            var row = DataCarrier.Of(Table).NewRow(Table.TableName, null);
            return (T)Activator.CreateInstance(typeof(T), (IRow)new RowBase(row));
        }
    }

    public class TempColumn
    {
        private readonly DataColumn _column;
        internal TempColumn(DataColumn column) { _column = column; }
        public void Delete() => _column.Table.Columns.Remove(_column);
    }

    public interface IEntityCollection<T> : IList<T> { }

    public interface IRowCollection : IList<IRow> { }

    public class RowCollection : List<IRow>, IRowCollection { }

    public class EntityCollection<T> : List<T>, IEntityCollection<T> { }

    /// <summary>A data carrier as the callers pass it around.</summary>
    public interface IDataCarrier
    {
        bool Contains(string table);
    }

    public class DataCarrier : IDataCarrier, IDisposable
    {
        private const string CarrierKey = "carrier";
        private static int _nextRowId;
        internal DataSet Set { get; } = new DataSet();
        private readonly HashSet<string> _keysOff = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public DataCarrier()
        {
            Set.ExtendedProperties[CarrierKey] = this;
            Set.CaseSensitive = true;
        }

        internal static DataCarrier Of(DataTable table) => table?.DataSet?.ExtendedProperties[CarrierKey] as DataCarrier;

        public bool Contains(string table) => Set.Tables.Contains(table);

        public TempTable CreateTable<T>(bool withDefaults = true) => new TempTable(EnsureTable(typeof(T)));
        public TempTable CreateTable(Type entityType) => new TempTable(EnsureTable(entityType));
        public TempTable GetTable<T>() => new TempTable(EnsureTable(typeof(T)));
        public TempTable GetTable(string table) => Contains(table) ? new TempTable(Set.Tables[table]) : null;
        public IEnumerable<TempTable> GetTables() => Set.Tables.Cast<DataTable>().Select(t => new TempTable(t)).ToArray();

        internal DataTable EnsureTable(Type entityType)
        {
            var meta = EntityMeta.Of(entityType);
            return EnsureTable(meta.TableName, meta);
        }

        internal DataTable EnsureTable(string name, EntityMeta meta)
        {
            if (Set.Tables.Contains(name))
            {
                var existing = Set.Tables[name];
                if (meta != null)
                    foreach (var c in meta.ColumnTypes)
                        if (!existing.Columns.Contains(c.Key)) existing.Columns.Add(c.Key, c.Value).DefaultValue = EntityMeta.DefaultFor(c.Value);
                return existing;
            }
            var table = new DataTable(name) { CaseSensitive = true };
            if (meta != null)
                foreach (var c in meta.ColumnTypes)
                    table.Columns.Add(c.Key, c.Value).DefaultValue = EntityMeta.DefaultFor(c.Value);
            table.Columns.Add(IdColumn, typeof(int));
            table.Columns.Add(RowBase.ParentColumn, typeof(int)).DefaultValue = 0;
            Set.Tables.Add(table);
            return table;
        }

        private const string IdColumn = RowBase.IdColumn;

        internal DataRow NewRow(Type entityType, RowBase parent)
        {
            var row = NewIdentifiedRow(EnsureTable(entityType));
            row[IdColumn] = System.Threading.Interlocked.Increment(ref _nextRowId);
            if (parent != null) row[RowBase.ParentColumn] = parent.Row[IdColumn];
            return row;
        }

        internal DataRow NewRow(string table, RowBase parent)
        {
            var meta = EntityMeta.OfTable(table);
            var row = NewIdentifiedRow(EnsureTable(table, meta));
            row[IdColumn] = System.Threading.Interlocked.Increment(ref _nextRowId);
            if (parent != null && parent.Row.Table.Columns.Contains(IdColumn)) row[RowBase.ParentColumn] = parent.Row[IdColumn];
            return row;
        }

        /// <summary>A new row; a Guid column (a row id such as rel_id) gets a new value.</summary>
        private static DataRow NewIdentifiedRow(DataTable table)
        {
            var row = table.NewRow();
            foreach (DataColumn c in table.Columns)
                if (c.DataType == typeof(Guid)) row[c] = Guid.NewGuid();
            return row;
        }

        internal IEnumerable<RowBase> ChildRows(RowBase parent)
        {
            if (!parent.Row.Table.Columns.Contains(IdColumn)) return new RowBase[0];
            var id = parent.Row[IdColumn];
            return Set.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>())
                .Where(r => r.RowState != DataRowState.Deleted && Equals(r[RowBase.ParentColumn], id) && !ReferenceEquals(r, parent.Row))
                .Select(r => new RowBase(r)).ToArray();
        }

        internal RowBase ParentRow(RowBase child)
        {
            var id = child.Row[RowBase.ParentColumn];
            return Set.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>())
                .Where(r => r.RowState != DataRowState.Deleted && Equals(r[IdColumn], id)).Select(r => new RowBase(r)).FirstOrDefault();
        }

        /// <summary>A new detached row of T with the column defaults.</summary>
        public T CreateDefault<T>() where T : EntityBase => (T)Activator.CreateInstance(typeof(T), (IRow)new RowBase(NewRow(typeof(T), null)));

        public object CreateDefault(Type entityType) => Activator.CreateInstance(entityType, (IRow)new RowBase(NewRow(entityType, null)));

        /// <summary>A new row of the entity type added to its table.</summary>
        public EntityBase Create(Type entityType)
        {
            var row = NewRow(entityType, null);
            row.Table.Rows.Add(row);
            return (EntityBase)Activator.CreateInstance(entityType, (IRow)new RowBase(row));
        }

        /// <summary>A new row of T added to its table.</summary>
        public T Create<T>() where T : EntityBase
        {
            var row = NewRow(typeof(T), null);
            row.Table.Rows.Add(row);
            return (T)Activator.CreateInstance(typeof(T), (IRow)new RowBase(row));
        }

        public IRow AddRow(string table, IRow parent = null)
        {
            var row = NewRow(table, (RowBase)parent);
            row.Table.Rows.Add(row);
            return new RowBase(row);
        }

        private static IEnumerable<DataRow> Live(DataTable t) => t.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);

        private T Wrap<T>(DataRow r) => (T)Activator.CreateInstance(typeof(T), (IRow)new RowBase(r));

        public EntityCollection<T> GetEntities<T>() where T : EntityBase => GetEntities<T>(false);

        public EntityCollection<T> GetEntities<T>(bool includeDeleted) where T : EntityBase
        {
            var name = EntityMeta.Of(typeof(T)).TableName;
            var result = new EntityCollection<T>();
            if (Contains(name)) result.AddRange((includeDeleted ? Set.Tables[name].Rows.Cast<DataRow>() : Live(Set.Tables[name])).Select(Wrap<T>));
            return result;
        }

        public IRow[] GetEntities(Type entityType, bool includeDeleted = false)
        {
            var name = EntityMeta.Of(entityType).TableName;
            if (!Contains(name)) return new IRow[0];
            return Set.Tables[name].Rows.Cast<DataRow>().Where(r => includeDeleted || r.RowState != DataRowState.Deleted)
                .Select(r => (IRow)Activator.CreateInstance(entityType, (IRow)new RowBase(r))).ToArray();
        }

        public T Get<T>() where T : EntityBase => GetEntities<T>().FirstOrDefault();

        public RowCollection GetRows(string table)
        {
            var rows = new RowCollection();
            if (Contains(table)) rows.AddRange(Live(Set.Tables[table]).Select(r => (IRow)new RowBase(r)));
            return rows;
        }

        public int Count(string table) => Contains(table) ? Live(Set.Tables[table]).Count() : 0;

        public bool ContainsColumn(string table, string column) => Contains(table) && Set.Tables[table].Columns.Contains(column);

        public void AcceptChanges() => Set.AcceptChanges();

        public void Clear()
        {
            foreach (DataTable t in Set.Tables) t.Rows.Clear();
        }

        /// <summary>Links the rows of a child table to the rows of a parent table with the same column value.</summary>
        public void AddRelation(string parentTable, string parentColumn, string childTable, string childColumn)
        {
            if (!Contains(parentTable) || !Contains(childTable)) return;
            foreach (var child in Live(Set.Tables[childTable]))
            {
                var parent = Live(Set.Tables[parentTable]).FirstOrDefault(r => Equals(r[parentColumn], child[childColumn]));
                if (parent != null) child[RowBase.ParentColumn] = parent[IdColumn];
            }
        }

        public IRow SelectOne(string table, string filter) => Select(table, filter).FirstOrDefault();

        public IRow[] Select(string table, string filter) => Matching(table, filter).Select(r => (IRow)new RowBase(r)).ToArray();

        /// <summary>The table's rows the filter matches; as in the database, a value that is no number matches no row of a number column.</summary>
        private DataRow[] Matching(string table, string filter)
        {
            if (!Contains(table)) return new DataRow[0];
            try { return Set.Tables[table].Select(string.IsNullOrEmpty(filter) ? null : filter); }
            catch (EvaluateException) { return new DataRow[0]; }
        }

        public IEntityCollection<T> SelectEntities<T>(ITempTableQuery query, bool throwOnEmptySet = false) where T : EntityBase => SelectEntities<T>(query?.FilterExpression, throwOnEmptySet);

        public IEntityCollection<T> SelectEntities<T>(string filter, bool throwOnEmptySet = false) where T : EntityBase
        {
            var result = new EntityCollection<T>();
            result.AddRange(Matching(EntityMeta.Of(typeof(T)).TableName, filter).Select(Wrap<T>));
            return result;
        }

        public T SelectOne<T>(ITempTableQuery query, bool throwOnEmptySet = false) where T : EntityBase => SelectOne<T>(query?.FilterExpression, throwOnEmptySet);

        /// <summary>The first row matching the filter; none gives null, or an exception when asked for.</summary>
        public T SelectOne<T>(string filter, bool throwOnEmptySet = false) where T : EntityBase
        {
            var found = SelectEntities<T>(filter).FirstOrDefault();
            if (found == null && throwOnEmptySet) throw new InvalidOperationException("No row matches " + filter);
            return found;
        }

        public void PrimaryKeyOff() { foreach (DataTable t in Set.Tables) _keysOff.Add(t.TableName); }
        public void PrimaryKeyOff(string table) => _keysOff.Add(table);
        public void PrimaryKeyOn() => _keysOff.Clear();
        public void PrimaryKeyOn(string table) => _keysOff.Remove(table);
        internal bool KeyOn(string table) => !_keysOff.Contains(table);

        public bool HasErrors => Set.Tables.Cast<DataTable>().Any(t => t.HasErrors);
        public bool HasMessages => false;

        public void Clear(string table)
        {
            if (Contains(table)) Set.Tables[table].Rows.Clear();
        }

        /// <summary>
        /// Copies the other carrier's tables in. With the key on, a row whose key matches a row here
        /// replaces its values; other rows are added with their state.
        /// </summary>
        public void Merge(DataCarrier other)
        {
            if (other == null || ReferenceEquals(other, this)) return;
            foreach (DataTable t in other.Set.Tables) MergeTable(t, t.Rows.Cast<DataRow>());
        }

        public void Merge(IDataCarrier other, string table) => Merge((DataCarrier)other, table);

        public void Merge(IDataCarrier other) => Merge((DataCarrier)other);

        /// <summary>Takes the table out of the carrier.</summary>
        public void Delete(string table)
        {
            if (Contains(table)) Set.Tables.Remove(table);
        }

        /// <summary>The first row of the table, or null.</summary>
        public IRow Get(string table) => GetRows(table).FirstOrDefault();

        public void Merge(DataCarrier other, string table)
        {
            if (other == null || ReferenceEquals(other, this) || !other.Contains(table)) return;
            MergeTable(other.Set.Tables[table], other.Set.Tables[table].Rows.Cast<DataRow>());
        }

        public void Merge(IEnumerable<IRow> rows)
        {
            foreach (var g in rows.Cast<RowBase>().GroupBy(r => r.Row.Table))
                MergeTable(g.Key, g.Select(r => r.Row));
        }

        private void MergeTable(DataTable source, IEnumerable<DataRow> rows)
        {
            var meta = EntityMeta.OfTable(source.TableName);
            DataTable target;
            if (Set.Tables.Contains(source.TableName)) target = Set.Tables[source.TableName];
            else
            {
                target = source.Clone();
                target.CaseSensitive = true;
                Set.Tables.Add(target);
            }
            foreach (DataColumn c in source.Columns)
                if (!target.Columns.Contains(c.ColumnName)) target.Columns.Add(c.ColumnName, c.DataType).DefaultValue = c.DefaultValue;
            var keys = meta?.Keys ?? new string[0];
            foreach (var row in rows.ToList())
            {
                DataRow existing = null;
                if (keys.Length > 0 && KeyOn(target.TableName) && row.RowState != DataRowState.Deleted)
                    existing = Live(target).FirstOrDefault(r => keys.All(k => Equals(r[k], row[k])));
                if (existing != null)
                {
                    foreach (DataColumn c in source.Columns)
                        if (c.ColumnName != IdColumn && c.ColumnName != RowBase.ParentColumn) existing[c.ColumnName] = row[c.ColumnName];
                    if (row.RowState == DataRowState.Unchanged) existing.AcceptChanges();
                }
                else target.ImportRow(row);
            }
        }

        public void Attach(IRow row)
        {
            var r = ((RowBase)row).Row;
            if (r.RowState == DataRowState.Detached)
            {
                if (DataCarrier.Of(r.Table) == this) r.Table.Rows.Add(r);
                else EnsureTableLike(r.Table).ImportRow(r);
            }
        }

        public void AttachCopy(IRow row)
        {
            var r = ((RowBase)row).Row;
            var target = EnsureTableLike(r.Table);
            var copy = target.NewRow();
            foreach (DataColumn c in r.Table.Columns)
                if (target.Columns.Contains(c.ColumnName)) copy[c.ColumnName] = r[c.ColumnName];
            target.Rows.Add(copy);
        }

        private DataTable EnsureTableLike(DataTable source)
        {
            if (Set.Tables.Contains(source.TableName)) return Set.Tables[source.TableName];
            var t = source.Clone();
            t.CaseSensitive = true;
            Set.Tables.Add(t);
            return t;
        }

        public void Dispose() => Set.Dispose();
    }
}

namespace Agresso.Meta
{
    /// <summary>The error texts a data carrier's rows hold, one line per row or column error.</summary>
    public class DataCarrierErrorHelper
    {
        private readonly DataCarrier _dataCarrier;
        public DataCarrierErrorHelper(DataCarrier dataCarrier) { _dataCarrier = dataCarrier; }

        public string ErrorText
        {
            get
            {
                var lines = new List<string>();
                foreach (DataTable table in _dataCarrier.Set.Tables)
                foreach (var row in table.GetErrors())
                {
                    if (!string.IsNullOrEmpty(row.RowError)) lines.Add(row.RowError);
                    lines.AddRange(row.GetColumnsInError().Select(c => row.GetColumnError(c)));
                }
                return string.Join(Environment.NewLine, lines);
            }
        }
    }
}
