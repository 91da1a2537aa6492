using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader;
using CALVAREN.Service;
using Xunit;

namespace CALVAREN.Tests
{
    /// <summary>
    /// The product's custom managers' own rules, reached through CALVARENService.SaveUpdate as the
    /// loader saves master files.
    /// </summary>
    [Collection("ErpDatabase")]
    public class CustomManagerTests : System.IDisposable
    {
        private readonly CALVARENService _service = new CALVARENService();

        public CustomManagerTests(ErpDatabaseFixture database)
        {
            AttributeHelper.Clear();
            CalvarenContext.AttributeDefinitions = _service.GetAttributeDefinitions("EN");
            CalvarenContext.FlexiFields = _service.GetFlexiFieldDefinitions("EN");
            AttributeHelper.Init();
        }

        public void Dispose() => AttributeHelper.Clear();

        private static List<IMasterFile> Read(params (string name, string content)[] files) =>
            Factory.CreateObject<ICsvReader>().Read(files.Select(f => new KeyValuePair<string, string>(f.name, f.content)).ToArray());

        private DataTable Query(string sql) => _service.GetDataSet(sql).Tables[0];

        [Fact]
        public void ANewRoleClientGetsTheRoleAsAnA11ValueWithTheHeadersDescription()
        {
            var result = _service.SaveUpdate(Read(
                ("Role_A11.csv", "RoleId,Description,Status\nCLERK,Clerks,N"),
                ("Role_Client.csv", "RelatedId,Client\nCLERK,EN")));

            Assert.Empty(result.Errors);
            var value = Query("SELECT description FROM agldimvalue WHERE client = 'EN' AND attribute_id = 'A11' AND dim_value = 'CLERK'");
            Assert.Equal("Clerks", value.Rows.Cast<DataRow>().Single()["description"]);
        }
    }
}
