// Stand-in for the ERP SDK's value types used by the entity layer (see README): dates, counters,
// attribute ids and row states, as the plug-in calls them.
using System;
using System.Collections.Generic;

namespace Agresso.Types
{
    /// <summary>The ERP's open date bounds and today.</summary>
    public static class TDate
    {
        public static readonly DateTime Min = new DateTime(1900, 1, 1);
        public static readonly DateTime Max = new DateTime(2099, 12, 31);
        public static DateTime Now => DateTime.Now;
        public static DateTime Today => DateTime.Today;
    }

    /// <summary>A counter value (sequence numbers); stored as a long.</summary>
    public class TCounter
    {
        public static TCounter ZeroCounter() => new TCounter(0L);
        public long Value { get; }

        public TCounter(object value) => Value = value == null || value is DBNull ? 0L : Convert.ToInt64(value);

        public static implicit operator long(TCounter c) => c?.Value ?? 0L;
        public static implicit operator TCounter(long v) => new TCounter(v);
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is TCounter c && c.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    /// <summary>Client plus attribute id.</summary>
    public class TAttId
    {
        public string Client { get; }
        public string AttributeId { get; }
        public TAttId(string client, string attributeId) { Client = client; AttributeId = attributeId; }
        public override string ToString() => AttributeId;
    }

    /// <summary>
    /// Row states. The names the callers use for the same state are kept side by side: new rows
    /// (not yet in the database), changed rows, unchanged stored rows, deleted and detached rows.
    /// </summary>
    public enum RowStateType
    {
        New = 1, NewRow = New, Added = New, Insert = New, Inserted = New, Created = New, InsertedIntoDB = New,
        CreatedInDb = New, Temporary = New,
        Modified = 2, Updated = Modified, UpdatedRow = Modified, Update = Modified,
        Unchanged = 3, UnchangedRow = Unchanged, Saved = Unchanged, Storage = Unchanged, Clean = Unchanged,
        InDatabase = Unchanged,
        Deleted = 4, Delete = Deleted,
        Detached = 5
    }

    public static partial class ValueUtil
    {
        public static bool IsNull(object value) => value == null || value is DBNull;
        public static bool IsObjectEmpty(object value) => IsNull(value) || (value is string text && text.Trim().Length == 0);
    }

    public interface IReadOnlyRow
    {
        string GetString(string column);
    }

    /// <summary>A row of a data carrier table.</summary>
    public interface IRow : IReadOnlyRow
    {
        object this[string column] { get; set; }
        object this[int column] { get; }
        IEnumerable<string> Columns { get; }
        RowStateType RowState { get; }
        object GetValue(string column);
        void SetValue(string column, object value);
        void SetString(string column, string value);
        int GetInt(string column);
        void SetInt(string column, int value);
        long GetLong(string column);
        void SetLong(string column, long value);
        double GetDouble(string column);
        void SetDouble(string column, double value);
        bool GetBool(string column);
        void SetBool(string column, bool value);
        DateTime GetDate(string column);
        void SetDate(string column, DateTime value);
        Type GetColumnType(string column);
        void AcceptChanges();
        void Attach();
        void SetAdded();
        void SetModified();
        bool IsPersisted { get; set; }
        void Remove();
        void RemoveRecursive();
        int GetIndex();
        string GetError();
        string GetColumnError(string column);
        void SetColumnError(string column, string error);
    }
}
