/*
 * Static helpers with no shared state. They convert Excel cell addresses between column letters,
 * row digits and 1-based column numbers, classify master-file names, split one CSV line, pick a
 * date format from the current settings and force a compacting garbage collection. Each method
 * stands alone and none calls another.
 */
using System;
using System.Linq;
using System.Runtime;
using System.Text.RegularExpressions;
using Agresso;
using Agresso.ServerExtension;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.License;
using CALVAREN.Common.Log;
using CALVAREN.Service.Base.Types;

namespace CALVAREN.Common.Helpers
{
    public sealed class CommonHelper
    {
        public const string RelatedIdFieldName = "RelatedId";
        public const string RelatedIdFlexiFieldFieldName = "@$$##RelatedId##$$@";
        public const string LineNumberFlexiFieldFieldName = "@$$##LineNumber##$$@";
        public const int MinValueRowNumber = 5;
        public const int MinValueColumnNumber = 1;

        public static DateTime MaxDate = new DateTime(2099, 12, 31);
        public static DateTime MinDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Returns the first run of capital letters, so "AB12" gives "AB"; an address with no
        /// capitals gives an empty string.
        /// </summary>
        public static string GetColumnFromRange(string excelCellRange)
        {
            var column = new Regex("[A-Z]+");
            return column.Match(excelCellRange).Value;
        }

        /// <summary>
        /// Returns the first run of characters that are not capital letters, so "AB12" gives "12".
        /// </summary>
        public static string GetRowFromRange(string excelCellRange)
        {
            var row = new Regex("[^A-Z]+");
            return row.Match(excelCellRange).Value;
        }

        /// <summary>
        /// With 'A' = 65, 1 gives "A" and 26 gives "Z". Above 26 it builds two letters from the
        /// zero-based value. For 28, (27 / 26) + 64 = 65 'A' and 27 % 26 + 65 = 66 'B', giving
        /// "AB"; 702 gives "ZZ".
        /// </summary>
        public static string GetColumnNameEquivalent(int colNumber)
        {
            if (colNumber <= 26)
            {
                return ((char)(colNumber + 64)).ToString();
            }

            char c1 = (char)((colNumber - 1) / 26 + 64);
            char c2 = (char)(((colNumber - 1) % 26) + 65);
            return c1.ToString() + c2;
        }

        /// <summary>
        /// Reads the letters as base 26 with A = 1, e.g. "AB" gives 0*26 + 1 = 1, then 1*26 + 2 =
        /// 28. Characters below 'A' count as 'A' and those above 'Z' as 'Z', so input is expected
        /// in capitals.
        /// </summary>
        public static int GetColumnNumberEquivalent(string colName)
        {
            var colNumber = 0;
            foreach (var ch in colName)
            {
                colNumber *= 26;
                var c = ch;
                if (c < 'A')
                {
                    c = 'A';
                }

                if (c > 'Z')
                {
                    c = 'Z';
                }

                colNumber += c - 'A' + 1;
            }

            return colNumber;
        }

        public static bool RelationMustBeIgnored(string attribute, string relatedAttribute)
        {
            switch (attribute)
            {
                case "PRODUCT" when relatedAttribute == "PRODGRP":
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsTransactionMasterFile(string mfName)
        {
            if (mfName == "PostingGl" || mfName == "PostingAp" || mfName == "PostingAr" ||
                mfName == "PostingGl_Lines" || mfName == "PostingAp_Lines" || mfName == "PostingAr_Lines")
            {
                return true;
            }

            return false;
        }

        public static bool IsAmendmentMasterFile(string mfName)
        {
            if (mfName == "PurchaseOrderAmendment")
            {
                return true;
            }

            return mfName == "Requisition";
        }

        public static bool IsAttributeMasterFile(string mfName)
        {
            return mfName == "Attribute";
        }

        public static bool IsDynamicAttributeMasterFile(string masterFileName)
        {
            return masterFileName == "Attribute" || masterFileName == "Asset";
        }

        /// <summary>
        /// True when the release key is at least the fixed threshold; an equal key passes.
        /// </summary>
        public static bool CheckForDotNetVersion(int releaseKey)
        {
            return releaseKey >= 394254;
        }

        public static string[] ParseCsvLine(string line)
        {
            // Splits only on commas followed by an even number of quotes up to the end of the
            // line, that is commas outside quoted text. For example a,"b,c",d gives three fields,
            // a, b,c and d, once trimmed.
            var csvSplit = new Regex("," + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            var fields = csvSplit.Split(line);

            for (var i = 0; i < fields.Length; i++)
            {
                // Strips NUL, spaces and double quotes from both ends, which removes enclosing
                // quotes but leaves inner ones.
                fields[i] = fields[i].TrimStart('\0', ' ', '"');
                fields[i] = fields[i].TrimEnd('\0', ' ', '"');
            }

            return fields;
        }

        public static string GetConfigurationDateFormat()
        {
            // The slashes are quoted so they stay a literal '/' whatever the culture's date
            // separator is.
            return (DateFormat)SettingsManager.GetSettings().DateFormat == DateFormat.MonthDayYear
                ? "MM'/'dd'/'yyyy"
                : "dd'/'MM'/'yyyy";
        }

        public static void CleanLargeObjectHeap()
        {
            // Clean trash from Large Object Heap
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }
    }
}
