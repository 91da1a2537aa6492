/*
 * Writes progress and error lines to the log of the current Agresso report and gathers a separate
 * text that becomes the report's message. Initialize binds a report, clears the gathered text and
 * writes a header. Log, LogError, LogWarning and LogVerbose only write to the log, while the
 * LogToReport calls also append to Sb. Finish hands Sb to the report and unbinds it, and every
 * write is dropped while no report is bound.
 */
using System;
using System.Management;
using System.Text;
using Agresso;
using Agresso.ServerExtension;

namespace CALVAREN.Common.Log
{

    public class Logger
    {
        private IReport _agrReport;
        private static Logger _log;

        public const string Separator = "--------------------------------------------------------------------------------------------------";

        public Logger()
        {
            
        }

        /// <summary>
        /// Created on first access and then reused; the constructor is public, so other instances
        /// can still exist apart from this one.
        /// </summary>
        public static Logger Instance
        {
            get
            {
                if (_log != null)
                    return _log;

                _log = new Logger();

                return _log;
            }
        }

        public void Initialize(IReport report)
        {
            _agrReport = report;
            // Clears text left over from a previous run before the header is logged.
            this.Sb.Length = 0;

            this.Log("LANLERIO CALVAREN " + CALVAREN.ACT.VersionInfo.Version);
            this.Log("Client: " + Agresso.Foundation.AppContext.Session.Client);
            this.Log("User: " + Agresso.Foundation.AppContext.Session.UserId);
            this.Log(SettingsManager.GetSettings().ToString());
            // Detailed logging adds operating-system facts read through WMI; each property is
            // checked for null and logged only when present.
            if (!SettingsManager.GetSettings().DetailLog)
                return;
            var mos = new ManagementObjectSearcher("select * from Win32_OperatingSystem");

            foreach (ManagementObject mo in mos.Get())
            {
                if (mo["Caption"] != null)
                {
                    this.Log($"Operating System Name  :  {mo["Caption"]}");
                }
                if (mo["OSArchitecture"] != null)
                {
                    this.Log($"Operating System Architecture  :  {mo["OSArchitecture"]}");
                }
                if (mo["TotalVisibleMemorySize"] != null)
                {
                    this.Log($"Total Visible Memory:  {mo["TotalVisibleMemorySize"]}");
                }

                if (mo["FreePhysicalMemory"] != null)
                {
                    this.Log($"Free Physical Memory:  {mo["FreePhysicalMemory"]}");
                }
            }
        }

        public void Log(string msg)
        {
            if (this._agrReport == null)
                return;

            this._agrReport.API.WriteLog("CALVAREN: " + msg + Environment.NewLine);
        }

        public void LogError(string msg)
        {
            if (this._agrReport == null)
                return;

            this._agrReport.API.WriteLog("CALVAREN ERROR: " + msg + Environment.NewLine);
        }

        public void LogError(Exception e)
        {
            if (this._agrReport == null)
                return;

            this._agrReport.API.WriteLog(string.Format("CALVAREN ERROR: {0}{1}", e, Environment.NewLine));
        }

        public void LogWarning(string msg)
        {
            if (this._agrReport == null)
                return;

            this._agrReport.API.WriteLog("CALVAREN WARNING: " + msg + Environment.NewLine);
        }

        /// <summary>
        /// Writes without the "CALVAREN" prefix, and only when detailed logging is on.
        /// </summary>
        public void LogVerbose(string msg)
        {
            // DetailLog is checked on every call and before the report binding, so nothing is
            // written while it is off.
            if (!SettingsManager.GetSettings().DetailLog)
                return;

            if (this._agrReport == null)
                return;
            this._agrReport.API.WriteLog(msg + Environment.NewLine);
        }

        public readonly StringBuilder Sb = new StringBuilder();

        public void LogToReport(string msg)
        {
            if (this._agrReport == null)
                return;

            this._agrReport.API.WriteLog("CALVAREN REPORT: " + msg + Environment.NewLine);
            // The report text gets the message without any prefix, unlike the log line.
            this.Sb.Append(msg + Environment.NewLine);
        }

        public void LogToReportError(string msg)
        {
            if (this._agrReport == null)
                return;

            this._agrReport.API.WriteLog("CALVAREN REPORT ERROR: " + msg + Environment.NewLine);
            // Here the report text gets the plain error prefix, not the log's REPORT ERROR prefix.
            this.Sb.Append("CALVAREN ERROR: " + msg + Environment.NewLine);
        }

        public void LogToReport(Exception e)
        {
            if (this._agrReport == null)
                return;

            this._agrReport.API.WriteLog(string.Format("CALVAREN REPORT: {0}{1}", e, Environment.NewLine));
            this.Sb.Append(e + Environment.NewLine);
        }

        public void Finish()
        {
            // Sets the message only if a report is bound, then unbinds and clears Sb, so a second
            // Finish or later logging does nothing until the next Initialize.
            this._agrReport?.SetMessage(this.Sb.ToString());
            this._agrReport = null;
            this.Sb.Length = 0;
        }
    }
}
