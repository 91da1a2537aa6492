/*
 * Turns date filter text into quoted date literals. ConvertDateToFormat sets aside a leading '='
 * or '!', passes the rest to GetDateStringFromWildcardDate, and wraps the result in single quotes.
 * GetDateStringFromWildcardDate recognises relative-date tokens only by their exact length and the
 * letter at position 1 ('M', 'D' or 'Y'). It computes a date from DateTime.Today and writes it in
 * the en-GB short date form, dd/MM/yyyy. Any other text passes through unchanged, and results
 * depend on the day the code runs.
 */
using System;

namespace CALVAREN.DataRetriever.Handlers
{
    // The part of QueryHandler that formats date filter values. The first commit lacks it; the
    // bodies are those of its twin QueryGenerator (FormatDate, GetDateStringFromWildcardDate).
    internal static partial class QueryHandler
    {
        /// <summary>
        ///     Methods to handle wildcard filters only on date-fields.
        /// </summary>
        private static string GetDateStringFromWildcardDate(string value)
        {
            // returnValue starts as the input, so text that matches no branch is returned as is. A
            // null value throws at the first Length check.
            var returnValue = value;

            // The branches are separate ifs, but once one fires returnValue holds dd/MM/yyyy,
            // which has a digit at position 1, so no later branch can match. Example: a
            // 9-character value with 'M' at position 1 and +000007 at positions 2–8 gives today
            // plus 7 days.
            if (returnValue.Length == 9 && returnValue[1] == 'M')
            {
                // M+7
                var sInterval = value.Substring(2, value.Length - 2);
                // Convert.ToInt32 accepts a leading sign, so both +7 and -7 parse. Non-numeric
                // text throws FormatException, and a value beyond the int range throws
                // OverflowException.
                var iInterval = Convert.ToInt32(sInterval);
                // A result outside the DateTime range makes AddDays throw
                // ArgumentOutOfRangeException.
                var dateWildCard = DateTime.Today.AddDays(iInterval);
                returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
            }

            if (returnValue.Length == 10 && returnValue[1] == 'M')
            {
                // M+15
                var sInterval = value.Substring(2, value.Length - 2);
                var iInterval = Convert.ToInt32(sInterval);
                var dateWildCard = DateTime.Today.AddDays(iInterval);
                returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
            }

            // The 13-character form parses the 11 characters after position 1 as the day count.
            if (returnValue.Length == 13 && returnValue[1] == 'M')
            {
                // M+545345
                var sInterval = value.Substring(2, value.Length - 2);
                var iInterval = Convert.ToInt32(sInterval);
                var dateWildCard = DateTime.Today.AddDays(iInterval);
                returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
            }

            // The D and Y forms end in a direction letter, so Substring(2, Length - 3) leaves that
            // letter out of the number. For length 8 the number is positions 2–6 and the letter is
            // position 7.
            if (returnValue.Length == 8 && returnValue[1] == 'D')
            {
                // D+7F
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                // A last letter other than F or B leaves returnValue unchanged, so the input comes
                // back as is.
                if (value[7] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[7] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            // The 9-character D form reads the number from positions 2–7 and the direction from
            // position 8.
            if (returnValue.Length == 9 && returnValue[1] == 'D')
            {
                // D+15F
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                if (value[8] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[8] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            // Example: +0003 at positions 2–6 with B at position 7 gives the same day three years
            // back. AddYears turns 29 February into 28 February when the target year is not a leap
            // year.
            if (returnValue.Length == 8 && returnValue[1] == 'Y')
            {
                // Y+7B
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                if (value[7] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[7] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            if (returnValue.Length == 9 && returnValue[1] == 'Y')
            {
                // Y+34F
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                if (value[8] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[8] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            return returnValue;
        }

        /// <summary>
        ///     Method to fit the expectations of "some" of the DateTime.Parse methods.
        /// </summary>
        /// <param name="strDate"></param>
        private static string ConvertDateToFormat(string strDate)
        {
            // The operator character is split off first because the branches test fixed lengths
            // and positions, and leaving it on would shift every position by one. A value of just
            // '=' or '!' fails the length test and is quoted whole.
            if (strDate.Length > 1 && (strDate.Substring(0, 1) == "=" || strDate[0] == '!'))
            {
                // We need to skip the first character (!, =) before formatting
                return strDate.Substring(0, 1) + "'" + GetDateStringFromWildcardDate(strDate.Remove(0, 1)) + "'";
            }
            // Without an operator the whole text is quoted, so an empty string gives ''.
            return "'" + GetDateStringFromWildcardDate(strDate) + "'";
        }
    }
}
