using System;
using System.Collections.Generic;
using Agresso.ServerExtension;
using CALVAREN.Common.CommonStructures;
using System.Data;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Service;
using Xunit;

namespace CALVAREN.Tests
{
    [Collection("ErpDatabase")]
    public class BatchInputTests
    {
        private readonly CALVARENService _service = new CALVARENService();

        public BatchInputTests(ErpDatabaseFixture database)
        {
            CalvarenContext.AttributeDefinitions = _service.GetAttributeDefinitions("EN");
        }

        /// <summary>
        /// A master file of the definition with the given "Field=value;..." values, and its related master files
        /// given as "Lines|Field=value;...".
        /// </summary>
        private static IMasterFile MasterFile(string name, string attributeId, string values, params string[] lines)
        {
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition(name, AttributeHelper.GetAttributeById(attributeId));
            var masterFile = Fill((IMasterFile)definition.ShallowClone(), definition, values);
            foreach (var line in lines.Select(l => l.Split('|')))
            {
                var lineDefinition = definition.RelatedMasterFiles.Single(r => r.MasterFileName == name + "_" + line[0]);
                var related = Fill((IRelatedMasterFile)lineDefinition.ShallowClone(), lineDefinition, line[1]);
                related.ParentMasterFile = masterFile;
                masterFile.RelatedMasterFiles.Add(related);
            }
            return masterFile;
        }

        private static T Fill<T>(T masterFile, IMasterFileBase definition, string values) where T : IMasterFileBase
        {
            foreach (var pair in values.Split(';').Select(v => v.Split(new[] { '=' }, 2)))
            {
                var field = definition.Fields.Single(f => f.FieldName == pair[0]).ShallowClone();
                field.OwnerMasterFile = masterFile;
                field.SetValue(pair[1]);
                masterFile.Fields.Add(field);
            }
            return masterFile;
        }

        private DataTable Query(string sql) => _service.GetDataSet(sql).Tables[0];

        private static int OrderNumber(SaveUpdateResult result, string report)
        {
            var message = Assert.Single(result.Messages, m => m.StartsWith(report + " Order number: "));
            return int.Parse(message.Substring((report + " Order number: ").Length));
        }

        /// <summary>A report program the report server runs for an order of the report while the test runs.</summary>
        private sealed class ReportProgram : ServerProgramBase
        {
            private readonly Action<IReport> _run;
            public ReportProgram(Action<IReport> run) { _run = run; }
            public override void Run() => _run(Report);
        }

        private SaveUpdateResult SaveWithReportProgram(string report, Action<IReport> run, IMasterFile masterFile)
        {
            ReportServer.Programs[report] = () => new ReportProgram(run);
            try
            {
                return _service.SaveUpdate(new List<IMasterFile> { masterFile });
            }
            finally
            {
                ReportServer.Programs.Remove(report);
            }
        }

        [Theory]
        [InlineData("GoodsReceived", "MFLPO", "LG04", "algbatchinput", "trans_type", "51", "", "Lines|RelatedId=T1;OrderId=100;LineNo=1;Value1=5;Warehouse=W1", "Lines|RelatedId=T1;OrderId=100;LineNo=2;Value1=1;Warehouse=W1")]
        [InlineData("PurchaseOrder", "MFLPO", "LG04", "algbatchinput", "trans_type", "41", "", "Header|RelatedId=T2;OrderId=200;AparId=10001", "Lines|RelatedId=T2;OrderId=200;LineNo=1;Article=A1")]
        [InlineData("SalesOrder", "A4", "LG04", "algbatchinput", "trans_type", "42", "", "Header|RelatedId=T3;OrderId=300", "Lines|RelatedId=T3;OrderId=300;LineNo=1;Article=A1")]
        [InlineData("StockEntry", "D0", "LG04", "algbatchinput", "trans_type", "49", "", "Lines|RelatedId=T4;OrderId=400;LineNo=1;Article=A1;Value1=3")]
        [InlineData("StockWithdrawal", "D0", "LG04", "algbatchinput", "trans_type", "46", "", "Lines|RelatedId=T5;OrderId=500;LineNo=1;Article=A1;Value1=2")]
        [InlineData("PostingGl", "A0", "GL07", "acrbatchinput", "interface", "BI", ";Interface=BI", "Lines|RelatedId=T6;SequenceNo=1;Account=1000;Amount=10", "Lines|RelatedId=T6;SequenceNo=2;Account=1000;Amount=-10")]
        public void EachBatchInputCaseWritesItsRowsAndEndsWithTheOrderNumber(string name, string attributeId, string report, string table, string column, string value, string values, params string[] lines)
        {
            var batchId = lines[0].Split('=')[1].Split(';')[0];
            var result = _service.SaveUpdate(new List<IMasterFile> { MasterFile(name, attributeId, "BatchID=" + batchId + ";Period=202401;Variant=1" + values, lines) });

            Assert.Empty(result.Errors);
            var orderNo = OrderNumber(result, report);
            var rows = Query("SELECT " + column + " FROM " + table + " WHERE client = 'EN' AND batch_id = '" + batchId + "'").Rows.Cast<DataRow>().ToList();
            Assert.Equal(lines.Length, rows.Count);
            Assert.All(rows, r => Assert.Equal(value, r[column].ToString()));
            Assert.Equal(report, Query("SELECT report_name FROM acrrepord WHERE orderno = " + orderNo).Rows[0]["report_name"]);
        }

