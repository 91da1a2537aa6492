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

        public static implicit operator Sql(string text) => new Sql(text);

        public ISql Append(string text)
        {
            _text.Append(text);
            return this;
        }

        public void SetParameter(string name, object value) => Parameters[name] = value;

        /// <summary>The statement as text, its parameters written in as literals (as the ERP renders it).</summary>
        public string GetSqlString()
        {
            var text = _text.ToString();
            var rendered = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'')
                    quoted = !quoted;
                if (c == '@' && !quoted)
                {
                    var end = i + 1;
                    while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
                        end++;
                    var name = text.Substring(i + 1, end - i - 1);
                    if (name.Length > 0 && Parameters.TryGetValue(name, out var value))
                    {
                        rendered.Append(Literal(value));
                        i = end - 1;
                        continue;
                    }
                }
                rendered.Append(c);
            }
            return rendered.ToString();
        }

        /// <summary>The statement's text with its @name parameters, as the driver runs it.</summary>
        internal string Text => _text.ToString();

        private static string Literal(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case string s:
                    return "'" + s.Replace("'", "''") + "'";
                case bool b:
                    return b ? "1" : "0";
                case DateTime d:
                    return "'" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case IFormattable f when !(value is Enum):
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }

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
