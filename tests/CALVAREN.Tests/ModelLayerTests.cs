/*
 * Exercises the model layer against the shared ERP database fixture. Supplier workbooks come from
 * the template writer, are filled cell by cell through SetRow, are turned into bytes and are read
 * back by the workbook reader. CSV sets go straight to the CSV reader as pairs of file name and
 * text. xUnit builds the class anew for each test, so the constructor's settings and context
 * refresh run before every test and Dispose cleans the context after it. SupplierUi selects every
 * supplier field plus the Address sheet, so written workbooks carry both sheets. CellOf reads a
 * cell back through the same row-3 field-name lookup that SetRow writes through.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Reader;
using CALVAREN.Writer;
using Xunit;

namespace CALVAREN.Tests
{
    /// <summary>
    /// The model layer as the load and generate jobs use it: definitions, the template writer,
    /// the Excel and CSV readers with their validations, and the field templates. The ERP database
    /// holds supplier 10001 (attribute A5, SUPPLIER) and no other supplier.
    /// </summary>
    [Collection("ErpDatabase")]
    public class ModelLayerTests : System.IDisposable
    {
        public ModelLayerTests(ErpDatabaseFixture database)
        {
            // As the loader does: the stored settings, then its load_type and continue_on_error
            // parameters (every operation allowed, rows with errors kept).
            SettingsManager.SyncSettings();
            // These values are set after SyncSettings has run, and they are applied afresh before
            // each test because each test gets its own instance.
            SettingsManager.GetSettings().CalvarenOperation = (int)CalvarenOperation.InsertUpdate;
            SettingsManager.GetSettings().ContinueOnError = false;
            Factory.CreateObject<IContextHandler>().RefreshContext();
        }

        /// <summary>
        /// As the loader does at its end: the context is cleaned, which closes the temp tables.
        /// </summary>
        public void Dispose() => Factory.CreateObject<IContextHandler>().CleanContext();

        /// <summary>
        /// Builds the supplier selection the writer is given. Relations and flexi fields are loaded
        /// against the definition first, so the Address related file is there to be found. Single
        /// throws if the UI has no Address relation or more than one. Every supplier field, the
        /// Address sheet and all its fields are then marked selected, so the written workbook
        /// carries both sheets with every column.
        /// </summary>
        private static IUiMasterFile SupplierUi(IMasterFile definition)
        {
            var uiDefinition = Factory.CreateObject<IUiDefinition>();
            var ui = uiDefinition.GetUiDefinition("Supplier");
            uiDefinition.LoadRelationAndFlexiFields(ui, definition);
            ui.Fields.ForEach(f => f.IsSelected = true);
            var address = ui.RelatedMasterFiles.Single(r => r.MasterFileName == "Address");
            address.IsSelected = true;
            address.Fields.ForEach(f => f.IsSelected = true);
            return ui;
        }

        /// <summary>
        /// Writes values into one row by field name, reading each column's field name from row 3.
        /// The scan starts at column 2 and ends at the sheet's last used column. A column whose
        /// header is not a string, or is not a key in the dictionary, is left untouched. Example:
        /// if column 2 has SupplierID in row 3, the pair SupplierID=10001 puts the string "10001"
        /// into column 2 of the given row.
        /// </summary>
        private static void SetRow(OfficeOpenXml.ExcelWorksheet sheet, int row, IDictionary<string, string> values)
        {
            for (var column = 2; column <= sheet.Dimension.End.Column; column++)
            {
                if (sheet.Cells[3, column].Value is string name && values.TryGetValue(name, out var value))
                {
                    sheet.Cells[row, column].Value = value;
                }
            }
        }

        [Fact]
        public void AWorkbookFromTheTemplateWriterReadsBackAsAnUpdateAndInsertsWithAddressesAndFlagsAnInsertWithoutItsMandatoryName()
        {
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition("Supplier", "SUPPLIER");
            byte[] workbook;
            // The package is disposed when this block ends, so the bytes are taken with
            // GetAsByteArray inside it.
            using (var package = Factory.CreateObject<IExcelWriter>().Write(SupplierUi(definition), definition, null, false, false, null))
            {
                var sheet = package.Workbook.Worksheets[definition.DisplayName];
                // 10001 is the seeded supplier, so only its short name is given and the row is
                // expected to read as an update.
                SetRow(sheet, 5, new Dictionary<string, string> { ["SupplierID"] = "10001", ["ShortName"] = "FIRST2" });
                SetRow(sheet, 6, new Dictionary<string, string> { ["SupplierID"] = "20001", ["SupplierName"] = "New supplier", ["SupplierGroupID"] = "S1" });
                // 20002 leaves out SupplierName, the field the final assertions expect to be
                // flagged.
                SetRow(sheet, 7, new Dictionary<string, string> { ["SupplierID"] = "20002", ["SupplierGroupID"] = "S1" });
                // A new supplier needs a general address (address type 1).
                var addresses = package.Workbook.Worksheets["Address"];
                // Each address is tied to its supplier through RelatedId, so 20001 and 20002 get
                // one type-1 address each. 20002 is still expected to fail, because of its missing
                // name.
                SetRow(addresses, 5, new Dictionary<string, string> { ["RelatedId"] = "20001", ["AddressType"] = "1", ["SequenceNo"] = "1", ["Address"] = "Main street 1" });
                SetRow(addresses, 6, new Dictionary<string, string> { ["RelatedId"] = "20002", ["AddressType"] = "1", ["SequenceNo"] = "1", ["Address"] = "Main street 2" });
                workbook = package.GetAsByteArray();
            }

            var reader = Factory.CreateObject<IExcelReader>();
            // The control values name the master file the workbook was written for.
            Assert.Equal("Supplier", reader.ReadControlValues(workbook).MasterFile);
            // ToDictionary throws on a repeated SupplierID, so this also checks that each filled
            // row yields one master file.
            var masterFiles = reader.Read(workbook).ToDictionary(m => m.GetFieldValue("SupplierID"));

            Assert.Equal(new[] { "10001", "20001", "20002" }, masterFiles.Keys.OrderBy(k => k));
            Assert.Equal(Operation.Update, masterFiles["10001"].Operation);
            Assert.False(masterFiles["10001"].HasError);
            Assert.Equal("FIRST2", masterFiles["10001"].GetFieldValue("ShortName"));
            Assert.Equal(Operation.Insert, masterFiles["20001"].Operation);
            Assert.False(masterFiles["20001"].HasError);
            Assert.Equal("Main street 1", Assert.Single(masterFiles["20001"].RelatedMasterFiles).GetFieldValue("Address"));
            Assert.True(masterFiles["20002"].HasError);
            // FieldHasError pins 20002's error to the missing name and not just to the row as a
            // whole.
            Assert.True(masterFiles["20002"].FieldHasError("SupplierName"));
        }

        [Fact]
        public void AnEmptiedAddressSheetReadsAsNoAddresses()
        {
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition("Supplier", "SUPPLIER");
            byte[] workbook;
            using (var package = Factory.CreateObject<IExcelWriter>().Write(SupplierUi(definition), definition, null, false, false, null))
            {
                SetRow(package.Workbook.Worksheets[definition.DisplayName], 5, new Dictionary<string, string> { ["SupplierID"] = "10001", ["ShortName"] = "FIRST2" });
                package.Workbook.Worksheets["Address"].Cells.Clear();
                workbook = package.GetAsByteArray();
            }

            // Assert.Single also checks that the emptied sheet added no master file of its own.
            var supplier = Assert.Single(Factory.CreateObject<IExcelReader>().Read(workbook));

            Assert.False(supplier.HasError);
            Assert.Empty(supplier.RelatedMasterFiles);
        }

        [Fact]
        public void TheIdsASaveGaveToNewSuppliersAreWrittenBackIntoTheirRowsAndAddresses()
        {
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition("Supplier", "SUPPLIER");
            // Autonumbering is switched on for the SUPPLIER attribute definition held in the
            // shared context before the writer and the updater run.
            CALVAREN.Common.Context.CalvarenContext.AttributeDefinitions["SUPPLIER"].HasAutonumbering = true;
            byte[] workbook;
            using (var package = Factory.CreateObject<IExcelWriter>().Write(SupplierUi(definition), definition, null, false, false, null))
            {
                SetRow(package.Workbook.Worksheets[definition.DisplayName], 5, new Dictionary<string, string> { ["SupplierID"] = "NEW1", ["SupplierName"] = "New supplier" });
                SetRow(package.Workbook.Worksheets["Address"], 5, new Dictionary<string, string> { ["RelatedId"] = "NEW1", ["AddressType"] = "1" });
                workbook = package.GetAsByteArray();
            }
            // The save result is built by hand instead of by a save: it maps the provisional key
            // NEW1 to 30001, as a save that numbered the supplier would report.
            var saved = new SaveUpdateResult();
            saved.MasterFilesIds.MasterFileKeys.Add(new MasterFileKeys { KeyFieldName = "SupplierID", KeyFieldOldValue = "NEW1", KeyFieldNewValue = "30001" });

            var updated = Factory.CreateObject<IExcelUpdater>().UpdateMasterFileIds(workbook, definition, new List<SaveUpdateResult> { saved });

            // The returned bytes are opened as a new package. The test checks that NEW1 became
            // 30001 both in the supplier row and in the address row that pointed to it, while
            // SupplierName keeps its value.
            using (var package = new OfficeOpenXml.ExcelPackage(new System.IO.MemoryStream(updated)))
            {
                Assert.Equal("30001", CellOf(package.Workbook.Worksheets[definition.DisplayName], 5, "SupplierID"));
                Assert.Equal("30001", CellOf(package.Workbook.Worksheets["Address"], 5, "RelatedId"));
                Assert.Equal("New supplier", CellOf(package.Workbook.Worksheets[definition.DisplayName], 5, "SupplierName"));
            }
        }

        /// <summary>
        /// Reads one cell by field name, using the same row-3 header lookup as SetRow. It returns
        /// null when no column carries that field name, and also when the cell is empty, because of
        /// the null-conditional ToString.
        /// </summary>
        private static string CellOf(OfficeOpenXml.ExcelWorksheet sheet, int row, string fieldName)
        {
            for (var column = 2; column <= sheet.Dimension.End.Column; column++)
            {
                if (sheet.Cells[3, column].Value as string == fieldName)
                {
                    return sheet.Cells[row, column].Value?.ToString();
                }
            }
            return null;
        }

        [Fact]
        public void ACsvSetAttachesAddressesToTheirSupplierAndFlagsAnInsertWithoutItsMandatoryName()
        {
            var files = new[]
            {
                new KeyValuePair<string, string>("Supplier_A5.csv",
                    "SupplierID,SupplierName,ShortName,SupplierGroupID\n20003,Third supplier,THIRD,S1\n20004,,FOURTH,S1"),
                new KeyValuePair<string, string>("Supplier_Address.csv",
                    "RelatedId,AddressType,SequenceNo,Address\n20003,1,1,Main street 1"),
            };

            // 20003 has every field and one address row. 20004 has an empty SupplierName between
            // two commas and no address row.
            var masterFiles = Factory.CreateObject<ICsvReader>().Read(files).ToDictionary(m => m.GetFieldValue("SupplierID"));

            Assert.False(masterFiles["20003"].HasError);
            var address = Assert.Single(masterFiles["20003"].RelatedMasterFiles);
            Assert.Equal("Main street 1", address.GetFieldValue("Address"));
            // Assert.Same requires the address to point back to the very supplier instance the
            // reader returned.
            Assert.Same(masterFiles["20003"], address.ParentMasterFile);
            Assert.True(masterFiles["20004"].HasError);
            // 20004's empty address list follows from the data, which has no address row for it;
            // its error comes from the missing name.
            Assert.Empty(masterFiles["20004"].RelatedMasterFiles);
        }

        [Fact]
        public void ACsvSetWithAnAddressButNoGeneralAddressIsFlagged()
        {
            var files = new[]
            {
                new KeyValuePair<string, string>("Supplier_A5.csv",
                    "SupplierID,SupplierName,ShortName,SupplierGroupID\n20005,Fifth supplier,FIFTH,S1"),
                new KeyValuePair<string, string>("Supplier_Address.csv",
                    "RelatedId,AddressType,SequenceNo,Address\n20005,2,1,Side street 2"),
            };

            // The only address has type 2, so the supplier has an address but none of type 1. The
            // whole master file is expected to carry the error.
            var masterFile = Assert.Single(Factory.CreateObject<ICsvReader>().Read(files));

            Assert.True(masterFile.HasError);
        }

        [Fact]
        public void RelationLinesWhoseLineNumbersDoNotFollowTheirDatesAreFlagged()
        {
            // Each project's last line ends when the project does (31/12/2099).
            SettingsManager.GetSettings().DateFormat = (int)DateFormat.DayMonthYear;
            var files = new[]
            {
                new KeyValuePair<string, string>("Project_B0.csv", "Project,Description\nP7,Seventh project\nP8,Eighth project"),
                new KeyValuePair<string, string>("Project_Relation.csv", "RelatedId,RelAttr,LineNo,RelValue,DateFrom,DateTo\n" +
                    "P7,COSTC,0,100,01/06/2026,31/12/2099\nP7,COSTC,1,200,01/01/2026,31/05/2026\n" +
                    "P8,COSTC,0,100,01/01/2026,31/05/2026\nP8,COSTC,1,200,01/06/2026,31/12/2099"),
            };

            // Keyed by the master file Id, which the lookups below expect to be the Project values
            // P7 and P8.
            var projects = Factory.CreateObject<ICsvReader>().Read(files).ToDictionary(m => m.Id);

            Assert.True(projects["P7"].HasError);
            Assert.False(projects["P8"].HasError);
        }

        [Fact]
        public void ANumberWithDecimalsAboveAFieldsMaximumIsFlagged()
        {
            // The balance is read only to obtain a real Value1 field; its Max is then set by hand.
            var balance = Assert.Single(Factory.CreateObject<ICsvReader>().Read(new[]
                { new KeyValuePair<string, string>("Balance_C0.csv", "DimValue,ValueId,DateFrom,Value1\nR1,HOLIDAY,01/01/2026,25") }));
            var value = balance.Fields.Single(f => f.FieldName == "Value1");
            value.Max = 30;

            // With Max 30, 29.5 is not flagged but 30.5 is. So the check compares the decimal
            // value, not only its whole part of 30.
            value.SetValue("29.5");
            Assert.False(value.HasError);
            value.SetValue("30.5");
            Assert.True(value.HasError);
        }

        [Fact]
        public void AHelpTabFieldThatItsSheetDoesNotHoldIsReportedToTheUser()
        {
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition("Role");
            var uiDefinition = Factory.CreateObject<IUiDefinition>();
            var ui = uiDefinition.GetUiDefinition("Role");
            uiDefinition.LoadRelationAndFlexiFields(ui, definition);
            ui.Fields.ForEach(f => f.IsSelected = true);
            using (var package = new OfficeOpenXml.ExcelPackage())
            {
                // The role sheet lacks the field header row the help tab links to.
                package.Workbook.Worksheets.Add(definition.DisplayName);

                // The help tab links to field headers that the role sheet would hold, and a
                // freshly added sheet has none. CreateHelpSheet is expected to raise a
                // PopupException.
                Assert.Throws<CALVAREN.Common.Exceptions.Types.PopupException>(() =>
                    new CALVAREN.Writer.Excel.Handlers.HelpTabHandler(package.Workbook, ui, definition).CreateHelpSheet(System.Drawing.Color.Empty));
            }
        }

        [Fact]
        public void AFieldTemplateSavesTheSelectedFieldsAndFiltersAndLoadsThemBack()
        {
            var ui = Factory.CreateObject<IUiDefinition>().GetUiDefinition("Supplier");
            // Only ShortName is ticked, and the filter on SupplierID is the one the round trip
            // should carry back.
            ui.Fields.ForEach(f => f.IsSelected = f.FieldName == "ShortName");
            var filter = new Filter { MasterFileName = "Supplier", FieldName = "SupplierID", Operator = SqlOperator.Like, Value = "100%" };

            var template = Factory.CreateObject<ITemplate>();
            // GetTemplate builds a template from the selection and filters, and LoadTemplate reads
            // it back. The assertions therefore check the round trip as a whole.
            var loaded = template.LoadTemplate(template.GetTemplate(ui, new[] { filter }));

            Assert.Equal("Supplier", loaded.MasterFile);
            var sheet = loaded.Sheets.First();
            Assert.Equal("Supplier", sheet.Name);
            Assert.True(sheet.Fields.Single(f => f.FieldName == "ShortName").Selected);
            // SupplierID was not ticked yet is expected back as selected, while HeadOffice, also
            // unticked, stays unselected.
            Assert.True(sheet.Fields.Single(f => f.FieldName == "SupplierID").Selected);
            Assert.False(sheet.Fields.Single(f => f.FieldName == "HeadOffice").Selected);
            var loadedFilter = Assert.Single(loaded.Filters);
            Assert.Equal(SqlOperator.Like, loadedFilter.Operator);
            Assert.Equal("100%", loadedFilter.Value);
        }
    }
}
