/*
 * Turns one field's value into culture-invariant text, or returns null when the field is null or
 * reports an error. The field's declared type picks the branch: dates use the
 * MasterFileRules.jde() pattern, numbers held as text are parsed and reformatted, and booleans
 * become upper-case words. Any other case falls through to the value's own ToString.
 */
using System;
using System.Globalization;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Interface.Structures;

/// <summary>
/// Formats field values as culture invariant text.
/// </summary>
internal sealed class FieldValueFormatter
{
    /// <summary>
    /// Formats the value of a field.
    /// </summary>
    /// <param name="a">the field</param>
    /// <returns>the formatted value, or null for a missing or faulty field</returns>
    internal static string FormatFieldValue(IFieldBase a)
    {
        // nothing to format
        if (a == null || a.HasError)
            return null;

        // dates
        if (a.FieldType == typeof(DateTime) && a.Value != null)
        {
            if (a.Value is DateTime date)
                return date.ToString(MasterFileRules.jde(), CultureInfo.InvariantCulture);

            // A non-DateTime value is parsed as text; with AssumeUniversal, text carrying no
            // offset is read as UTC, and text that cannot be parsed makes Parse throw.
            DateTimeOffset offset = DateTimeOffset.Parse(a.Value, null, DateTimeStyles.AssumeUniversal);
            // Date drops the time of day and keeps the calendar date in the parsed offset.
            return offset.Date.ToString(MasterFileRules.jde(), CultureInfo.InvariantCulture);
        }

        // doubles given as text
        if (a.FieldType == typeof(Double) && a.Value != null && a.Value is string)
        {
            var result = 0d;
            // The text has one resource string replaced by another before an invariant parse.
            // DisplayAllDecimals selects the second pattern, which gets 339 extra '#'
            // placeholders. Text that fails to parse is formatted as zero, so the result is never
            // null here.
            if (double.TryParse(a.Value.Replace(ResourceStrings.hjs(-994879287), ResourceStrings.hjs(-994883517)), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                return !a.DisplayAllDecimals ? result.ToString(ResourceStrings.hjs(-994860155), CultureInfo.InvariantCulture) : result.ToString(ResourceStrings.hjs(-994860136) + new string('#', 339), CultureInfo.InvariantCulture);
            else
                return !a.DisplayAllDecimals ? 0d.ToString(ResourceStrings.hjs(-994860155), CultureInfo.InvariantCulture) : 0d.ToString(ResourceStrings.hjs(-994860136) + new string('#', 339), CultureInfo.InvariantCulture);
        }

        // floats given as text
        if (a.FieldType == typeof(Single) && a.Value != null && a.Value is string)
        {
            var result = 0f;
            // Mirrors the double branch, but parses and formats a float.
            if (float.TryParse(a.Value.Replace(ResourceStrings.hjs(-994879287), ResourceStrings.hjs(-994883517)), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                return !a.DisplayAllDecimals ? result.ToString(ResourceStrings.hjs(-994860155), CultureInfo.InvariantCulture) : result.ToString(ResourceStrings.hjs(-994860136) + new string('#', 339), CultureInfo.InvariantCulture);
            else
                return !a.DisplayAllDecimals ? ((float)0).ToString(ResourceStrings.hjs(-994860155), CultureInfo.InvariantCulture) : ((float)0).ToString(ResourceStrings.hjs(-994860136) + new string('#', 339), CultureInfo.InvariantCulture);
        }

        // booleans, also given as "-1" or "0"
        if (a.FieldType == typeof(Boolean) && a.Value != null)
        {
            // "-1" converts to true and "0" to false through an int. Other text goes to
            // bool.Parse, which throws on anything but true or false in any casing.
            bool value = a.Value is string && (a.Value == "-1" || a.Value == "0")
                ? (bool)Convert.ToBoolean(Convert.ToInt32(a.Value))
                : a.Value is string ? (bool)bool.Parse(a.Value) : (bool)Convert.ToBoolean(a.Value);
            return value ? "TRUE" : "FALSE";
        }

        // Null values, including a DateTime field with no value, return null here.
        return a.Value?.ToString();
    }
}
