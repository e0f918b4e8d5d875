/*
 * Tests CertificateListAction as the certificate editor uses it. InitCertificateForGui turns each
 * good into one or more sub-item rows, the editor's operations insert, merge and remove those
 * rows, and CollapseCertificateItem joins them back into one good before saving. createModel and
 * updateModel save through CertificateManager and refresh the search row, and the revision of an
 * issued certificate is posted to the central office first. Other tests import goods from an Excel
 * workbook and reject a malformed SIM document.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util.enumeration;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The certificate editor's action: its saves (the central-office stand-in started by
    /// scripts/test.sh answers the synchronizing ones), the Excel import and SIM documents, and
    /// the rules by which a good's text is split into rows and joined again.
    /// </summary>
    [Collection("Db")]
    public class CertificateListActionTests {

        private readonly CertificateManager cm = CertificateManager.Instance;
        private readonly CertificateListAction action = new CertificateListAction();
        private readonly Arm arm;

        public CertificateListActionTests(DbFixture db) {
            arm = db.BehindKeyCheck();
            // After this setup, the n-th new certificate gets reference Ref(n) and blank 100 + n,
            // as the first test checks.
            Numbering(arm, 100, true);
        }

        private Certificate Stored(CertificateStatus status, params string[] titles) {
            Certificate cert = NewCert(arm, 1, status, titles);
            for (int i = 0; i < cert.Items.Count; i++)
                cert.Items[i].Idx = i;
            return cm.createModel(cert);
        }

        private static string SearchText(Certificate cert) {
            // Closes the session first, so the search row is read again from the database and not
            // taken from what the old session still holds.
            NHibernateSessionManager.Instance.CloseSession();
            CertificateSearch search = CertificateSearchManager.Instance.findModelById(cert.Id);
            return search == null ? null : search.Title;
        }

        /// <summary>
        /// Loads the certificate as the editor gets it and saves it after edit changed it.
        /// </summary>
        private Certificate Edit(Certificate stored, Action<Certificate> edit) {
            // The certificate goes through InitCertificateForGui, so edit works on sub-item rows
            // as the editor does, and updateModel has to join those rows again.
            Certificate cert = action.InitCertificateForGui(Reload(stored));
            edit(cert);
            action.setModel(cert);
            action.updateModel();
            return Reload(stored);
        }

        [Fact]
        public void ANewCertificateGetsItsNumbersAndIsSavedAsFinished() {
            foreach (int nr in new[] { 1, 2 }) {
                Certificate cert = new Certificate { Sender = "Acme", SenderAddress = "Minsk", DeclaratorFio = "Ivanov", Expert = "Petrov" };
                cert.Items.Add(new CertificateItem());
                // InitCertificateForGui fills in the arm and the next numbers, and gives the
                // single empty good one row, which is the row the title is typed into.
                action.InitCertificateForGui(cert);
                Assert.Same(arm, cert.Arm);
                Assert.Equal(Ref(nr), cert.ReferenceNo);
                Assert.Equal(100 + nr, cert.BlankNo);
                cert.Items[0].SubItems[0].Title = "Соль " + nr;
                action.setModel(cert);
                action.createModel();

                Certificate stored = Reload(cert);
                Assert.Equal((int)CertificateStatus.finished, stored.Status);
                Assert.Equal("Соль " + nr, stored.Items.Single().Title);
                // The search title puts a space before each good's title, so one good "Соль 1" is
                // stored as " Соль 1".
                Assert.Equal(" Соль " + nr, SearchText(cert));
            }
        }

        [Fact]
        public void AnEditSavesTheRowsOfItsGoods() {
            Certificate stored = Stored(CertificateStatus.finished, "Соль", "Перец");
            Certificate edited = Edit(stored, cert => {
                cert.Items[1].SubItems[0].Title = "Перец чёрный";
                CertificateItem good = cert.Items[0];
                good.SubItems.Add(new CertificateItem { Parent = good, Title = "поваренная" });
            });
            // The added row is joined to its good with a line break, and that break is also stored
            // in the search text.
            Assert.Equal(new[] { "Соль\nповаренная", "Перец чёрный" }, edited.Items.Select(i => i.Title));
            // A finished certificate is saved without being posted, so it stays unsynchronized
            // (Sync 0).
            Assert.Equal(0u, edited.Sync);
            Assert.Equal(" Соль\nповаренная Перец чёрный", SearchText(stored));
        }

        [Fact]
        public void ARevisionOfAnIssuedCertificateIsSentAgainBeforeItIsSaved() {
            Certificate stored = Stored(CertificateStatus.issued, "Соль");
            Certificate revised = Edit(stored, cert => cert.Items[0].SubItems[0].Title = "Соль йодированная");
            Assert.Equal("Соль йодированная", revised.Items[0].Title);
            // Sync 1 shows that the revision was accepted by the central office before it was
            // saved.
            Assert.Equal(1u, revised.Sync);
            Assert.Contains("Соль йодированная", LastReceived());

            // The office refuses a certificate without a reference number: nothing is saved
            AppSyncException ex = Assert.Throws<AppSyncException>(() => Edit(stored, cert => {
                cert.Items[0].SubItems[0].Title = "Сахар";
                // The central office refuses any row with an empty referenceNo, so the save is
                // abandoned before anything is written and the stored title stays the one from the
                // first revision.
                cert.ReferenceNo = "";
            }));
            Assert.Equal("error_sync_refused", ex.Message);
            Assert.Equal("Соль йодированная", Reload(stored).Items[0].Title);
        }

        /// <summary>
        /// A header row, a good, a row without a title, a good whose quantity is an error, and an
        /// empty row.
        /// </summary>
        private static string Workbook(IWorkbook book, string extension) {
            // Rows are written by zero-based index and reported by the import as one-based, so
            // sheet row 2 (no title) becomes "Строка 3" and column index 5 of row 3 becomes
            // "столбец 6".
            ISheet sheet = book.CreateSheet("Товары");
            string[][] rows = {
                new[] { "№", "Мест", "Упаковка", "Товар", "Критерий", "Количество", "Документы" },
                new[] { "1", "5", "ящик", "Соль", "П", "100", "счёт 1" },
                new[] { "2", "1", "мешок", "", "П", "", "" },
                new[] { "3", "", "", "Перец", "", "=1/0", "" } };
            for (int r = 0; r < rows.Length; r++) {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++) {
                    // A text starting with "=" becomes a formula; "=1/0" gives an error cell whose
                    // quantity cannot be read.
                    if (rows[r][c].StartsWith("="))
                        row.CreateCell(c).SetCellFormula(rows[r][c].Substring(1));
                    else if (r > 0 && c == 1 && rows[r][c] != "")
                        row.CreateCell(c).SetCellValue(double.Parse(rows[r][c]));
                    else
                        row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            // An empty row after a gap; the import is expected to skip it without adding a
            // message.
            sheet.CreateRow(5);
            string file = Path.Combine(Path.GetTempPath(), "import" + Guid.NewGuid() + extension);
            using (FileStream stream = File.Create(file))
                book.Write(stream);
            return file;
        }

        [Theory]
        [InlineData(".xlsx")]
        [InlineData(".xls")]
        public void AnExcelImportFillsTheGoodsAndNotesWhatItCouldNotRead(string extension) {
            // Both the binary .xls and the .xlsx formats go through the same import.
            string file = Workbook(extension == ".xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook(), extension);
            Certificate cert = action.ImportCertificateFromExcel(file, 105, Ref(5), "TTSRF");
            Assert.Equal(105, cert.BlankNo);
            Assert.Equal(Ref(5), cert.ReferenceNo);
            Assert.Equal(new[] { "Соль", "Перец" }, cert.Items.Select(i => i.Title));
            CertificateItem salt = cert.Items[0];
            Assert.Equal(new[] { "1", "5", "ящик", "П", "100", "счёт 1" },
                new[] { salt.ItemOrder, salt.PackageCount, salt.PackageType, salt.Origin, salt.ItemCount, salt.Documents });
            // The unreadable quantity leaves ItemCount null while the good itself is still
            // imported.
            Assert.Null(cert.Items[1].ItemCount);
            Assert.Equal(new[] { "Строка 3: нет наименования товара, строка не загружена", "Строка 4, столбец 6: значение не прочитано" },
                cert.ExcelImportResult.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void AMalformedSimDocumentIsRefused() {
            Assert.Equal("error_sim_document_read",
                Assert.Throws<AppException>(() => action.SimDocumentPrepare("<row", 105, Ref(5), "TTSRF")).Message);
        }

        /// <summary>
        /// A saved certificate with goods A and B, ready for the editor.
        /// </summary>
        private Certificate TwoGoods() {
            // Id 1 only gives the certificate an identity for the editor; nothing here saves it.
            Certificate cert = new Certificate { Id = 1, Arm = arm, ReferenceNo = Ref(1) };
            cert.Items.Add(new CertificateItem { Title = "A1\nA2", Documents = "d" });
            cert.Items.Add(new CertificateItem { Title = "B" });
            return action.InitCertificateForGui(cert);
        }

        [Fact]
        public void AGoodStartsAsOneRowAndIsJoinedAgainFromItsParts() {
            Certificate cert = TwoGoods();
            CertificateItem a = cert.Items[0];
            CertificateItem row = a.SubItems.Single();
            Assert.Same(a, row.Parent);
            // The single row starts with the good's full title, line breaks included, and its
            // documents, but it is a separate object that points back to its good.
            Assert.Equal(new[] { "A1\nA2", "d" }, new[] { row.Title, row.Documents });
            Assert.NotSame(a, row);

            // The first line that the next page's first row gave up goes into a new row before it
            row.Title = "A2";
            // The new row is placed at index 0, before the given row, and takes only the Title
            // from the hashtable, so its Documents stay null.
            CertificateItem first = action.AddFirstNewSubItemForGui(0, new Hashtable { { "Title", "A1" } }, row);
            Assert.Equal(new[] { first, row }, a.SubItems);
            Assert.Same(a, first.Parent);
            Assert.Equal(new[] { "A1", null }, new[] { first.Title, first.Documents });
            // Parts are joined with line breaks, empty ones left out
            action.CollapseCertificateItem(cert);
            // Titles "A1" and "A2" are joined with a line break; the documents null and "d" give
            // just "d".
            Assert.Equal(new[] { "A1\nA2", "d" }, new[] { a.Title, a.Documents });
            // A good whose rows were all deleted is dropped
            cert.Items[1].SubItems.Clear();
            action.CollapseCertificateItem(cert);
            Assert.Equal(new[] { a }, cert.Items);
        }

        [Fact]
        public void MergedRowsTakeThePlaceOfBoth() {
            Certificate cert = TwoGoods();
            CertificateItem a = cert.Items[0];
            CertificateItem top = a.SubItems[0];
            top.Title = "A1";
            top.Documents = "";
            CertificateItem bottom = new CertificateItem { Parent = a, Title = "A2", Documents = "d" };
            a.SubItems.Add(bottom);
            // The empty documents of the top row are left out of the join, so the merged row keeps
            // "d".
            CertificateItem merged = action.MergeSubItems(top, bottom);
            Assert.Equal(new[] { merged }, a.SubItems);
            Assert.Same(a, merged.Parent);
            Assert.Equal(new[] { "A1\nA2", "d" }, new[] { merged.Title, merged.Documents });
        }

        [Fact]
        public void ANewGoodGoesBeforeTheGoodOfTheRow() {
            Certificate cert = TwoGoods();
            CertificateItem b = cert.Items[1];
            // The new good is inserted at B's index 1, pushing B down, and its single new row is
            // returned.
            CertificateItem row = action.InsertNewItemForGui(cert, b);
            Assert.Equal(3, cert.Items.Count);
            Assert.Same(cert.Items[1], row.Parent);
            Assert.Equal(new[] { row }, cert.Items[1].SubItems);
            // Given the new good's row instead of an existing good, the insert returns null and
            // adds nothing.
            Assert.Null(action.InsertNewItemForGui(cert, row));

            // GetPrevItem finds the good before the one that owns the row: the new good for B's
            // row, and none for the first good.
            Assert.Same(cert.Items[1], action.GetPrevItem(cert, b.SubItems[0]));
            Assert.Null(action.GetPrevItem(cert, cert.Items[0].SubItems[0]));
        }
    }
}
