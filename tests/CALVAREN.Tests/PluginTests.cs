/*
 * Drives the plug-in's screens and server programs as the hosting ERP does, against the shared
 * fixture database. Screens open through TopGenScreen as forms. The tests set values, row marks,
 * uploads and actions on them, then read the results back from the form's tables, its dialogs or
 * the database. Server programs run under a ServerAPI that StartReport installs as current, and
 * the printed report is captured in a StringWriter. Downloads are captured by pointing HttpContext
 * at an in-memory worker request, and private members are reached by reflection. Where a server
 * program stops at the licence check, the tests repeat its later steps themselves: they read back
 * the request the screen stored, write it as a workbook and load it again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Agresso.Foundation;
using Agresso.Interface.TopGenExtension;
using Agresso.Interface.TopGenExtension.UseCase;
using Agresso.ServerExtension;
using CALVAREN.ACT;
using CALVAREN.ACT.Screen.Generate;
using CALVAREN.ACT.Screen.Load;
using CALVAREN.ACT.Screen.Settings;
using CALVAREN.Common;
using CALVAREN.Common.Log;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Writer;
using OfficeOpenXml;
using System.IO.Compression;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace CALVAREN.Tests
{
    /// <summary>The plug-in as the ERP hosts it: its screens (TMFL01-03) and server programs (CALVAREN04-07).</summary>
    [Collection("ErpDatabase")]
    public class PluginTests
    {
        private readonly ErpDatabaseFixture _database;

        public PluginTests(ErpDatabaseFixture database)
        {
            _database = database;
            // Each test starts as a freshly started ERP process: no settings cached yet.
            typeof(SettingsManager).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Every screen opens for client "EN", the client the fixture gives the session.
        /// </summary>
        private static StandInForm Open(string screenId, IProjectUseCase useCase, IProjectTopGen controller) =>
            TopGenScreen.Open(screenId, useCase, controller, "EN");

        private static StandInForm OpenSettings() => Open("TMFL01", new SettingsUseCase(), new SettingsUiController());

        /// <summary>
        /// "client" is set first, so a caller's own "client" entry replaces it. ServerAPI.Current
        /// is set before the report is built, and tests read the printed output back from its
        /// ReportOutput.
        /// </summary>
        private static StandInReport StartReport(string name, Dictionary<string, string> parameters)
        {
            var server = new ServerAPI { ReportOutput = new StringWriter() };
            server.Parameters["client"] = "EN";
            foreach (var p in parameters)
                server.Parameters[p.Key] = p.Value;
            ServerAPI.Current = server;
            return new StandInReport(name, "EN", null);
        }

        /// <summary>
        /// Finds a non-public instance method by name. If none matches, GetMethod returns null and
        /// the call fails with a NullReferenceException. An exception the method throws arrives
        /// wrapped in a TargetInvocationException.
        /// </summary>
        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        private static StandInForm OpenGenerate(string masterFile)
        {
            var form = Open("TMFL02", new GenerateUseCase(), new GenerateUiController());
            // The master file chosen in row 0 of header_table is the one the generate actions work
            // on.
            form.SetValue("header_table", "masterfile", 0, masterFile);
            return form;
        }

        private static string DialogText(StandInForm form, string dialog)
        {
            var section = (StandInSection)form.GetSection(dialog);
            // Returns null when the dialog is closed, so tests can assert that no dialog was
            // shown; otherwise it returns the title of the first inner section, which carries the
            // message.
            return section.IsOpen ? section.Sections.First().Title : null;
        }

        private static int Count(string sql)
        {
            // Starts at -1, which stays when the read sets nothing, so a failed read is not
            // mistaken for a real zero.
            var count = -1;
            DatabaseContext.Current.ReadValue(sql, ref count);
            return count;
        }

        /// <summary>Clicks the download dialog's link as the browser does and returns the file the screen sends.</summary>
        private static byte[] Download(StandInForm form)
        {
            // Single throws unless the dialog holds exactly one link.
            var link = ((StandInSection)form.GetSection("DownloadTree")).TreeNodes.Single();
            var request = new DownloadRequest();
            // The screen writes its file into the current HTTP response, which with this context
            // ends up in the request's Body. The finally block resets it so no later code sees
            // this request.
            HttpContext.Current = new HttpContext(request);
            try { form.ClickTree(link.Command); }
            finally { HttpContext.Current = null; }
            return request.Body.ToArray();
        }

        private sealed class DownloadRequest : SimpleWorkerRequest
        {
            public readonly MemoryStream Body = new MemoryStream();
            public DownloadRequest() : base("/", Path.GetTempPath(), "download", string.Empty, new StringWriter()) { }
            /// <summary>
            /// Reporting the client as connected lets the response be written; each chunk sent from
            /// memory is appended to Body, which Download returns.
            /// </summary>
            public override bool IsClientConnected() => true;
            public override void SendResponseFromMemory(byte[] data, int length) => Body.Write(data, 0, length);
        }

        /// <summary>A workbook for the master file as the generator writes it.</summary>
        private static byte[] Workbook(string masterFile)
        {
            // The generator writes with the context refreshed, as the generate screen leaves it.
            Factory.CreateObject<CALVAREN.Common.Interface.IContextHandler>().RefreshContext();
            var ui = Factory.CreateObject<IUiDefinition>().GetUiDefinition(masterFile);
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition(masterFile);
            // The arguments after the definition are the data rows, accepted values, workbook
            // protection and password, as the calls with a deserialized request further down show.
            // Here the workbook gets no rows and no protection.
            using (var writer = Factory.CreateObject<IExcelWriter>())
            using (var package = writer.Write(ui, definition, new Definition.Structures.IMasterFile[0], false, false, string.Empty))
                return package.GetAsByteArray();
        }

        [Fact]
        public void SettingsScreenShowsTheSavedSettingsWhenReopened()
        {
            var form = OpenSettings();
            var header = form.Data.Tables["dtlHeader"];
            // A value unlike the stored one makes the save observable: a stored "321" gives "322",
            // and anything else gives "321".
            var stored = header.Rows[0]["max_hlptab_items"].ToString();
            var changed = stored == "321" ? "322" : "321";

            form.SetValue("dtlHeader", "date_format", 0, 1);
            form.SetValue("dtlHeader", "max_hlptab_items", 0, changed);
            form.Save();

            // A second form is opened, so the values checked come from the saved settings and not
            // from the edited form.
            var reopened = OpenSettings().Data.Tables["dtlHeader"].Rows[0];
            Assert.Equal(1, reopened["date_format"]);
            Assert.Equal(changed, reopened["max_hlptab_items"]);
            Assert.Equal("CALVAREN 7.0.2.25070", OpenSettings().Data.Tables["dtlLicense"].Rows[0]["version"]);
        }

        [Fact]
        public void SkippingAttributeValidationSkipsAndLocksAccountRuleValidation()
        {
            var form = OpenSettings();
            // Cleared first, so the "1" checked below can only come from turning skip_attr_val on.
            form.SetValue("dtlHeader", "skip_acc_rule_val", 0, "0");

            form.SetValue("dtlHeader", "skip_attr_val", 0, "1");

            Assert.Equal("1", form.Data.Tables["dtlHeader"].Rows[0]["skip_acc_rule_val"]);
            // The field stays locked while attribute validation is skipped, and clearing
            // skip_attr_val unlocks it.
            Assert.True(form.GetField("Header", "skip_acc_rule_val").IsReadOnly);
            form.SetValue("dtlHeader", "skip_attr_val", 0, "0");
            Assert.False(form.GetField("Header", "skip_acc_rule_val").IsReadOnly);
        }

        [Fact]
        public void SettingsWithANonNumberForMaxHelpTabItemsAreNotSavedAndTheErrorIsShown()
        {
            var form = OpenSettings();
            var stored = form.Data.Tables["dtlHeader"].Rows[0]["max_hlptab_items"];

            // The form accepts the text; the failure comes at Save, as a FormatException shown in
            // the exception dialog.
            form.SetValue("dtlHeader", "max_hlptab_items", 0, "many");
            form.Save();

            var dialog = (StandInSection)form.GetSection("ExceptionDialog");
            Assert.True(dialog.IsOpen);
            Assert.Contains("FormatException", dialog.Sections.First().Title);
            // The row is set back to the stored value, so the rejected text is neither saved nor
            // kept on screen.
            Assert.Equal(stored, form.Data.Tables["dtlHeader"].Rows[0]["max_hlptab_items"]);
        }

        [Fact]
        public void LoadScreenRefusesAWorkbookThatIsNotXlsxAndStoresNothing()
        {
            var form = Open("TMFL03", new LoadUseCase(), new LoadUiController());

            form.UploadFile("Header", "masterfiles.xls", new byte[] { 1, 2, 3 });
            form.CallAction("Load");

            var dialog = (StandInSection)form.GetSection("ExceptionDialog");
            Assert.True(dialog.IsOpen);
            Assert.Equal("Only .xlsx extension files are supported", dialog.Sections.First().Title);
            // An empty amflblob shows that the refused file was not stored.
            var blobs = -1;
            DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM amflblob", ref blobs);
            Assert.Equal(0, blobs);
        }

        [Fact]
        public void TheLicenceCheckRefusesAnUnreadableStoredLicenceAndLogsIt()
        {
            // An unparsable licence row; the finally block deletes every licence row so later
            // tests do not meet it.
            DatabaseContext.Current.Execute("INSERT INTO amfllicence (licence) VALUES ('not a licence')");
            try
            {
                var report = StartReport("CALVAREN07", new Dictionary<string, string>());
                // The logger writes into this report's log, which the asserts read.
                Logger.Instance.Initialize(report);

                var (valid, demo) = LicenseValidator.ValidateLicense(report.DbAPI, "EN");

                Assert.False(valid);
                Assert.False(demo);
                Assert.Contains("Cannot parse the license found in table: not a licence", report.Log.ToString());
                Assert.Contains("against LANLERIO server", report.Log.ToString());
            }
            finally
            {
                DatabaseContext.Current.Execute("DELETE FROM amfllicence");
            }
        }

        [Fact]
        public void CustomXmlUploaderStopsAtTheLicenceRefusalAndInstallsNothing()
        {
            // The trailing separator lets a file name be appended directly, as on the line below.
            var import = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(import);
            File.WriteAllText(import + "Supplier.xml", "<MasterFile />");
            // The import folder is given through this variable, and the finally block clears it
            // again.
            Environment.SetEnvironmentVariable("AGRESSO_IMPORT", import);
            try
            {
                var report = StartReport("CALVAREN06", new Dictionary<string, string> { ["file_name"] = "Supplier.xml" });
                var program = new CustomXmlUploader();

                program.Initialize(report);
                program.Run();
                program.End();

                // No installed Supplier template, a licence message in the printed output and no
                // upload line in the log together show that Run stopped before installing.
                var installed = -1;
                DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM amfltemplate WHERE name = 'Supplier'", ref installed);
                Assert.Equal(0, installed);
                Assert.Contains("license", ((StringWriter)ServerAPI.Current.ReportOutput).ToString());
                Assert.DoesNotContain("Uploaded 'Supplier' customization", report.Log.ToString());
            }
            finally
            {
                Environment.SetEnvironmentVariable("AGRESSO_IMPORT", null);
                Directory.Delete(import, true);
            }
        }

        [Fact]
        public void MasterFileGeneratorStoresTheWorkbookAsAReportResultFileOfItsOrder()
        {
            StartReport("CALVAREN05", new Dictionary<string, string> { ["orderno"] = "7005" });
            // Without its writer and retriever: only the storing of the finished workbook is tested.
            var generator = (MasterFileGenerator)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MasterFileGenerator));
            // StoreFile uses this field as the description of the file it stores, as the asserts
            // below check.
            typeof(MasterFileGenerator).GetField("_fileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(generator, "Supplier.xlsx");
            var workbook = Encoding.ASCII.GetBytes("workbook bytes");

            // Two calls leave two result files, so a second call adds a file rather than replacing
            // the first.
            Call(generator, "StoreFile", workbook);
            Call(generator, "StoreFile", workbook);

            var files = ReportResultFiles.Get("CALVAREN05", 7005);
            Assert.Equal(2, files.Count);
            Assert.All(files, f => Assert.Equal("Supplier.xlsx", f.Description));
            Assert.Equal(workbook, files[1].Content);
        }

        [Fact]
        public void ExistingDocumentArchiveRowsOfASecondWorkbookAreGroupedByTheirOwnSequenceOnly()
        {
            // Builds a TransactionDocumentArchive master file with only TransactionId and
            // SequenceNo, both string fields.
            CALVAREN.Definition.Structures.IMasterFile Document(string transaction, string sequence)
            {
                var document = new CALVAREN.Internal.Implementation.MasterFile { MasterFileName = "TransactionDocumentArchive", DisplayName = "Documents" };
                foreach (var (name, value) in new[] { ("TransactionId", transaction), ("SequenceNo", sequence) })
                    document.Fields.Add(new CALVAREN.Internal.Implementation.Field { FieldName = name, FieldType = typeof(string), Value = value, OwnerMasterFile = document });
                return document;
            }
            // Writes the two field headers into row 3, columns 2 and 3, and then lets
            // ExistingDataHandler insert the documents into that workbook.
            ExcelWorksheet Export(params CALVAREN.Definition.Structures.IMasterFile[] documents)
            {
                var sheet = new ExcelPackage().Workbook.Worksheets.Add("Documents");
                sheet.Cells[3, 2].Value = "TransactionId";
                sheet.Cells[3, 3].Value = "SequenceNo";
                new CALVAREN.Writer.Excel.Handlers.ExistingDataHandler().InsertExistingMasterFiles(sheet.Workbook, documents);
                return sheet;
            }

            // The first export, four sequence rows of one transaction, is discarded; it runs so
            // that the second export follows one that had rows to group.
            Export(Document("T1", "0"), Document("T1", "1"), Document("T1", "2"), Document("T1", "3"));
            var second = Export(Document("T2", "0"));

            // The header rows above the data (row 5 on) are never grouped.
            Assert.All(new[] { 2, 3, 4 }, row => Assert.Equal(0, second.Row(row).OutlineLevel));
        }

        [Fact]
        public void SetupCheckerReportsClientsThatDoNotExistAndTheSourceClientItself()
        {
            var report = StartReport("CALVAREN07", new Dictionary<string, string>());
            Logger.Instance.Initialize(report);
            var checker = new SetupChecker();
            var fields = typeof(SetupChecker);
            // The private fields that CheckClients reads are set directly, bypassing the checker's
            // own setup.
            fields.GetField("sourceClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, "EN");

            // The list holds an unknown client and the source client itself; CheckClients returns
            // false.
            fields.GetField("clients", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, new List<string> { "ZZ", "EN" });
            Assert.False((bool)Call(checker, "CheckClients"));
            // This time only unknown clients; false again, and the log names both of them.
            fields.GetField("clients", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, new List<string> { "ZZ", "YY" });
            Assert.False((bool)Call(checker, "CheckClients"));

            Assert.Contains("You cannot compare source client \"EN\" against itself", report.Log.ToString());
            Assert.Contains("Invalid clients: ZZ, YY", report.Log.ToString());
        }

        [Fact]
        public void PdfWriterDocumentsTheChosenFieldsPageByPage()
        {
            // Builds 150 fields with the first `selected` of them chosen, so the two PDFs differ
            // only in how many fields are chosen.
            IUiMasterFile MasterFile(int selected)
            {
                var ui = Factory.CreateObject<IUiMasterFile>();
                ui.MasterFileName = "Supplier";
                ui.DisplayName = "Supplier";
                ui.Fields = Enumerable.Range(0, 150).Select(i =>
                {
                    var field = Factory.CreateObject<IUiField>();
                    field.FieldName = "Field" + i;
                    field.DisplayName = "Field " + i;
                    field.Type = "String";
                    field.Mandatory = Mandatory.Never;
                    field.IsSelected = i < selected;
                    return field;
                }).ToList();
                return ui;
            }

            // Splitting gives one piece more than there are matches of "/Type/Page", and the page
            // tree's "/Type/Pages" matches too, so two are subtracted. For example, a one-page PDF
            // with one page tree has two matches, three pieces, and gives 1.
            int Pages(byte[] pdf) => Encoding.ASCII.GetString(pdf).Split(new[] { "/Type/Page" }, StringSplitOptions.None).Length - 1 - 1;

            var writer = Factory.CreateObject<IPdfWriter>();
            var few = writer.GeneratePdf(MasterFile(3));
            var many = writer.GeneratePdf(MasterFile(150));

            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(few, 0, 8));
            Assert.Equal(1, Pages(few));
            // 150 chosen fields spread over several pages; only a lower bound is checked.
            Assert.True(Pages(many) >= 3);
        }

        [Fact]
        public void GenerateCsvSendsAZipWithTheHeaderLineOfEachSheet()
        {
            var form = OpenGenerate("Supplier");

            form.CallAction("GenerateCsv");

            using (var zip = new ZipArchive(new MemoryStream(Download(form))))
            {
                var main = zip.Entries.Single(e => e.Name == "Supplier_A5.csv");
                var header = new StreamReader(main.Open()).ReadToEnd();
                // The main sheet's file starts with its header line, whose first columns are
                // SupplierID and SupplierName.
                Assert.StartsWith("SupplierID,SupplierName", header);
                Assert.Contains(zip.Entries, e => e.Name == "Supplier_Address.csv");
            }
        }

        [Fact]
        public void GeneratePdfSendsThePdfOfTheChosenFields()
        {
            var form = OpenGenerate("Supplier");

            form.CallAction("GeneratePdf");

            Assert.Equal("%PDF", Encoding.ASCII.GetString(Download(form), 0, 4));
        }

        [Fact]
        public void GenerateExcelStoresTheRequestAndOrdersCalvaren05()
        {
            var form = OpenGenerate("Supplier");
            // filter_table starts empty, so the added row is row 0.
            form.AddRow("filter_table");
            form.SetValue("filter_table", "masterfile", 0, "Supplier");
            form.SetValue("filter_table", "field", 0, "SupplierName");
            form.SetValue("filter_table", "operator", 0, "Like");
            form.SetValue("filter_table", "value", 0, "First%");
            // Counted beforehand, so the check below sees exactly one new order.
            var orders = Count("SELECT COUNT(*) FROM acrrepord WHERE report_name = 'CALVAREN05'");

            form.CallAction("GenerateExcel");

            Assert.StartsWith("Server process started. OrderId: ", DialogText(form, "Simple"));
            Assert.Equal(orders + 1, Count("SELECT COUNT(*) FROM acrrepord WHERE report_name = 'CALVAREN05'"));
            string id = null;
            // The newest order's generate_id parameter is the id under which the screen stored the
            // request in amflgenerate.
            DatabaseContext.Current.ReadValue("SELECT param_value FROM acrrepordpar WHERE param_name = 'generate_id' ORDER BY orderno DESC", ref id);
            var request = Encoding.UTF8.GetString(DatabaseContext.Current.GetBlob("amflgenerate", "blob", "id = '" + id + "'"));
            // The stored request is JSON that names the master file and carries the filter value.
            Assert.Contains("\"MasterFileName\":\"Supplier\"", request);
            Assert.Contains("\"Value\":\"First%\"", request);
        }

        [Fact]
        public void GenerateExcelKeepsItsFilterWhenAnotherUserOpensTheGenerateScreen()
        {
            var form = OpenGenerate("Supplier");
            form.AddRow("filter_table");
            form.SetValue("filter_table", "masterfile", 0, "Supplier");
            form.SetValue("filter_table", "field", 0, "SupplierName");
            form.SetValue("filter_table", "operator", 0, "Like");
            form.SetValue("filter_table", "value", 0, "First%");
            // A second generate form for another master file, as another user would open it; the
            // first form's order must still carry its own filter.
            OpenGenerate("Customer");

            form.CallAction("GenerateExcel");

            Assert.StartsWith("Server process started. OrderId: ", DialogText(form, "Simple"));
            string id = null;
            DatabaseContext.Current.ReadValue("SELECT param_value FROM acrrepordpar WHERE param_name = 'generate_id' ORDER BY orderno DESC", ref id);
            var request = Encoding.UTF8.GetString(DatabaseContext.Current.GetBlob("amflgenerate", "blob", "id = '" + id + "'"));
            Assert.Contains("\"MasterFileName\":\"Supplier\"", request);
            Assert.Contains("\"Value\":\"First%\"", request);
        }

        [Fact]
        public void GenerateExcelWithAListFilterWithoutSeparatorOrdersNothing()
        {
            var form = OpenGenerate("Supplier");
            form.AddRow("filter_table");
            form.SetValue("filter_table", "masterfile", 0, "Supplier");
            form.SetValue("filter_table", "field", 0, "SupplierID");
            form.SetValue("filter_table", "operator", 0, "InList");
            form.SetValue("filter_table", "value", 0, "10001");
            var orders = Count("SELECT COUNT(*) FROM acrrepord");

            form.CallAction("GenerateExcel");

            Assert.StartsWith("Invalid filter value 10001 for field Supplier id", DialogText(form, "Simple"));
            // All orders are counted, so no report of any kind was ordered for the rejected
            // filter.
            Assert.Equal(orders, Count("SELECT COUNT(*) FROM acrrepord"));
        }

        [Fact]
        public void AFieldsTemplateReappliesTheSelectionAndFilters()
        {
            var form = OpenGenerate("Supplier");
            var shortName = form.Data.Tables["tab_fields_Supplier"].Select("fieldName = 'ShortName'")[0];
            // Marks ShortName among the chosen Supplier fields; the template downloaded below must
            // bring this mark back.
            form.MarkRow("tab_fields_Supplier", form.Data.Tables["tab_fields_Supplier"].Rows.IndexOf(shortName), true);
            form.AddRow("filter_table");
            form.SetValue("filter_table", "masterfile", 0, "Supplier");
            form.SetValue("filter_table", "field", 0, "ShortName");
            form.SetValue("filter_table", "operator", 0, "Like");
            form.SetValue("filter_table", "value", 0, "FIR%");
            form.CallAction("GenerateFieldsTemplate");
            var template = Download(form);

            // The template is uploaded on a screen opened for another master file, and the upload
            // switches that screen to Supplier.
            var other = OpenGenerate("Account");
            other.UploadFile("TemplateUploadSection", "template.xml", template);

            Assert.Equal("Supplier", other.Data.Tables["header_table"].Rows[0]["masterfile"]);
            Assert.Equal(true, other.Data.Tables["tab_fields_Supplier"].Select("fieldName = 'ShortName'")[0]["_mark_row_column"]);
            // HeadOffice was not marked on the first screen and stays unmarked after the template
            // is applied.
            Assert.Equal(false, other.Data.Tables["tab_fields_Supplier"].Select("fieldName = 'HeadOffice'")[0]["_mark_row_column"]);
            var filter = other.Data.Tables["filter_table"].Rows.Cast<DataRow>().Single();
            Assert.Equal("ShortName", filter["field"]);
            Assert.Equal("FIR%", filter["value"]);
        }

        [Fact]
        public void LoadScreenStoresTheWorkbookAndOrdersCalvaren04()
        {
            var form = Open("TMFL03", new LoadUseCase(), new LoadUiController());
            var blobs = Count("SELECT COUNT(*) FROM amflblob");

            form.UploadFile("Header", "Supplier.xlsx", Workbook("Supplier"));
            // A workbook written by the current generator raises no version question, so the load
            // can go ahead.
            Assert.Null(DialogText(form, "YesNoDialog"));
            form.CallAction("Load");

            Assert.StartsWith("Server process started. OrderId: ", DialogText(form, "Simple"));
            Assert.Equal(blobs + 1, Count("SELECT COUNT(*) FROM amflblob"));
            // The order's blob_id parameter points at a stored blob with the uploaded file name,
            // which ties the order to the workbook.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM acrrepordpar p INNER JOIN amflblob b ON b.id = p.param_value WHERE p.param_name = 'blob_id' AND b.file_name = 'Supplier.xlsx'"));
        }

        [Fact]
        public void LoadScreenClearedAfterAnUploadStoresAndOrdersNothing()
        {
            var form = Open("TMFL03", new LoadUseCase(), new LoadUiController());
            var blobs = Count("SELECT COUNT(*) FROM amflblob");

            form.UploadFile("Header", "Supplier.xlsx", Workbook("Supplier"));
            // Clear drops the upload, so Load has nothing to store or order and shows no dialog.
            form.Clear();
            form.CallAction("Load");

            Assert.Null(DialogText(form, "Simple"));
            Assert.Equal(blobs, Count("SELECT COUNT(*) FROM amflblob"));
        }

        [Fact]
        public void LoadScreenWarnsAboutAWorkbookOfAnotherVersion()
        {
            byte[] workbook;
            // Cell (5, 2) of the control sheet is changed so that the workbook looks written by
            // another version.
            using (var package = new ExcelPackage(new MemoryStream(Workbook("Supplier"))))
            {
                package.Workbook.Worksheets["_mflcontrol"].Cells[5, 2].Value = "7.0.1.24000";
                workbook = package.GetAsByteArray();
            }
            var form = Open("TMFL03", new LoadUseCase(), new LoadUiController());
            var orders = Count("SELECT COUNT(*) FROM acrrepord");

            form.UploadFile("Header", "Supplier.xlsx", workbook);

            // The upload alone raises the question dialog, and no order is placed while it is
            // open.
            Assert.StartsWith("This excel was made in a different version of the CALVAREN.", DialogText(form, "YesNoDialog"));
            Assert.Equal(orders, Count("SELECT COUNT(*) FROM acrrepord"));
        }

        [Fact]
        public void SetupCheckerReportsTheRelationSettingsThatDifferBetweenClients()
        {
            // The seed's second client E2 holds B0 and C1; the relation is optional there.
            DatabaseContext.Current.Execute("INSERT INTO aglrelation (client, attribute_id, rel_attr_id, description, status, required, flag, percent_set, duplicates, dim_v1_txt, period_id, sort_order) VALUES ('E2', 'B0', 'C1', 'Project cost centre', 'N', 'O', '', 0, 0, '', 'N', 1)");
            try
            {
                var report = StartReport("CALVAREN07", new Dictionary<string, string>());
                Logger.Instance.Initialize(report);
                var checker = new SetupChecker();
                typeof(SetupChecker).GetField("sourceClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, "EN");
                // The checker works on B0, whose definition is taken from source client EN's
                // attribute definitions.
                typeof(SetupChecker).GetField("attributeId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, "B0");
                var source = new CALVAREN.Service.CALVARENService().GetAttributeDefinitions("EN");

                // Compares EN's B0 relations with those of E2. The row inserted above differs in
                // whether the relation is required, and the log lists it under C1.
                Call(checker, "CheckRelations", "E2", source.Values.Single(a => a.AttributeId == "B0"), source);

                Assert.Contains("Relations defined in client \"EN\" and \"E2\" that have differences:", report.Log.ToString());
                Assert.Contains("C1 (", report.Log.ToString());
                Assert.Contains("): required", report.Log.ToString());
            }
            finally
            {
                // Removes every relation row of client E2, the inserted one included.
                DatabaseContext.Current.Execute("DELETE FROM aglrelation WHERE client = 'E2'");
            }
        }

        [Fact]
        public void MasterFileLoaderPrintsItsReportLogThroughAHelpTable()
        {
            var report = StartReport("CALVAREN04", new Dictionary<string, string>());
            Logger.Instance.Initialize(report);
            // Two lines, the second one as an error; the printed report must show both in order,
            // with the error prefix on the second.
            Logger.Instance.LogToReport("first line");
            Logger.Instance.LogToReportError("second line");
            // Built without its constructor; only _report is set, since that is what the
            // help-table steps below need.
            var loader = (MasterFileLoader)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MasterFileLoader));
            typeof(MasterFileLoader).GetField("_report", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loader, report);

            // BuildErrorTable returns a table name, InsertLogRows fills that table with the
            // report's log lines, and RunHelpReport prints them.
            var helpTable = loader.BuildErrorTable();
            loader.InsertLogRows(helpTable);
            loader.RunHelpReport("CALVAREN04", "helptab01", helpTable);

            var printed = ((StringWriter)ServerAPI.Current.ReportOutput).ToString();
            Assert.Contains("first line" + Environment.NewLine + "CALVAREN ERROR: second line", printed);
            Assert.Equal(2, Count("SELECT COUNT(*) FROM " + helpTable));
        }

        [Fact]
        public void AMandatoryFieldCannotBeLeftOutOfTheWorkbook()
        {
            var form = OpenGenerate("Supplier");
            var fields = form.Data.Tables["tab_fields_Supplier"];
            var id = fields.Rows.IndexOf(fields.Select("fieldName = 'SupplierID'")[0]);
            var shortName = fields.Rows.IndexOf(fields.Select("fieldName = 'ShortName'")[0]);

            // Unmarking the mandatory SupplierID has no effect, while marking ShortName takes
            // effect.
            form.MarkRow("tab_fields_Supplier", id, false);
            form.MarkRow("tab_fields_Supplier", shortName, true);

            Assert.Equal(true, fields.Rows[id]["_mark_row_column"]);
            Assert.Equal(true, fields.Rows[shortName]["_mark_row_column"]);
        }

        [Fact]
        public void TheLoadWithTheDefaultSettingsSavesInBatchesOfTheMasterFilesDefaultSize()
        {
            // A user who has saved no batch sizes of their own reads the default rows.
            DatabaseContext.Current.Execute("DELETE FROM amflbatchsizesetting WHERE user_name <> ''");
            // The loader instance is dropped; only what its Initialize on a CALVAREN04 report
            // leaves behind is used below.
            new MasterFileLoader().Initialize(StartReport("CALVAREN04", new Dictionary<string, string>()));
            byte[] workbook;
            using (var package = new ExcelPackage(new MemoryStream(Workbook("Supplier"))))
            {
                var sheet = package.Workbook.Worksheets["Supplier"];
                // Row 5 is the first data row; columns 2 and 3 take the supplier's id and name.
                foreach (var (column, value) in new[] { (2, "10001"), (3, "Loaded supplier"), (4, "S1") })
                    sheet.Cells[5, column].Value = value;
                workbook = package.GetAsByteArray();
            }
            var context = Factory.CreateObject<CALVAREN.Common.Interface.IContextHandler>();
            // RefreshContext here is paired with CleanContext in the finally block.
            context.RefreshContext();
            try
            {
                // What CALVAREN04 does behind the licence: the rows read, saved in chunks of the master file's batch size.
                var masterFiles = Factory.CreateObject<CALVAREN.Reader.IExcelReader>().Read(workbook).ToList();
                Assert.False(SettingsManager.GetSettings().ContinueOnError);
                // The batch size is looked up by the first master file's name among the default
                // batch-size rows kept above.
                var chunks = masterFiles.Slice(SettingsManager.GetSettings().BatchSizes[masterFiles.First().MasterFileName].BatchSize);

                // With ContinueOnError off, every chunk must save without an error.
                Assert.All(chunks, chunk => Assert.False(new CALVAREN.Service.CALVARENService().SaveUpdate(chunk.ToList()).HasError));
                // The loaded supplier is stored exactly once under client EN.
                Assert.Equal(1, Count("SELECT COUNT(*) FROM asuheader WHERE client = 'EN' AND apar_id = '10001' AND apar_name = 'Loaded supplier'"));
            }
            finally
            {
                context.CleanContext();
            }
        }

        [Fact]
        public void TheFieldsChosenOnTheGenerateScreenReachTheWorkbookOfCalvaren05()
        {
            var form = OpenGenerate("Supplier");
            var fields = form.Data.Tables["tab_fields_Supplier"];
            // Marks ShortName on top of the default selection.
            form.MarkRow("tab_fields_Supplier", fields.Rows.IndexOf(fields.Select("fieldName = 'ShortName'")[0]), true);
            form.CallAction("GenerateExcel");
            string id = null;
            DatabaseContext.Current.ReadValue("SELECT param_value FROM acrrepordpar WHERE param_name = 'generate_id' ORDER BY orderno DESC", ref id);

            // What CALVAREN05 does behind the licence: the stored request read back, its master file written.
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<GenerateStructure>(Encoding.UTF8.GetString(DatabaseContext.Current.GetBlob("amflgenerate", "blob", "id = '" + id + "'")),
                new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore, TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All });
            // RetrieveMasterfile is private; a new generator supplies the master-file definition
            // for the request's UI master file.
            var generator = new MasterFileGenerator();
            using (var package = Factory.CreateObject<IExcelWriter>().Write(request.MasterFile, (Definition.Structures.IMasterFile)Call(generator, "RetrieveMasterfile", request.MasterFile),
                new Definition.Structures.IMasterFile[0], request.AcceptedValues, request.ProtectedWorkbook, request.WorkBookPassword))
            {
                var sheet = package.Workbook.Worksheets["Supplier"];
                // Reads header row 3 from column 2 to the last used column: with End.Column 5,
                // Range(2, 4) yields 2, 3, 4 and 5.
                var columns = Enumerable.Range(2, sheet.Dimension.End.Column - 1).Select(c => sheet.Cells[3, c].Text).ToList();
                // ShortName comes third, between the default columns.
                Assert.Equal(new[] { "SupplierID", "SupplierName", "ShortName", "SupplierGroupID" }, columns);
            }
        }

        [Fact]
        public void ACourseEventGeneratedWithItsParticipantsAndLoadedAgainKeepsItsResourceParticipant()
        {
            // Course value CO21 for attribute IA is stored first, so the course event below can
            // refer to it.
            DatabaseContext.Current.Execute("INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) VALUES ('EN', 'IA', 'CO21', 'Course', 'N')");
            var context = Factory.CreateObject<CALVAREN.Common.Interface.IContextHandler>();
            var service = new CALVAREN.Service.CALVARENService();
            context.RefreshContext();
            try
            {
                // The two CSV files, recognised by their names, give one course event E21 with
                // participant R1, which must save without an error.
                Assert.False(service.SaveUpdate(Factory.CreateObject<CALVAREN.Reader.ICsvReader>().Read(new[] {
                    new KeyValuePair<string, string>("CourseEvent_IG.csv", "CourseId,Course,Description\nE21,CO21,Course event"),
                    new KeyValuePair<string, string>("CourseEvent_Participant.csv", "RelatedId,Participant,AparType\nE21,R1,C0") })).HasError);
            }
            finally
            {
                context.CleanContext();
            }
            var form = OpenGenerate("CourseEvent");
            // Turning on the participant sheet's checkbox puts that sheet into the request, and
            // one of its fields is marked next.
            form.SetValue("tab_header_CourseEvent_Participant", "activateCheckBox", 0, 1);
            form.MarkRow("tab_fields_CourseEvent_Participant", 2, true);
            form.AddRow("filter_table");
            form.SetValue("filter_table", "masterfile", 0, "CourseEvent");
            form.SetValue("filter_table", "field", 0, "CourseId");
            form.SetValue("filter_table", "operator", 0, "Equal");
            form.SetValue("filter_table", "value", 0, "E21");
            form.CallAction("GenerateExcel");
            string id = null;
            DatabaseContext.Current.ReadValue("SELECT param_value FROM acrrepordpar WHERE param_name = 'generate_id' ORDER BY orderno DESC", ref id);
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<GenerateStructure>(Encoding.UTF8.GetString(DatabaseContext.Current.GetBlob("amflgenerate", "blob", "id = '" + id + "'")),
                new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore, TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All });
            // The context was cleaned after the CSV save, so it is refreshed again for retrieving,
            // writing and loading.
            context.RefreshContext();
            try
            {
                // What CALVAREN05 does behind the licence: the filtered master files retrieved and written; then the workbook loaded as CALVAREN04 loads it.
                var values = Factory.CreateObject<CALVAREN.DataRetriever.IDataRetriever>().RetrieveData(request.MasterFile, request.Filters, null).ToArray();
                byte[] workbook;
                using (var package = Factory.CreateObject<IExcelWriter>().Write(request.MasterFile, (Definition.Structures.IMasterFile)Call(new MasterFileGenerator(), "RetrieveMasterfile", request.MasterFile),
                    values, request.AcceptedValues, request.ProtectedWorkbook, request.WorkBookPassword))
                    workbook = package.GetAsByteArray();

                // The workbook holding the exported event is read and saved again, as a load
                // would.
                Assert.False(service.SaveUpdate(Factory.CreateObject<CALVAREN.Reader.IExcelReader>().Read(workbook).ToList()).HasError);
                string type = null;
                DatabaseContext.Current.ReadValue("SELECT apar_type FROM ataparticipants WHERE client = 'EN' AND course_id = 'E21' AND participant = 'R1'", ref type);
                // After the round trip, the participant's stored apar_type must be "H".
                Assert.Equal("H", type);
            }
            finally
            {
                context.CleanContext();
            }
        }
    }
}
