/*
 * Turns a field's value into a display string, and returns null for a missing field or one with an
 * error. Dates use the configured date format. String doubles and floats are normalized and parsed
 * in the invariant culture. String booleans become "TRUE" or "FALSE", and any other value falls
 * back to its own ToString. NormalizeDecimal decides which of comma and dot is the decimal
 * separator before parsing.
 */
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using System;
using System.Globalization;

namespace CALVAREN.Internal.Helper
{
    internal class InternalHelper
    {
        internal static string GetFieldValue(IFieldBase field)
        {
            // Both a null field and an errored field give null, not an empty string.
            if ((field == null) || (field.HasError)) return null;

            if (field.FieldType == typeof(DateTime) && field.Value != null)
            {
                if (field.Value is DateTime)
                {
                    DateTime date = (DateTime)field.Value;
                    return date.ToString(CommonHelper.GetConfigurationDateFormat(), CultureInfo.InvariantCulture);
                }
                // Text with no offset is read as UTC, and only the calendar date is kept, so the
                // time of day never reaches the output.
                DateTimeOffset dateTimeOffset = DateTimeOffset.Parse(field.Value, null, DateTimeStyles.AssumeUniversal);
                return dateTimeOffset.Date.ToString(CommonHelper.GetConfigurationDateFormat(), CultureInfo.InvariantCulture);
            }
            // Only string values are parsed here; a value that is not a string skips this block
            // and reaches the ToString at the end.
            if (field.FieldType == typeof(double) && field.Value != null && field.Value is string)
            {
                double temp;
                // NumberStyles.Any accepts signs, thousands separators and currency symbols; after
                // normalizing, "1.234,56" parses as 1234.56.
                if (Double.TryParse(NormalizeDecimal((string)field.Value), NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                {
                    if (!field.DisplayAllDecimals)
                    {
                        // Exactly two decimal places, so 2.5 becomes "2.50" and 1.005 is rounded.
                        return temp.ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Every fractional digit in this format is optional, so 2.50 prints as
                        // "2.5" and 3.0 prints as "3" with no point.
                        return temp.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    // Text that does not parse is shown as zero rather than raising an error.
                    if (!field.DisplayAllDecimals)
                    {
                        return 0d.ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return 0d.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
                    }
                }
            }
            if (field.FieldType == typeof(float) && field.Value != null && field.Value is string)
            {
                float temp;
                if (float.TryParse(NormalizeDecimal((string)field.Value), NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                {
                    if (!field.DisplayAllDecimals)
                    {
                        return temp.ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return temp.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    if (!field.DisplayAllDecimals)
                    {
                        return 0f.ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return 0f.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
                    }
                }
            }
            if (field.FieldType == typeof(bool) && field.Value != null && field.Value is string)
            {
                bool result;
                if (field.Value is string && (field.Value == "1" || field.Value == "0"))
                {
                    result = (bool)Convert.ToBoolean(Convert.ToInt32(field.Value));
                }
                else
                {
                    // Any text other than "1" or "0" goes to bool.Parse, which accepts only true
                    // or false in any letter case and throws on anything else.
                    result = (bool)bool.Parse(field.Value);
                }
                return result ? "TRUE" : "FALSE";
            }

            // A null value yields null here.
            return field.Value?.ToString();
        }

        // When both separators appear, the last one is the decimal separator and the other is dropped.
        private static string NormalizeDecimal(string value)
        {
            int lastComma = value.LastIndexOf(',');
            int lastDot = value.LastIndexOf('.');
            if (lastComma >= 0 && lastDot >= 0)
            {
                value = lastComma > lastDot ? value.Replace(".", "") : value.Replace(",", "");
            }
            // With only one kind of separator, commas become dots, so "3,5" reads as 3.5 and
            // "1,234" as 1.234, not 1234.
            return value.Replace(",", ".");
        }
    }
}
