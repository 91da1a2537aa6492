// Stand-in for the ERP SDK's rows and entities (see README). A row is a System.Data.DataRow of a
// data carrier table; an entity is a typed view of such a row, so several entity objects made from
// the same row share its values and state.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Agresso.Types;

namespace Agresso.Meta
{
    public class RowMessage
    {
        public string Message { get; set; }
        public RowMessage(string message) { Message = message; }
    }

    public class RowBase : IRow
    {
        internal const string ParentColumn = "__parent";
        internal const string IdColumn = "__rowid";

        public DataRow Row { get; }

        public RowBase(IRow row) : this(((RowBase)row).Row) { }

        internal RowBase(DataRow row) { Row = row; }

        public object this[string column]
        {
            get => GetValue(column);
            set => SetValue(column, value);
        }

        /// <summary>The value of the column at that position.</summary>
        public object this[int column] => GetValue(Row.Table.Columns[column].ColumnName);

        public IEnumerable<string> Columns =>
            Row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => !c.StartsWith("__")).ToArray();

        public string InternalTableName => Row.Table.TableName;

        public RowStateType RowState
        {
            get
            {
                switch (Row.RowState)
                {
                    case DataRowState.Added: return RowStateType.New;
                    case DataRowState.Modified: return RowStateType.Modified;
                    case DataRowState.Deleted: return RowStateType.Deleted;
                    case DataRowState.Detached: return RowStateType.Detached;
                    default: return RowStateType.Unchanged;
                }
            }
        }

        public bool IsPersisted { get; set; }

        public DataCarrier GetDataCarrier() => DataCarrier.Of(Row.Table);

        public bool Contains(string column) => Row.Table.Columns.Contains(column);

        public bool HasErrors => Row.HasErrors;

        public object GetValue(string column)
        {
            if (!Row.Table.Columns.Contains(column)) return null;
            var v = Row.RowState == DataRowState.Deleted ? Row[column, DataRowVersion.Original] : Row[column];
            return v is DBNull ? null : v;
        }

        public void SetValue(string column, object value)
        {
            if (!Row.Table.Columns.Contains(column))
                Row.Table.Columns.Add(column, value?.GetType() ?? typeof(string));
            var type = Row.Table.Columns[column].DataType;
            Row[column] = ConvertTo(value, type) ?? DBNull.Value;
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type == typeof(string) ? "" : null;
            if (value is TCounter counter) value = counter.Value;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(Guid)) return value is string s ? (s.Length == 0 ? Guid.Empty : Guid.Parse(s)) : value;
            if (type == typeof(DateTime) && value is string d)
                return DateTime.Parse(d, CultureInfo.InvariantCulture);
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public string GetString(string column) => Convert.ToString(GetValue(column), CultureInfo.InvariantCulture) ?? "";
        public void SetString(string column, string value) => SetValue(column, value);
        public int GetInt(string column) => Convert.ToInt32(GetValue(column) ?? 0);
        public void SetInt(string column, int value) => SetValue(column, value);
        public long GetLong(string column) => Convert.ToInt64(GetValue(column) ?? 0L);
        public void SetLong(string column, long value) => SetValue(column, value);
        public double GetDouble(string column) => Convert.ToDouble(GetValue(column) ?? 0d);
        public void SetDouble(string column, double value) => SetValue(column, value);
        public bool GetBool(string column) => Convert.ToBoolean(GetValue(column) ?? false);
        public void SetBool(string column, bool value) => SetValue(column, value);
        public DateTime GetDate(string column) => GetValue(column) is DateTime d ? d : DateTime.MinValue;
        public void SetDate(string column, DateTime value) => SetValue(column, value);
        public Type GetColumnType(string column) => Row.Table.Columns.Contains(column) ? Row.Table.Columns[column].DataType : null;

