using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Brivaria_certificate.Forms.certificate;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Brivaria_certificate.util.xml;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.settings;
using JalvaTor.Framework.util.enumeration;
using NHibernate;
using Xunit;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The main window and its search dialog, behind the key-file check: a registered workstation
    /// with its settings and a signed-in user, as the start-up leaves them. The operations go to
    /// the central-office stand-in (started by scripts/test.sh).
    /// </summary>
    [Collection("Db")]
    public class MainWindowTests : IDisposable {

        private readonly CertificateManager cm = CertificateManager.Instance;
        private readonly Arm arm;
        private FrmCertificates main;

        public MainWindowTests(DbFixture db) {
            db.ClearAllTables();
            // What Program.Main and FrmStarter set up before the sign-in.
            typeof(FrmStarter).Assembly.GetType("JalvaTor.Brivaria_certificate.Program").GetField("appSettings")
                .SetValue(null, AppSettings.Instance);
            GlobalContextService.SetGlobalResourseManager(new GlobalResourceManager(new CultureInfo("ru-RU")));
            XmlParser.Init();
            IcodInfo icod = new IcodInfo { sertType = "Resolution TTC", belmevelNr = 7, armNr = 2, belmevelName = "ТПП" };
            StarterManager starter = new StarterManager();
            arm = starter.AddNewArm(icod, "1.0");
            starter.AddNewIcod(icod, "i.cod");
            arm.ArmSettings.InitDefaultArmSettings(arm);
            ArmSettingsHelper.Expert = "Сидоров";
            ArmManager.Instance.SaveArmSettings(arm);
            GlobalContextService.SetCurrentUser(new UserProfileManager().createModel(
                new UserProfile { Arm = arm, Login = "expert", Password = "secret" }));
        }

        public void Dispose() {
            if (main != null)
                main.Dispose();
        }

        private Certificate Save(int nr, CertificateStatus status, string sender, params string[] titles) {
            Certificate cert = CertificateManagerTests.NewCert(arm, nr, status, titles);
            cert.Sender = sender;
            return cm.createModel(cert);
        }

        private static void Sql(string sql, params object[] args) {
            ISession session = NHibernateSessionManager.Instance.GetSession();
            IQuery query = session.CreateSQLQuery(sql);
            for (int i = 0; i < args.Length; i++)
                query.SetParameter(i, args[i]);
            query.ExecuteUpdate();
            NHibernateSessionManager.Instance.CloseSession();
        }

        private static T Field<T>(object form, string name) {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Call(object form, string name) {
            form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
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
            return string.Join(",", Field<DataGridView>(main, "dgvCertificates").Rows.Cast<DataGridViewRow>()
                .Select(r => ((CertificateDTO)r.DataBoundItem).ReferenceNo).Select(r => r.Substring(r.Length - 6)));
        }

        private void Select(int nr) {
            DataGridView grid = Field<DataGridView>(main, "dgvCertificates");
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>()
                .First(r => ((CertificateDTO)r.DataBoundItem).ReferenceNo == CertificateManagerTests.Ref(nr)).Cells[0];
        }

        /// <summary>
        /// Runs a main-window command from its menu handler. The modal dialog it opens is handed
        /// to drive once; any other dialog (an error message) is closed and fails the test.
        /// </summary>
        private void Run(string handler, Action<Form> drive = null) {
            string unexpected = null;
            using (Timer timer = new Timer { Interval = 100 }) {
                timer.Tick += delegate {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (dialog == null)
                        return;
                    Action<Form> d = drive;
                    drive = null;
                    if (d != null) {
                        d(dialog);
                    } else {
                        unexpected = dialog.Text + ": " + string.Join(" ", Descendants(dialog).Select(c => c.Text));
                        dialog.Close();
                    }
                };
                timer.Start();
                Call(main, handler);
            }
            Assert.Null(unexpected);
        }

        /// <summary>
        /// Opens the search dialog, fills it and presses Find (or Cancel).
        /// </summary>
        private void Search(Action<FrmSearch> fill, string button = "btnOk") {
            Run("miSearch_Click", dialog => {
                fill((FrmSearch)dialog);
                Field<Button>(dialog, button).PerformClick();
            });
        }

        private static void Grid(FrmSearch search, string grid, params string[] values) {
            for (int i = 0; i < values.Length; i++)
                Field<DataGridView>(search, grid)[0, i].Value = values[i];
        }

        /// <summary>
        /// Runs an operation on certificate nr and gives the status the list then shows for it.
        /// </summary>
        private void Operate(int nr, string handler, string status) {
            Select(nr);
            Run(handler);
            Select(nr);
            Assert.Equal(status, Field<DataGridView>(main, "dgvCertificates").CurrentRow.Cells[2].FormattedValue);
        }

        private static int ReceivedCount() {
            return Directory.GetFiles(CertificateManagerTests.Received).Length;
        }

        private Certificate Reload(Certificate cert) {
            NHibernateSessionManager.Instance.CloseSession();
            return cm.findModelById(cert.Id);
        }

        [Fact]
        public void SigningInOpensTheMainWindowWithTheWorkstationsCertificates() {
            Save(1, CertificateStatus.PROJECT, "Acme", "Salt", "Pepper");
            Save(2, CertificateStatus.issued, "Beta");
            CertificateManagerTests.Raw(CertificateManagerTests.NewCert(new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 3 }, "1.0"), 3));

            List<FrmCertificates> before = Application.OpenForms.OfType<FrmCertificates>().ToList();
            using (FrmLogin login = new FrmLogin(true)) {
                Field<TextBox>(login, "tbPassword").Text = "secret";
                Call(login, "btnOk_Click");
            }
            main = Application.OpenForms.OfType<FrmCertificates>().Except(before).Single();
            Assert.True(main.Visible);
            Assert.Equal("000002,000001", Listed());
            Select(1);
            Assert.Equal(new[] { "Salt", "Pepper" }, Field<DataGridView>(main, "dgvItems").Rows.Cast<DataGridViewRow>()
                .Select(r => ((CertificateItem)r.DataBoundItem).Title));
        }

        [Fact]
        public void SearchNarrowsTheList() {
            Certificate a = Save(1, CertificateStatus.PROJECT, "Acme", "Sea salt", "Pepper");
            Certificate b = Save(2, CertificateStatus.issued, "Beta", "Sugar");
            Certificate c = Save(3, CertificateStatus.issued, "Acme", "Salt");
            cm.FillSearchCertificate(new List<Certificate> { a, b, c });
            Sql("update certificate set created = ? where id = ?", DateTime.Today.AddDays(-10), a.Id);
            Sql("update certificate set created = ? where id = ?", DateTime.Today.AddDays(-5), b.Id);
            ShowMain();
            Assert.Equal("000003,000002,000001", Listed());

            Search(s => Field<MaskedTextBox>(s, "tbRefNoNr").Text = "000002");
            Assert.Equal("000002", Listed());
            Search(s => Field<MaskedTextBox>(s, "tbRefNoNr").Text = "");
            Assert.Equal("000003,000002,000001", Listed());

            Search(s => {
                Field<CheckBox>(s, "cbFrom").Checked = true;
                Field<DateTimePicker>(s, "dtFrom").Value = DateTime.Today.AddDays(-7);
                Field<CheckBox>(s, "cbTo").Checked = true;
                Field<DateTimePicker>(s, "dtTo").Value = DateTime.Today.AddDays(-1);
            });
            Assert.Equal("000002", Listed());
            Search(s => Field<CheckBox>(s, "cbFrom").Checked = Field<CheckBox>(s, "cbTo").Checked = false);

            Search(s => Field<ComboBox>(s, "cbStatus").SelectedValue = (int)CertificateStatus.issued);
            Assert.Equal("000003,000002", Listed());
            Search(s => Field<ComboBox>(s, "cbStatus").SelectedValue = 0);

            Search(s => Grid(s, "dgvGoodList", "salt", "pepper"));
            Assert.Equal("000001", Listed());
            Search(s => Field<RadioButton>(s, "rbGoodsOr").Checked = true);
            Assert.Equal("000003,000001", Listed());
            Search(s => Field<Button>(s, "btnGoodsClear").PerformClick());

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
            Assert.Equal(new List<string> { "beta" }, main.ActionForSearch.getExpression("SenderList").ExpValue);
            Assert.Null(main.ActionForSearch.getExpression("Expert").ExpValue);
            Assert.Null(main.ActionForSearch.getExpression("RefNoNr").ExpValue);
            Assert.Equal("000002", Listed());
        }

        [Fact]
        public void AnEmptyBlankNumberSearchesWithoutABlankFilter() {
            Save(1, CertificateStatus.PROJECT, "Acme");
            Save(2, CertificateStatus.PROJECT, "Acme");
            ShowMain();
            Search(s => Field<MaskedTextBox>(s, "tbBlankNo").Text = "2");
            Assert.Equal(2, main.ActionForSearch.getExpression("BlankNo").ExpValue);
            Assert.Equal("000002", Listed());

            Search(s => Field<MaskedTextBox>(s, "tbBlankNo").Text = "");
            Assert.Null(main.ActionForSearch.getExpression("BlankNo").ExpValue);
            Assert.Equal("000002,000001", Listed());
        }

        [Fact]
        public void OperationsOnTheSelectedCertificateGoToTheOffice() {
            Certificate a = Save(1, CertificateStatus.PROJECT, "Acme");
            Certificate b = Save(2, CertificateStatus.PROJECT, "Acme");
            Certificate c = Save(3, CertificateStatus.PROJECT, "Acme");
            Certificate returned = CertificateManagerTests.NewCert(arm, 4);
            returned.ReplacementFor = CertificateManagerTests.Ref(2);
            cm.createModel(returned);
            ShowMain();
            int received = ReceivedCount();

            // Each operation is shown in the list at once.
            Operate(1, "miIssue_Click", "Выдан");
            Operate(1, "miCancel_Click", "Аннулирован");
            Operate(2, "miIssue_Click", "Выдан");
            Operate(4, "miReturn_Click", "Отозван");
            Operate(3, "miCorrupt_Click", "Испорчен");
            Assert.Equal(received + 5, ReceivedCount());
            Assert.Equal((int)CertificateStatus.duplicatedForReject, Reload(a).Status);
            Assert.Equal("Сидоров", Reload(a).IssueExpert);
            Assert.Equal((int)CertificateStatus.returned, Reload(returned).Status);
            Assert.Equal(CertificateManagerTests.Ref(4), Reload(b).ReplacedBy);
            Assert.Equal((int)CertificateStatus.corrupt, Reload(c).Status);

            Select(3);
            Run("miDelete_Click");
            Assert.Null(Reload(c));
            Assert.Equal("000001,000002,000004", string.Join(",", Listed().Split(',').OrderBy(n => n)));
        }

        [Fact]
        public void SynchronizationSendsTheUnsyncedAndUpdatesTheReferences() {
            Save(1, CertificateStatus.PROJECT, "Acme");
            Save(2, CertificateStatus.issued, "Acme");
            cm.UpdateSyncCertificate(Save(3, CertificateStatus.issued, "Acme"));
            CodEManager.Instance.createModel(new Ecod("старая упаковка"));
            ShowMain();
            int received = ReceivedCount();

            Run("miSync_Click");
            Assert.Equal(received + 1, ReceivedCount());
            string package = File.ReadAllText(Directory.GetFiles(CertificateManagerTests.Received).Max());
            Assert.Contains("referenceNo=\"" + CertificateManagerTests.Ref(1) + "\"", package);
            Assert.Contains("referenceNo=\"" + CertificateManagerTests.Ref(2) + "\"", package);
            Assert.DoesNotContain("referenceNo=\"" + CertificateManagerTests.Ref(3) + "\"", package);
            Assert.Equal(0, cm.GetUnsyncCount(arm));
            NHibernateSessionManager.Instance.CloseSession();
            Assert.Equal("коробка,мешок,ящик", string.Join(",", CodEManager.Instance.getList(null, new List<JalvaTor.Framework.util.Expression>(), null)
                .RetList.Select(e => e.Title).OrderBy(t => t)));
            Assert.Equal(3, CodFManager.Instance.getList(null, new List<JalvaTor.Framework.util.Expression>(), null).RetList.Count);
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
            Assert.Equal("Выдан=2,Отозван=1,ВСЕГО=3", rows);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack() {
            ShowMain();
            Run("miSettings_Click", dialog => {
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

            NHibernateSessionManager.Instance.CloseSession();
            ArmManager.Instance.LoadArmSettings(arm);
            Assert.Equal("ТПП г. Минска", ArmSettingsHelper.BelmevelInfo);
            Assert.Equal("Петров", ArmSettingsHelper.Expert);
            Assert.Equal(100, ArmSettingsHelper.ReferenceNrStart);
            Assert.Equal(500, ArmSettingsHelper.ReferenceNrEnd);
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
                DataGridView grid = Descendants(dialog).OfType<DataGridView>().First();
                titles = string.Join(",", grid.Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.DataPropertyName == "Title").Value));
                dialog.Close();
            });
            return titles;
        }

        private static IEnumerable<Control> Descendants(Control control) {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        [Fact]
        public void ReferenceListsAreRebuiltShownAndCleared() {
            Save(1, CertificateStatus.issued, "Acme", "Salt", "Pepper");
            Save(2, CertificateStatus.PROJECT, "Beta", "Sugar");
            ShowMain();
            Run("miFillGoods_Click");
            Run("miFillContragents_Click");
            Assert.Equal("Pepper,Salt", ShownReference("miGoods_Click"));
            Assert.Equal("Acme", ShownReference("miContragents_Click"));
            Run("miClearGoods_Click");
            Run("miClearContragents_Click");
            Assert.Equal("", ShownReference("miGoods_Click"));
            Assert.Equal("", ShownReference("miContragents_Click"));
        }
    }
}
