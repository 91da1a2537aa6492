using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Definition;
using CALVAREN.Service;
using Xunit;

namespace CALVAREN.Tests
{
    /// <summary>
    /// The master-file definitions shipped with 002 (Definitions/*.xml, embedded as
    /// CALVAREN.ACT.Properties.Resources) as the load and generate jobs read them.
    /// </summary>
    [Collection("ErpDatabase")]
    public class DefinitionsTests : IDisposable
    {
        public DefinitionsTests(ErpDatabaseFixture database)
        {
            // The parts of the session context the definitions read: the client's attributes with
            // their relations, its flexi-field groups and the database provider of the select queries.
            var service = new CALVARENService();
            CalvarenContext.DataBaseProvider = DbProvider.MsSqlServer;
            CalvarenContext.AttributeDefinitions = service.GetAttributeDefinitions("EN");
            CalvarenContext.FlexiFields = service.GetFlexiFieldDefinitions("EN");
            // Every attribute relates to the cost centre, so each master file that takes relations
            // gets its relation file.
            foreach (var attribute in CalvarenContext.AttributeDefinitions.Values.Where(a => a.Relations.Count == 0))
                attribute.Relations.Add(new RelationStructure { Attribute = "COSTC" });
        }

        // The added relations stay out of the context the other tests of the collection read.
        public void Dispose() => CalvarenContext.AttributeDefinitions = new CALVARENService().GetAttributeDefinitions("EN");

        [Fact]
        public void EveryMasterFileOfTheIndexLoadsWithItsKeyFieldAndRelatedFilesAndEveryDispatchCaseIsIndexed()
        {
            var index = ReportResources.LoadEmbeddedTemplate("Masterfiles");
            var definitions = Factory.CreateObject<IDefinition>();
            var failures = new List<string>();

            foreach (XmlNode node in index.SelectNodes("MasterFiles/MasterFile"))
            {
                var name = node["Value"].InnerText;
                try
                {
                    // Attribute and Asset take the attribute chosen when the workbook is generated.
                    var attribute = node["AttributeId"]?.InnerText == "" ? "PROJECT" : null;
                    var definition = definitions.GetMasterFileDefinition(name, attribute);

                    if (definition == null || definition.MasterFileName != name)
                        failures.Add(name + ": not loaded");
                    else if (!definition.Fields.Any(f => f.IsRelatedIdOrMainIdField()))
                        failures.Add(name + ": no key field among its key columns");

                    var relatedNames = node.SelectNodes("RelatedMasterFile").Cast<XmlNode>().Select(related => related["Value"].InnerText).ToList();
                    if (!string.IsNullOrEmpty(node["RelationTableName"]?.InnerText))
                        relatedNames.Add(name + "_Relation");
                    foreach (var relatedName in relatedNames)
                    {
                        var relatedFile = definition?.RelatedMasterFiles.SingleOrDefault(r => r.MasterFileName == relatedName);
                        if (relatedFile == null || !relatedFile.Fields.Any(f => f.IsRelatedIdOrMainIdField()))
                            failures.Add(name + ": related file " + relatedName + " without its RelatedId key");
                    }
                }
                catch (Exception exception)
                {
                    failures.Add(name + ": " + exception.Message);
                }
            }

            Assert.Empty(failures);

            // The master-file names CALVARENService.CallAgressoServiceSaveUpdate dispatches on.
            var dispatched = new[]
            {
                "Supplier", "Customer", "Asset", "Product", "Account", "Project", "CourseEvent", "ExchangeRate", "Balance",
                "BalanceValueReference", "RateValueReference", "Rate", "Personnel", "PersonnelEmployment", "PersonnelWorkSchedule",
                "Role", "User", "Requisition", "HourlyCost", "CustomerFactor", "SupplierFactor", "PersonnelCostDistribution",
                "CustomerGroup", "SupplierGroup", "PositionCode", "TrainingNeed", "Position", "PurchaseOrder", "GoodsReceived",
                "SalesOrder", "PaymentDispatch", "WorkOrder", "PostingAr", "PostingAp", "PostingGl", "PaymentAndDeduction",
                "Attribute", "PurchaseOrderAmendment", "PayScale", "WorkSchedule", "Course", "TransactionDocumentArchive",
                "PersonnelRate", "Applicant", "StockEntry", "StockWithdrawal",
            };
            Assert.All(dispatched, name => Assert.True(definitions.MasterFileExists(name), name + " is not in the index"));
        }
    }
}
