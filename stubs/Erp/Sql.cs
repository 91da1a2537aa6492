// Stand-in for the ERP SDK (see README): SQL statements with named parameters (@name), built as text or
// through the fluent builder, and the value a single-value read returns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Agresso.Foundation
{
    public enum SqlOperator
    {
        Equal
    }

    public interface ISql
    {
        IDictionary<string, object> Parameters { get; }
        object this[string name] { get; set; }
        ISql Append(string text);
        void SetParameter(string name, object value);
        string GetSqlString();
        ISql Select();
        ISql ColumnName(string name);
        ISql Comma();
        ISql From();
        ISql TableName(string name);
        ISql Where();
        ISql And();
        ISql Operator(SqlOperator op);
        ISql Param(string name, object value);
        ISql InsertInto(string tableName);
        ISql ParentOpen();
        ISql Values();
        ISql ValuesEnd();
        ISql WriteRaw(string text);
    }

    public class Sql : ISql
    {
        private readonly StringBuilder _text = new StringBuilder();

        public Sql() { }

        public Sql(string text) { _text.Append(text); }

        public IDictionary<string, object> Parameters { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get => Parameters.TryGetValue(name, out var value) ? value : null;
            set => Parameters[name] = value;
        }

        public static explicit operator Sql(string text) => new Sql(text);

        public ISql Append(string text)
        {
            _text.Append(text);
            return this;
        }

        public void SetParameter(string name, object value) => Parameters[name] = value;

        public string GetSqlString() => _text.ToString();

        internal void Clear() => _text.Clear();

        public override string ToString() => GetSqlString();

        public ISql Select() => Word("SELECT");

        public ISql ColumnName(string name) => Word(name);

        public ISql Comma()
        {
            _text.Append(',');
            return this;
        }

        public ISql From() => Word("FROM");

        public ISql TableName(string name) => Word(name);

        public ISql Where() => Word("WHERE");

        public ISql And() => Word("AND");

        public ISql Operator(SqlOperator op)
        {
            switch (op)
            {
                case SqlOperator.Equal:
                    return Word("=");
                default:
                    throw new ArgumentOutOfRangeException(nameof(op));
            }
        }

        public ISql Param(string name, object value)
        {
            Parameters[name] = value;
            return Word("@" + name);
        }

        public ISql InsertInto(string tableName) => Word("INSERT INTO " + tableName);

        public ISql ParentOpen() => Word("(");

        /// <summary>Closes the column list and opens the value list.</summary>
        public ISql Values() => Word(") VALUES (");

        public ISql ValuesEnd() => Word(")");

        public ISql WriteRaw(string text) => Append(text);

        private ISql Word(string word)
        {
            if (_text.Length > 0 && !char.IsWhiteSpace(_text[_text.Length - 1]))
                _text.Append(' ');
            _text.Append(word);
            return this;
        }
    }

    /// <summary>The single value a query returned (null when it returned no row or NULL).</summary>
    public class ValueHolder
    {
        private readonly object _value;

        public ValueHolder(object value) { _value = value is DBNull ? null : value; }

        public bool IsNull => _value == null;

        public int GetInt() => _value == null ? 0 : Convert.ToInt32(_value, CultureInfo.InvariantCulture);

        public string GetString() => _value == null ? string.Empty : Convert.ToString(_value, CultureInfo.InvariantCulture);
    }
}
