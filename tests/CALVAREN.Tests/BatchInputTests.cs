using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.ServerExtension;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Implementation;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader;
using CALVAREN.Service;
using Xunit;

namespace CALVAREN.Tests
{
    /// <summary>
    /// The batch-input master files read from CSV as the loader reads them and saved through
    /// CALVARENService.SaveUpdate: their rows staged in the ERP's batch-input tables, the ERP's batch-input
    /// report ordered, and the order's log read once the stand-in report server has completed it.
    /// </summary>
    [Collection("ErpDatabase")]
    public class BatchInputTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own service and
        /// context.
        /// </summary>
        private readonly CALVARENService _service = new CALVARENService();
        private readonly ContextHandler _context = new ContextHandler();

        // The loader refreshes the context before it reads a file and cleans it when it is done.
        public BatchInputTests(ErpDatabaseFixture database) => _context.RefreshContext();

        /// <summary>
        /// Runs after each test and pairs with the RefreshContext call in the constructor.
        /// </summary>
        public void Dispose() => _context.CleanContext();

        /// <summary>The master file's CSV (as name_attribute.csv) and its lines' CSV, read and saved.</summary>
        private SaveUpdateResult Save(string name, string attributeId, string masterFile, string lines) =>
            _service.SaveUpdate(Factory.CreateObject<ICsvReader>().Read(new[]
            {
                new KeyValuePair<string, string>(name + "_" + attributeId + ".csv", masterFile),
                new KeyValuePair<string, string>(name + "_Lines.csv", lines),
            }));

        /// <summary>
        /// Returns only the first table of the DataSet the service builds for the SQL.
        /// </summary>
        private DataTable Query(string sql) => _service.GetDataSet(sql).Tables[0];

        private static int OrderNumber(SaveUpdateResult result, string report)
        {
            // Exactly one message must start with the report's prefix. For "LG04 Order number:
            // 17", the text after the prefix is "17" and the method returns 17.
            var message = Assert.Single(result.Messages, m => m.StartsWith(report + " Order number: "));
            // int.Parse throws if anything other than the number follows the prefix.
            return int.Parse(message.Substring((report + " Order number: ").Length));
        }

        /// <summary>A report program the stand-in report server runs for the report's orders while the test runs.</summary>
        private sealed class ReportProgram : ServerProgramBase
        {
            private readonly Action<IReport> _run;
            public ReportProgram(Action<IReport> run) { _run = run; }
            /// <summary>
            /// Hands the running order's report to the test's action, so the test decides what the
            /// order logs or whether it stops.
            /// </summary>
            public override void Run() => _run(Report);
        }

        private static T WithReportProgram<T>(string report, Action<IReport> run, Func<T> action)
        {
            // Keyed by report name, so this program is created for every order of that report
            // until it is removed.
            ReportServer.Programs[report] = () => new ReportProgram(run);
            try
            {
                return action();
            }
            finally
            {
                // Runs in finally so that the registration is removed even when the save throws.
                // Later tests in the collection then no longer run this program for the report.
                ReportServer.Programs.Remove(report);
            }
        }

        [Theory]
        [InlineData("PurchaseOrder", "MFLPO", "LG04", "algbatchinput", "trans_type", "41", "BatchID,Period,Variant\n102,202401,1",
            "RelatedId,OrderId,LineNo,Article\n102,200,1,A1")]
        [InlineData("SalesOrder", "A4", "LG04", "algbatchinput", "trans_type", "42", "BatchID,Period,Variant\n103,202401,1",
            "RelatedId,OrderId,LineNo,Article\n103,300,1,A1\n103,300,2,A2")]
        [InlineData("StockEntry", "D0", "LG04", "algbatchinput", "trans_type", "49", "BatchID,Period,Variant\n104,202401,1",
            "RelatedId,OrderId,LineNo,Article,Value1\n104,400,1,A1,3")]
        [InlineData("StockWithdrawal", "D0", "LG04", "algbatchinput", "trans_type", "46", "BatchID,Period,Variant\n105,202401,1",
            "RelatedId,OrderId,LineNo,Article,Value1\n105,500,1,A1,2")]
        public void EachBatchInputCaseWritesItsRowsAndEndsWithTheOrderNumber(string name, string attributeId, string report, string table,
            string column, string value, string masterFile, string lines)
        {
            // Takes the batch id from the master file's first data row. For
            // "BatchID,Period,Variant\n102,202401,1" the row is "102,202401,1" and the id is
            // "102".
            var batchId = masterFile.Split('\n')[1].Split(',')[0];

            var result = Save(name, attributeId, masterFile, lines);

            Assert.Empty(result.Errors);
            var orderNo = OrderNumber(result, report);
            // The client is fixed to EN and the batch id is quoted, because the query compares
            // batch_id as text.
            var rows = Query("SELECT " + column + " FROM " + table + " WHERE client = 'EN' AND batch_id = '" + batchId + "'").Rows.Cast<DataRow>().ToList();
            // The header line does not count. SalesOrder's lines have three lines, so two staged
            // rows are expected.
            Assert.Equal(lines.Split('\n').Length - 1, rows.Count);
            // Every staged row of a case carries that case's transaction type, for example 42 for
            // SalesOrder.
            Assert.All(rows, r => Assert.Equal(value, r[column].ToString()));
            // The order number in the result must name an order of the expected report.
            Assert.Equal(report, Query("SELECT report_name FROM acrrepord WHERE orderno = " + orderNo).Rows[0]["report_name"]);
        }

