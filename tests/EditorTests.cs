/*
 * Drives the certificate editor form against the database shared by the "Db" collection, one test
 * at a time. Each test's constructor empties the database, rebuilds the start-up state and sets up
 * numbering. A test then opens an editor on a certificate, types into boxes and runs buttons and
 * row-menu items through their handlers. It checks the pages through Layout, the certificate's
 * items, or the row reloaded in a fresh session after a save. Dispose frees the editor a test
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.Forms.controls;
using JalvaTor.Brivaria_certificate.Forms.WysiwygEditor;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.manager;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;
using static JalvaTor.Brivaria_certificate.Tests.Ui;
using ErrorProvider = JalvaTor.Brivaria_certificate.Forms.controls.ErrorProvider;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The certificate editor with its pages and rows, behind the key-file check: a registered
    /// workstation with its settings and a signed-in user, as the start-up leaves them. Text is
    /// typed into the boxes, and the buttons and menu items run through their handlers.
    /// </summary>
    [Collection("Db")]
    public class EditorTests : IDisposable {

        /// <summary>
        /// Set by Open; Dispose frees it when the test got that far.
        /// </summary>
        private FrmWysiwygEditor editor;

        public EditorTests(DbFixture db) {
            // The last blank number is 0 and blank numbers go with reference numbers, so a new
            // certificate gets Ref(1) and blank number 1.
            Numbering(db.BehindKeyCheck(), 0, true);
        }

        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so each test's
        /// form is freed before the next test empties the tables.
        /// </summary>
        public void Dispose() {
            if (editor != null)
                editor.Dispose();
        }

        private void Open(Certificate cert) {
            editor = new FrmWysiwygEditor(0, cert) { currentAction = new CertificateListAction() };
            // Shown, not just built, so the tests act on a live form: the save test expects it
            // disposed afterwards, the failed-save test expects it still visible.
            editor.Show();
        }

        /// <summary>
        /// Unsaved (Id 0) and with no reference or blank number; the page-1 fields the save checks
        /// are filled, and each title becomes an item linked back to the certificate.
        /// </summary>
        private static Certificate WithGoods(params string[] titles) {
            Certificate cert = new Certificate { Sender = "ООО «Ромашка»", SenderAddress = "Минск", DeclaratorFio = "Петров", Expert = "Сидоров" };
            foreach (string title in titles)
                cert.Items.Add(new CertificateItem { Title = title, Certificate = cert });
            return cert;
        }

        /// <summary>
        /// Lines(1, 3) is "Строка 1\nСтрока 2\nСтрока 3"; to - from + 1 lines in all.
        /// </summary>
        private static string Lines(int from, int to) {
            return string.Join("\n", Enumerable.Range(from, to - from + 1).Select(i => "Строка " + i));
        }

        /// <summary>
        /// Runs an item of a row's menu opened over one of its boxes, as a right click opens it.
        /// </summary>
        private static void Menu(MacroString row, string box, string handler, string item = null) {
            Control control = Field<Control>(row, box);
            ContextMenuStrip menu = Field<ContextMenuStrip>(row, "cmsMacroString");
            // 0x007B is the context-menu message a right click sends, addressed to the box itself;
            // WndProc is protected, so it is invoked by reflection and the box's own handling
            // opens the row's menu at once.
            Message contextMenu = Message.Create(control.Handle, 0x007B, control.Handle, IntPtr.Zero);
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { contextMenu });
            // The menu is closed again, and the handler is then called directly in the state that
            // opening it left.
            menu.Close();
            // The menu item is passed as the handler's sender; handlers that need no particular
            // item get null.
            Call(row, handler, item == null ? null : Field<ToolStripMenuItem>(row, item));
        }

        private static void Choose(Form picker) {
            Field<Button>(picker, "btnChoose").PerformClick();
        }

        private static CertificateItem Item(MacroString row) {
            // The row's binding source holds the item the row edits; the cast fails for any other
            // data source.
            return (CertificateItem)row.bsCertificateItem.DataSource;
        }

        /// <summary>
        /// The pages as the first lines of their rows' titles: "Соль,Строка 1|Строка 53,Перец".
        /// </summary>
        private string Layout() {
            // Rows are joined by "," and pages by "|", and only a title's first line is shown,
            // with null as "". So a title split across pages shows "Строка 1" on page 1 and its
            // continuation, "Строка 53", on page 2, and an inserted empty row shows as ",,".
            return string.Join("|", editor.pages.Select(p => string.Join(",", p.msList.Select(m => (Item(m).Title ?? "").Split('\n')[0]))));
        }

        [Fact]
        public void NewCertificateWithThreeGoodsFlowsOntoPage2AndSavesWithItsNumbers() {
            // The description of this Type 2 entry, "Дубликат", is what the service-mark picker
            // puts into SupportInfo below.
            CodFManager.Instance.InsertNewData(new List<Fcod> { new Fcod { Code = "ДУБЛИКАТ", Description = "Дубликат", Type = 2 } });
            Certificate cert = new Certificate();
            Open(cert);
            Page1 page1 = (Page1)editor.pages[0];
            Assert.Equal(Ref(1), Field<TextBox>(page1, "tbReferenceNo").Text);
            Assert.Equal("1", Field<TextBox>(page1, "tbBlankNo").Text);
            Type(page1, "tbSender", "ООО «Ромашка»");
            Type(page1, "tbSenderAddress", "Минск, ул. Ленина, 1");
            Type(page1, "tbDeclaratorFio", "Петров П.П.");
            Type(page1, "tbExpert", "Сидоров С.С.");
            // No message appears, and the picker the button opens is answered by Choose.
            Assert.Empty(Dialogs(() => Call(page1, "btnChooseServiceMark_Click"), Choose));
            // An expertise typed into the grid's new row, the row then left
            DataGridView expertise = Field<DataGridView>(page1, "dgvExpertise");
            TypeCell(expertise, 0, "01.02.2024");
            TypeCell(expertise, 1, "Э-17");
            // Moving to the new row leaves the edited row, which commits it as the certificate's
            // expertise.
            expertise.CurrentCell = expertise.Rows[expertise.NewRowIndex].Cells[0];

            Type(page1.msList[0], "tbItemOrder", "1");
            Type(page1.msList[0], "tbTitle", "Соль");
            Type(page1.msList[0], "tbItemCount", "10 т");
            Call(page1.msList[0], "mi_ms_add_Click");
            // The added row is laid out at once
            Assert.NotEqual(0, Field<Control>(page1.msList[1], "tbTitle").Left);
            Type(page1.msList[1], "tbTitle", Lines(1, 80));
            Call(page1.msList[0], "mi_ms_add_Click");
            // Though run from the first row again, the second add puts its row last, on page 2
            // after the title's continuation, as the saved order confirms.
            Type(editor.pages[1].msList[1], "tbTitle", "Перец");
            Assert.Equal("Соль,Строка 1|Строка 53,Перец", Layout());

            bool changed = false;
            editor.CertificateChanged += delegate { changed = true; };
            Assert.Empty(Dialogs(() => Call(editor, "btnSave_Click")));
            Assert.True(changed);
            Assert.True(editor.IsDisposed);

            // Closing the session makes the lookup read the stored rows, not the objects this
            // session still holds.
            NHibernateSessionManager.Instance.CloseSession();
            Certificate saved = CertificateManager.Instance.findModelById(cert.Id);
            Assert.Equal(Ref(1), saved.ReferenceNo);
            Assert.Equal(1, saved.BlankNo);
            Assert.Equal("Сидоров С.С.", saved.Expert);
            Assert.Equal("Дубликат", saved.SupportInfo);
            // The title split across two pages is saved whole as one item.
            Assert.Equal(new[] { "Соль", Lines(1, 80), "Перец" }, saved.Items.Select(i => i.Title));
            Assert.Equal("10 т", saved.Items[0].ItemCount);
            Assert.Equal("Э-17", saved.Expertises.Single().Enumber);
            // "01.02.2024" is read day first, giving 1 February.
            Assert.Equal(new DateTime(2024, 2, 1), saved.Expertises[0].Edate);
        }

        /// <summary>
        /// Types text into a cell of the grid's first row (the new row of an empty grid), as a user
        /// selects the cell and types.
        /// </summary>
        private static void TypeCell(DataGridView grid, int column, string text) {
            // In an empty grid row 0 is the new row; the text stays an open edit until the current
            // cell moves.
            grid.CurrentCell = grid.Rows[0].Cells[column];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
        }

        [Fact]
        public void ShorteningAGoodsTextPullsTheRowsBackFromPage2() {
            Certificate cert = WithGoods("Соль", Lines(1, 80), "Перец");
            Open(cert);
            Assert.Equal("Соль,Строка 1|Строка 53,Перец", Layout());

            Type(editor.pages[0].msList[1], "tbTitle", Lines(1, 30));
            Assert.Equal("Соль,Строка 1|Строка 75,Перец", Layout());
            Type(editor.pages[0].msList[1], "tbTitle", Lines(1, 10));
            // At 10 lines the title fits page 1, "Перец" is pulled back onto it and page 2 goes.
            Assert.Equal("Соль,Строка 1,Перец", Layout());
            Assert.Single(cert.Items[1].SubItems);
        }

        [Fact]
        public void ARowLeftWithoutItsTitleOnPage2StillPassesItsOverflowOn() {
            Certificate cert = WithGoods("Соль", Lines(1, 54));
            // The documents text is longer than the 54-line title, so it is what keeps the row on
            // page 2 when the title shrinks.
            cert.Items[1].Documents = Lines(1, 80);
            Open(cert);
            Type(editor.pages[0].msList[1], "tbDocument", Lines(1, 40));
            // The title's last two lines come back from page 2, and its box there is emptied.
            Type(editor.pages[0].msList[1], "tbTitle", Lines(1, 40));
            Assert.Equal("Соль,Строка 1|", Layout());
            MacroString row = editor.pages[1].msList[0];
            Type(row, "tbDocument", Item(row).Documents + "\n" + Lines(100, 200));
            Assert.Equal(3, editor.pages.Count);
        }

        [Fact]
        public void SavingWithTheExpertEmptyShowsTheErrorAndLeavesTheEditorOpen() {
            Certificate cert = WithGoods("Соль");
            // The only field left empty, so the expert box is the only one that gets an error.
            cert.Expert = null;
            Open(cert);
            Page1 page1 = (Page1)editor.pages[0];

            Assert.Contains("Не все данные заполнены правильно.", Dialogs(() => Call(editor, "btnSave_Click")).Single());
            Assert.True(editor.Visible);
            ErrorProvider errors = Field<ErrorProvider>(page1, "errorProvider");
            Assert.Equal("Ф.И.О. эксперта обязательное поле, не должно превышать 100 знаков.", errors.GetError(Field<TextBox>(page1, "tbExpert")));
            Assert.Equal("", errors.GetError(Field<TextBox>(page1, "tbSender")));
            // Id still 0: nothing was written.
            Assert.Equal(0, cert.Id);
        }

        [Fact]
        public void AFontSizeChangeAndAGoodsDeletionReflowThePagesAndAGoodGoesInBeforeAnother() {
            Certificate cert = WithGoods("Соль", Lines(1, 60), "Перец");
            Open(cert);
            Assert.Equal("Соль,Строка 1|Строка 53,Перец", Layout());

            Menu(editor.pages[0].msList[1], "tbTitle", "mi_font_size_Click", "mi_font_size_6");
            // The size is kept on the certificate as text; at size 6 the 60-line title fits page
            // 1.
            Assert.Equal("6", cert.FSize5);
            Assert.Equal("Соль,Строка 1,Перец", Layout());

            Menu(editor.pages[0].msList[1], "tbTitle", "mi_font_size_Click", "mi_font_size_10");
            Assert.Equal("Соль,Строка 1|Строка 47,Перец", Layout());

            // Deleting the continuation row on page 2 removes the whole item, not just that page's
            // part.
            Menu(editor.pages[1].msList[0], "tbTitle", "mi_ms_delete_Click");
            Assert.Equal("Соль,Перец", Layout());
            Assert.Equal(new[] { "Соль", "Перец" }, cert.Items.Select(i => i.Title));

            // Insert from the second row adds an item with a null title before "Перец".
            Menu(editor.pages[0].msList[1], "tbTitle", "mi_ms_insert_Click");
            Assert.Equal("Соль,,Перец", Layout());
            Assert.Equal(new[] { "Соль", null, "Перец" }, cert.Items.Select(i => i.Title));
        }

        [Fact]
        public void ChoosingFromTheGoodsPackageTypeAndCriteriaPickersFillsTheRow() {
            GoodsManager.Instance.createModel(new Goods("Сахар"));
            CodEManager.Instance.createModel(new Ecod("Мешок"));
            CodFManager.Instance.InsertNewData(new List<Fcod> { new Fcod { Code = "П", Description = "полностью произведенный", Type = 3 } });
            Open(WithGoods("Соль"));
            MacroString row = editor.pages[0].msList[0];

            Assert.Empty(Dialogs(() => Menu(row, "tbTitle", "mi_choose_good_Click"), Choose));
            Assert.Empty(Dialogs(() => Menu(row, "tbPackageType", "mi_choose_packageType_Click"), Choose));
            Assert.Empty(Dialogs(() => Menu(row, "tbCriteria", "mi_choose_criteria_Click"), Choose));
            // The chosen good is appended to the existing title after a space, and the criteria
            // picker stores the code "П", not its description.
            Assert.Equal("Соль Сахар", Item(row).Title);
            Assert.Equal("Мешок", Item(row).PackageType);
            Assert.Equal("П", Item(row).Origin);
        }

        [Fact]
        public void AddingAGoodOrAPackageTypeFromARowAddsItToItsList() {
            Open(WithGoods("Мёд"));
            MacroString row = editor.pages[0].msList[0];
            Type(row, "tbPackageType", "Бочка");

            // The added good is the row's title, "Мёд", and the package type is the text typed
            // above; each add reports one message.
            Assert.Contains("Элемент добавлен в справочник", Dialogs(() => Menu(row, "tbTitle", "mi_add_good_Click")).Single());
            Assert.Contains("Элемент добавлен в справочник", Dialogs(() => Menu(row, "tbPackageType", "mi_add_packageType_Click")).Single());
            Assert.True(GoodsManager.Instance.IsElementByTitleExists("Мёд"));
            Assert.True(CodEManager.Instance.IsElementByTitleExists("Бочка"));
        }
    }
}
