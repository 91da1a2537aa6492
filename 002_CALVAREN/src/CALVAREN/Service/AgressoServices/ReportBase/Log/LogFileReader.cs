/*
 * Waits for a UBW report process, identified by report name and order number, to finish, then
 * reads its log and turns matching lines into errors on the service context. ProcessOutputLog
 * stores the name and variant in static properties, which GetLogFile and the two aagprocessinfo
 * queries read later, so it has to run first, and concurrent calls share those values. GetLogFile
 * polls the process table until a row with status 'T' exists and the report's log file entry can
 * be found, then returns the log bytes with a failed flag. ProcessLine checks each log line
 * against a fixed list of markers in order.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Agresso.Types;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.ReportBase.Log
{
    internal sealed class LogFileReader
    {
        #region Properties
        private static string ReportName { get; set; }
        private static string ReportVariant { get; set; }
        #endregion

        #region Methods
        internal static bool ProcessOutputLog(CalvarenServiceContext context, string reportName, string reportVariant, int orderNumber)
        {
            
			ReportVariant = reportVariant;
			ReportName = reportName;


			// A null result means the polling window ran out before a log was found.
			var logFile = GetLogFile(orderNumber);
			
			if (logFile == null)
			{
				context.AddError(new Exception(
					$"Error. The {ReportName} process with order number {orderNumber} " +
					"did not create the log after the expected time. Check the UBW log for more details."));
				return false;
			}

			using (var logStream = logFile.Item1)
			{
				if (logStream == null)
					return false;

				using (var bufferedStream = new BufferedStream(logStream))
				{
					using (var sr = new StreamReader(bufferedStream))
					{
						string line;

						// Every line is scanned, so a log with several matching lines adds one
						// error for each of them.
						while ((line = sr.ReadLine()) != null)
						{
							ProcessLine(context, line);
						}
					}
				}
			}

			// The failed flag is checked only after the whole log has been read, so line errors
			// come before the critical-error message.
			if (logFile.Item2)
			{
				context.AddError(new Exception($"Error. The {ReportName} process with order number {orderNumber} threw a critical error, check the UBW log for more details."));
				return false;
			}
            
            return true;
        }

        /// <summary>
        /// Returns null when nothing is found in time; otherwise it returns the log content paired
        /// with whether the process message was anything other than 'OK'.
        /// </summary>
        private static Tuple<MemoryStream, bool> GetLogFile(int sequenceNumber)
		{
			// Get the report file service
			var _reportFile = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.Reporting.IReportFile>();

			// Time between each try in minutes, try until total wait reach 30, so max 30 minutes.
			const double _waitTime = 0.1;

			// With steps of 0.1 minutes (six seconds) up to 30, this gives about 300 tries.
			for (double i = 0; i <= 30; i += _waitTime)
			{
				var request = new LogRequest
				{ 
					SequenceNumber = sequenceNumber
				};

				// A finished row alone is not enough, because the log file entry may appear later,
				// so the loop keeps waiting until GetReportFileDetails returns it.
				if (ProcessHasFinished(ref request))
				{
					// Try to get the log file from the report file; if it is not there yet, wait and try again.
					var _reportFileDetails =
						_reportFile.GetReportFileDetails(Agresso.Foundation.AppContext.Session.Client, ReportName, request.SequenceNumber, "A")
							.Get<Agresso.Interface.Fundamentals.Reporting.RepfileEntity>();
					
					// The failed check runs once, right after the log is found.
					if (_reportFileDetails != null)
						return new Tuple<MemoryStream, bool>(new MemoryStream(_reportFile.GetReportAsBytes(_reportFileDetails.BlobId)),
							ProcessHasFailed(ref request));
				}

				// The calling thread is blocked for the whole delay.
				Task.Delay(TimeSpan.FromMinutes(_waitTime)).Wait();
			}

			return null;
		}

		/// <summary>
		/// Only the first marker that matches, in the order below, is used, so a line containing
		/// both '**Row-ID:' and 'ERROR :' adds a single error.
		/// </summary>
		private static void ProcessLine(CalvarenServiceContext context, string line)
		{
			var lineContext = new LineContext
			{
				Context = context
			};

			if (line.Contains("**Row-ID:"))
			{
				AddErrorFrom(line, "**Row-ID:", ref lineContext);
				return;
			}

			if (line.Contains("ERROR :"))
			{
				AddErrorFrom(line, "ERROR :", ref lineContext);
				return;
			}

			if (line.Contains("WARNING ERROR:"))
			{
				AddErrorFrom(line, "WARNING ERROR:", ref lineContext);
				return;
			}

			if (line.Contains("WARNING Critical"))
			{
				AddErrorFrom(line, "WARNING Critical", ref lineContext);
				return;
			}

			if (line.Contains("WARNING Illegal"))
			{
				AddErrorFrom(line, "WARNING Illegal", ref lineContext);
				return;
			}

			if (line.Contains("WARNING No transactions"))
			{
				AddErrorFrom(line, "WARNING No transactions", ref lineContext);
				return;
			}

			if (line.Contains("WARNING The batch"))
			{
				AddErrorFrom(line, "WARNING The batch", ref lineContext);
				return;
			}

			if (line.Contains("WARNING Failed"))
			{
				AddErrorFrom(line, "WARNING Failed", ref lineContext);
				return;
			}

			if (line.Contains("System.ApplicationException:"))
			{
				AddErrorFrom(line, "Error During", ref lineContext);
				return;
			}

			if (line.Contains("1 errors -"))
                AddErrorFrom(line, "1 errors -", ref lineContext);
		}

		/// <summary>
		/// True whenever the message of the finished row is anything but exactly 'OK'.
		/// </summary>
		private static bool ProcessHasFailed(ref LogRequest request)
		{
			var query =
				$"select message from aagprocessinfo where report_name = '{EscapeSqlValue(ReportName)}' and sequence_no = '{request.SequenceNumber}' and status = 'T'";

			return Agresso.Foundation.DatabaseContext.Current.ReadValue(query).GetString() != "OK";
		}

		private static bool ProcessHasFinished(ref LogRequest request)
		{
			var query =
				$"select COUNT(*) from aagprocessinfo where report_name = '{EscapeSqlValue(ReportName)}' and sequence_no = '{request.SequenceNumber}' and status = 'T'";
			
			// A count above zero means at least one finished row exists for this report and order
			// number.
			return Agresso.Foundation.DatabaseContext.Current.ReadValue(query).GetInt() != 0;
		}

		/// <summary>
		/// Doubles each single quote so the report name stays inside the quoted SQL literal, e.g.
		/// A'B becomes A''B; null gives null.
		/// </summary>
		private static string EscapeSqlValue(string value)
		{
			return value?.Replace("'", "''");
		}

		private static void AddErrorFrom(string line, string marker,
			ref LineContext lineContext)
		{
			// The search ignores case, and the error text runs from the marker to the end of the
			// line, e.g. 'x ERROR : bad' gives 'ERROR : bad'. A marker at index 0, or one not
			// found (-1), adds nothing.
			var index = line.IndexOf(marker, StringComparison.OrdinalIgnoreCase);

			if (index > 0)
				lineContext.Context.AddError(new Exception(line.Substring(index)));
		}
		#endregion

		#region Helper class
		/// <summary>
		/// Small value types holding the order number and the context; helpers take them by ref but
		/// do not change them.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct LogRequest
		{
            public int SequenceNumber { get; set; }
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct LineContext
		{
			public CalvarenServiceContext Context { get; set;}
		}
		#endregion
	}
}
