/*
 * Waits for a report process run to finish, then reads its log and turns recognised error and
 * warning lines into errors on the service context. ProcessReportLog first stores the report name
 * and id in static fields, and GetLogFile and the SQL helpers read the name from there, so they
 * rely on it running first. GetLogFile polls the process table until the run shows as completed,
 * loads the log blob into memory and checks whether the run left a message other than OK. A
 * missing log or such a message makes ProcessReportLog add an error and return false.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Agresso.Foundation;
using Agresso.Types;
using Agresso.Interface.Fundamentals.Reporting;
using Agresso.Interface.ApplicationServices.ReportingServices;
using CALVAREN.Service.Base;

internal sealed class PA_REP_WIN
{
    /// <summary>
    /// Shared across all calls, and each ProcessReportLog call overwrites it before anything reads
    /// it.
    /// </summary>
    static String ReportName;
    
    static String ReportId;

    static String GetReportName()
    {
        return ReportName;
    }

    static void SetReportName(String value)
    {
        ReportName = value;
    }

    static String GetReportId()
    {
        return ReportId;
    }

    static void SetReportId(String value)
    {
        ReportId = value;
    }
    
    internal static bool ProcessReportLog(CalvarenServiceContext context, 
                                     String reportName, 
                                     String reportId, 
                                     int expProcessNo)
    {
        SetReportId(reportId);
        SetReportName(reportName);
        // Null means no completed run with a log appeared within the wait, so nothing is parsed.
        var logFile = GetLogFile(expProcessNo);
        if (logFile == null)
        {
            context.AddError(new Exception($"Error. The {GetReportName()} process with order number {expProcessNo} " +
                                           $"did not create the log after the expected time. Check the UBW log for more details."));
            return false;
        }
        using (var stream = logFile.Item1)
        {
            if (stream == null)
            {
                return false;
            }

            using (var bs = new BufferedStream(stream))
            {
                using (var sr = new StreamReader(bs))
                {
                    String line;
                    // Every line is scanned, and a matching line adds an error without stopping
                    // the loop.
                    while ((line = sr.ReadLine()) != null)
                    {
                        ExecuteMessageLogLine(context, line);
                    }
                }
            }
        }
        
        // Checked after parsing, so the individual log errors are reported before this summary
        // error.
        if (logFile.Item2)
        {
            context.AddError(new Exception($"Error. The {GetReportName()} process with order number {expProcessNo} " +
                                           $"threw a critical error, check the UBW log for more details."));
            return false;
        }

        return true;
    }

    static Tuple<MemoryStream, bool> GetLogFile(int expProcessNo)
    {
        var repStatus = new ReportRun {SequenceNo = expProcessNo};
        var reportFileProvider = ObjectFactory.CreateInstance<IReportFile>();
        
        //Wait a total of 30 minutes for the log file to be generated 
        for (var time = 0d; time <= 30; time = time + 0.1)
        {
            // Time steps by 0.1 up to 30, giving about 300 rounds, each ending with a 0.1-minute
            // (6-second) delay, which makes up the 30 minutes.
            if (GetCompletedCount(ref repStatus))
            {
                var reportFile = reportFileProvider.GetReportFileDetails(Agresso.Foundation.AppContext.Session.Client, GetReportName(), repStatus.SequenceNo, "A").Get<RepfileEntity>();
                // A completed run that has no log file yet falls through to the delay and is
                // polled again.
                if (reportFile != null)
                {
                    TCounter blobId = reportFile.BlobId;
                    return new Tuple<MemoryStream, bool>(new MemoryStream(reportFileProvider.GetReportAsBytes(blobId)), HasMessage(ref repStatus));
                }
            }

            // Blocks the calling thread for the length of the delay.
            Task.Delay(TimeSpan.FromMinutes(0.1)).Wait();
        }

        return null;
    }
    
    static void ExecuteMessageLogLine(CalvarenServiceContext context, String line)
    {
        var logStatus = new LogScanState {Context = context};
        // Markers are tested in this order and the first match wins, so a line containing both
        // 'ERROR :' and 'WARNING Failed' yields one error.
        if (line.Contains("**Row-ID:"))
        {
            AddError(logStatus, line, "**Row-ID:");
            return;
        }

        if (line.Contains("ERROR :"))
        {
            AddError(logStatus, line, "ERROR :");
            return;
        }

        if (line.Contains("WARNING ERROR:"))
        {
            AddError(logStatus, line, "WARNING ERROR:");
            return;
        }

        if (line.Contains("WARNING Critical"))
        {
            AddError(logStatus, line, "WARNING Critical");
            return;
        }

        if (line.Contains("WARNING Illegal"))
        {
            AddError(logStatus, line, "WARNING Illegal");
            return;
        }

        if (line.Contains("WARNING No transactions"))
        {
            AddError(logStatus, line, "WARNING No transactions");
            return;
        }

        if (line.Contains("WARNING The batch"))
        {
            AddError(logStatus, line, "WARNING The batch");
            return;
        }

        if (line.Contains("WARNING Failed"))
        {
            AddError(logStatus, line, "WARNING Failed");
            return;
        }

        if (line.Contains("System.ApplicationException:"))
        {
            // The text searched for differs from the one tested here, so an error is added only
            // when the line also contains 'Error During'.
            AddError(logStatus, line, "Error During");
            return;
        }

        if (line.Contains("1 errors -"))
        {
            AddError(logStatus, line, "1 errors -");
        }
    }

    static String EscapeSql(String value)
    {
        // Doubles single quotes so the name can sit inside a quoted SQL literal, and null becomes
        // empty.
        return (value ?? String.Empty).Replace("'", "''");
    }

    static bool HasMessage(ref ReportRun repStatus)
    {
        var query = $"select message from aagprocessinfo where report_name = '{EscapeSql(GetReportName())}' " +
            $"and sequence_no = '{repStatus.SequenceNo}' and status = 'T'";

        // Any message on the completed run other than exactly OK counts as a failure.
        return DatabaseContext.Current.ReadValue(query).GetString() != "OK";
    }

    static bool GetCompletedCount(ref ReportRun repStatus)
    {
        var query = $"select COUNT(*) from aagprocessinfo where report_name = '{EscapeSql(GetReportName())}' " +
            $"and sequence_no = '{repStatus.SequenceNo}' and status = 'T'";

        return DatabaseContext.Current.ReadValue(query).GetInt() > 0; 
    } 
    
    static void AddError(LogScanState logStatus, String log, String error)
    {
        // The search ignores case, so for 'x ERROR : bad row' the marker is found at index 2 and
        // the error text is 'ERROR : bad row'.
        var index = log.IndexOf(error, StringComparison.OrdinalIgnoreCase);
        if (index > 0)
        {
            logStatus.Context.AddError(new Exception(log.Substring(index)));
        }
    }
    
    struct ReportRun
    {
        public int SequenceNo;
    }
    
    struct LogScanState
    {
        public CalvarenServiceContext Context;
    }
}
