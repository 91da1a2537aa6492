/*
 * Runs integration tests against a real SQLite database that one shared fixture builds in the temp
 * folder and points the session at through environment variables. xUnit creates the fixture once
 * for the "ErpDatabase" collection and hands the same instance to every class in it, PluginTests
 * included. It disposes the fixture after the last of their tests, which deletes the files. Tests
 * that set session properties remove them before they end. The facade tests swap the data source
 * or context for a scope and check that the earlier one is in force again after disposal.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using Agresso.Foundation;
using CALVAREN.Common;
using CALVAREN.Common.Settings;
using CALVAREN.Core.AgressoServices.Base;
using CALVAREN.Galnelin.Common;
using CALVAREN.Service.AgressoServices.Attribute;
using ErpStandIn;
using Xunit;
using AppContext = Agresso.Foundation.AppContext;

// The desktop's context (AttributeRegistry) is one static store that the desktop and the web-service tests
// both fill, so the test collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALVAREN.Tests
{
    /// <summary>A fresh ERP database (schema and seed data) that the session points at through ERP_DATABASE.</summary>
    public sealed class ErpDatabaseFixture : IDisposable
    {
        public ErpDatabaseFixture()
        {
            // A new GUID in the name keeps this database apart from any file left by another run.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "erp-" + Guid.NewGuid().ToString("N") + ".sqlite");
            ErpDatabase.Create(Path);
            // Set only after Create, so the path the session reads already holds the schema and
            // seed data.
            Environment.SetEnvironmentVariable(ErpDatabase.Setting, Path);
            Environment.SetEnvironmentVariable("ERP_CLIENT", "EN");
            Environment.SetEnvironmentVariable("ERP_USER", "SYSEN");
        }

        public string Path { get; }

        public void Dispose()
        {
            // The shared database context is disposed before the files below are deleted.
            DatabaseContext.Current.Dispose();
            Environment.SetEnvironmentVariable(ErpDatabase.Setting, null);
            // SQLite may leave "-wal" and "-shm" files beside the database; File.Delete does not
            // throw for a missing path, so absent ones are fine.
            foreach (var file in new[] { Path, Path + "-wal", Path + "-shm" })
                File.Delete(file);
        }
    }

    /// <summary>
    /// Every class marked [Collection("ErpDatabase")] receives this one fixture instance in its
    /// constructor.
    /// </summary>
    [CollectionDefinition("ErpDatabase")]
    public sealed class ErpDatabaseCollection : ICollectionFixture<ErpDatabaseFixture> { }

    [Collection("ErpDatabase")]
    public class ErpDatabaseTests
    {
        private readonly ErpDatabaseFixture _database;

        public ErpDatabaseTests(ErpDatabaseFixture database) { _database = database; }

        [Fact]
        public void SystemSetupValuesReadsTheRowsOfANameOnceAndAnUnknownNameAsEmpty()
        {
            var values = new SystemSetupValues();

            var status = values["STATUS"];
            Assert.Equal(new[] { "N", "C" }, status.OrderBy(v => v.SequenceNo).Select(v => v.Text1));
            Assert.Equal(2, status.Last().SequenceNo);

            // An unknown name gives an empty collection instead of failing; the Count of 2 shows
            // that both lookups, the empty one included, were kept.
            Assert.Empty(values["NO_SUCH_NAME"]);
            Assert.Equal(2, values.Count);
        }

        [Fact]
        public void MultiLanguageHandlerInsertsThenUpdatesOneDescriptionPerLanguage()
        {
            // Nothing exists yet for this value and language, so the insert below is the first.
            Assert.False(MultiLanguageHandler.LanguageExist("C1", "100", "NO", "EN"));

            MultiLanguageHandler.InsertLanguage("C1", "100", "NO", "Administrasjon", "EN");
            // The update replaces the text just inserted, as the direct read below shows.
            MultiLanguageHandler.UpdateLanguage("C1", "100", "NO", "Adm.", "EN");

            Assert.True(MultiLanguageHandler.LanguageExist("C1", "100", "NO", "EN"));
            Assert.False(MultiLanguageHandler.LanguageExist("C1", "100", "SE", "EN"));
            string description = null;
            DatabaseContext.Current.ReadValue("SELECT description FROM agldescription WHERE dim_value = '100' AND language = 'NO'", ref description);
            Assert.Equal("Adm.", description);
        }

        [Fact]
        public void DataControlScopeRaisesTheBypassOnlyForASessionWithoutIt()
        {
            // The bypass is on inside the scope and off again after disposal.
            using (new DataControlScope())
                Assert.Equal("1", AppContext.Session.GetProperty("DCSuper"));
            Assert.NotEqual("1", AppContext.Session.GetProperty("DCSuper"));

            // With the bypass already on, disposal must leave it on rather than remove it.
            AppContext.Session.SetProperty("DCSuper", "1");
            using (new DataControlScope()) { }
            Assert.Equal("1", AppContext.Session.GetProperty("DCSuper"));
            AppContext.Session.RemoveProperty("DCSuper");
        }

        [Fact]
        public void TempTableContextFillsRealTablesFromSelectsAndDropsThemOnDispose()
        {
            string plain, placeholder;
            using (var context = new TempTableContext())
            {
                plain = context.CreateTempTable("SELECT dim_value, description FROM agldimvalue WHERE client = 'EN' AND attribute_id = 'C1'");
                // Here the SELECT names ##TEMPTABLE## as its INTO target, standing where the
                // context puts the table it creates.
                placeholder = context.CreateTempTable("SELECT att_value, rel_value INTO ##TEMPTABLE## FROM aglrelvalue WHERE attribute_id = 'B0'");

                var values = new DataTable();
                DatabaseContext.Current.Read("SELECT * FROM " + plain, values);
                Assert.Contains("200", values.Rows.Cast<DataRow>().Select(r => (string)r["dim_value"]));
                // Equal counts show that every matching row was copied, not only the one checked
                // above.
                Assert.Equal(DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM agldimvalue WHERE client = 'EN' AND attribute_id = 'C1'").GetInt(), values.Rows.Count);
                Assert.Equal(DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM aglrelvalue WHERE attribute_id = 'B0'").GetInt(),
                    DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM " + placeholder).GetInt());
            }

            // Real tables are listed in sqlite_master, so a count of 0 shows that Dispose dropped
            // both.
            var left = new Sql("SELECT COUNT(*) FROM sqlite_master WHERE name IN (@plain, @placeholder)");
            left["plain"] = plain;
            left["placeholder"] = placeholder;
            Assert.Equal(0, DatabaseContext.Current.ReadValue(left).GetInt());
        }

        [Fact]
        public void CalvarenContextFacadeGivesRequestsForItsMenuUntilDisposed()
        {
            var before = AppContext.Current;
            // Set beforehand to check that the facade's context keeps the session's bypass.
            AppContext.Session.SetProperty("DCSuper", "1");

            using (new CalvarenContextFacade("DC01"))
            {
                Assert.Equal("DC01", AppContext.Request.MenuId);
                Assert.Equal("EN", AppContext.Request.Client);
                Assert.Equal("1", AppContext.Session.GetProperty("DCSuper"));
            }

            Assert.Same(before, AppContext.Current);
            Assert.Null(AppContext.Request.MenuId);
            AppContext.Session.RemoveProperty("DCSuper");
        }

        [Fact]
        public void CalvarenDatabaseFacadeWorksOnTheChosenDataSourceUntilDisposed()
        {
            var other = Path.Combine(Path.GetTempPath(), "erp-" + Guid.NewGuid().ToString("N") + ".sqlite");
            ErpDatabase.Create(other);
            try
            {
                // The static DataSource is read when the facade is constructed, so it must be set
                // first.
                CalvarenDatabaseFacade.DataSource = other;
                using (new CalvarenDatabaseFacade())
                {
                    DatabaseContext.Current.Execute("DELETE FROM acrclient");
                    Assert.Equal(0, DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM acrclient").GetInt());
                }
                // After disposal the fixture database is current again and still holds its two
                // seeded clients.
                Assert.Equal(2, DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM acrclient").GetInt());
            }
            finally
            {
                foreach (var file in new[] { other, other + "-wal", other + "-shm" })
                    File.Delete(file);
            }
        }

        [Fact]
        public void CalvarenDatabaseFacadeRefusesAnEmptyDataSource()
        {
            // An empty data source makes the constructor throw a plain Exception whose message
            // names the data source.
            CalvarenDatabaseFacade.DataSource = "";
            var error = Assert.Throws<Exception>(() => new CalvarenDatabaseFacade());
            Assert.Contains("datasource", error.Message);
        }
    }
}
