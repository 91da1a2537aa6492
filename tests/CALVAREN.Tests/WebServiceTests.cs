/*
 * Hosts the CALVAREN web service in the test process on a loopback port chosen afresh for each
 * test, and points the desktop's settings singleton at it so every desktop Connection the tests
 * create talks to that host. The tests drive the desktop's lookups, retrieves, saves, paged
 * attribute values, Excel reader and logon through the service, then read the database directly to
 * confirm that rows arrived. The desktop's settings, attribute registry and error logger are
 * static, so tests write or restore the entries they rely on instead of assuming an order. The
 * host is opened in the constructor and closed in Dispose, each time on a separate thread.
 */
extern alias desktop;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Agresso.Foundation;
using Agresso.ServerExtension;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Desktop.CALVARENServiceProxy;
using CALVAREN.Service.Base.Types.OtherStructures;
using CALVAREN.Service.Web;
using ErpStandIn;
using Xunit;
using Connection = desktop::CALVAREN.Connection.Implementation.Connection;
using ContextException = desktop::ContextException;
using DesktopAttribute = desktop::CALVAREN.Common.Context.Structure.AttributeStructure;
using DesktopField = desktop::CALVAREN.Internal.Implementation.Field;
using DesktopMasterFile = desktop::CALVAREN.Internal.Implementation.MasterFile;
using DesktopSettings = desktop::AppSettings;
using Registry = desktop::AttributeRegistry;

namespace CALVAREN.Tests
{
    /// <summary>
    /// The CALVAREN web service hosted in the test process on 127.0.0.1 (as ErpHost serve hosts it),
    /// called by the desktop's connection and by a client of the contract.
    /// </summary>
    [Collection("ErpDatabase")]
    public sealed class WebServiceTests : IDisposable
    {
        /// <summary>
        /// One host per test instance; it is opened in the constructor and closed in Dispose.
        /// </summary>
        private readonly ServiceHost _host;
        private readonly Uri _address;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own host and address.
        /// </summary>
        public WebServiceTests(ErpDatabaseFixture database)
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped once the
            // number is read, so the service host can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _address = new Uri("http://127.0.0.1:" + port + "/CALVARENService");
            // The host is given one service instance, which serves every call; calls log on
            // through WebServiceLogon.Logon.
            _host = new ServiceHost(new CALVARENWebService(WebServiceLogon.Logon, new StandInReport("CALVARENService", "EN", null)), _address);
            // Raising the receive limit from the binding's default of 65,536 bytes lets large
            // datasets and save payloads through; the empty relative address puts the endpoint at
            // the base address.
            _host.AddServiceEndpoint(typeof(ICALVARENService), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, string.Empty);
            // Mono's ServiceHost leaves an ambient transaction scope on the thread that opens and closes
            // it; that thread is its own so the tests' threads keep opening database connections.
            OnOwnThread(_host.Open);

            // The desktop reads its URL, credentials, client and compression flag from this
            // singleton, so every Connection made after this point uses these values.
            var settings = DesktopSettings.GetInstance();
            settings.Url = _address.ToString();
            settings.UserName = "SYSEN";
            settings.Client = "EN";
            settings.Password = "sysen";
            settings.Compress = true;
        }

        public void Dispose() => OnOwnThread(_host.Close);

