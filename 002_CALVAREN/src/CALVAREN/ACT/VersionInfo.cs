using System;

namespace CALVAREN.ACT
{
    /// <summary>
    /// Version constants are const strings, so any assembly referencing them compiles the values in
    /// and needs rebuilding when they change.
    /// </summary>
    public class VersionInfo
    {
        public const string Copyright = "Copyright © 2025";
        public const string Year = "2025";
        public const string SupportMail = "calvaren.support@supportdesk.example";
        /// <summary>
        /// Built from MainVersion and MajorVersion, so with "7" and "0" this yields "7.0.2".
        /// </summary>
        public const string TitleVersion = VersionInfo.MainVersion + "." + VersionInfo.MajorVersion + ".2";
        // What major part the version number contains
        public const string MainVersion = "7";
        public const string MajorVersion = "0";
        /// <summary>
        /// With the current constants this yields "7.0.2.25070".
        /// </summary>
        public const string Version = TitleVersion + ".25070";
        // The earliest version of CALVAREN Services that is compatible with the present version.
        // For example, if new functions are added in CALVAREN Services 7.0.3, and CalvarenConnection and the Web Service is modified to use those functions by default,
        // then CALVAREN Client 7.1.0 or greater will not be compatible with CALVAREN Services 7.0.3, and 
        // MinimumCompatibleServiceVersion should be set to the new version 7.0.4 or greater.
        public static System.Version MinimumCompatibleServiceVersion = new System.Version(7, 0, 0);
    }
}
