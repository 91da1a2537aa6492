/*
 * Runs CALVARENService and the factory-built retriever, definition and dispatch objects against
 * the seeded database shared by the ErpDatabase collection. Several tests fill the static context
 * with RefreshContext and always clear it with CleanContext in a finally block, so later tests in
 * the collection do not inherit it. The personnel test inserts its own rows and deletes them
 * afterwards. Expected values such as the COSTC value counts, the P2 project and the EN setup code
 * all come from the seeded rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Implementation;
using CALVAREN.DataRetriever;
using CALVAREN.Definition;
using CALVAREN.Service;
using Xunit;

namespace CALVAREN.Tests
{
    /// <summary>CALVARENService and its query layer on the ERP stand-in's seeded database.</summary>
    [Collection("ErpDatabase")]
    public class ServiceTests
    {
        /// <summary>
        /// The fixture is only requested so xUnit builds the shared database before these tests
        /// run; the instance is not kept.
        /// </summary>
        public ServiceTests(ErpDatabaseFixture database) { }

        [Fact]
        public void AttributeDefinitionsCarryTheirRelationsCountsAndTheBuiltInAttributes()
        {
            // The result is keyed by attribute name and holds both seeded attributes and built-in
            // ones.
            var attributes = new CALVARENService().GetAttributeDefinitions("en");

            var project = attributes["PROJECT"];
            Assert.Equal("B0", project.AttributeId);
            Assert.Equal("COSTC", project.DirectRelatedAttribute);
            var relation = Assert.Single(project.Relations);
            Assert.Equal("COSTC", relation.Attribute);
            Assert.True(relation.Mandatory);
            // COSTC is seeded with three values, of which two are active; those two are the 100
            // and 200 checked in the context test below.
            Assert.Equal(3, attributes["COSTC"].ValuesCount);
            Assert.Equal(2, attributes["COSTC"].ActiveValuesCount);
            Assert.Empty(attributes["COSTC"].Relations);
            // These two names must be present although they are not checked for relations, which
            // shows the built-in attributes are merged into the same dictionary.
            Assert.Contains("HOURLY", attributes.Keys);
            Assert.Contains("MFLPO", attributes.Keys);
        }

        [Fact]
        public void SettingsSavedTwiceAreReadBackWithTheSecondValues()
        {
            var service = new CALVARENService();
            var settings = service.GetSetting();
            settings.DateFormat = 2;
            settings.TestMode = true;
            service.SaveSettings(settings, new List<BatchSizeSettingStructure> { new BatchSizeSettingStructure { Name = "Supplier", BatchSize = 50 } });

            // The same settings object is saved a second time, so TestMode stays true while
            // DateFormat and the password change. The read-back indexes BatchSizes by name, so the
            // second Supplier row (80, locked) must have replaced the first rather than been added
            // beside it.
            settings.DateFormat = 3;
            settings.WorkBookPassword = "secret";
            service.SaveSettings(settings, new List<BatchSizeSettingStructure> { new BatchSizeSettingStructure { Name = "Supplier", BatchSize = 80, LockBatchSize = true } });

            var read = service.GetSetting();
            Assert.Equal(3, read.DateFormat);
            Assert.True(read.TestMode);
            Assert.Equal("secret", read.WorkBookPassword);
            var batch = read.BatchSizes["Supplier"];
            Assert.Equal(80, batch.BatchSize);
            Assert.True(batch.LockBatchSize);
        }

        [Fact]
        public void RetrieveOfAnAttributeMasterFileReadsTheAttributesValuesThatMatchTheFilter()
        {
            var context = new ContextHandler();
            // The retriever and the dispatch below read the static context, so it must be filled
            // before they are created.
            context.RefreshContext();
            try
            {
                var projects = Factory.CreateObject<IUiDefinition>().GetUiDefinition("Attribute");
                projects.Attribute = "PROJECT";
                // The trailing asterisk asks for a prefix match on the description; in the seeded
                // data only P2 passes it.
                var filter = new Filter { MasterFileName = "Attribute", FieldName = "Description", Operator = SqlOperator.Like, Value = "Second*" };

                var masterFiles = Factory.CreateObject<IDataRetriever>().RetrieveData(projects, new[] { filter }, "PROJECT").ToList();

                var project = Assert.Single(masterFiles);
                Assert.Equal("P2", project.GetFieldValue("DimValue"));
                Assert.Equal("PROJECT", project.GetFieldValue("Attribute"));
            }
            finally
            {
                context.CleanContext();
            }
        }

        [Fact]
        public void SaveUpdateReachesTheDispatchWhichRefusesAMasterFileItHasNoServiceFor()
        {
            var context = new ContextHandler();
            context.RefreshContext();
            try
            {
                var masterFile = Factory.CreateObject<IDefinition>().GetMasterFileDefinition("Account");
                // A real Account definition is renamed, so the save reaches the dispatch with a
                // name it has no service for.
                masterFile.MasterFileName = "NoSuchMasterFile";

                var result = new CALVARENService().SaveUpdate(new List<Definition.Structures.IMasterFile> { masterFile });

                // The refusal comes back in the result's error list rather than as an exception.
                Assert.True(result.HasError);
                Assert.Contains(result.Errors, e => e.Contains("Invalid MasterFile"));
            }
            finally
            {
                context.CleanContext();
            }
        }

        [Fact]
        public void PersonnelEmploymentsOfAResourceWithTwoPositionsAreReadAsTwoPositions()
        {
            // Resource R2 gets two positions, one whose period ended in 2020 and one open until
            // 2099, each with its own sequence_ref.
            Agresso.Foundation.DatabaseContext.Current.Execute("INSERT INTO aprresourcepost (client, resource_id, post_id, sequence_ref, date_from, date_to) VALUES " +
                "('EN', 'R2', 'POST1', 21, '2020-01-01 00:00:00', '2020-12-31 00:00:00'), ('EN', 'R2', 'POST2', 22, '2021-01-01 00:00:00', '2099-12-31 00:00:00')");
            try
            {
                // With null as the third argument, both positions are returned, including the one
                // whose period has ended.
                var employments = new CALVARENService().GetPersonnelEmploymentValues("EN", "R2", null);

                // The pairs are sorted before comparing, so the order in which the service returns
                // them does not matter.
                Assert.Equal(new[] { "21:POST1", "22:POST2" }, employments.Select(e => e.SequenceRef + ":" + e.Position).OrderBy(e => e));
            }
            finally
            {
                // The inserted rows are removed even when an assertion fails, leaving the shared
                // database as seeded.
                Agresso.Foundation.DatabaseContext.Current.Execute("DELETE FROM aprresourcepost WHERE resource_id = 'R2'");
            }
        }

        [Fact]
        public void ARawQueryRowWithoutADescriptionIsStillRead()
        {
            // The NULL column must map to a null Description rather than make reading the row
            // fail.
            var values = new CALVARENService().ExecuteRawQuery("SELECT 'X1' AS Value, NULL AS Description");

            var value = Assert.Single(values);
            Assert.Equal("X1", value.Value);
            Assert.Null(value.Description);
        }

        [Fact]
        public void ContextFilledFromTheLookupsGivesActiveValuesAndRefusesAnUnknownAttribute()
        {
            var context = new ContextHandler();
            context.RefreshContext();
            try
            {
                Assert.Equal("EN", CalvarenContext.SystemSetupCode);
                // Only the two active COSTC values are listed; the third, inactive value is left
                // out.
                Assert.Equal(new[] { "100", "200" }, AttributeHelper.GetActiveAttributeValues("COSTC").Select(v => v.Value).OrderBy(v => v));
                Assert.True(AttributeHelper.ActiveValueExists("COSTC", "200"));
                Assert.False(AttributeHelper.ActiveValueExists("COSTC", "900"));
                // ToList forces the enumeration, so the exception is raised inside the lambda even
                // if the values are produced lazily.
                var error = Assert.Throws<Exception>(() => AttributeHelper.GetActiveAttributeValues("NOSUCH").ToList());
                Assert.Contains("NOSUCH", error.Message);
            }
            finally
            {
                context.CleanContext();
            }
        }
    }
}
