// Stand-in for the ERP SDK's entity metadata (see README): which table an entity class maps to,
// its key columns and the column behind each property. Entities declare this with attributes; a
// property without [Column] maps to its name in snake_case (DimValue -> dim_value).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Agresso.Meta
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; }
        public string[] Keys { get; }
        public TableAttribute(string name, params string[] keys) { Name = name; Keys = keys; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public string Name { get; }
        public ColumnAttribute(string name) { Name = name; }
    }

    /// <summary>The column must hold a value when the row is saved.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MandatoryAttribute : Attribute { }

    public sealed class EntityMeta
    {
        private static readonly ConcurrentDictionary<Type, EntityMeta> Cache = new ConcurrentDictionary<Type, EntityMeta>();
        private static readonly ConcurrentDictionary<string, EntityMeta> ByTable = new ConcurrentDictionary<string, EntityMeta>(StringComparer.OrdinalIgnoreCase);

        public Type Type { get; }
        public string TableName { get; }
        public string[] Keys { get; }
        /// <summary>Property name to column name.</summary>
        public Dictionary<string, string> Columns { get; } = new Dictionary<string, string>();
        /// <summary>Column name to stored type.</summary>
        public Dictionary<string, Type> ColumnTypes { get; } = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        public HashSet<string> Mandatory { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private EntityMeta(Type type)
        {
            Type = type;
            var table = type.GetCustomAttribute<TableAttribute>(true);
            TableName = table?.Name ?? ToColumn(type.Name.Replace("Entity", ""));
            Keys = table?.Keys ?? new string[0];
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || p.DeclaringType == typeof(RowBase) || p.DeclaringType == typeof(EntityBase))
                    continue;
                var stored = StoredType(p.PropertyType);
                if (stored == null) continue;
                var column = p.GetCustomAttribute<ColumnAttribute>()?.Name ?? ToColumn(p.Name);
                Columns[p.Name] = column;
                if (!ColumnTypes.ContainsKey(column)) ColumnTypes[column] = stored;
                if (p.GetCustomAttribute<MandatoryAttribute>() != null) Mandatory.Add(column);
            }
            foreach (var key in Keys)
                if (!ColumnTypes.ContainsKey(key)) ColumnTypes[key] = typeof(string);
            if (!ColumnTypes.ContainsKey("client")) ColumnTypes["client"] = typeof(string);
        }

        public static EntityMeta Of(Type type)
        {
            var meta = Cache.GetOrAdd(type, t => new EntityMeta(t));
            ByTable.TryAdd(meta.TableName, meta);
            return meta;
        }

        private static readonly Lazy<bool> Registered = new Lazy<bool>(() =>
        {
            foreach (var t in typeof(EntityBase).Assembly.GetTypes())
                if (t.IsClass && !t.IsAbstract && typeof(EntityBase).IsAssignableFrom(t) && t != typeof(EntityBase)) Of(t);
            return true;
        });

        public static EntityMeta OfTable(string table)
        {
            EntityMeta meta;
            var unused = Registered.Value;
            return table != null && ByTable.TryGetValue(table, out meta) ? meta : null;
        }

        public string ColumnOf(string property)
        {
            string column;
            return Columns.TryGetValue(property, out column) ? column : property;
        }

        internal static Type StoredType(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(string) || t == typeof(int) || t == typeof(long) || t == typeof(double) || t == typeof(decimal) ||
                t == typeof(bool) || t == typeof(DateTime) || t == typeof(Guid) || t == typeof(short) || t == typeof(byte[]))
                return t;
            if (t == typeof(Agresso.Types.TCounter)) return typeof(long);
            return null;
        }

        internal static string ToColumn(string name)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (char.IsUpper(c) && i > 0 && (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1]) ||
                                                 (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1]))))
                    sb.Append('_');
                sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString();
        }

        internal static object DefaultFor(Type stored)
        {
            if (stored == typeof(string)) return "";
            // An unset date is the ERP's empty date, as the product stores one (TDate.Min).
            if (stored == typeof(DateTime)) return Agresso.Types.TDate.Min;
            if (stored == typeof(Guid)) return Guid.Empty;
            if (stored == typeof(byte[])) return DBNull.Value;
            return Convert.ChangeType(0, stored);
        }

        internal IEnumerable<string> ColumnNames => ColumnTypes.Keys;
    }
}