        [Fact]
        public void GoodsReceivedLinesAndTheReportParametersAreReadBack()
        {
            // StopOnErr is given in lowercase here, and the report parameter below shows it stored
            // as "True".
            var result = Save("GoodsReceived", "MFLPO", "BatchID,Period,Variant,StopOnErr\n111,202403,1,true",
                "RelatedId,OrderId,LineNo,Value1,Warehouse,UnitPrice\n111,110,3,4,MAIN,2.5");

            Assert.Empty(result.Errors);
            var orderNo = OrderNumber(result, "LG04");
            Assert.Equal("LG04", Query("SELECT report_name FROM acrrepord WHERE orderno = " + orderNo).Rows[0]["report_name"]);
            // Single() also checks that the one line produced exactly one staged row.
            var row = Query("SELECT order_id, line_no, value_1, warehouse, unit_price, trans_type FROM algbatchinput WHERE batch_id = '111'").Rows.Cast<DataRow>().Single();
            Assert.Equal("51", row["trans_type"].ToString());
            Assert.Equal(110L, Convert.ToInt64(row["order_id"]));
            Assert.Equal(3, Convert.ToInt32(row["line_no"]));
            Assert.Equal(4.0, Convert.ToDouble(row["value_1"]));
            Assert.Equal("MAIN", row["warehouse"]);
            Assert.Equal(2.5, Convert.ToDouble(row["unit_price"]));
            var parameters = Query("SELECT param_name, param_value FROM acrrepordpar WHERE orderno = " + orderNo).Rows.Cast<DataRow>()
                .ToDictionary(r => r["param_name"].ToString(), r => r["param_value"].ToString());
            Assert.Equal("111", parameters["batch_id"]);
            Assert.Equal("202403", parameters["period"]);
            Assert.Equal("51", parameters["trans_type"]);
            Assert.Equal("True", parameters["stop_on_err"]);
            // The CSV gives no queue, so the order goes to the DEFAULT server queue.
            Assert.Equal("DEFAULT", parameters["server_queue"]);
        }

        [Fact]
        public void PostingLinesAreReadBackFromTheTransactionBatchInput()
        {
            // Posting files are staged in acrbatchinput, not algbatchinput, and are ordered
            // through GL07 rather than LG04.
            var result = Save("PostingGl", "A0", "BatchID,Period,Interface,Variant\n112,202402,BI,1",
                "RelatedId,SequenceNo,Account,Dim1,Amount,TransType,Description\n112,1,1000,100,25,GL,Opening\n112,2,1000,200,-25,GL,Opening");

            Assert.Empty(result.Errors);
            Assert.Equal("GL07", Query("SELECT report_name FROM acrrepord WHERE orderno = " + OrderNumber(result, "GL07")).Rows[0]["report_name"]);
            // Sorting by dim_1 fixes the row order, so the sequence checks below can compare
            // lists.
            var rows = Query("SELECT dim_1, amount, trans_type, description, interface FROM acrbatchinput WHERE batch_id = '112' ORDER BY dim_1").Rows.Cast<DataRow>().ToList();
            Assert.All(rows, r => Assert.Equal("BI", r["interface"].ToString()));
            Assert.Equal(new[] { "100", "200" }, rows.Select(r => r["dim_1"].ToString()));
            Assert.Equal(new[] { 25.0, -25.0 }, rows.Select(r => Convert.ToDouble(r["amount"])));
            Assert.All(rows, r => Assert.Equal("GL", r["trans_type"]));
            Assert.All(rows, r => Assert.Equal("Opening", r["description"]));
        }