        [Fact]
        public void GoodsReceivedLinesAndTheReportParametersAreReadBack()
        {
            var result = _service.SaveUpdate(new List<IMasterFile> { MasterFile("GoodsReceived", "MFLPO", "BatchID=G1;Period=202403;Variant=1;StopOnErr=true",
                "Lines|RelatedId=G1;OrderId=110;LineNo=3;Value1=4;Warehouse=MAIN;UnitPrice=2.5") });

            var orderNo = OrderNumber(result, "LG04");
            var row = Query("SELECT order_id, line_no, value_1, warehouse, unit_price FROM algbatchinput WHERE batch_id = 'G1'").Rows.Cast<DataRow>().Single();
            Assert.Equal(110L, Convert.ToInt64(row["order_id"]));
            Assert.Equal(3, Convert.ToInt32(row["line_no"]));
            Assert.Equal(4.0, Convert.ToDouble(row["value_1"]));
            Assert.Equal("MAIN", row["warehouse"]);
            Assert.Equal(2.5, Convert.ToDouble(row["unit_price"]));
            var parameters = Query("SELECT param_name, param_value FROM acrrepordpar WHERE orderno = " + orderNo).Rows.Cast<DataRow>()
                .ToDictionary(r => r["param_name"].ToString(), r => r["param_value"].ToString());
            Assert.Equal("G1", parameters["batch_id"]);
            Assert.Equal("202403", parameters["period"]);
            Assert.Equal("51", parameters["trans_type"]);
            Assert.Equal("True", parameters["stop_on_err"]);
            Assert.Equal("DEFAULT", parameters["server_queue"]);
        }

        [Fact]
        public void PostingLinesAreReadBackFromTheTransactionBatchInput()
        {
            var result = _service.SaveUpdate(new List<IMasterFile> { MasterFile("PostingGl", "A0", "BatchID=P1;Period=202402;Interface=BI;Variant=1",
                "Lines|RelatedId=P1;SequenceNo=1;Account=1000;Dim1=100;Amount=25;TransType=GL;VoucherType=GL;Description=Opening",
                "Lines|RelatedId=P1;SequenceNo=2;Account=1000;Dim1=200;Amount=-25;TransType=GL;VoucherType=GL;Description=Opening") });

            OrderNumber(result, "GL07");
            var rows = Query("SELECT account, dim_1, amount, trans_type, description, period FROM acrbatchinput WHERE batch_id = 'P1' ORDER BY dim_1").Rows.Cast<DataRow>().ToList();
            Assert.Equal(new[] { "100", "200" }, rows.Select(r => r["dim_1"].ToString()));
            Assert.Equal(new[] { 25.0, -25.0 }, rows.Select(r => Convert.ToDouble(r["amount"])));
            Assert.All(rows, r => Assert.Equal("Opening", r["description"]));
        }

        [Fact]
        public void ABatchIdAlreadyUsedForTheClientIsRefusedAndWritesNothing()
        {
            var first = _service.SaveUpdate(new List<IMasterFile> { MasterFile("StockEntry", "D0", "BatchID=D1;Period=202401;Variant=1", "Lines|RelatedId=D1;OrderId=410;LineNo=1;Value1=1") });
            OrderNumber(first, "LG04");

            var second = _service.SaveUpdate(new List<IMasterFile> { MasterFile("StockWithdrawal", "D0", "BatchID=D1;Period=202401;Variant=1", "Lines|RelatedId=D1;OrderId=411;LineNo=1;Value1=1") });

            Assert.Contains(second.Errors, e => e.Contains("the batch id: D1, is duplicated"));
            Assert.Equal(1, Query("SELECT batch_id FROM algbatchinput WHERE batch_id = 'D1'").Rows.Count);
        }

        [Fact]
        public void AnErrorLineInTheOrdersLogReachesTheResult()
        {
            var result = SaveWithReportProgram("GL07", report => report.API.WriteLog("10:02:11 Row 2 ERROR : Account 9999 is not valid" + Environment.NewLine),
                MasterFile("PostingGl", "A0", "BatchID=E1;Period=202401;Interface=BI;Variant=1", "Lines|RelatedId=E1;SequenceNo=1;Account=9999;Amount=5"));

            Assert.Contains("ERROR : Account 9999 is not valid", result.Errors);
        }

        [Fact]
        public void AnOrderWhoseProcessFailedIsReportedAsACriticalError()
        {
            var result = SaveWithReportProgram("LG04", report => report.StopReport("Illegal period"),
                MasterFile("StockEntry", "D0", "BatchID=C1;Period=202401;Variant=1", "Lines|RelatedId=C1;OrderId=420;LineNo=1;Value1=1"));

            Assert.Contains(result.Errors, e => e.Contains("LG04 process with order number") && e.Contains("critical error"));
            Assert.DoesNotContain(result.Messages, m => m.Contains("Order number"));
        }
    }
}