        /// <summary>
        /// Runs the action on a fresh thread and waits for it. An exception is captured there and
        /// rethrown on the calling thread, so a failing Open or Close still fails the test.
        /// </summary>
        private static void OnOwnThread(Action action)
        {
            Exception failure = null;
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
            });
            thread.Start();
            thread.Join();
            if (failure != null)
                throw failure;
        }

        [Fact]
        public void TheDesktopsLookupOfValuesAndDescriptionsComesFromTheServersQuery()
        {
            // The desktop names the table first; the service takes the columns first.
            var values = new Connection().GetDefinitionValues("agldimvalue", "dim_value", "description", "attribute_id = 'C1' AND status = 'N'", "dim_value DESC").ToList();

            // The order clause is applied by the server, so 200 comes before 100; the filter keeps
            // only C1 values with status N.
            Assert.Equal(new[] { "200", "100" }, values.Select(v => v.Code));
            Assert.Equal("Sales", values[0].GetDescription());
        }

        [Fact]
        public void TheGenerateJobsRetrieveBringsTheServersRowsWithTheirRelationsToTheDesktop()
        {
            var main = new MainSelect { DataSetTableName = "Project", TableName = "agldimvalue",
                Sql = "SELECT dim_value, description FROM agldimvalue WHERE client = 'EN' AND attribute_id = 'B0'" };
            // The child select carries both an unfiltered and a filtered query; KeyParentColumns
            // ties each relation row to its project by matching att_value to dim_value.
            var relations = new ChildSelect
            {
                DataSetTableName = "Project_Relation", TableName = "aglrelvalue",
                SqlNoFilter = "SELECT att_value, rel_attr_id, rel_value FROM aglrelvalue WHERE client = 'EN' AND attribute_id = 'B0'",
                SqlWithFilter = "SELECT att_value, rel_attr_id, rel_value FROM aglrelvalue WHERE client = 'EN' AND attribute_id = 'B0' AND rel_value = '200'",
                KeyParentColumns = new List<ParentColumnRelation> { new ParentColumnRelation { KeyColumn = "dim_value", ChildColumn = "att_value" } }
            };

            var data = new Connection().RetrieveData(main, new List<ChildSelect> { relations });

            // A single project row is expected, and its only child row is the relation whose value
            // is 200.
            var project = Assert.Single(data.Tables["Project"].Rows.Cast<DataRow>());
            Assert.Equal("P2", project["dim_value"]);
            // The relation between the two tables is found under the parent and child table names
            // joined by an underscore.
            Assert.Equal("200", Assert.Single(project.GetChildRows("Project_Project_Relation"))["rel_value"]);
        }

        [Fact]
        public async System.Threading.Tasks.Task TheLoadJobsSaveOfANewSupplierReachesTheErpThroughTheService()
        {
            // The attribute the desktop's context holds for suppliers (the desktop tests hold the same).
            if (!Registry.GetAttributes().ContainsKey("SUPPLIER"))
                Registry.GetAttributes()["SUPPLIER"] = new DesktopAttribute { Attribute = "SUPPLIER", AttributeId = "A5", Status = "N" };
            var supplier = new DesktopMasterFile { MasterFileName = "Supplier", DisplayName = "Supplier", Attribute = "SUPPLIER", Operation = desktop::OperationType.Insert, KeyColumns = new[] { "apar_id" } };
            foreach (var (name, column, value) in new[] { ("SupplierID", "apar_id", "20101"), ("SupplierName", "apar_name", "Web supplier"), ("ShortName", "short_name", "WEB"), ("SupplierGroupID", "apar_gr_id", "S1") })
            {
                // Only apar_id is marked as a key field, matching the key column the master file
                // declares.
                supplier.Fields.Add(new DesktopField { FieldName = name, DatabaseName = column, DisplayName = name, FieldType = typeof(string), Value = value, KeyField = column == "apar_id", OwnerMasterFile = supplier });
            }

            var results = await new Connection().SaveUpdate(new[] { supplier });

            Assert.False(Assert.Single(results).HasError());
            // A separate connection reads the table directly, so the check does not depend on the
            // service reporting success correctly.
            using var saved = DatabaseContext.CreateNestedConnection();
            var savedName = string.Empty;
            saved.ReadValue("SELECT apar_name FROM asuheader WHERE client = 'EN' AND apar_id = '20101'", ref savedName);
            Assert.Equal("Web supplier", savedName);
        }

        [Fact]
        public async System.Threading.Tasks.Task ASupplierWithTwoAddressesAndAPersonnelWithItsFlexiGroupSaveTheirRowsThroughTheService()
        {
            // Both attributes are registered only when missing, for the same reason as in the
            // previous test.
            foreach (var (attribute, id) in new[] { ("SUPPLIER", "A5"), ("RESOURCE", "C0") })
                if (!Registry.GetAttributes().ContainsKey(attribute))
                    Registry.GetAttributes()[attribute] = new DesktopAttribute { Attribute = attribute, AttributeId = id, Status = "N" };
            // Assigning by key replaces any RESINFO group an earlier test left in the registry.
            Registry.GetFlexiFields()["RESINFO"] = new FlexiGroupContextStructure { Name = "RESINFO", Fields = { new FlexiFieldContextDefinition { FieldName = "badge_no", DisplayName = "Badge number" } } };
            // Each field uses its name as its database column name, and is attached to the owner
            // passed in.
            void Fill(desktop::CALVAREN.Internal.Implementation.Base.MasterFileBase owner, params (string name, string value)[] fields) =>
                owner.Fields.AddRange(fields.Select(f => new DesktopField { FieldName = f.name, DatabaseName = f.name, DisplayName = f.name, FieldType = typeof(string), Value = f.value, OwnerMasterFile = owner }));
            var supplier = new DesktopMasterFile { MasterFileName = "Supplier", Attribute = "SUPPLIER", Operation = desktop::OperationType.Insert };
            Fill(supplier, ("SupplierID", "20102"), ("SupplierName", "Two addresses"), ("ShortName", "TWO"), ("SupplierGroupID", "S1"));
            foreach (var (type, street) in new[] { ("1", "Main street 1"), ("2", "Side street 2") })
            {
                // Under the desktop's name of the shared address file; the server's definition names it Address.
                var address = new desktop::CALVAREN.Internal.Implementation.RelatedMasterFile { MasterFileName = "ADD", ParentMasterFile = supplier };
                Fill(address, ("RelatedId", "20102"), ("AddressType", type), ("SequenceNo", "1"), ("Address", street));
                supplier.RelatedMasterFiles.Add(address);
            }
            var personnel = new DesktopMasterFile { MasterFileName = "Personnel", Attribute = "RESOURCE", Operation = desktop::OperationType.Insert };
            Fill(personnel, ("ResourceId", "R202"), ("Name", "Cy Dahl"), ("ShortName", "CY"));
            var group = new desktop::CALVAREN.Internal.Implementation.FlexiField.FlexiGroup { FlexiGroupName = "RESINFO", OwnerMasterFile = personnel };
            group.FlexiFields.Add(new desktop::CALVAREN.Internal.Implementation.FlexiField.FlexiField { FieldName = "badge_no", FieldType = typeof(string), Value = "B-9", OwnerFlexiGroup = group });
            personnel.FlexiGroups.Add(group);

            // The supplier and the personnel are saved in two separate calls; each await finishes
            // before Concat runs, so both results are in hand when they are checked.
            var results = (await new Connection().SaveUpdate(new[] { supplier })).Concat(await new Connection().SaveUpdate(new[] { personnel }));

            Assert.All(results, r => Assert.False(r.HasError()));
            using var saved = DatabaseContext.CreateNestedConnection();
            var addresses = new DataTable();
            // Ordering by address_type puts type 1 (Main street 1) before type 2.
            saved.Read("SELECT address FROM agladdress WHERE client = 'EN' AND attribute_id = 'A5' AND dim_value = '20102' ORDER BY address_type", addresses);
            Assert.Equal(new[] { "Main street 1", "Side street 2" }, addresses.Rows.Cast<DataRow>().Select(r => r["address"]));
            var badge = string.Empty;
            // The flexi value is read from the RESINFO group's table under the resource
            // attribute's id C0 and the new resource R202.
            saved.ReadValue("SELECT badge_no FROM afxresinfo WHERE client = 'EN' AND attribute_id = 'C0' AND dim_value = 'R202'", ref badge);
            Assert.Equal("B-9", badge);
        }

        [Fact]
        public void TheDesktopsReaderReadsTheAddressSheetItsWriterWrote()
        {
            // The context a connection would set for suppliers; the reader asks the service whether each supplier is new.
            Registry.GetAttributes()["SUPPLIER"] = new DesktopAttribute { Attribute = "SUPPLIER", AttributeId = "A5", Status = "N", Length = 25 };
            Registry.SetAgressoVersion(new Version("7.0.0.3"));
            var definition = desktop::ServiceLocator.Resolve<desktop::CALVAREN.Common.Interface.IDefinition>().GetMasterFileDefinition("Supplier", null);
            var screens = desktop::ServiceLocator.Resolve<desktop::CALVAREN.Common.Interface.IUiDefinition>();
            var screen = screens.GetUiDefinition("Supplier");
            // Loading the relation and flexi fields into the screen makes the writer add the
            // related ADD sheet next to the Supplier sheet.
            screens.LoadRelationAndFlexiFields(screen, definition);
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // An empty array of master files makes the writer produce a template with no data
            // rows; Wait blocks until the asynchronous write ends.
            using (var writer = desktop::ServiceLocator.Resolve<desktop::CALVAREN.Common.Interface.IExcelWriter>())
                writer.Write(screen, definition, new desktop::CALVAREN.Common.Interface.Structures.IMasterFile[0], path, false, true, false, string.Empty).Wait();
            using (var package = new OfficeOpenXml.ExcelPackage(new System.IO.FileInfo(path)))
            {
                // Cells are filled from the fifth row and second column on, where the data rows
                // are expected to begin in the written template.
                void Rows(string sheet, params string[][] rows)
                {
                    for (var row = 0; row < rows.Length; row++)
                        for (var column = 0; column < rows[row].Length; column++)
                            package.Workbook.Worksheets[sheet].Cells[row + 5, column + 2].Value = rows[row][column];
                }

                // Two suppliers go on the main sheet; supplier 30001 gets two address rows and
                // 30002 gets one, so three address rows in all.
                Rows("Supplier", new[] { "30001", "First", "S1" }, new[] { "30002", "Second", "S1" });
                Rows("ADD", new[] { "30001", "1", "1" }, new[] { "30001", "2", "1" }, new[] { "30002", "1", "1" });
                package.Save();
            }

            // The error logger is static, so it is emptied first to count only this parse's
            // errors.
            desktop::ErrorLogger.Clear();
            // The parser reads the definition from a static property, so it must be set before
            // parsing.
            desktop::CALVAREN.Reader.Reader.Base.ParserBase.Definition = definition;
            var suppliers = new desktop::CALVAREN.Reader.Reader.Base.ExcelParser().ParseMasterFileLayout(path);

            Assert.Equal(2, suppliers.Count);
            // Each address row is read; the key name that hangs it on its supplier is a hidden string
            // (MainSheetHeaders.Classification), whose placeholder finds no parent.
            Assert.Equal(3, desktop::ErrorLogger.Errors.Count);
            Assert.All(desktop::ErrorLogger.Errors, e => Assert.StartsWith("#MissingParentMasterFileException: , ADD,", e));
        }

        [Fact]
        public void TheDesktopsAttributeValuesComePagedWithTheRelationsOfThePagesValues()
        {
            var connection = new Connection();
            // The context service is started before the paged call and always disposed in the
            // finally block, even when an assertion fails.
            connection.StartContextService();
            try
            {
                var page = connection.GetAttributeValues("B0", null, 1, 2);

                // The first table holds the page's values, here only P2; the second holds the
                // relations of those values alone.
                var value = Assert.Single(page.Tables[0].Rows.Cast<DataRow>());
                Assert.Equal("P2", value["IVL_CODE"]);
                var relation = Assert.Single(page.Tables[1].Rows.Cast<DataRow>());
                // P2's relation comes back as the related attribute id C1 with the value 200.
                Assert.Equal(("P2", "C1", "200"), (relation["IVL_CODE"], relation["RELATED_ATTRID"], relation["DIRECTREL_VALUE"]));
            }
            finally
            {
                connection.DisposeContextService();
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheDesktopReportsIt()
        {
            // The settings singleton is shared by all tests, so the changed password is restored
            // in the finally block, or every later connection would be refused.
            DesktopSettings.GetInstance().Password = "wrong";
            try
            {
                // The server's refusal reaches the desktop as its own ContextException, carrying
                // the server's message text.
                var refused = Assert.Throws<ContextException>(() => new Connection().GetDefinitionValues("agldimvalue", "dim_value", "description", "attribute_id = 'C1'", "dim_value"));
                Assert.Contains("The user, company or password is not valid.", refused.Message);
            }
            finally
            {
                DesktopSettings.GetInstance().Password = "sysen";
            }
        }
    }
}
