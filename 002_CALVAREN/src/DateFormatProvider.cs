/*
 * Supplies date formats from the DateFormat setting: any nonzero value gives en-US formats, zero
 * gives es-ES, and other format types get null.
 */
using System;
using System.Globalization;

internal sealed class DateFormatProvider : IFormatProvider
{
    public object GetFormat(Type formatType)
    {
        if (formatType == typeof(DateTimeFormatInfo))
        {
            if (SettingsManager.GetSettings().DateFormat != 0)
            {
                return new CultureInfo("en-US").DateTimeFormat;
            }
            return new CultureInfo("es-ES").DateTimeFormat;
        }
        return null;
    }
}
