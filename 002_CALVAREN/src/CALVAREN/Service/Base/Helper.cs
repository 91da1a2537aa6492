/*
 * Static helpers for the service layer. They cache the configured data source name, parse flags
 * that may be "1", force a garbage collection that also compacts the large object heap, and build
 * a dotted version string from two columns of the BASE_VERSION row in asyssetup.
 */
namespace CALVAREN.Service.Base
{
    using Agresso.Driver.Database;
    using Agresso.Foundation;
    using System;
    using System.Collections.Generic;
    using System.Runtime;

    /// <summary>
    /// Summary description for Helper
    /// </summary>
    public sealed class Helper
    {
        public const string RelatedIdFieldName = "RelatedId";
        public const string RelatedIdFlexiFieldFieldName = "@$$##RelatedId##$$@";
        public const string LineNumberFlexiFieldFieldName = "@$$##LineNumber##$$@";

        /// <summary>
        /// The data source
        /// </summary>
        private static string _dataSource;

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public static string DataSource
        {
            get
            {
                // A non-empty configured name replaces the cached one. Otherwise the last
                // non-empty name is returned, which is null until one has been read.
                string ds = ServerDataSourceReader.GetConfiguredDataSourceName();

                if (!string.IsNullOrEmpty(ds))
                {
                    _dataSource = ds;
                }

                return _dataSource;
            }
        }

        #region Convert utility methods

        /// <summary>
        /// Parses the bool.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static bool ParseBool(string value)
        {
            bool result;

            if (Boolean.TryParse(value, out result))
            {
                return result;
            }

            // Boolean.TryParse only accepts true or false, ignoring case and surrounding
            // whitespace. Any other text is true only when it is exactly "1", so "0", "yes" and
            // null give false.
            return (value == "1");
        }

        #endregion
        
        internal static void CompactAndCollectGarbage()
        {
            // CompactOnce makes the next blocking full collection compact the large object heap,
            // after which the runtime resets the mode. The GC.Collect call below is that
            // collection.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            // Force garbage collection.
            GC.Collect();
        }

        /// <summary>
        /// Get Agresso Version
        /// </summary>
        /// <returns></returns>
        public static string GetInstalledAgressoVersion()
        {
            string version1 = string.Empty, version2 = string.Empty;
            string finalVersion = string.Empty;
            Sql number3Sql = new Sql("SELECT number3 FROM asyssetup WHERE name = 'BASE_VERSION'");
            DatabaseContext.Current.ReadValue(number3Sql, ref version1);
            Sql text3Sql = new Sql("SELECT text3 FROM asyssetup WHERE name = 'BASE_VERSION'");
            DatabaseContext.Current.ReadValue(text3Sql, ref version2);
            finalVersion = string.Join(".", version2.Remove(3).ToCharArray()) + "." + version1;
            return finalVersion;
        }
    }
}
