using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Brivaria_certificate.Forms.certificate;
using JalvaTor.Brivaria_certificate.Forms.WysiwygEditor;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.settings;
using JalvaTor.Framework.util.enumeration;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The certificate editor's action: its saves (the central-office stand-in started by
    /// scripts/test.sh answers the synchronizing ones), the Excel import and SIM documents, and
    /// the rules by which a good's text is split into rows and joined again.
    /// </summary>
    [Collection("Db")]
    public class CertificateListActionTests : IDisposable {

        private readonly CertificateManager cm = CertificateManager.Instance;
        private readonly CertificateListAction action = new CertificateListAction();
        private readonly Arm arm;
        private FrmCertificates main;

        /// <summary>
        /// What the start-up leaves behind the key check: the program settings, a registered
        /// workstation with its reference range and blank numbering, and a signed-in user.
        /// </summary>
        public CertificateListActionTests(DbFixture db) {
            db.ClearAllTables();
            typeof(FrmStarter).Assembly.GetType("JalvaTor.Brivaria_certificate.Program")
                .GetField("appSettings").SetValue(null, AppSettings.Instance);
            GlobalContextService.SetGlobalResourseManager(new GlobalResourceManager(new CultureInfo("ru-RU")));
            StarterManager starter = new StarterManager();
            IcodInfo icod = new IcodInfo { sertType = "Resolution TTC", belmevelNr = 7, armNr = 2, belmevelName = "ТПП" };
            arm = starter.AddNewArm(icod, "1.0");
            starter.AddNewIcod(icod, "i.cod");
            ArmManager.Instance.LoadArmSettings(arm);
            arm.ArmSettings.SetInt("ReferenceNrStart", 1);
            arm.ArmSettings.SetInt("ReferenceNrEnd", 999);
            arm.ArmSettings.SetInt("LastBlankNr", 100);
            arm.ArmSettings.SetBool("ReferBlankNr", true);
            ArmManager.Instance.SaveArmSettings(arm);
            GlobalContextService.SetCurrentArm(arm);
            GlobalContextService.SetCurrentUser(new UserProfile { Arm = arm, Login = "expert" });
        }

        public void Dispose() {
            if (main != null)
                main.Dispose();
        }

        private static string Ref(int nr) {
            return CertificateManagerTests.Ref(nr);
        }

        private Certificate Stored(CertificateStatus status, params string[] titles) {
            Certificate cert = CertificateManagerTests.NewCert(arm, 1, status, titles);
            for (int i = 0; i < cert.Items.Count; i++)
                cert.Items[i].Idx = i;
            return cm.createModel(cert);
        }

        private Certificate Reload(Certificate cert) {
            NHibernateSessionManager.Instance.CloseSession();
            return cm.findModelById(cert.Id);
        }

        private static string SearchText(Certificate cert) {
            NHibernateSessionManager.Instance.CloseSession();
            CertificateSearch search = CertificateSearchManager.Instance.findModelById(cert.Id);
            return search == null ? null : search.Title;
        }

        /// <summary>
        /// Loads the certificate as the editor gets it and saves it after edit changed it.
        /// </summary>
        private Certificate Edit(Certificate stored, Action<Certificate> edit) {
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
            Assert.Equal(new[] { "Соль\nповаренная", "Перец чёрный" }, edited.Items.Select(i => i.Title));
            Assert.Equal(0u, edited.Sync);
            Assert.Equal(" Соль\nповаренная Перец чёрный", SearchText(stored));
        }

        [Fact]
        public void ARevisionOfAnIssuedCertificateIsSentAgainBeforeItIsSaved() {
            Certificate stored = Stored(CertificateStatus.issued, "Соль");
            Certificate revised = Edit(stored, cert => cert.Items[0].SubItems[0].Title = "Соль йодированная");
            Assert.Equal("Соль йодированная", revised.Items[0].Title);
            Assert.Equal(1u, revised.Sync);
            Assert.Contains("Соль йодированная", File.ReadAllText(Directory.GetFiles(CertificateManagerTests.Received).Max()));

            // The office refuses a certificate without a reference number: nothing is saved
            AppSyncException ex = Assert.Throws<AppSyncException>(() => Edit(stored, cert => {
                cert.Items[0].SubItems[0].Title = "Сахар";
                cert.ReferenceNo = "";
            }));
            Assert.Equal("error_sync_refused", ex.Message);
            Assert.Equal("Соль йодированная", Reload(stored).Items[0].Title);
        }

        [Fact]
        public void AReplacementIsSavedThroughCreateReplaceBy() {
            Certificate original = Stored(CertificateStatus.issued, "Соль");
            Certificate replacement = action.InitCertificateForGui(cm.GetReplaceByCertificate(original.Id, "TTSRF", "взамен"));
            Assert.Equal(Ref(2), replacement.ReferenceNo);
            Assert.Equal(101, replacement.BlankNo);
            replacement.Items[0].SubItems[0].Title = "Соль морская";
            action.setModel(replacement);
            action.createModel();

            Certificate stored = Reload(replacement);
            Assert.Equal((int)CertificateStatus.duplicated, stored.Status);
            Assert.Equal("Соль морская", stored.Items.Single().Title);
            Assert.Equal(Ref(2), Reload(original).ReplacedBy);
            Assert.Equal(" Соль морская", SearchText(stored));
        }

        /// <summary>
        /// A header row, a good, a row without a title, a good whose quantity is an error, and an
        /// empty row.
        /// </summary>
        private static string Workbook(IWorkbook book, string extension) {
            ISheet sheet = book.CreateSheet("Товары");
            string[][] rows = {
                new[] { "№", "Мест", "Упаковка", "Товар", "Критерий", "Количество", "Документы" },
                new[] { "1", "5", "ящик", "Соль", "П", "100", "счёт 1" },
                new[] { "2", "1", "мешок", "", "П", "", "" },
                new[] { "3", "", "", "Перец", "", "=1/0", "" } };
            for (int r = 0; r < rows.Length; r++) {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++) {
                    if (rows[r][c].StartsWith("="))
                        row.CreateCell(c).SetCellFormula(rows[r][c].Substring(1));
                    else if (r > 0 && c == 1 && rows[r][c] != "")
                        row.CreateCell(c).SetCellValue(double.Parse(rows[r][c]));
                    else
                        row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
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
            string file = Workbook(extension == ".xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook(), extension);
            Certificate cert = action.ImportCertificateFromExcel(file, 105, Ref(5), "TTSRF");
            Assert.Equal(105, cert.BlankNo);
            Assert.Equal(Ref(5), cert.ReferenceNo);
            Assert.Equal(new[] { "Соль", "Перец" }, cert.Items.Select(i => i.Title));
            CertificateItem salt = cert.Items[0];
            Assert.Equal(new[] { "1", "5", "ящик", "П", "100", "счёт 1" },
                new[] { salt.ItemOrder, salt.PackageCount, salt.PackageType, salt.Origin, salt.ItemCount, salt.Documents });
            Assert.Null(cert.Items[1].ItemCount);
            Assert.Equal(new[] { "Строка 3: нет наименования товара, строка не загружена", "Строка 4, столбец 6: значение не прочитано" },
                cert.ExcelImportResult.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void ASimDocumentBecomesTheCertificateWithTheCurrentNumbers() {
            string document = "<row sender=\"Acme\" declaratorFio=\"Ivanov\" blankNo=\"7\" referenceNo=\"x\">"
                + "<uGoodsList><commodity title=\"Соль\" koltov=\"100\" /></uGoodsList></row>";
            Certificate cert = action.SimDocumentPrepare(document, 105, Ref(5), "TTSRF");
            Assert.Equal(new object[] { 105, Ref(5), "Acme", "Ivanov", "Соль", "100" },
                new object[] { cert.BlankNo, cert.ReferenceNo, cert.Sender, cert.DeclaratorFio, cert.Items[0].Title, cert.Items[0].ItemCount });
            Assert.Equal("error_sim_document_read",
                Assert.Throws<AppException>(() => action.SimDocumentPrepare("<row", 105, Ref(5), "TTSRF")).Message);
        }

        private static T Field<T>(object form, string name) {
            Type type = form.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Call(object form, string handler) {
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        private static void Type(Control owner, string box, string text) {
            TextBoxBase tb = Field<TextBoxBase>(owner, box);
            tb.Text = text;
            tb.DataBindings["Text"].WriteValue();
        }

        /// <summary>
        /// Runs a main-window command on certificate nr (0: none selected), lets type fill the
        /// editor it opens and saves there. Gives the certificate saved; an error dialog, closed
        /// at once, fails the test.
        /// </summary>
        private Certificate SaveInEditor(int nr, string command, uint mode, Action<FrmWysiwygEditor> type = null) {
            if (nr > 0) {
                DataGridView grid = Field<DataGridView>(main, "dgvCertificates");
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => ((CertificateDTO)r.DataBoundItem).ReferenceNo == Ref(nr)).Cells[0];
            }
            Call(main, command);
            FrmWysiwygEditor editor = Application.OpenForms.OfType<FrmWysiwygEditor>().Single();
            Assert.Equal(mode, (uint)editor.Tag);
            if (type != null)
                type(editor);
            string dialog = null;
            using (Timer timer = new Timer { Interval = 50 }) {
                timer.Tick += delegate {
                    Form shown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (shown == null)
                        return;
                    dialog = shown.Text + ": " + string.Join(" ", Descendants(shown).Select(c => c.Text));
                    shown.Close();
                };
                timer.Start();
                Call(editor, "btnSave_Click");
            }
            Assert.Null(dialog);
            Assert.True(editor.IsDisposed);
            return Reload(editor.currentAction.getModel());
        }

        private static IEnumerable<Control> Descendants(Control control) {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        private string Listed() {
            return string.Join(",", Field<DataGridView>(main, "dgvCertificates").Rows.Cast<DataGridViewRow>()
                .Select(r => ((CertificateDTO)r.DataBoundItem).ReferenceNo.Substring(8)).OrderBy(n => n));
        }

        [Fact]
        public void TheMainWindowOpensTheEditorInEachModeAndListsWhatItSaved() {
            Certificate original = Stored(CertificateStatus.issued, "Соль");
            main = new FrmCertificates();
            main.Show();

            Certificate created = SaveInEditor(0, "miNew_Click", 0u, editor => {
                foreach (string[] field in new[] { new[] { "tbSender", "Acme" }, new[] { "tbSenderAddress", "Minsk" },
                        new[] { "tbDeclaratorFio", "Ivanov" }, new[] { "tbExpert", "Petrov" } })
                    Type(editor.pages[0], field[0], field[1]);
                Type(editor.pages[0].msList[0], "tbTitle", "Перец");
            });
            Assert.Equal(new object[] { Ref(2), 101, "Перец" }, new object[] { created.ReferenceNo, created.BlankNo, created.Items[0].Title });
            Assert.Equal("01,02", Listed());

            Certificate edited = SaveInEditor(2, "miEdit_Click", 1u, editor => Type(editor.pages[0].msList[0], "tbTitle", "Перец чёрный"));
            Assert.Equal("Перец чёрный", edited.Items[0].Title);
            Certificate revised = SaveInEditor(1, "miRevise_Click", 2u, editor => Type(editor.pages[0].msList[0], "tbTitle", "Соль йодированная"));
            Assert.Equal("Соль йодированная", revised.Items[0].Title);

            // Saving in every mode but edit makes the saved blank number the last one used, here 1
            Certificate duplicate = SaveInEditor(1, "miDuplicate_Click", 3u);
            Assert.Equal(new object[] { Ref(3), 2, Ref(1), "Соль йодированная" },
                new object[] { duplicate.ReferenceNo, duplicate.BlankNo, duplicate.DuplicateFor, duplicate.Items[0].Title });
            Certificate replacement = SaveInEditor(1, "miReplace_Click", 0u, editor => Type(editor.pages[0].msList[0], "tbTitle", "Соль морская"));
            Assert.Equal(new object[] { Ref(4), 3, (int)CertificateStatus.duplicated, "Соль морская" },
                new object[] { replacement.ReferenceNo, replacement.BlankNo, replacement.Status, replacement.Items[0].Title });
            Assert.Equal(new[] { Ref(3), Ref(4) }, new[] { Reload(original).HasDuplicate, Reload(original).ReplacedBy });
            Assert.Equal("01,02,03,04", Listed());
        }

        /// <summary>
        /// A saved certificate with goods A and B, ready for the editor.
        /// </summary>
        private Certificate TwoGoods() {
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
            Assert.Equal(new[] { "A1\nA2", "d" }, new[] { row.Title, row.Documents });
            Assert.NotSame(a, row);

            // The first line that the next page's first row gave up goes into a new row before it
            row.Title = "A2";
            CertificateItem first = action.AddFirstNewSubItemForGui(0, new Hashtable { { "Title", "A1" } }, row);
            Assert.Equal(new[] { first, row }, a.SubItems);
            Assert.Same(a, first.Parent);
            Assert.Equal(new[] { "A1", null }, new[] { first.Title, first.Documents });
            // Parts are joined with line breaks, empty ones left out
            action.CollapseCertificateItem(cert);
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
            CertificateItem merged = action.MergeSubItems(top, bottom);
            Assert.Equal(new[] { merged }, a.SubItems);
            Assert.Same(a, merged.Parent);
            Assert.Equal(new[] { "A1\nA2", "d" }, new[] { merged.Title, merged.Documents });
        }

        [Fact]
        public void ANewGoodGoesBeforeTheGoodOfTheRow() {
            Certificate cert = TwoGoods();
            CertificateItem b = cert.Items[1];
            CertificateItem row = action.InsertNewItemForGui(cert, b);
            Assert.Equal(3, cert.Items.Count);
            Assert.Same(cert.Items[1], row.Parent);
            Assert.Equal(new[] { row }, cert.Items[1].SubItems);
            Assert.Null(action.InsertNewItemForGui(cert, row));

            Assert.Same(cert.Items[1], action.GetPrevItem(cert, b.SubItems[0]));
            Assert.Null(action.GetPrevItem(cert, cert.Items[0].SubItems[0]));
        }
    }
}
