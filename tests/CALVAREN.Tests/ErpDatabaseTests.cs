using System;
using System.IO;
using System.Linq;
using Agresso.Foundation;
using CALVAREN.Common.Settings;
using CALVAREN.Core.AgressoServices.Base;
using CALVAREN.Galnelin.Common;
using CALVAREN.Service.AgressoServices.Attribute;
using ErpStandIn;
using Xunit;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.Tests
{
    /// <summary>A fresh ERP database (schema and seed data) that the session points at through ERP_DATABASE.</summary>
    public sealed class ErpDatabaseFixture : IDisposable
    {
        public ErpDatabaseFixture()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "erp-" + Guid.NewGuid().ToString("N") + ".sqlite");
            ErpDatabase.Create(Path);
            Environment.SetEnvironmentVariable(ErpDatabase.Setting, Path);
            Environment.SetEnvironmentVariable("ERP_CLIENT", "EN");
            Environment.SetEnvironmentVariable("ERP_USER", "SYSEN");
        }

        public string Path { get; }

        public void Dispose()
        {
            DatabaseContext.Current.Dispose();
            Environment.SetEnvironmentVariable(ErpDatabase.Setting, null);
            foreach (var file in new[] { Path, Path + "-wal", Path + "-shm" })
                File.Delete(file);
        }
    }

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

            Assert.Empty(values["NO_SUCH_NAME"]);
            Assert.Equal(2, values.Count);
        }

        [Fact]
        public void MultiLanguageHandlerInsertsThenUpdatesOneDescriptionPerLanguage()
        {
            Assert.False(MultiLanguageHandler.LanguageExist("C1", "100", "NO", "EN"));

            MultiLanguageHandler.InsertLanguage("C1", "100", "NO", "Administrasjon", "EN");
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
            using (new DataControlScope())
                Assert.Equal("1", AppContext.Session.GetProperty("DCSuper"));
            Assert.NotEqual("1", AppContext.Session.GetProperty("DCSuper"));

            AppContext.Session.SetProperty("DCSuper", "1");
            using (new DataControlScope()) { }
            Assert.Equal("1", AppContext.Session.GetProperty("DCSuper"));
            AppContext.Session.RemoveProperty("DCSuper");
        }

        [Fact]
        public void CalvarenDatabaseFacadeWorksOnTheChosenDataSourceUntilDisposed()
        {
            var other = Path.Combine(Path.GetTempPath(), "erp-" + Guid.NewGuid().ToString("N") + ".sqlite");
            ErpDatabase.Create(other);
            try
            {
                CalvarenDatabaseFacade.DataSource = other;
                using (new CalvarenDatabaseFacade())
                {
                    DatabaseContext.Current.Execute("DELETE FROM acrclient");
                    Assert.Equal(0, DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM acrclient").GetInt());
                }
                Assert.Equal(1, DatabaseContext.Current.ReadValue("SELECT COUNT(*) FROM acrclient").GetInt());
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
            CalvarenDatabaseFacade.DataSource = "";
            var error = Assert.Throws<Exception>(() => new CalvarenDatabaseFacade());
            Assert.Contains("datasource", error.Message);
        }
    }
}
