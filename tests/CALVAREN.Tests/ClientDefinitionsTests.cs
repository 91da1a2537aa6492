extern alias desktop;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using desktop::CALVAREN.Common.Context.Structure;
using desktop::CALVAREN.Common.Interface;
using Xunit;
using Registry = desktop::AttributeRegistry;
using Locator = desktop::ServiceLocator;

namespace CALVAREN.Tests
{
    /// <summary>The client's definition folder, as shipped beside the program.</summary>
    [Collection("desktop")]
    public class ClientDefinitionsTests
    {
        [Fact]
        public void EveryMasterFileOfTheShippedFolderLoadsWithItsKeyField()
        {
            // The ERP version the server reports for the stand-in's BASE_VERSION ("700 SP3").
            Registry.SetAgressoVersion(new Version("7.0.0.3"));
            // No attribute in the context: the definitions hold no shared related files (address, relation, archive) yet.
            Registry.GetAttributes().Clear();
            var index = new XmlDocument();
            index.Load(Path.Combine(desktop::DefinitionXmlProvider.DefinitionFolder, "MasterFiles.Xml"));
            var names = index.SelectNodes("//MasterFile/Value").Cast<XmlNode>().Select(n => n.InnerText).ToList();
            var definitions = Locator.Resolve<IDefinition>();
            var screens = Locator.Resolve<IUiDefinition>();

            Assert.Equal(46, names.Count);
            foreach (var name in names)
            {
                // No server: the connection's template lookup fails and the folder's file is read.
                var definition = definitions.GetMasterFileDefinition(name, null);
                var screen = screens.GetUiDefinition(name);

                Assert.True(definition.Fields.Any(f => f.IsRelatedIdOrMainIdField()), name);
                Assert.True(definition.RelatedMasterFiles.All(r => r.Fields.Any(f => f.KeyField)), name);
                Assert.True(screen.Fields.Any(f => f.RelatedIdOrMainIdField), name);
                Assert.Equal(definition.RelatedMasterFiles.Select(r => r.MasterFileName), screen.RelatedMasterFiles.Select(r => r.MasterFileName));
            }
        }

        [Fact]
        public void TheScreensAddressRelationAndDocumentArchiveLoadFromTheFolder()
        {
            Registry.SetAgressoVersion(new Version("7.0.0.3"));
            var supplier = new AttributeStructure { Attribute = "SUPPLIER", AttributeId = "A5", Status = "N", HasDocumentArchive = true };
            supplier.Relations.Add(new global::CALVAREN.Common.Context.Structure.RelationStructure());
            Registry.SetAttributeStructureRange(new Dictionary<string, AttributeStructure> { ["SUPPLIER"] = supplier });
            var screens = Locator.Resolve<IUiDefinition>();
            var screen = screens.GetUiDefinition("Supplier");

            var definition = Locator.Resolve<IDefinition>().GetMasterFileDefinition("Supplier", null);
            screens.LoadRelationAndFlexiFields(screen, definition);

            Assert.Equal(new[] { "ADD", "SupplierREL", "INS" }, screen.RelatedMasterFiles.Select(r => r.MasterFileName));
            // The load's definition holds the same files, so its readers read their sheets.
            Assert.Equal(new[] { "ADD", "SupplierREL", "INS" }, definition.RelatedMasterFiles.Select(r => r.MasterFileName));
            // The address and document archive take the supplier's id as theirs.
            Assert.Equal(new[] { "Supplier id", "Related id", "Supplier id" }, screen.RelatedMasterFiles.Select(r => r.Fields.First(f => f.RelatedIdOrMainIdField).DisplayName));
        }
    }
}
