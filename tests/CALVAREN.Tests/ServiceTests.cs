using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Implementation;
using CALVAREN.DataRetriever;
using CALVAREN.Definition;
using CALVAREN.Service;
using CALVAREN.Service.Retrieve;
using Xunit;

namespace CALVAREN.Tests
{
    /// <summary>CALVARENService and its query layer on the ERP stand-in's seeded database.</summary>
    [Collection("ErpDatabase")]
    public class ServiceTests
    {
        public ServiceTests(ErpDatabaseFixture database) { }

        [Fact]
        public void AttributeDefinitionsCarryTheirRelationsCountsAndTheBuiltInAttributes()
        {
            var attributes = new CALVARENService().GetAttributeDefinitions("en");

            var project = attributes["PROJECT"];
            Assert.Equal("B0", project.AttributeId);
            Assert.Equal("COSTC", project.DirectRelatedAttribute);
            var relation = Assert.Single(project.Relations);
            Assert.Equal("COSTC", relation.Attribute);
            Assert.True(relation.Mandatory);
            Assert.Equal(3, attributes["COSTC"].ValuesCount);
            Assert.Equal(2, attributes["COSTC"].ActiveValuesCount);
            Assert.Empty(attributes["COSTC"].Relations);
            Assert.Contains("HOURLY", attributes.Keys);
            Assert.Contains("MFLPO", attributes.Keys);
        }

        [Fact]
        public void ValueDescriptionQueryReadsTheFilteredValuesInOrder()
        {
            var values = new CALVARENService().ExecuteValueDescriptionQuery("dim_value", "description", "agldimvalue",
                "attribute_id = 'C1' AND status = 'N'", "dim_value DESC");

            Assert.Equal(new[] { "200", "100" }, values.Select(v => v.Value));
            Assert.Equal("Sales", values[0].Description);
        }

        [Fact]
        public void SettingsSavedTwiceAreReadBackWithTheSecondValues()
        {
            var service = new CALVARENService();
            var settings = service.GetSetting();
            settings.DateFormat = 2;
            settings.TestMode = true;
            service.SaveSettings(settings, new List<BatchSizeSettingStructure> { new BatchSizeSettingStructure { Name = "Supplier", BatchSize = 50 } });

            settings.DateFormat = 3;
            settings.WorkBookPassword = "secret";
            service.SaveSettings(settings, new List<BatchSizeSettingStructure> { new BatchSizeSettingStructure { Name = "Supplier", BatchSize = 80, LockBatchSize = true } });

            var read = service.GetSetting();
            Assert.Equal(3, read.DateFormat);
            Assert.True(read.TestMode);
            Assert.Equal("secret", read.WorkBookPassword);
            var batch = Assert.Single(read.BatchSizes.Values);
            Assert.Equal(80, batch.BatchSize);
            Assert.True(batch.LockBatchSize);
        }

        [Fact]
        public void RetrieveKeepsOnlyTheParentsThatMatchAFilteredChild()
        {
            var main = new MainSelect { DataSetTableName = "Project", TableName = "agldimvalue",
                Sql = "SELECT dim_value, description FROM agldimvalue WHERE client = 'EN' AND attribute_id = 'B0'" };
            var relations = new ChildSelect
            {
                DataSetTableName = "Project_Relation", TableName = "aglrelvalue",
                SqlNoFilter = "SELECT att_value, rel_attr_id, rel_value FROM aglrelvalue WHERE client = 'EN' AND attribute_id = 'B0'",
                SqlWithFilter = "SELECT att_value, rel_attr_id, rel_value FROM aglrelvalue WHERE client = 'EN' AND attribute_id = 'B0' AND rel_value = '200'",
                KeyParentColumns = new List<ParentColumnRelation> { new ParentColumnRelation { KeyColumn = "dim_value", ChildColumn = "att_value" } }
            };

            var data = new CALVARENService().RetrieveData(main, new List<ChildSelect> { relations });

            var project = Assert.Single(data.Tables["Project"].Rows.Cast<DataRow>());
            Assert.Equal("P2", project["dim_value"]);
            var relation = Assert.Single(project.GetChildRows("Project_Project_Relation"));
            Assert.Equal("200", relation["rel_value"]);
        }

        [Fact]
        public void RetrieveOfAnAttributeMasterFileReadsTheAttributesValuesThatMatchTheFilter()
        {
            var context = new ContextHandler();
            context.RefreshContext();
            try
            {
                var projects = Factory.CreateObject<IUiDefinition>().GetUiDefinition("Attribute");
                projects.Attribute = "PROJECT";
                var filter = new Filter { MasterFileName = "Attribute", FieldName = "Description", Operator = SqlOperator.Like, Value = "Second*" };

                var masterFiles = Factory.CreateObject<IDataRetriever>().RetrieveData(projects, new[] { filter }, "PROJECT").ToList();

                var project = Assert.Single(masterFiles);
                Assert.Equal("P2", project.GetFieldValue("DimValue"));
                Assert.Equal("B0", project.GetFieldValue("Attribute"));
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
                masterFile.MasterFileName = "NoSuchMasterFile";

                var result = new CALVARENService().SaveUpdate(new List<Definition.Structures.IMasterFile> { masterFile });

                Assert.True(result.HasError);
                Assert.Contains(result.Errors, e => e.Contains("Invalid MasterFile"));
            }
            finally
            {
                context.CleanContext();
            }
        }

        [Fact]
        public void ContextFilledFromTheLookupsGivesActiveValuesAndRefusesAnUnknownAttribute()
        {
            var context = new ContextHandler();
            context.RefreshContext();
            try
            {
                Assert.Equal("EN", CalvarenContext.SystemSetupCode);
                Assert.Equal(new[] { "100", "200" }, AttributeHelper.GetActiveAttributeValues("COSTC").Select(v => v.Value).OrderBy(v => v));
                Assert.True(AttributeHelper.ActiveValueExists("COSTC", "200"));
                Assert.False(AttributeHelper.ActiveValueExists("COSTC", "900"));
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
