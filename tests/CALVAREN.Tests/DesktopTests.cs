/*
 * Tests the desktop client's template writers, ID write-back and command line without a server.
 * Every test goes through the static AttributeRegistry and ServiceLocator that the "desktop"
 * collection shares, so SetContext sets the attribute and ERP version before definitions are
 * resolved. WriteTemplate writes a Supplier template workbook to a temp file. The tests then open
 * their output with EPPlus or ZipFile and check single cells and entries. The command-line tests
 * capture Console.Error and match text in what it printed.
 */
extern alias desktop;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using desktop::CALVAREN.Common.Context.Structure;
using desktop::CALVAREN.Common.Interface;
using desktop::CALVAREN.Common.Interface.Structures;
using desktop::CALVAREN.Desktop;
using OfficeOpenXml;
using Xunit;
using Registry = desktop::AttributeRegistry;
using Locator = desktop::ServiceLocator;

namespace CALVAREN.Tests
{
    /// <summary>The desktop client's jobs that run without a server.</summary>
    [Collection("desktop")]
    public class DesktopTests
    {
        /// <summary>
        /// Supplier under attribute SUPPLIER with id A5; the id shows up in the control sheet and
        /// in the CSV set's entry names "Supplier.A5.txt" and "Supplier_A5_1.csv".
        /// </summary>
        private const string MasterFileName = "Supplier";
        private const string Attribute = "SUPPLIER";
        private const string AttributeId = "A5";

        /// <summary>Runs the command line with /norefresh (no server: the context is the test's) and returns its result and what it printed to the error stream.</summary>
        private static (bool failed, string errors) RunCommandLine(params string[] args)
        {
            // The runner's messages land in this writer, so a test can assert on their text.
            var errors = new StringWriter();
            var previous = Console.Error;
            Console.SetError(errors);
            try
            {
                // /norefresh is appended after the caller's arguments, and .Result blocks until
                // the run's task completes.
                return (new CommandLineRunner().Run(args.Concat(new[] { "/norefresh" }).ToArray()).Result, errors.ToString());
            }
            finally
            {
                // Restored in finally, so a run that throws does not leave Console.Error
                // redirected for the later tests of the collection.
                Console.SetError(previous);
            }
        }

        /// <summary>The context a connection would have set for the shipped definition folder: the attribute and the ERP's version.</summary>
        private static void SetContext()
        {
            // Replaces the registry's whole attribute set with SUPPLIER alone; without this, state
            // left by another test in the collection would shape the definitions.
            Registry.SetAttributeStructureRange(new Dictionary<string, AttributeStructure>
            {
                [Attribute] = new AttributeStructure { Attribute = Attribute, AttributeId = AttributeId, Status = "N" }
            });
            Registry.SetAgressoVersion(new Version("7.0.0.3"));
        }

        /// <summary>Writes the template of the definition as the generate screen does (no data, help tab, no protection).</summary>
        private static (IMasterFile definition, string path) WriteTemplate()
        {
            SetContext();
            var definition = Locator.Resolve<IDefinition>().GetMasterFileDefinition(MasterFileName, null);
            var screen = Locator.Resolve<IUiDefinition>().GetUiDefinition(MasterFileName);
            // A Guid file name keeps runs apart; the file is left in the temp folder afterwards.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var writer = Locator.Resolve<IExcelWriter>())
            {
                // The empty IMasterFile array means the sheet gets header rows but no data rows.
                writer.Write(screen, definition, new IMasterFile[0], path, false, true, false, string.Empty).Wait();
            }

            return (definition, path);
        }

        [Fact]
        public void CommandLineReportsAMissingWorkbook()
        {
            // This path is never created, so the command line must report that the workbook does
            // not exist.
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");

            var (failed, errors) = RunCommandLine(missing, "/validate");

            Assert.True(failed);
            // The expected message is the workbook path, a colon and a space, then the fault's
            // name.
            Assert.Contains(missing + ": " + desktop::CalvarenFaultType.MasterFileDoesNotExits, errors);
        }

        [Fact]
        public void CommandLineRefusesAFileWithoutExtension()
        {
            var (failed, errors) = RunCommandLine(Path.Combine(Path.GetTempPath(), "no-extension"));

            Assert.True(failed);
            // Only checks that this code appears in the error text, not what the code means.
            Assert.Contains("#-994948407", errors);
        }

        [Fact]
        public void TemplateWorkbookHoldsTheDefinitionsFieldsAndControlSheet()
        {
            var (_, path) = WriteTemplate();

            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                var sheet = package.Workbook.Worksheets[MasterFileName];
                // Row 3 holds field names and row 4 display names, starting in column 2 with the
                // key field SupplierID.
                Assert.Equal("SupplierID", sheet.Cells[3, 2].Text);
                Assert.Equal("Supplier id", sheet.Cells[4, 2].Text);
                Assert.Equal("SupplierName", sheet.Cells[3, 3].Text);
                // A field that takes no default is marked; one that takes a default but has none is left empty.
                Assert.Equal("*#NODEFAULT#*", sheet.Cells[1, 2].Text);
                Assert.Equal(string.Empty, sheet.Cells[1, 3].Text);
                var control = package.Workbook.Worksheets["ControlSheet"];
                // The control sheet is hidden; row 2 holds the master file name and row 4 the
                // attribute id.
                Assert.Equal(eWorkSheetHidden.Hidden, control.Hidden);
                Assert.Equal(MasterFileName, control.Cells[2, 2].Text);
                Assert.Equal(AttributeId, control.Cells[4, 2].Text);
            }
        }