        // The loader saves nothing when the reader flagged a record, so each line must pass the reader.
        [Fact]
        public void SeveralLinesOfOneBatchPassTheReaderAndAreStagedEach()
        {
            // Reads the files directly rather than through Save, because this case has a third
            // file (the header) and the test inspects the reader's output before saving.
            var read = Factory.CreateObject<ICsvReader>().Read(new[]
            {
                new KeyValuePair<string, string>("PurchaseOrder_MFLPO.csv", "BatchID,Period,Variant\n151,202401,1"),
                new KeyValuePair<string, string>("PurchaseOrder_Header.csv", "RelatedId,OrderId\n151,600\n151,601"),
                new KeyValuePair<string, string>("PurchaseOrder_Lines.csv", "RelatedId,OrderId,LineNo,Article\n151,600,1,A1\n151,600,2,A2\n151,601,1,A1"),
            });

            // A flag on any record, including a related file's record, would make the loader save
            // nothing.
            Assert.DoesNotContain(read, m => m.HasError || m.RelatedMasterFiles.Any(r => r.HasError));
            Assert.Empty(_service.SaveUpdate(read).Errors);
            var rows = Query("SELECT order_id, line_no FROM algbatchinput WHERE batch_id = '151' ORDER BY order_id, line_no").Rows.Cast<DataRow>();
            Assert.Equal(new[] { "600/0", "600/1", "600/2", "601/0", "601/1" }, rows.Select(r => r["order_id"] + "/" + r["line_no"]));
        }

        [Fact]
        public void ABatchIdAlreadyUsedForTheClientIsRefusedAndWritesNothing()
        {
            // The first save must succeed and order LG04, so that batch 121 is taken before the
            // second save.
            OrderNumber(Save("StockEntry", "D0", "BatchID,Period,Variant\n121,202401,1", "RelatedId,OrderId,LineNo,Value1\n121,410,1,1"), "LG04");

            var second = Save("StockWithdrawal", "D0", "BatchID,Period,Variant\n121,202401,1", "RelatedId,OrderId,LineNo,Value1\n121,411,1,1");

            Assert.Contains(second.Errors, e => e.Contains("the batch id: 121, is duplicated"));
            // Only the first save's row remains, with StockEntry's type 49. The refused
            // StockWithdrawal left no row with type 46.
            Assert.Equal(new[] { "49" }, Query("SELECT trans_type FROM algbatchinput WHERE batch_id = '121'").Rows.Cast<DataRow>().Select(r => r["trans_type"]));
        }

        [Fact]
        public void AnErrorLineInTheOrdersLogReachesTheResult()
        {
            // The program writes one ERROR line into the GL07 order's log while the save waits on
            // that order.
            var result = WithReportProgram("GL07", report => report.API.WriteLog("10:02:11 Row 2 ERROR : Account 9999 is not valid" + Environment.NewLine),
                () => Save("PostingGl", "A0", "BatchID,Period,Interface,Variant\n131,202401,BI,1", "RelatedId,SequenceNo,Account,Amount\n131,1,9999,5"));

            // The error in the result keeps the text from "ERROR :" onward, without the time and
            // row prefix.
            Assert.Contains("ERROR : Account 9999 is not valid", result.Errors);
        }

        [Fact]
        public void AnOrderWhoseProcessFailedIsReportedAsACriticalError()
        {
            // StopReport makes the LG04 order's process fail.
            var result = WithReportProgram("LG04", report => report.StopReport("Illegal period"),
                () => Save("StockEntry", "D0", "BatchID,Period,Variant\n141,202401,1", "RelatedId,OrderId,LineNo,Value1\n141,420,1,1"));

            Assert.Contains(result.Errors, e => e.Contains("LG04 process with order number") && e.Contains("critical error"));
            // A failed order gives a critical error instead of the order-number message.
            Assert.DoesNotContain(result.Messages, m => m.Contains("Order number"));
        }
    }
}
