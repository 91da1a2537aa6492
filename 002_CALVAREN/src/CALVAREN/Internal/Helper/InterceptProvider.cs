/*
 * Supplies date formatting conventions chosen by a setting: a nonzero DateFormat gives US English
 * rules, zero gives Spanish (Spain) rules, and other format requests get null.
 */
using System;

namespace CALVAREN.Internal.Helper
{
    internal sealed class InterceptProvider : IFormatProvider
    {
        public object GetFormat(Type requestedType)
        {
            if (requestedType == typeof(System.Globalization.DateTimeFormatInfo))
            {
                // Settings are read on every request, so a changed DateFormat affects the next
                // formatting call.
                if (SettingsManager.GetSettings().DateFormat != 0)
                {
                    return new System.Globalization.CultureInfo("en-US").DateTimeFormat;
                }
                else
                {
                    return new System.Globalization.CultureInfo("es-ES").DateTimeFormat;
                }
            }

            // Returning null lets the caller fall back to its own default format.
            return null;
        }
    }


}