        /// <summary>Typed property read: the property's column, converted to the property type.</summary>
        protected T Get<T>([CallerMemberName] string property = null)
        {
            var v = GetValue(EntityMeta.Of(GetType()).ColumnOf(property));
            if (typeof(T) == typeof(TCounter)) return (T)(object)new TCounter(v);
            if (v == null) return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
            return (T)ConvertTo(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        protected void Set<T>(T value, [CallerMemberName] string property = null) =>
            SetValue(EntityMeta.Of(GetType()).ColumnOf(property), value);

        public void AcceptChanges()
        {
            if (Row.RowState != DataRowState.Detached) Row.AcceptChanges();
        }

        /// <summary>Puts a detached row into its table.</summary>
        public void Attach()
        {
            if (Row.RowState == DataRowState.Detached) Row.Table.Rows.Add(Row);
        }

        public void SetAdded()
        {
            if (Row.RowState == DataRowState.Detached) Row.Table.Rows.Add(Row);
            else if (Row.RowState == DataRowState.Unchanged) Row.SetAdded();
            else if (Row.RowState == DataRowState.Modified) { Row.AcceptChanges(); Row.SetAdded(); }
        }

        public void SetModified()
        {
            if (Row.RowState == DataRowState.Unchanged) Row.SetModified();
        }

        public void Remove()
        {
            if (Row.RowState == DataRowState.Detached) return;
            if (Row.RowState == DataRowState.Added) Row.Table.Rows.Remove(Row);
            else Row.Delete();
        }

        public void Delete() => Remove();

        public void RemoveRecursive()
        {
            foreach (var child in DataCarrier.Of(Row.Table)?.ChildRows(this) ?? new RowBase[0])
                child.RemoveRecursive();
            Remove();
        }

        public int GetIndex() => Row.Table.Rows.IndexOf(Row);
        public string GetError() => Row.RowError;
        public string GetColumnError(string column) => Row.Table.Columns.Contains(column) ? Row.GetColumnError(column) : "";
        public void SetColumnError(string column, string error)
        {
            if (!Row.Table.Columns.Contains(column)) Row.Table.Columns.Add(column, typeof(string));
            Row.SetColumnError(column, error);
        }
        public void SetError(string error) => Row.RowError = error;

        private readonly Dictionary<string, RowMessage> _columnMessages = new Dictionary<string, RowMessage>();
        public RowMessage GetRowMessage() => null;
        public RowMessage GetColumnMessage(string column)
        {
            RowMessage m;
            return _columnMessages.TryGetValue(column, out m) ? m : null;
        }

        public override bool Equals(object obj) => obj is RowBase r && ReferenceEquals(r.Row, Row);
        public override int GetHashCode() => Row.GetHashCode();
    }

    /// <summary>A typed entity over a data carrier row. Subclasses declare their table and columns.</summary>
    public class EntityBase : RowBase
    {
        public EntityBase(IRow row) : base(row) { }

        /// <summary>Rows of TDetail's table created under this entity.</summary>
        public List<T> Details<T>() where T : EntityBase
        {
            var dc = GetDataCarrier();
            if (dc == null) return new List<T>();
            return dc.ChildRows(this).Where(r => r.Row.Table.TableName == EntityMeta.Of(typeof(T)).TableName)
                .Select(r => (T)Activator.CreateInstance(typeof(T), (IRow)r)).ToList();
        }

        /// <summary>Creates a detached row of the given entity type, linked to this entity as its parent.</summary>
        public EntityBase Create(Type entityType)
        {
            var dc = GetDataCarrier();
            var row = dc.NewRow(entityType, this);
            return (EntityBase)Activator.CreateInstance(entityType, (IRow)new RowBase(row));
        }

        /// <summary>The row this entity was created under, as T.</summary>
        public T Parent<T>() where T : EntityBase
        {
            var parent = GetDataCarrier()?.ParentRow(this);
            return parent == null ? null : (T)Activator.CreateInstance(typeof(T), (IRow)parent);
        }
    }
}
