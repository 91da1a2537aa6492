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
using CALVAREN.ACT.Screen.Load;
using CALVAREN.ACT.Screen.Settings;
using CALVAREN.Common;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Writer;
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

        private static StandInForm Open(string screenId, IProjectUseCase useCase, IProjectTopGen controller) =>
            TopGenScreen.Open(screenId, useCase, controller, "EN");

        private static StandInForm OpenSettings() => Open("TMFL01", new SettingsUseCase(), new SettingsUiController());

        private static StandInReport StartReport(string name, Dictionary<string, string> parameters)
        {
            var server = new ServerAPI { ReportOutput = new StringWriter() };
            server.Parameters["client"] = "EN";
            foreach (var p in parameters)
                server.Parameters[p.Key] = p.Value;
            ServerAPI.Current = server;
            return new StandInReport(name, "EN", null);
        }

        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        [Fact]
        public void SettingsScreenShowsTheSavedSettingsWhenReopened()
        {
            var form = OpenSettings();
            var header = form.Data.Tables["dtlHeader"];
            var stored = header.Rows[0]["max_hlptab_items"].ToString();
            var changed = stored == "321" ? "322" : "321";

            form.SetValue("dtlHeader", "date_format", 0, 1);
            form.SetValue("dtlHeader", "max_hlptab_items", 0, changed);
            form.Save();

            var reopened = OpenSettings().Data.Tables["dtlHeader"].Rows[0];
            Assert.Equal(1, reopened["date_format"]);
            Assert.Equal(changed, reopened["max_hlptab_items"]);
            Assert.Equal("CALVAREN 7.0.2.25070", OpenSettings().Data.Tables["dtlLicense"].Rows[0]["version"]);
        }

        [Fact]
        public void SkippingAttributeValidationSkipsAndLocksAccountRuleValidation()
        {
            var form = OpenSettings();
            form.SetValue("dtlHeader", "skip_acc_rule_val", 0, "0");

            form.SetValue("dtlHeader", "skip_attr_val", 0, "1");

            Assert.Equal("1", form.Data.Tables["dtlHeader"].Rows[0]["skip_acc_rule_val"]);
            Assert.True(form.GetField("Header", "skip_acc_rule_val").IsReadOnly);
            form.SetValue("dtlHeader", "skip_attr_val", 0, "0");
            Assert.False(form.GetField("Header", "skip_acc_rule_val").IsReadOnly);
        }

        [Fact]
        public void SettingsWithANonNumberForMaxHelpTabItemsAreNotSavedAndTheErrorIsShown()
        {
            var form = OpenSettings();
            var stored = form.Data.Tables["dtlHeader"].Rows[0]["max_hlptab_items"];

            form.SetValue("dtlHeader", "max_hlptab_items", 0, "many");
            form.Save();

            var dialog = (StandInSection)form.GetSection("ExceptionDialog");
            Assert.True(dialog.IsOpen);
            Assert.Contains("FormatException", dialog.Sections.First().Title);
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
            var blobs = -1;
            DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM amflblob", ref blobs);
            Assert.Equal(0, blobs);
        }

        [Fact]
        public void TheLicenceCheckRefusesAnUnreadableStoredLicenceAndLogsIt()
        {
            DatabaseContext.Current.Execute("INSERT INTO amfllicence (licence) VALUES ('not a licence')");
            try
            {
                var report = StartReport("CALVAREN07", new Dictionary<string, string>());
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
            var import = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(import);
            File.WriteAllText(import + "Supplier.xml", "<MasterFile />");
            Environment.SetEnvironmentVariable("AGRESSO_IMPORT", import);
            try
            {
                var report = StartReport("CALVAREN06", new Dictionary<string, string> { ["file_name"] = "Supplier.xml" });
                var program = new CustomXmlUploader();

                program.Initialize(report);
                program.Run();
                program.End();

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
            typeof(MasterFileGenerator).GetField("_fileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(generator, "Supplier.xlsx");
            var workbook = Encoding.ASCII.GetBytes("workbook bytes");

            Call(generator, "StoreFile", workbook);
            Call(generator, "StoreFile", workbook);

            var files = ReportResultFiles.Get("CALVAREN05", 7005);
            Assert.Equal(2, files.Count);
            Assert.All(files, f => Assert.Equal("Supplier.xlsx", f.Description));
            Assert.Equal(workbook, files[1].Content);
        }

        [Fact]
        public void SetupCheckerReportsClientsThatDoNotExistAndTheSourceClientItself()
        {
            var report = StartReport("CALVAREN07", new Dictionary<string, string>());
            Logger.Instance.Initialize(report);
            var checker = new SetupChecker();
            var fields = typeof(SetupChecker);
            fields.GetField("sourceClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, "EN");

            fields.GetField("clients", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, new List<string> { "ZZ", "EN" });
            Assert.False((bool)Call(checker, "CheckClients"));
            fields.GetField("clients", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checker, new List<string> { "ZZ", "YY" });
            Assert.False((bool)Call(checker, "CheckClients"));

            Assert.Contains("You cannot compare source client \"EN\" against itself", report.Log.ToString());
            Assert.Contains("Invalid clients: ZZ, YY", report.Log.ToString());
        }

        [Fact]
        public void PdfWriterDocumentsTheChosenFieldsPageByPage()
        {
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

            int Pages(byte[] pdf) => Encoding.ASCII.GetString(pdf).Split(new[] { "/Type/Page" }, StringSplitOptions.None).Length - 1 - 1;

            var writer = Factory.CreateObject<IPdfWriter>();
            var few = writer.GeneratePdf(MasterFile(3));
            var many = writer.GeneratePdf(MasterFile(150));

            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(few, 0, 8));
            Assert.Equal(1, Pages(few));
            Assert.True(Pages(many) >= 3);
        }
    }
}
