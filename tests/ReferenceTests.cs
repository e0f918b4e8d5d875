/*
 * Exercises the goods, counterparty, package-type and criteria lists against the shared database
 * fixture, with every test starting from emptied tables. Entries are added in three ways: through
 * a list action's InsertNew, by a fill method reading certificate rows written as raw SQL, or by
 * UpdateReference from an XML reference file wrapped in event args. Rows reads a list back as one
 * sorted, comma-joined string after closing the NHibernate session, so the read starts in a new
 * session. The file-update tests first give an arm a version record of 1 for the file, so each
 * test can see whether the new version was recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.xml;
using JalvaTor.Framework.events.InternetSyncEventArgs;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The goods, counterparty, package-type (CodE) and criteria (CodF) reference lists.
    /// </summary>
    [Collection("Db")]
    public class ReferenceTests {

        /// <summary>
        /// Last id given to a certificate_item row. AddCertificate pre-increments it, so items
        /// across all certificates in one test get ids 1, 2, 3 and so on. xUnit builds a new
        /// instance for each test, so numbering restarts there.
        /// </summary>
        private int itemId;

        /// <summary>
        /// Runs before each test because xUnit makes a new instance per test, and every class in
        /// the Db collection shares one database.
        /// </summary>
        public ReferenceTests(DbFixture db) {
            db.ClearAllTables();
            // As FrmStarter does during its start-up checks.
            XmlParser.Init();
        }

        /// <summary>
        /// InsertNew reports both outcomes by throwing AppAddNewReferenceElement; gives its key.
        /// </summary>
        private static string Outcome(Action insert) {
            // ThrowsAny accepts AppException or any subclass, so the concrete type is checked by
            // name afterwards. The message is the outcome key, e.g. reference_element_added on a
            // first insert and reference_element_exists on a repeat.
            AppException ex = Assert.ThrowsAny<AppException>(insert);
            Assert.Equal("AppAddNewReferenceElement", ex.GetType().Name);
            return ex.Message;
        }

        /// <summary>
        /// Gives every row of the manager's list, mapped through text, sorted and joined with
        /// commas. No filter expressions are passed, and an empty list gives an empty string, which
        /// the Clear test relies on.
        /// </summary>
        private static string Rows<T>(OrmModelManager<T> manager, Func<T, string> text) {
            // Closing first makes the list load in a new session, after the inserts and SQL done
            // earlier in the test.
            NHibernateSessionManager.Instance.CloseSession();
            return string.Join(",", manager.getList(null, new List<Expression>(), null).RetList.Select(text).OrderBy(s => s));
        }

        /// <summary>
        /// A certificate row with its items, written as SQL because senderInn has no property.
        /// </summary>
        private void AddCertificate(int id, int status, string sender, string address, string inn, params string[] titles) {
            // arm is fixed at 1. status decides whether the fill methods take the row: in these
            // tests status 7 rows are taken and status 1 rows are not.
            Sql("insert into certificate (id, arm, status, sender, senderAddress, senderInn) values (?, 1, ?, ?, ?, ?)",
                id, status, sender, address, inn);
            // Each title becomes one item row of this certificate. With no titles the certificate
            // has no items, which the counterparty tests use.
            foreach (string title in titles)
                Sql("insert into certificate_item (id, certificate, title) values (?, ?, ?)", ++itemId, id, title);
        }

        /// <summary>
        /// Registers a workstation and records version 1 for fileName. That is the baseline the
        /// update tests compare against: the file's version after a recorded update, still 1 after
        /// a refused one.
        /// </summary>
        private static Arm ArmWithFileVersion(string fileName) {
            Arm arm = new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 2, belmevelName = "ТПП" }, "1.0");
            ArmFileVersionManager.Instance.createModel(new ArmFileVersion { Arm = arm, FileName = fileName, Version = 1 });
            return arm;
        }

        /// <summary>
        /// Wraps xml as a UTF-8 stream with the name and version a reference download carries. The
        /// version string is what ends up stored, e.g. "2" read back as 2.
        /// </summary>
        private static ReferenceFileRecieveEventArgs ReferenceFile(string name, string version, string xml) {
            return new ReferenceFileRecieveEventArgs(new FileVersion { name = name, version = version },
                new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        /// <summary>
        /// Reads the stored version in a new session, so it reflects what the database holds after
        /// UpdateReference.
        /// </summary>
        private static int Version(Arm arm, string fileName) {
            NHibernateSessionManager.Instance.CloseSession();
            return ArmFileVersionManager.Instance.GetArmFileVersion(arm, fileName).Version;
        }

        // Goods

        [Fact]
        public void GoodsInsertNewAddsOnceThenReportsExisting() {
            Assert.Equal("reference_element_added", Outcome(() => new GoodsListAction().InsertNew("Соль")));
            // The repeat insert sees the title the first call stored, so the list ends with one
            // row.
            Assert.Equal("reference_element_exists", Outcome(() => new GoodsListAction().InsertNew("Соль")));
            Assert.Equal("Соль", Rows(GoodsManager.Instance, g => g.Title));
        }

        [Fact]
        public void FillGoodsTakesDistinctItemTitlesOfIssuedCertificatesOnly() {
            // This row must be gone after the fill, which shows FillGoods replaces the list rather
            // than adding to it.
            GoodsManager.Instance.createModel(new Goods("old"));
            // Salt appears in two counted certificates but must be stored once. Sugar is only on a
            // status 1 certificate and must be left out.
            AddCertificate(1, 7, "A", "", "", "Salt", "Pepper");
            AddCertificate(2, 7, "B", "", "", "Salt");
            AddCertificate(3, 1, "C", "", "", "Sugar");
            GoodsManager.Instance.FillGoods();
            Assert.Equal("Pepper,Salt", Rows(GoodsManager.Instance, g => g.Title));
        }

        [Fact]
        public void GoodsTitleExistsMatchesExactly() {
            GoodsManager.Instance.createModel(new Goods("Salt"));
            Assert.True(GoodsManager.Instance.IsElementByTitleExists("Salt"));
            // Lower-case salt finds nothing, so the title check is case-sensitive.
            Assert.False(GoodsManager.Instance.IsElementByTitleExists("salt"));
        }

        // Counterparties

        [Fact]
        public void ContragentInsertNewAddsOnceThenReportsExisting() {
            Assert.Equal("reference_element_added", Outcome(() => new ContragentListAction().InsertNew("ООО Ромашка", "Минск")));
            // Same title with another address is still reported as existing, and the stored
            // address stays the first one.
            Assert.Equal("reference_element_exists", Outcome(() => new ContragentListAction().InsertNew("ООО Ромашка", "Гомель")));
            Assert.Equal("ООО Ромашка Минск", Rows(ContragentManager.Instance, c => c.Title + " " + c.Address));
        }

        [Fact]
        public void FillContragentListTakesTrimmedSendersOfIssuedCertificates() {
            // Dropped by the fill, as with the goods fill.
            ContragentManager.Instance.createModel(new Contragent { Title = "old" });
            // Certificates 1 and 2 differ only by surrounding spaces and give one counterparty.
            // Certificate 3 has a blank sender and is skipped, and 4 has status 1 and is skipped.
            // The result Acme|Minsk|100 shows title and address trimmed and the INN taken from
            // senderInn.
            AddCertificate(1, 7, " Acme ", "Minsk ", "100");
            AddCertificate(2, 7, "Acme", "Minsk", "100");
            AddCertificate(3, 7, "  ", "nowhere", "200");
            AddCertificate(4, 1, "Draft", "Brest", "300");
            ContragentManager.Instance.FillContragentList();
            Assert.Equal("Acme|Minsk|100", Rows(ContragentManager.Instance, c => c.Title + "|" + c.Address + "|" + c.Inn));
        }

        [Fact]
        public void ContragentTitleExistsMatchesExactly() {
            ContragentManager.Instance.createModel(new Contragent { Title = "Acme" });
            Assert.True(ContragentManager.Instance.IsElementByTitleExists("Acme"));
            // A leading space gives no match: unlike the fill, the lookup does not trim.
            Assert.False(ContragentManager.Instance.IsElementByTitleExists(" Acme"));
        }

        // Package types (CodE)

        [Fact]
        public void PackageTypeInsertNewAddsOnceThenReportsExisting() {
            Assert.Equal("reference_element_added", Outcome(() => new CodEListAction().InsertNew("ящик")));
            Assert.Equal("reference_element_exists", Outcome(() => new CodEListAction().InsertNew("ящик")));
            // A package type added by title alone comes back with code 0 and type 1.
            Assert.Equal("ящик 0 1", Rows(CodEManager.Instance, e => e.Title + " " + e.Code + " " + e.Type));
        }

        [Fact]
        public void PackageTypeClearEmptiesTheList() {
            // InsertNewData stores a batch directly. After Clear, Rows must give an empty string.
            CodEManager.Instance.InsertNewData(new List<Ecod> { new Ecod("a"), new Ecod("b") });
            new CodEListAction().Clear();
            Assert.Equal("", Rows(CodEManager.Instance, e => e.Title));
        }

        [Fact]
        public void PackageTypeUpdateReplacesTheListAndRecordsTheVersion() {
            Arm arm = ArmWithFileVersion("ecod");
            // This row must not survive, showing the file replaces the whole list.
            CodEManager.Instance.InsertNewData(new List<Ecod> { new Ecod("old") });
            // Version "2" of ecod holds two rows. After the update they are the whole list, and
            // the arm's ecod record reads 2.
            CodEManager.Instance.UpdateReference(arm, ReferenceFile("ecod", "2",
                "<ecodList><row code=\"5\" title=\"мешок\" type=\"1\"/><row code=\"6\" title=\"ящик\" type=\"2\"/></ecodList>"));
            Assert.Equal("мешок 5 1,ящик 6 2", Rows(CodEManager.Instance, e => e.Title + " " + e.Code + " " + e.Type));
            Assert.Equal(2, Version(arm, "ecod"));
        }

        [Fact]
        public void PackageTypeUpdateFromAFileFailingTheSchemaKeepsTheList() {
            Arm arm = ArmWithFileVersion("ecod");
            CodEManager.Instance.InsertNewData(new List<Ecod> { new Ecod("old") });
            // A non-numeric code makes the file refused with AppParseException before anything
            // changes: old stays and the version stays 1.
            Assert.Throws<AppParseException>(() => CodEManager.Instance.UpdateReference(arm, ReferenceFile("ecod", "2",
                "<ecodList><row code=\"five\" title=\"мешок\" type=\"1\"/></ecodList>")));
            Assert.Equal("old", Rows(CodEManager.Instance, e => e.Title));
            Assert.Equal(1, Version(arm, "ecod"));
        }

        [Fact]
        public void PackageTypeUpdateWithARowThatCannotBeSavedIsNotRecorded() {
            Arm arm = ArmWithFileVersion("ecod");
            // The first row is valid but the second has a 256-character title, so saving fails.
            // The version must then stay 1.
            Assert.ThrowsAny<AppException>(() => CodEManager.Instance.UpdateReference(arm, ReferenceFile("ecod", "2",
                "<ecodList><row code=\"5\" title=\"мешок\" type=\"1\"/><row code=\"6\" title=\"" + new string('я', 256) + "\" type=\"2\"/></ecodList>")));
            Assert.Equal(1, Version(arm, "ecod"));
        }

        [Fact]
        public void PackageTypeTitleExistsMatchesExactly() {
            CodEManager.Instance.InsertNewData(new List<Ecod> { new Ecod("ящик") });
            Assert.True(CodEManager.Instance.IsElementByTitleExists("ящик"));
            // Capital Ящик finds nothing: the lookup is case-sensitive for Cyrillic too.
            Assert.False(CodEManager.Instance.IsElementByTitleExists("Ящик"));
        }

        // Service marks and criteria (CodF)

        [Fact]
        public void CriteriaUpdateReplacesTheListAndRecordsTheVersion() {
            Arm arm = ArmWithFileVersion("fcod");
            CodFManager.Instance.InsertNewData(new List<Fcod> { new Fcod { Code = "old", Description = "old", Type = 3 } });
            // Version "4" holds rows of types 3 and 2. They replace the old entry, and 4 is
            // recorded.
            CodFManager.Instance.UpdateReference(arm, ReferenceFile("fcod", "4",
                "<fcodList><row code=\"П\" description=\"полностью произведенный\" type=\"3\"/>" +
                "<row code=\"ДУБЛИКАТ\" description=\"дубликат\" type=\"2\"/></fcodList>"));
            Assert.Equal("ДУБЛИКАТ дубликат 2,П полностью произведенный 3",
                Rows(CodFManager.Instance, f => f.Code + " " + f.Description + " " + f.Type));
            Assert.Equal(4, Version(arm, "fcod"));
        }

        [Fact]
        public void CriteriaUpdateFromMalformedXmlKeepsTheList() {
            Arm arm = ArmWithFileVersion("fcod");
            CodFManager.Instance.InsertNewData(new List<Fcod> { new Fcod { Code = "old", Description = "old", Type = 3 } });
            // The XML stops mid-element, so parsing fails with AppParseException and leaves both
            // the list and the version untouched.
            Assert.Throws<AppParseException>(() => CodFManager.Instance.UpdateReference(arm, ReferenceFile("fcod", "4",
                "<fcodList><row code=\"П\"")));
            Assert.Equal("old", Rows(CodFManager.Instance, f => f.Code));
            Assert.Equal(1, Version(arm, "fcod"));
        }

        [Fact]
        public void CriteriaTitleExistsMatchesCodeOrDescriptionWithinItsType() {
            // An entry is found by its code or its description, but only within the type passed: П
            // of type 3 is not found under type 2.
            CodFManager.Instance.InsertNewData(new List<Fcod> { new Fcod { Code = "П", Description = "полностью произведенный", Type = 3 } });
            Assert.True(CodFManager.Instance.IsElementByTitleExists("П", 3));
            Assert.True(CodFManager.Instance.IsElementByTitleExists("полностью произведенный", 3));
            Assert.False(CodFManager.Instance.IsElementByTitleExists("П", 2));
        }
    }
}
