using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>Reads dates in the format the user chose (US with a non-zero setting).</summary>
internal sealed class DateFormatProvider : IFormatProvider
{
    public object GetFormat(Type formatType)
    {
        if (formatType == typeof(DateTimeFormatInfo))
        {
            return AppSettings.GetInstance().DateFormat != 0 ? new CultureInfo("en-US").DateTimeFormat : new CultureInfo("es-ES").DateTimeFormat;
        }

        return null;
    }
}

internal static class TextLengthExtensions
{
    /// <summary>The length of a text as the ERP stores it (its UTF-8 bytes).</summary>
    public static int GetEncoding(this string value) => Encoding.UTF8.GetByteCount(value ?? string.Empty);
}

/// <summary>Compares key sequences item by item (the keys of parsed records).</summary>
internal sealed class SequenceEqualityComparer<T> : IEqualityComparer<IEnumerable<T>>
{
    public bool Equals(IEnumerable<T> x, IEnumerable<T> y) => ReferenceEquals(x, y) || (x != null && y != null && x.SequenceEqual(y));

    public int GetHashCode(IEnumerable<T> items)
    {
        unchecked
        {
            return items.Aggregate(17, (hash, item) => hash * 31 + (item == null ? 0 : EqualityComparer<T>.Default.GetHashCode(item)));
        }
    }
}

/// <summary>
/// A child select with and without the filters applied (the server's RetrieveQuery holds the
/// same pair, but takes the unfiltered query first).
/// </summary>
internal sealed class FilterableSql
{
    private readonly string withFilter;
    private readonly string noFilter;

    public FilterableSql(string withFilter, string noFilter)
    {
        this.withFilter = withFilter;
        this.noFilter = noFilter;
    }

    public FilterableSql(Tuple<string, string> queries) : this(queries.Item1, queries.Item2)
    {
    }

    public bool HasFilter() => !string.IsNullOrEmpty(this.withFilter) && this.withFilter != this.noFilter;

    public string GetSqlWithFilter() => this.withFilter;

    public string GetSqlNoFilter() => this.noFilter;
}
