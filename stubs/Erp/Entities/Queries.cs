// Stand-in for the ERP SDK's two query builders (see README): TempTableQuery filters the rows of a
// data carrier table in memory; EntityQuery selects rows of an entity's table from the database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Agresso.Meta
{
    /// <summary>Comparison operators; callers use several names for equality.</summary>
    public enum TempTableOperator
    {
        Equal = 0, Equals = Equal, EQ = Equal, EQUAL = Equal, EQUALS = Equal, Eq = Equal, Eql = Equal, EqualTo = Equal,
        EqualsTo = Equal, EqualsString = Equal,
        NotEqual = 1,
        LessThan = 2, LessThanOrEqual = 3, GreaterThan = 4, GreaterThanOrEquals = 5, GreaterThanOrEqual = GreaterThanOrEquals,
        Like = 6
    }

    /// <summary>Builds a filter expression over data carrier columns (DataTable.Select syntax).</summary>
    public interface ITempTableQuery
    {
        string FilterExpression { get; }
    }

    public class TempTableQuery : ITempTableQuery
    {
        private readonly StringBuilder _expression = new StringBuilder();

        public string FilterExpression => _expression.ToString();

        public TempTableQuery AppendExpression(string column, TempTableOperator op, object value)
        {
            _expression.Append('[').Append(column).Append("] ").Append(OperatorText(op)).Append(' ').Append(Literal(value));
            return this;
        }

        public TempTableQuery AppendExpression(string column, object value) => AppendExpression(column, TempTableOperator.Equal, value);

        public TempTableQuery And()
        {
            _expression.Append(" AND ");
            return this;
        }

        public TempTableQuery Or()
        {
            _expression.Append(" OR ");
            return this;
        }

        public override string ToString() => FilterExpression;

        private static string OperatorText(TempTableOperator op)
        {
            switch (op)
            {
                case TempTableOperator.NotEqual: return "<>";
                case TempTableOperator.LessThan: return "<";
                case TempTableOperator.LessThanOrEqual: return "<=";
                case TempTableOperator.GreaterThan: return ">";
                case TempTableOperator.GreaterThanOrEquals: return ">=";
                case TempTableOperator.Like: return "LIKE";
                default: return "=";
            }
        }

        internal static string Literal(object value)
        {
            switch (value)
            {
                case null: return "''";
                case DateTime d: return "#" + d.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case bool b: return b ? "true" : "false";
                case Guid g: return "'" + g + "'";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case Agresso.Types.TCounter c: return c.Value.ToString(CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }
}

namespace Agresso.Foundation
{
    /// <summary>Filter operators of a database query; callers use several names for equality and lists.</summary>
    public enum BinOpType
    {
        Equal = 0, EQ = Equal, EQUAL = Equal, Eq = Equal, eq = Equal, Eql = Equal, EqualTo = Equal, Equals = Equal,
        IsEqualTo = Equal, EqSft = Equal, eqFilterText = Equal,
        In = 1, IN = In, InList = In, IsIn = In, in_ = In,
        Like = 2, LIKE = Like,
        NotEqual = 3, LessThan = 4, LessThanOrEqual = 5, GreaterThan = 6, GreaterThanOrEqual = 7
    }

    public class EntityFilter
    {
        public string Column { get; }
        public BinOpType Operator { get; }
        public object Value { get; }
        public EntityFilter(string column, BinOpType op, object value) { Column = column; Operator = op; Value = value; }
    }

    /// <summary>A select of one entity's table with column filters (all joined with AND).</summary>
    public class EntityQuery
    {
        public Type EntityType { get; }
        public List<EntityFilter> Filters { get; } = new List<EntityFilter>();

        public EntityQuery(Type entityType) { EntityType = entityType; }

        public EntityQuery AddFilter(string column, object value) => AddFilter(column, BinOpType.Equal, value);

        public EntityQuery AddFilter(string column, BinOpType op, object value)
        {
            Filters.Add(new EntityFilter(column, op, value));
            return this;
        }

        /// <summary>
        /// A value written as a quoted list, e.g. ('a','b''c'), stands for several values; as the
        /// callers pass it with either the equality or the list operator, both accept it.
        /// </summary>
        internal static bool TryParseList(object value, out List<string> items)
        {
            items = null;
            var s = value as string;
            if (s == null) return false;
            s = s.Trim();
            if (s.Length < 2 || s[0] != '(' || s[s.Length - 1] != ')') return false;
            items = new List<string>();
            var body = s.Substring(1, s.Length - 2);
            int i = 0;
            while (i < body.Length)
            {
                while (i < body.Length && (body[i] == ' ' || body[i] == ',')) i++;
                if (i >= body.Length) break;
                var sb = new StringBuilder();
                if (body[i] == '\'')
                {
                    i++;
                    while (i < body.Length)
                    {
                        if (body[i] == '\'' && i + 1 < body.Length && body[i + 1] == '\'') { sb.Append('\''); i += 2; }
                        else if (body[i] == '\'') { i++; break; }
                        else sb.Append(body[i++]);
                    }
                }
                else
                {
                    while (i < body.Length && body[i] != ',') sb.Append(body[i++]);
                }
                items.Add(sb.ToString().Trim());
            }
            return true;
        }
    }
}
