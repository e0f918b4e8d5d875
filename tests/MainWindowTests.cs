/*
 * Drives the main window FrmCertificates and the dialogs it opens by calling their private
 * handlers by name. A test stores certificates for the registered workstation with Save and opens
 * the window with ShowMain. It then runs a menu handler through Run or Operate, and reads the grid
 * with Listed or Sorted or reads storage with Reload. Run requires that a handler raises no dialog
 * other than the one handed to drive. Sends to the office are checked as a difference of
 * ReceivedCount, and the window kept in main is disposed after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Brivaria_certificate.Forms.certificate;
using JalvaTor.Brivaria_certificate.Forms.WysiwygEditor;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util.enumeration;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;
using static JalvaTor.Brivaria_certificate.Tests.Ui;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The main window and its search dialog, behind the key-file check: a registered workstation
    /// with its settings and a signed-in user, as the start-up leaves them. The operations go to
    /// the central-office stand-in (started by scripts/test.sh).
    /// </summary>
    [Collection("Db")]
    public class MainWindowTests : IDisposable {

        /// <summary>
        /// The single manager instance through which certificates are stored, prepared for search
        /// and counted as unsynced.
        /// </summary>
        private readonly CertificateManager cm = CertificateManager.Instance;
        /// <summary>
        /// The workstation the fixture leaves registered; NewCert numbers the certificates the
        /// tests store under it.
        /// </summary>
        private readonly Arm arm;
        private FrmCertificates main;

        public MainWindowTests(DbFixture db) {
            arm = db.BehindKeyCheck();
            // The expert saved with the settings here is the one an issue later writes into
            // IssueExpert.
            ArmSettingsHelper.Expert = "Сидоров";
            ArmManager.Instance.SaveArmSettings(arm);
        }

        public void Dispose() {
            // main stays null in tests that never open the window.
            if (main != null)
                main.Dispose();
        }

        private Certificate Save(int nr, CertificateStatus status, string sender, params string[] titles) {
            // createModel returns the stored certificate, whose Id the date updates in
            // SearchNarrowsTheList use.
            Certificate cert = NewCert(arm, nr, status, titles);
            cert.Sender = sender;
            return cm.createModel(cert);
        }

        private void ShowMain() {
            main = new FrmCertificates();
            main.Show();
        }

        /// <summary>
        /// The sequence numbers (the last six digits of the reference numbers) that the main
        /// window lists, in its order.
        /// </summary>
        private string Listed() {
            // Each row is bound to a CertificateDTO; a reference number ending in 000002 gives
            // "000002".
            return string.Join(",", Field<DataGridView>(main, "dgvCertificates").Rows.Cast<DataGridViewRow>()
                .Select(r => ((CertificateDTO)r.DataBoundItem).ReferenceNo).Select(r => r.Substring(r.Length - 6)));
        }

        private string Sorted() {
            // Sorted compares the set of listed rows where the window's own order is not what the
            // test checks.
            return string.Join(",", Listed().Split(',').OrderBy(n => n));
        }

        private void Select(int nr) {
            DataGridView grid = Field<DataGridView>(main, "dgvCertificates");
            // Setting CurrentCell makes that row the current one the handlers act on; First throws
            // if the certificate is not listed.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>()
                .First(r => ((CertificateDTO)r.DataBoundItem).ReferenceNo == Ref(nr)).Cells[0];
        }

        /// <summary>
        /// Runs a main-window command from its menu handler. The modal dialog it opens is handed
        /// to drive once; any other dialog (an error message) is closed and fails the test.
        /// </summary>
        private void Run(string handler, Action<Form> drive = null) {
            Assert.Empty(Dialogs(() => Call(main, handler), drive));
        }

        /// <summary>
        /// Opens the search dialog, fills it and presses Find (or Cancel).
        /// </summary>
        private void Search(Action<FrmSearch> fill, string button = "btnOk") {
            Run("miSearch_Click", dialog => {
                fill((FrmSearch)dialog);
                // The button is pressed only after fill, so the dialog closes with the values fill
                // set.
                Field<Button>(dialog, button).PerformClick();
            });
        }

        private static void Grid(FrmSearch search, string grid, params string[] values) {
            // Each value goes into column 0 of the next row of the named grid.
            for (int i = 0; i < values.Length; i++)
                Field<DataGridView>(search, grid)[0, i].Value = values[i];
        }

        /// <summary>
        /// Runs an operation on certificate nr and gives the status the list then shows for it.
        /// </summary>
        private void Operate(int nr, string handler, string status) {
            Select(nr);
            // The list is read again after the operation, so the row is selected a second time
            // before its status is read.
            Run(handler);
            Select(nr);
            // Cells[2] is read as the formatted status text shown to the user.
            Assert.Equal(status, Field<DataGridView>(main, "dgvCertificates").CurrentRow.Cells[2].FormattedValue);
        }

        [Fact]
        public void SigningInOpensTheMainWindowWithTheWorkstationsCertificates() {
            Save(1, CertificateStatus.PROJECT, "Acme", "Salt", "Pepper");
            Save(2, CertificateStatus.issued, "Beta");
            // A certificate stored for another newly registered workstation must not appear in
            // this workstation's list.
            Raw(NewCert(new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 3 }, "1.0"), 3));

            // Remembering the windows already open lets the one the login creates be told apart.
            List<FrmCertificates> before = Application.OpenForms.OfType<FrmCertificates>().ToList();
            using (FrmLogin login = new FrmLogin(true)) {
                Field<TextBox>(login, "tbPassword").Text = "secret";
                // Pressing OK with a password opens a new main window, found as the one
                // FrmCertificates that was not open before.
                Call(login, "btnOk_Click");
            }
            main = Application.OpenForms.OfType<FrmCertificates>().Except(before).Single();
            Assert.True(main.Visible);
            // Only the two certificates of this workstation are listed, the newer first.
            Assert.Equal("000002,000001", Listed());
            Select(1);
            // The items grid shows the selected certificate's items in the order they were given.
            Assert.Equal(new[] { "Salt", "Pepper" }, Field<DataGridView>(main, "dgvItems").Rows.Cast<DataGridViewRow>()
                .Select(r => ((CertificateItem)r.DataBoundItem).Title));
        }

        [Fact]
        public void RelatedShowsTheSelectedCertificateWithItsDuplicateAndReplacement() {
            Save(1, CertificateStatus.issued, "Acme");
            Certificate duplicate = NewCert(arm, 2);
            duplicate.DuplicateFor = Ref(1);
            cm.createModel(duplicate);
            Certificate replacement = NewCert(arm, 3);
            replacement.ReplacementFor = Ref(1);
            cm.createModel(replacement);
            Save(4, CertificateStatus.issued, "Beta");
            ShowMain();
            Select(1);
            // Related lists the selected certificate with those that name it as DuplicateFor or
            // ReplacementFor; certificate 4 is not among them.
            Run("miRelated_Click");
            Assert.Equal("000001,000002,000003", Sorted());
        }

        [Fact]
        public void SearchNarrowsTheList() {
            Certificate a = Save(1, CertificateStatus.PROJECT, "Acme", "Sea salt", "Pepper");
            Certificate b = Save(2, CertificateStatus.issued, "Beta", "Sugar");
            Certificate c = Save(3, CertificateStatus.issued, "Acme", "Salt");
            cm.FillSearchCertificate(new List<Certificate> { a, b, c });
            // Moving created back by 10 and 5 days leaves certificate 3 the newest, which gives
            // the list order 3, 2, 1. The date range later keeps only certificate 2.
            Sql("update certificate set created = ? where id = ?", DateTime.Today.AddDays(-10), a.Id);
            Sql("update certificate set created = ? where id = ?", DateTime.Today.AddDays(-5), b.Id);
            ShowMain();
            Assert.Equal("000003,000002,000001", Listed());

            Search(s => Field<MaskedTextBox>(s, "tbRefNoNr").Text = "000002");
            Assert.Equal("000002", Listed());
            // An empty reference number clears that criterion, and the full list comes back.
            Search(s => Field<MaskedTextBox>(s, "tbRefNoNr").Text = "");
            Assert.Equal("000003,000002,000001", Listed());

            Search(s => {
                Field<CheckBox>(s, "cbFrom").Checked = true;
                Field<DateTimePicker>(s, "dtFrom").Value = DateTime.Today.AddDays(-7);
                Field<CheckBox>(s, "cbTo").Checked = true;
                Field<DateTimePicker>(s, "dtTo").Value = DateTime.Today.AddDays(-1);
            });
            Assert.Equal("000002", Listed());
            // Criteria stay set between searches, so each one is switched off before the next is
            // tried.
            Search(s => Field<CheckBox>(s, "cbFrom").Checked = Field<CheckBox>(s, "cbTo").Checked = false);

            Search(s => Field<ComboBox>(s, "cbStatus").SelectedValue = (int)CertificateStatus.issued);
            Assert.Equal("000003,000002", Listed());
            // Status value 0 clears the status criterion.
            Search(s => Field<ComboBox>(s, "cbStatus").SelectedValue = 0);

            // By default every listed goods name must match. "salt" and "pepper" match only
            // certificate 1, through "Sea salt" and "Pepper", so case and the rest of the title do
            // not matter.
            Search(s => Grid(s, "dgvGoodList", "salt", "pepper"));
            Assert.Equal("000001", Listed());
            // The goods rows from the previous search stay; with Or, certificate 3 and its "Salt"
            // are added.
            Search(s => Field<RadioButton>(s, "rbGoodsOr").Checked = true);
            Assert.Equal("000003,000001", Listed());
            Search(s => Field<Button>(s, "btnGoodsClear").PerformClick());

            // The lower-case name finds the sender stored with a capital first letter.
            Search(s => Grid(s, "dgvSenderList", "beta"));
            Assert.Equal("000002", Listed());
        }

        [Fact]
        public void CancelLeavesTheCriteriaAndTheList() {
            Save(1, CertificateStatus.PROJECT, "Acme");
            Save(2, CertificateStatus.issued, "Beta");
            ShowMain();
            Search(s => Grid(s, "dgvSenderList", "beta"));
            Assert.Equal("000002", Listed());

            Search(s => {
                Field<Button>(s, "btnSenderClear").PerformClick();
                Field<TextBox>(s, "tbExpert").Text = "Ivanov";
                Field<MaskedTextBox>(s, "tbRefNoNr").Text = "000001";
            }, "btnCancel");
            // Cancel drops everything typed in the dialog. The sender criterion set before stays,
            // the new ones stay unset, and the list is not reloaded.
            Assert.Equal(new List<string> { "beta" }, main.ActionForSearch.getExpression("SenderList").ExpValue);
            Assert.Null(main.ActionForSearch.getExpression("Expert").ExpValue);
            Assert.Null(main.ActionForSearch.getExpression("RefNoNr").ExpValue);
            Assert.Equal("000002", Listed());
        }

        [Fact]
        public void AnEmptyBlankNumberSearchesWithoutABlankFilterAndAGapInItIsRefused() {
            Save(1, CertificateStatus.PROJECT, "Acme");
            Save(2, CertificateStatus.PROJECT, "Acme");
            ShowMain();
            Search(s => Field<MaskedTextBox>(s, "tbBlankNo").Text = "2");
            // The blank number is kept as an int, 2 here, and it selects only certificate 2.
            Assert.Equal(2, main.ActionForSearch.getExpression("BlankNo").ExpValue);
            Assert.Equal("000002", Listed());

            Search(s => Field<MaskedTextBox>(s, "tbBlankNo").Text = "");
            // An empty field leaves the blank number unset, so both certificates are listed.
            Assert.Null(main.ActionForSearch.getExpression("BlankNo").ExpValue);
            Assert.Equal("000002,000001", Listed());

            // A place left out between the digits: the message, and the dialog stays open.
            bool open = false;
            List<string> shown = null;
            Run("miSearch_Click", dialog => {
                Field<MaskedTextBox>(dialog, "tbBlankNo").Text = "1 2";
                Field<TextBox>(dialog, "tbExpert").Text = "Ivanov";
                // The message raised by Find is caught by the nested Dialogs, so Run's own check
                // sees only the search dialog.
                shown = Dialogs(() => Field<Button>(dialog, "btnOk").PerformClick());
                open = dialog.Visible;
                dialog.Close();
            });
            Assert.True(open);
            // The message tells the user that the blank number has to be a number.
            Assert.Contains("Номер бланка должен быть числом", shown.Single());
            // The refused search applies none of the criteria, not even the valid expert name.
            Assert.Null(main.ActionForSearch.getExpression("Expert").ExpValue);
        }

        [Fact]
        public void OperationsOnTheSelectedCertificateGoToTheOffice() {
            Certificate a = Save(1, CertificateStatus.PROJECT, "Acme");
            Certificate b = Save(2, CertificateStatus.PROJECT, "Acme");
            Certificate c = Save(3, CertificateStatus.PROJECT, "Acme");
            Certificate returned = NewCert(arm, 4);
            returned.ReplacementFor = Ref(2);
            cm.createModel(returned);
            ShowMain();
            // The office count carries over from earlier tests, so only the difference is checked.
            int received = ReceivedCount();

            // Each operation is shown in the list at once.
            Operate(1, "miIssue_Click", "Выдан");
            // Cancelling the issued certificate shows it as annulled; it is stored with status
            // duplicatedForReject, as checked below.
            Operate(1, "miCancel_Click", "Аннулирован");
            Operate(2, "miIssue_Click", "Выдан");
            // Certificate 4 replaces certificate 2. Returning it stores status returned with Sync
            // 1 and marks certificate 2 as replaced by it.
            Operate(4, "miReturn_Click", "Отозван");
            Operate(3, "miCorrupt_Click", "Испорчен");
            // Each of the five operations reaches the office once.
            Assert.Equal(received + 5, ReceivedCount());
            Assert.Equal((int)CertificateStatus.duplicatedForReject, Reload(a).Status);
            Assert.Equal("Сидоров", Reload(a).IssueExpert);
            Assert.Equal((int)CertificateStatus.returned, Reload(returned).Status);
            Assert.Equal(1u, Reload(returned).Sync);
            Assert.Equal(Ref(4), Reload(b).ReplacedBy);
            Assert.Equal((int)CertificateStatus.corrupt, Reload(c).Status);

            Select(3);
            Run("miDelete_Click");
            // Delete removes the certificate from storage as well as from the list.
            Assert.Null(Reload(c));
            Assert.Equal("000001,000002,000004", Sorted());
        }

        /// <summary>
        /// Runs a main-window command on certificate nr (0: none selected), lets fill type into
        /// the editor it opens and saves there. Gives the certificate saved; an error dialog,
        /// closed at once, fails the test.
        /// </summary>
        private Certificate SaveInEditor(int nr, string command, uint mode, Action<FrmWysiwygEditor> fill = null) {
            // nr 0 runs the command without touching the selection, as for a new certificate.
            if (nr > 0)
                Select(nr);
            Call(main, command);
            FrmWysiwygEditor editor = Application.OpenForms.OfType<FrmWysiwygEditor>().Single();
            // The editor's Tag holds its mode; in the test below, new and replace open with 0,
            // edit with 1, revise with 2 and duplicate with 3.
            Assert.Equal(mode, (uint)editor.Tag);
            if (fill != null)
                fill(editor);
            Assert.Empty(Dialogs(() => Call(editor, "btnSave_Click")));
            // A successful save closes and disposes the editor.
            Assert.True(editor.IsDisposed);
            // Reload reads the saved certificate back from storage rather than using the editor's
            // copy.
            return Reload(editor.currentAction.getModel());
        }

        [Fact]
        public void TheEditorOpensInEachModeAndWhatItSavedIsListed() {
            // With this numbering set up, the first blank number handed out is 101.
            Numbering(arm, 100, true);
            Certificate original = Save(1, CertificateStatus.issued, "Acme", "Соль");
            ShowMain();

            Certificate created = SaveInEditor(0, "miNew_Click", 0u, editor => {
                foreach (string[] field in new[] { new[] { "tbSender", "Acme" }, new[] { "tbSenderAddress", "Minsk" },
                        new[] { "tbDeclaratorFio", "Ivanov" }, new[] { "tbExpert", "Petrov" } })
                    Type(editor.pages[0], field[0], field[1]);
                Type(editor.pages[0].msList[0], "tbTitle", "Перец");
            });
            // The new certificate gets the next reference number, Ref(2), and blank number 101.
            Assert.Equal(new object[] { Ref(2), 101, "Перец" }, new object[] { created.ReferenceNo, created.BlankNo, created.Items[0].Title });
            Assert.Equal("000001,000002", Sorted());

            // Edit and revise change the stored items of the selected certificate.
            Certificate edited = SaveInEditor(2, "miEdit_Click", 1u, editor => Type(editor.pages[0].msList[0], "tbTitle", "Перец чёрный"));
            Assert.Equal("Перец чёрный", edited.Items[0].Title);
            Certificate revised = SaveInEditor(1, "miRevise_Click", 2u, editor => Type(editor.pages[0].msList[0], "tbTitle", "Соль йодированная"));
            Assert.Equal("Соль йодированная", revised.Items[0].Title);

            // Saving in every mode but edit makes the saved blank number the last one used, here 1
            Certificate duplicate = SaveInEditor(1, "miDuplicate_Click", 3u);
            Assert.Equal(new object[] { Ref(3), 2, Ref(1), "Соль йодированная" },
                new object[] { duplicate.ReferenceNo, duplicate.BlankNo, duplicate.DuplicateFor, duplicate.Items[0].Title });
            Certificate replacement = SaveInEditor(1, "miReplace_Click", 0u, editor => Type(editor.pages[0].msList[0], "tbTitle", "Соль морская"));
            // The replacement gets the next reference and blank numbers, status duplicated, and
            // the item title typed here.
            Assert.Equal(new object[] { Ref(4), 3, (int)CertificateStatus.duplicated, "Соль морская" },
                new object[] { replacement.ReferenceNo, replacement.BlankNo, replacement.Status, replacement.Items[0].Title });
            // The original records both its duplicate and its replacement.
            Assert.Equal(new[] { Ref(3), Ref(4) }, new[] { Reload(original).HasDuplicate, Reload(original).ReplacedBy });
            Assert.Equal("000001,000002,000003,000004", Sorted());
        }

        [Fact]
        public void SynchronizationSendsTheUnsyncedAndUpdatesTheReferences() {
            Save(1, CertificateStatus.PROJECT, "Acme");
            Save(2, CertificateStatus.issued, "Acme");
            // Certificate 3 is marked synced at once, so the package must leave it out.
            cm.UpdateSyncCertificate(Save(3, CertificateStatus.issued, "Acme"));
            // An old package type that synchronization replaces.
            CodEManager.Instance.createModel(new Ecod("старая упаковка"));
            ShowMain();
            int received = ReceivedCount();

            Run("miSync_Click");
            // One synchronization sends one package holding every unsynced certificate.
            Assert.Equal(received + 1, ReceivedCount());
            string package = LastReceived();
            Assert.Contains("referenceNo=\"" + Ref(1) + "\"", package);
            Assert.Contains("referenceNo=\"" + Ref(2) + "\"", package);
            Assert.DoesNotContain("referenceNo=\"" + Ref(3) + "\"", package);
            // After sending, no certificate of the workstation counts as unsynced.
            Assert.Equal(0, cm.GetUnsyncCount(arm));
            // Closing the session makes the lists below be read from storage rather than from
            // objects already loaded.
            NHibernateSessionManager.Instance.CloseSession();
            // The old package type is gone, and the three the office returned are in its place.
            Assert.Equal("коробка,мешок,ящик", string.Join(",", CodEManager.Instance.getList(null, new List<JalvaTor.Framework.util.Expression>(), null)
                .RetList.Select(e => e.Title).OrderBy(t => t)));
            Assert.Equal(3, CodFManager.Instance.getList(null, new List<JalvaTor.Framework.util.Expression>(), null).RetList.Count);
        }

        [Fact]
        public void ClosingWithUnsyncedCertificatesWarns() {
            ShowMain();
            FormClosingEventArgs closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
            // With nothing unsynced, closing raises no dialog.
            Assert.Empty(Dialogs(() => Call(main, "FrmCertificates_FormClosing", main, closing)));
            Save(1, CertificateStatus.issued, "Acme");
            // Once an issued certificate is stored unsynced, closing shows one warning dialog.
            Assert.Equal("Предупреждение: OK", Dialogs(() => Call(main, "FrmCertificates_FormClosing", main, closing)).Single());
        }

        [Fact]
        public void StatisticsShowTheCountsPerStatus() {
            Save(1, CertificateStatus.issued, "Acme");
            Save(2, CertificateStatus.issued, "Acme");
            Save(3, CertificateStatus.returned, "Acme");
            Save(4, CertificateStatus.PROJECT, "Acme");
            ShowMain();
            string rows = null;
            Run("miStatistics_Click", dialog => {
                rows = string.Join(",", dialog.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value));
                dialog.Close();
            });
            // Project certificates are left out of the statistics, and the total counts only the
            // other three.
            Assert.Equal("Выдан=2,Отозван=1,ВСЕГО=3", rows);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack() {
            ShowMain();
            Run("miSettings_Click", dialog => {
                // Controls are found by name through all nested containers; Single fails if a name
                // is missing or repeated.
                Func<string, Control> field = name => dialog.Controls.Find(name, true).Single();
                field("BelmevelInfo").Text = "ТПП г. Минска";
                field("Expert").Text = "Петров";
                ((NumericUpDown)field("ReferenceNrStart")).Value = 100;
                ((NumericUpDown)field("ReferenceNrEnd")).Value = 500;
                ((CheckBox)field("ReferBlankNr")).Checked = true;
                field("ArchiveFilePath").Text = "/tmp/arch";
                ((CheckBox)field("CreateArchWhenStart")).Checked = true;
                ((CheckBox)field("CreateArchWhenFinished")).Checked = true;
                ((Button)field("btnOk")).PerformClick();
            });

            // A new session and a fresh load make the checks read the stored settings, not the
            // values left in ArmSettingsHelper.
            NHibernateSessionManager.Instance.CloseSession();
            ArmManager.Instance.LoadArmSettings(arm);
            Assert.Equal("ТПП г. Минска", ArmSettingsHelper.BelmevelInfo);
            Assert.Equal("Петров", ArmSettingsHelper.Expert);
            Assert.Equal(100, ArmSettingsHelper.ReferenceNrStart);
            Assert.Equal(500, ArmSettingsHelper.ReferenceNrEnd);
            // Saving a number range also records the current year as RangeModifyYear.
            Assert.Equal(DateTime.Now.Year, ArmSettingsHelper.RangeModifyYear);
            Assert.True(ArmSettingsHelper.ReferBlankNr);
            Assert.Equal("/tmp/arch", ArmSettingsHelper.ArchiveFilePath);
            Assert.True(ArmSettingsHelper.CreateArchWhenStart);
            Assert.True(ArmSettingsHelper.CreateArchWhenFinished);
        }

        /// <summary>
        /// Opens a reference list from its menu handler and gives the titles it shows.
        /// </summary>
        private string ShownReference(string handler) {
            string titles = null;
            Run(handler, dialog => {
                // The first grid among all nested controls of the dialog is taken as the reference
                // list.
                DataGridView grid = Descendants(dialog).OfType<DataGridView>().First();
                titles = string.Join(",", grid.Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.DataPropertyName == "Title").Value));
                dialog.Close();
            });
            // An empty list gives an empty string.
            return titles;
        }

        [Fact]
        public void ReferenceListsAreRebuiltShownAndCleared() {
            Save(1, CertificateStatus.issued, "Acme", "Salt", "Pepper");
            Save(2, CertificateStatus.PROJECT, "Beta", "Sugar");
            ShowMain();
            // Filling builds the goods and counterparty lists from stored certificates. Only the
            // issued certificate's items and sender end up in them, listed by title.
            Run("miFillGoods_Click");
            Run("miFillContragents_Click");
            Assert.Equal("Pepper,Salt", ShownReference("miGoods_Click"));
            Assert.Equal("Acme", ShownReference("miContragents_Click"));
            // Clearing leaves both lists empty.
            Run("miClearGoods_Click");
            Run("miClearContragents_Click");
            Assert.Equal("", ShownReference("miGoods_Click"));
            Assert.Equal("", ShownReference("miContragents_Click"));
        }
    }
}
