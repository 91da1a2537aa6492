using System.Collections.Generic;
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

        /// <summary>A master file of the definition with the given "Field=value;..." values and lines.</summary>
        private static IMasterFile MasterFile(string name, string attributeId, string values, params string[] lines)
        {
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition(name, AttributeHelper.GetAttributeById(attributeId));
            var masterFile = Fill((IMasterFile)definition.ShallowClone(), definition, values);
            var lineDefinition = definition.RelatedMasterFiles.Single(r => r.MasterFileName == name + "_Lines");
            foreach (var line in lines)
            {
                var related = Fill((IRelatedMasterFile)lineDefinition.ShallowClone(), lineDefinition, line);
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

        [Fact]
        public void Explore()
        {
            var files = new List<IMasterFile> { MasterFile("GoodsReceived", "MFLPO", "BatchID=GR1;Period=202401;Variant=1;ServerQueue=DEFAULT",
                "RelatedId=GR1;OrderId=100;LineNo=1;Value1=5;Warehouse=W1") };
            System.Console.WriteLine("MF " + string.Join(";", files.Select(f => f.MasterFileName + ":" + f.RelatedMasterFiles.Count + ":" + string.Join("/", f.Fields.Select(x => x.FieldName + "=" + x.Value + (x.HasError ? "ERR" : ""))))));
            var result = _service.SaveUpdate(files);
            System.Console.WriteLine("ERR " + string.Join(" | ", result.Errors) + " MSG " + string.Join(" | ", result.Messages));
        }
    }
}
