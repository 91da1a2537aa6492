/*
 * Runs whole loads against the ERP database. CSV text goes through the CSV reader into master
 * files, CALVARENService.SaveUpdate stores them, and Query reads the stored rows back with plain
 * SQL to check the outcome. Reading and saving rely on static state, namely the definitions in
 * CalvarenContext and AttributeHelper. The constructor therefore rebuilds that state before each
 * test, and Dispose clears the helper after it. WithResourceRelation adds a relation row for one
 * test and refreshes the state so it is seen. Several tests save twice to show that the second
 * load changes stored rows in place.
 */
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
    /// Master files read from CSV as the loader reads them, saved through CALVARENService.SaveUpdate
    /// into the ERP database and read back with a query.
    /// </summary>
    [Collection("ErpDatabase")]
    public class SaveUpdateTests : System.IDisposable
    {
        /// <summary>
        /// A single service instance per test object serves for loading definitions, saving and
        /// querying.
        /// </summary>
        private readonly CALVARENService _service = new CALVARENService();

        /// <summary>
        /// The fixture parameter only ties the class to the shared database collection. Every test
        /// starts from a freshly loaded context because xUnit constructs the class for each test.
        /// </summary>
        public SaveUpdateTests(ErpDatabaseFixture database) => RefreshContext();

        private void RefreshContext()
        {
            // The loader refreshes the context before it reads a file (ContextHandler.RefreshContext);
            // reading and saving need the attributes and the attribute helper's temp tables.
            AttributeHelper.Clear();
            // The order is Clear, then both definition sets for client EN, then Init, so Init runs
            // with the definitions just loaded.
            CalvarenContext.AttributeDefinitions = _service.GetAttributeDefinitions("EN");
            CalvarenContext.FlexiFields = _service.GetFlexiFieldDefinitions("EN");
            AttributeHelper.Init();
        }

        /// <summary>
        /// Runs the test with a cost-centre relation on the resource attribute (the seeded employment's
        /// relation value is one), so employments get their relation file.
        /// </summary>
        private void WithResourceRelation(System.Action test)
        {
            // The relation row is inserted before the refresh below, because the definitions are
            // loaded only when the context is refreshed.
            Agresso.Foundation.DatabaseContext.Current.Execute("INSERT INTO aglrelation (client, attribute_id, rel_attr_id, description, status, required, flag, percent_set, duplicates, dim_v1_txt, period_id, sort_order) VALUES ('EN', 'C0', 'C1', 'Resource cost centre', 'N', '', '', 0, 0, '', 'N', 1)");
            try
            {
                RefreshContext();
                test();
            }
            finally
            {
                // The finally block removes the C0 relation rows even when the test throws. The
                // context is not refreshed here; the next test's constructor does that.
                Agresso.Foundation.DatabaseContext.Current.Execute("DELETE FROM aglrelation WHERE client = 'EN' AND attribute_id = 'C0'");
            }
        }

        /// <summary>
        /// Runs after every test. Only the helper is cleared; CalvarenContext keeps its definitions
        /// until the next refresh.
        /// </summary>
        public void Dispose() => AttributeHelper.Clear();

        private static List<IMasterFile> Read(params (string name, string content)[] files) =>
            Factory.CreateObject<ICsvReader>().Read(files.Select(f => new KeyValuePair<string, string>(f.name, f.content)).ToArray());

        /// <summary>
        /// Takes only the first table of the data set, which is where the result of a single SELECT
        /// lands.
        /// </summary>
        private DataTable Query(string sql) => _service.GetDataSet(sql).Tables[0];

        [Fact]
        public void SupplierWithTwoAddressesIsInsertedAndReadBack()
        {
            var files = Read(
                ("Supplier_A5.csv", "SupplierID,SupplierName,ShortName,SupplierGroupID\n21001,Second supplier,SECOND,S1"),
                ("Supplier_Address.csv", "RelatedId,AddressType,SequenceNo,Address,Place,Province,ZipCode\n21001,1,1,Main street 1,Oslo,,0150\n21001,2,1,Box 7,Oslo,,0151"));

            // Two addresses of one supplier differ by type: no repeated relation.
            Assert.False(files.Single().HasError);
            // An empty error list from SaveUpdate is the success check used throughout.
            Assert.Empty(_service.SaveUpdate(files).Errors);
            var supplier = Query("SELECT apar_name, short_name FROM asuheader WHERE client = 'EN' AND apar_id = '21001'");
            Assert.Equal("Second supplier", supplier.Rows.Cast<DataRow>().Single()["apar_name"]);
            // Ordering by address_type puts the type-1 address, Main street 1, before the type-2
            // one, Box 7.
            var address = Query("SELECT address FROM agladdress WHERE client = 'EN' AND attribute_id = 'A5' AND dim_value = '21001' ORDER BY address_type");
            Assert.Equal(new object[] { "Main street 1", "Box 7" }, address.Rows.Cast<DataRow>().Select(r => r["address"]));
        }

        [Fact]
        public void AProjectWithAnAddressIsInsertedAndItsAddressStored()
        {
            // P9 comes with a relation line and an address. Only the address is checked, under
            // attribute B0 and dim_value P9.
            var result = _service.SaveUpdate(Read(
                ("Project_B0.csv", "Project,Description\nP9,Ninth project"),
                ("Project_Relation.csv", "RelatedId,RelAttr,LineNo,RelValue\nP9,COSTC,0,100"),
                ("Project_Address.csv", "RelatedId,AddressType,SequenceNo,Address,Place\nP9,1,1,Project street 1,Oslo")));

            Assert.Empty(result.Errors);
            var address = Query("SELECT address FROM agladdress WHERE client = 'EN' AND attribute_id = 'B0' AND dim_value = 'P9'");
            Assert.Equal("Project street 1", address.Rows.Cast<DataRow>().Single()["address"]);
        }

        [Fact]
        public void ABalanceOfAnExistingResourceWithoutASecondAttributeIsStored()
        {
            // As the loader with load type insert/update; the resource exists, so the row is an update.
            SettingsManager.GetSettings().CalvarenOperation = (int)CalvarenOperation.InsertUpdate;
            // The file has no column for a second attribute: only DimValue, ValueId, DateFrom and
            // Value1. Value1 25 is expected back in value_1 as 25.0.
            var balance = Read(("Balance_C0.csv", "DimValue,ValueId,DateFrom,Value1\nR1,HOLIDAY,01/01/2026,25"));

            Assert.False(balance.Single().HasError);
            Assert.Empty(_service.SaveUpdate(balance).Errors);
            var row = Query("SELECT value_1, attribute_id2 FROM ahsbalance WHERE client = 'EN' AND attribute_id = 'C0' AND dim_value = 'R1' AND value_id = 'HOLIDAY'");
            Assert.Equal(25.0, System.Convert.ToDouble(row.Rows.Cast<DataRow>().Single()["value_1"]));
        }

        [Fact]
        public void ANewEmploymentIsStoredWithItsRelationValue() => WithResourceRelation(() =>
        {
            // NEW1 is both the employment's SequenceRef and the relation's RelatedId, which
            // attaches the line to the employment. NEW1 is not a number, so the stored
            // sequence_ref is read back below.
            var result = _service.SaveUpdate(Read(
                ("PersonnelEmployment_C0.csv", "SequenceRef,ResourceId,PostId,DateFrom,DateTo\nNEW1,R1,POST2,01/01/2026,31/12/2026"),
                ("PersonnelEmployment_Relation.csv", "RelatedId,RelAttr,SequenceNo,RelValue\nNEW1,COSTC,1,200")));

            Assert.Empty(result.Errors);
            var employment = Query("SELECT sequence_ref FROM aprresourcepost WHERE client = 'EN' AND resource_id = 'R1' AND post_id = 'POST2'");
            var sequenceRef = System.Convert.ToInt32(employment.Rows.Cast<DataRow>().Single()["sequence_ref"]);
            // The relation row is found by the C1 relation attribute that WithResourceRelation
            // added and by the sequence number just read.
            var relation = Query("SELECT rel_value FROM aprposrelvalue WHERE client = 'EN' AND rel_attr_id = 'C1' AND sequence_ref = " + sequenceRef);
            Assert.Equal("200", relation.Rows.Cast<DataRow>().Single()["rel_value"]);
        });

        // The employment relation file has no date columns: the updated line takes its dates from the stored line.
        // The stored employment and its line are changed in place.
        [Fact]
        public void AnExistingEmploymentsRelationLineGivenWithoutDatesIsSavedAsAnUpdateOfThatLine() => WithResourceRelation(() =>
        {
            // SequenceRef 1 is the seeded employment of R1 on POST1, and the relation line with
            // RelatedId 1 attaches to it.
            var employments = Read(
                ("PersonnelEmployment_C0.csv", "SequenceRef,ResourceId,PostId,DateFrom,DateTo\n1,R1,POST1,01/01/2020,31/12/2099"),
                ("PersonnelEmployment_Relation.csv", "RelatedId,RelAttr,SequenceNo,RelValue\n1,COSTC,1,200"));

            Assert.False(employments.Single().HasError);
            Assert.Equal("200", employments.Single().RelatedMasterFiles.Single().GetFieldValue("RelValue"));
            Assert.Empty(_service.SaveUpdate(employments).Errors);
            // Assert.Single on the R1/POST1 rows shows the stored employment was changed, not
            // duplicated.
            Assert.Single(Query("SELECT sequence_ref FROM aprresourcepost WHERE client = 'EN' AND resource_id = 'R1' AND post_id = 'POST1'").Rows);
            var relation = Query("SELECT rel_value FROM aprposrelvalue WHERE client = 'EN' AND sequence_ref = 1");
            Assert.Equal("200", relation.Rows.Cast<DataRow>().Single()["rel_value"]);
        });

        [Fact]
        public void AnExistingSupplierIsUpdatedInPlace()
        {
            // 10001 is the seeded supplier. A single row read back with the new name shows it was
            // renamed and not inserted again.
            var result = _service.SaveUpdate(Read(
                ("Supplier_A5.csv", "SupplierID,SupplierName,ShortName,SupplierGroupID\n10001,Renamed supplier,FIRST,S1")));

            Assert.Empty(result.Errors);
            var supplier = Query("SELECT apar_name FROM asuheader WHERE client = 'EN' AND apar_id = '10001'");
            Assert.Equal("Renamed supplier", supplier.Rows.Cast<DataRow>().Single()["apar_name"]);
        }

        [Fact]
        public void ASupplierWithoutANameIsRejectedWithTheErpMessage()
        {
            // The empty SupplierName is expected to fail the save. The error text should name the
            // apar_name column, and no row for 20009 may be stored.
            var result = _service.SaveUpdate(Read(
                ("Supplier_A5.csv", "SupplierID,SupplierName,ShortName,SupplierGroupID\n20009,,NONAME,S1")));

            Assert.Contains(result.Errors, e => e.Contains("apar_name"));
            Assert.Equal(0, Query("SELECT apar_id FROM asuheader WHERE apar_id = '20009'").Rows.Count);
        }

        [Fact]
        public void AccountWithARelationIsInsertedAndReadBack()
        {
            // The relation line's value 100 is expected in aglrelvalue for account 2000 under
            // attribute A0 and relation attribute C1.
            var result = _service.SaveUpdate(Read(
                ("Account_A0.csv", "Account,PeriodFrom,PeriodTo,Description,AccountType\n2000,0,209999,Bank,B"),
                ("Account_Relation.csv", "RelatedId,RelAttr,LineNo,RelValue\n2000,COSTC,0,100")));

            Assert.Empty(result.Errors);
            var account = Query("SELECT description, account_type FROM aglaccounts WHERE client = 'EN' AND account = '2000'");
            Assert.Equal("Bank", account.Rows.Cast<DataRow>().Single()["description"]);
            var relation = Query("SELECT rel_value FROM aglrelvalue WHERE client = 'EN' AND attribute_id = 'A0' AND att_value = '2000' AND rel_attr_id = 'C1'");
            Assert.Equal("100", relation.Rows.Cast<DataRow>().Single()["rel_value"]);
        }

        [Fact]
        public void AnAccountsRelationValueChangedOnReloadIsChangedInItsOwnRow()
        {
            const string account = "Account,PeriodFrom,PeriodTo,Description,AccountType\n2100,0,209999,Loans,B";
            // The first load stores account 2100 with relation value 200.
            var first = _service.SaveUpdate(Read(("Account_A0.csv", account), ("Account_Relation.csv", "RelatedId,RelAttr,LineNo,RelValue\n2100,COSTC,0,200")));
            // The next load refreshes the context first, so the reader finds the account stored and reads an update.
            AttributeHelper.Clear();
            AttributeHelper.Init();
            // The second load sends the same account with value 100. Single below shows the
            // existing relation row was changed rather than a second one added.
            var second = _service.SaveUpdate(Read(("Account_A0.csv", account), ("Account_Relation.csv", "RelatedId,RelAttr,LineNo,RelValue\n2100,COSTC,0,100")));

            Assert.Empty(first.Errors);
            Assert.Empty(second.Errors);
            var relation = Query("SELECT rel_value FROM aglrelvalue WHERE client = 'EN' AND attribute_id = 'A0' AND att_value = '2100' AND rel_attr_id = 'C1'");
            Assert.Equal("100", relation.Rows.Cast<DataRow>().Single()["rel_value"]);
        }

        [Fact]
        public void PersonnelFlexiFieldsAreWrittenToTheGroupsTableAndUpdatedOnTheSameLine()
        {
            // The RESINFO file's first column links each flexi row to resource R200. The first
            // load stores badge B-1, and the second load, with no context refresh in between,
            // sends B-2.
            var first = _service.SaveUpdate(Read(
                ("Personnel_C0.csv", "ResourceId,Name,ShortName\nR200,Bo Berg,BO"),
                ("Personnel_RESINFO.csv", "@$$##RelatedId##$$@,badge_no\nR200,B-1")));
            var second = _service.SaveUpdate(Read(
                ("Personnel_C0.csv", "ResourceId,Name,ShortName\nR200,Bo Berg,BO"),
                ("Personnel_RESINFO.csv", "@$$##RelatedId##$$@,badge_no\nR200,B-2")));

            Assert.Empty(first.Errors);
            Assert.Empty(second.Errors);
            var badge = Query("SELECT badge_no FROM afxresinfo WHERE client = 'EN' AND attribute_id = 'C0' AND dim_value = 'R200'");
            // Single shows B-2 replaced B-1 on the same afxresinfo row.
            Assert.Equal("B-2", badge.Rows.Cast<DataRow>().Single()["badge_no"]);
            var resource = Query("SELECT name, short_name FROM ahsresources WHERE client = 'EN' AND resource_id = 'R200'").Rows.Cast<DataRow>().Single();
            Assert.Equal("Bo Berg", resource["name"]);
            Assert.Equal("BO", resource["short_name"]);
        }
    

        [Fact]
        public void NewExchangeRatesGetTheirKeyAndDefaultsAndAnOlderRateEndsTheDayBeforeTheNext()
        {
            // Two BANK/USD rates start on 01/01/2026 and 01/03/2026, and the file gives no end
            // date, unit or exchange rate. The save is expected to supply these.
            var result = _service.SaveUpdate(Read(
                ("ExchangeRate_A2.csv", "CurType,Currency,DateFrom,RegRate\nBANK,USD,01/01/2026,9.5\nBANK,USD,01/03/2026,10")));

            Assert.Empty(result.Errors);
            var rates = Query("SELECT date_from, date_to, cur_unit, exch_rate FROM acrexchrates WHERE client = 'EN' AND cur_type = 'BANK' AND currency = 'USD' ORDER BY date_from")
                .Rows.Cast<DataRow>().ToList();
            Assert.Equal(2, rates.Count);
            // The earlier rate ends the day before the later one starts: one day before 01/03/2026
            // is 28/02/2026.
            Assert.Equal(new System.DateTime(2026, 2, 28), System.Convert.ToDateTime(rates[0]["date_to"]));
            // The expected defaults are a unit of 100 and an exch_rate of 950, which is the
            // RegRate 9.5 times that unit.
            Assert.Equal(100, System.Convert.ToInt32(rates[0]["cur_unit"]));
            Assert.Equal(950.0, System.Convert.ToDouble(rates[0]["exch_rate"]));
        }
    

        [Fact]
        public void AChangedRateOfTheLatestExchangeRateIsSaved()
        {
            Assert.Empty(_service.SaveUpdate(Read(("ExchangeRate_A2.csv", "CurType,Currency,DateFrom,RegRate\nBANK,SEK,01/01/2026,9.5"))).Errors);

            // Same BANK/SEK key and start date as the first load, with the rate changed from 9.5
            // to 9.8.
            var result = _service.SaveUpdate(Read(("ExchangeRate_A2.csv", "CurType,Currency,DateFrom,RegRate\nBANK,SEK,01/01/2026,9.8")));

            Assert.Empty(result.Errors);
            // Single shows the rate row was updated, not duplicated.
            var rate = Query("SELECT reg_rate FROM acrexchrates WHERE client = 'EN' AND cur_type = 'BANK' AND currency = 'SEK'").Rows.Cast<DataRow>().Single();
            Assert.Equal(9.8, System.Convert.ToDouble(rate["reg_rate"]));
        }

        [Fact]
        public void TwoNewParticipantsOfACourseEventGetDifferentSequenceNumbers()
        {
            // The participant file has no sequence column, so the save must number both rows. The
            // assertions require two rows with two different numbers.
            var result = _service.SaveUpdate(Read(
                ("CourseEvent_IG.csv", "CourseId,Course,Description\nE31,CO31,Course event"),
                ("CourseEvent_Participant.csv", "RelatedId,Participant,AparType\nE31,R1,C0\nE31,R2,C0")));

            Assert.Empty(result.Errors);
            var numbers = Query("SELECT sequence_no FROM ataparticipants WHERE client = 'EN' AND course_id = 'E31'").Rows.Cast<DataRow>()
                .Select(r => System.Convert.ToInt32(r["sequence_no"])).ToList();
            Assert.Equal(2, numbers.Count);
            Assert.Equal(2, numbers.Distinct().Count());
        }

        [Fact]
        public void AChangedScheduleLineOfACourseEventKeepsItsSequenceNumber()
        {
            Assert.Empty(_service.SaveUpdate(Read(
                ("CourseEvent_IG.csv", "CourseId,Course,Description\nE71,CO31,Course event"),
                ("CourseEvent_Schedule.csv", "RelatedId,Date1,TimeFrom,TimeTo\nE71,01/02/2026,09:00,10:00\nE71,02/02/2026,09:00,10:00"))).Errors);
            // Keeps the sequence number of the earliest-dated line, 01/02/2026, to compare after
            // the change.
            var before = System.Convert.ToInt32(Query("SELECT sequence_no FROM ataschedule WHERE client = 'EN' AND course_id = 'E71' ORDER BY date_1").Rows[0]["sequence_no"]);
            // The next load reads the stored course event (and its schedule) as an update.
            RefreshContext();

            // Only the 01/02/2026 line is sent again, with new times of 11:00 to 12:00.
            var result = _service.SaveUpdate(Read(
                ("CourseEvent_IG.csv", "CourseId,Course,Description\nE71,CO31,Course event"),
                ("CourseEvent_Schedule.csv", "RelatedId,Date1,TimeFrom,TimeTo\nE71,01/02/2026,11:00,12:00")));

            Assert.Empty(result.Errors);
            var changed = Query("SELECT time_from, sequence_no FROM ataschedule WHERE client = 'EN' AND course_id = 'E71' ORDER BY date_1").Rows.Cast<DataRow>().First();
            // 11:00 is expected to be stored as 1100.
            Assert.Equal("1100", changed["time_from"].ToString());
            Assert.Equal(before, System.Convert.ToInt32(changed["sequence_no"]));
        }

        [Fact]
        public void ANewCustomerIsNumberedFromTheSeriesAndTheNewKeyIsReportedForItsFileId()
        {
            // C-NEW is not a number. The save is expected to number the customer and report C-NEW
            // as the old key and the number as the new one, the same mapping the workbook updater
            // test builds by hand.
            var result = _service.SaveUpdate(Read(
                ("Customer_A4.csv", "CustomerID,CustomerName,CustomerGroupID\nC-NEW,Numbered customer,C1")));

            Assert.Empty(result.Errors);
            var key = result.MasterFilesIds.MasterFileKeys.Single();
            Assert.Equal("C-NEW", key.KeyFieldOldValue);
            Assert.True(long.TryParse(key.KeyFieldNewValue, out _));
            var customer = Query("SELECT apar_name, main_apar_id FROM acuheader WHERE client = 'EN' AND apar_id = '" + key.KeyFieldNewValue + "'");
            var row = customer.Rows.Cast<DataRow>().Single();
            Assert.Equal("Numbered customer", row["apar_name"]);
            // main_apar_id is expected to equal the customer's own new id.
            Assert.Equal(key.KeyFieldNewValue, row["main_apar_id"]);
        }

        [Fact]
        public void AUsersSubstituteIsStoredUnderItsSubstitutionRule()
        {
            // SYSEN is tied to SUBST1 through RelatedId. One substitution rule is expected, with
            // SYSEN in its detail under sequence_no 1.
            var result = _service.SaveUpdate(Read(
                ("User_GN.csv", "UserId,Description,DateFrom\nSUBST1,Substituted user,01/01/2026"),
                ("User_Substitute.csv", "RelatedId,IncludeUser\nSUBST1,SYSEN")));

            Assert.Empty(result.Errors);
            Assert.Equal(1, Query("SELECT sequence_no FROM awfsubstrule WHERE client = 'EN' AND wf_user_id = 'SUBST1'").Rows.Count);
            var substitute = Query("SELECT include_user FROM awfsubstruledetail WHERE client = 'EN' AND wf_user_id = 'SUBST1' AND sequence_no = 1");
            Assert.Equal("SYSEN", substitute.Rows.Cast<DataRow>().Single()["include_user"]);
        }

        // A rule of the product's custom roles manager, run by the save.
        [Fact]
        public void ANewRoleClientGetsTheRoleAsAnA11ValueWithTheHeadersDescription()
        {
            // The role header has the description Clerks and one client line, EN. The role is
            // expected to appear as an A11 value in agldimvalue with that description.
            var result = _service.SaveUpdate(Read(
                ("Role_A11.csv", "RoleId,Description,Status\nCLERK,Clerks,N"),
                ("Role_Client.csv", "RelatedId,Client\nCLERK,EN")));

            Assert.Empty(result.Errors);
            var value = Query("SELECT description FROM agldimvalue WHERE client = 'EN' AND attribute_id = 'A11' AND dim_value = 'CLERK'");
            Assert.Equal("Clerks", value.Rows.Cast<DataRow>().Single()["description"]);
        }
    }
}