        [Fact]
        public void CsvTemplateIsAZipOfHeaderFilesAndTheCsvSetTheReaderLoads()
        {
            SetContext();
            var definition = Locator.Resolve<IDefinition>().GetMasterFileDefinition(MasterFileName, null);
            var screen = Locator.Resolve<IUiDefinition>().GetUiDefinition(MasterFileName);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");

            Locator.Resolve<ICsvWriter>().Write(screen, definition, path).Wait();

            using (var zip = ZipFile.OpenRead(path))
            {
                // Entry names are sorted ordinally, so the check does not depend on the order of
                // entries in the zip.
                Assert.Equal(new[] { "Supplier.A5.txt", "Supplier_A5_1.csv" }, zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
                using (var reader = new StreamReader(zip.GetEntry("Supplier_A5_1.csv").Open()))
                {
                    // ReadToEnd is compared exactly, so the CSV holds only the semicolon-separated
                    // header line, with no row or trailing newline.
                    Assert.Equal("SupplierID;SupplierName;SupplierGroupID", reader.ReadToEnd());
                }
            }
        }

        [Fact]
        public void TemplatesHoldTheMandatoryAndTheSelectedFieldsOnly()
        {
            SetContext();
            var definition = Locator.Resolve<IDefinition>().GetMasterFileDefinition(MasterFileName, null);
            var screen = Locator.Resolve<IUiDefinition>().GetUiDefinition(MasterFileName);
            // ShortName is selected; HeadOffice, ExternalReference and CustomerID are left unselected and are not mandatory.
            screen.Fields.Single(f => f.FieldName == "ShortName").IsSelected = true;
            var workbook = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            var csvSet = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");

            using (var writer = Locator.Resolve<IExcelWriter>())
            {
                writer.Write(screen, definition, new IMasterFile[0], workbook, false, true, false, string.Empty).Wait();
            }

            Locator.Resolve<ICsvWriter>().Write(screen, definition, csvSet).Wait();

            // ShortName sits between SupplierName and SupplierGroupID, so the selected field keeps
            // the definition's order rather than going last.
            var expected = new[] { "SupplierID", "SupplierName", "ShortName", "SupplierGroupID" };
            using (var package = new ExcelPackage(new FileInfo(workbook)))
            {
                var sheet = package.Workbook.Worksheets[MasterFileName];
                // Range(2, End.Column - 1) covers columns 2 through End.Column; for example
                // End.Column = 5 gives columns 2, 3, 4 and 5, the four expected headers.
                Assert.Equal(expected, Enumerable.Range(2, sheet.Dimension.End.Column - 1).Select(c => sheet.Cells[3, c].Text));
            }

            using (var zip = ZipFile.OpenRead(csvSet))
            using (var reader = new StreamReader(zip.GetEntry("Supplier_A5_1.csv").Open()))
            {
                Assert.Equal(string.Join(";", expected), reader.ReadToEnd());
            }
        }

        [Fact]
        public void NewIdsAreWrittenBackForACombinedFileWhoseLinkedTypeHasNoSheet()
        {
            // The key "S-OLD" is written to row 5, the first row below the two header rows, in the
            // SupplierID column.
            var (definition, path) = WriteTemplate();
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                package.Workbook.Worksheets[MasterFileName].Cells[5, 2].Value = "S-OLD";
                package.Save();
            }
            // Customer is linked through SupplierID but has no sheet in a workbook written for
            // Supplier alone; the write-back must still succeed.
            var combined = new desktop::CALVAREN.Internal.Implementation.CombinedMasterFile();
            combined.MasterFiles.Add(definition);
            combined.MasterFiles.Add(Locator.Resolve<IDefinition>().GetMasterFileDefinition("Customer", null));
            combined.Links[MasterFileName] = new List<CALVAREN.Common.CommonStructures.MasterFileLink>
                { new CALVAREN.Common.CommonStructures.MasterFileLink { ChildMasterFileName = "Customer", ParentField = "SupplierID", ChildField = "SupplierID" } };
            var saved = new desktop::KeyResult();
            // The save result maps the workbook's old key "S-OLD" to the new id "10002".
            saved.KeyFieldValue.Add(new desktop::KeyPair { Key = "S-OLD", Value = "10002" });

            Locator.Resolve<IExcelUpdater>().UpdateMasterFileIds(combined, definition, new List<desktop::KeyResult> { saved }, path).Wait();

            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                // The old key in the Supplier sheet has been replaced by the new id.
                Assert.Equal("10002", package.Workbook.Worksheets[MasterFileName].Cells[5, 2].Text);
            }
        }

        [Fact]
        public void CommandLineLoadStopsAtTheRestrictedLicence()
        {
            var (_, path) = WriteTemplate();

            // A freshly written template passes the earlier steps, so the run reaches the licence
            // check and fails there with NotLicensed.
            var (failed, errors) = RunCommandLine(path, "/validate");

            Assert.True(failed);
            Assert.Contains(desktop::CalvarenFaultType.NotLicensed.ToString(), errors);
        }
    }
}
