// Stand-in for the ERP's report server (see README): it runs an order taken off its server queue. Here
// ordering a report through the report-order setup hands the order straight to it, so the order is done by
// the time the orderer first looks at its process row. It runs the report program installed under the
// order's report name, if any, and completes the order: the log is stored as the order's log file, the
// process row in aagprocessinfo is marked finished ('T') with the message 'OK' (or the report's stop
// message), and the order is marked done. The ERP's own reports (LG04, GL07, ...) are not re-implemented:
// with no program installed for them, the log only records the order and its parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Agresso.Foundation;
using Agresso.Interface.CommonExtension;
using Agresso.Interface.Fundamentals.Reporting;

namespace Agresso.ServerExtension
{
    public static class ReportServer
    {
        /// <summary>The report programs installed on this report server, by report name.</summary>
        public static Dictionary<string, Func<IServerProgram>> Programs { get; } =
            new Dictionary<string, Func<IServerProgram>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Runs the recorded order and completes it; false when there is no such order.</summary>
        public static bool Run(int orderNo)
        {
            var parameters = new Dictionary<string, string>();
            if (!ReportOrder.Read(orderNo, out var reportName, out var client, out var userId, parameters))
                return false;

            var report = new StandInReport(reportName, client, null);
            report.WriteLog("Report " + reportName + ", order " + orderNo + ", client " + client + ", user " + userId + Environment.NewLine);
            foreach (var parameter in parameters)
                report.WriteLog("  " + parameter.Key + " = " + parameter.Value + Environment.NewLine);

            if (Programs.TryGetValue(reportName, out var create))
            {
                var previous = ServerAPI.Current;
                var server = new ServerAPI();
                foreach (var parameter in parameters)
                    server.Parameters[parameter.Key] = parameter.Value;
                server.Parameters["client"] = client;
                server.Parameters["orderno"] = orderNo.ToString();
                ServerAPI.Current = server;
                try
                {
                    var program = create();
                    program.Initialize(report);
                    program.Run();
                    program.End();
                }
                catch (Exception e)
                {
                    report.StopReport(e.Message);
                }
                finally
                {
                    ServerAPI.Current = previous;
                }
            }
            else
            {
                report.WriteLog("No program for " + reportName + " on this report server: the order is completed without running it." + Environment.NewLine);
            }

            StoreLog(reportName, orderNo, userId, Encoding.UTF8.GetBytes(report.Log.ToString()));
            var process = new Sql("INSERT INTO aagprocessinfo (report_name, sequence_no, client, user_id, status, message) VALUES (@report_name, @sequence_no, @client, @user_id, 'T', @message)");
            process["report_name"] = reportName;
            process["sequence_no"] = orderNo;
            process["client"] = client;
            process["user_id"] = userId;
            process["message"] = report.StopMessage ?? "OK";
            DatabaseContext.Current.Execute(process);
            ReportOrder.Complete(orderNo);
            return true;
        }

        /// <summary>The log as the order's result file of type 'A' (acrrepfile, its content in acrprintblob).</summary>
        private static void StoreLog(string reportName, int orderNo, string userId, byte[] log)
        {
            var blobId = CurrentContext.Services.GetCounter().Get("REPBLOB_ID", "AGR");
            var blob = new Sql("INSERT INTO acrprintblob (blob_id, blob_size, type, blob_image) VALUES (@blob_id, @blob_size, '0', @blob_image)");
            blob["blob_id"] = blobId;
            blob["blob_size"] = log.Length;
            blob["blob_image"] = log;
            DatabaseContext.Current.Execute(blob);
            var file = new Sql("INSERT INTO acrrepfile (orderno, sequence_no, report_name, blob_id, description, type, user_id) VALUES (@orderno, 1, @report_name, @blob_id, @description, 'A', @user_id)");
            file["orderno"] = orderNo;
            file["report_name"] = reportName;
            file["blob_id"] = blobId;
            file["description"] = reportName + "_" + orderNo + ".log";
            file["user_id"] = userId;
            DatabaseContext.Current.Execute(file);
        }
    }
}
