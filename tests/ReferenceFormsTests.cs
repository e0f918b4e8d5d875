using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms;
using JalvaTor.Brivaria_certificate.Forms.reference;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.settings;
using JalvaTor.Framework.util;
using Xunit;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The counterparty list with its editor, and the goods, criteria and package-type pickers,
    /// driven through their own handlers.
    /// </summary>
    [Collection("Db")]
    public class ReferenceFormsTests {

        /// <summary>
        /// What the start-up leaves behind the key check: the program settings, a registered
        /// workstation with its settings, and a signed-in user.
        /// </summary>
        public ReferenceFormsTests(DbFixture db) {
            db.ClearAllTables();
            typeof(FrmStarter).Assembly.GetType("JalvaTor.Brivaria_certificate.Program")
                .GetField("appSettings").SetValue(null, AppSettings.Instance);
            Arm arm = new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 2, belmevelName = "ТПП" }, "1.0");
            arm.ArmSettings.InitDefaultArmSettings(arm);
            GlobalContextService.SetCurrentUser(
                new UserProfileManager().createModel(new UserProfile { Arm = arm, Login = "ivanov", Password = "" }));
        }

        private static object Member(object form, Type type, string name, params object[] args) {
            while (type.GetMember(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Length == 0)
                type = type.BaseType;
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return field != null ? field.GetValue(form)
                : type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args);
        }

        private static T Field<T>(object form, string name) {
            return (T)Member(form, form.GetType(), name);
        }

        private static void Call(object form, string name, params object[] args) {
            Member(form, form.GetType(), name, args);
        }

        private static string Column(DataGridView grid, string property) {
            return string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[property].Value));
        }

        /// <summary>
        /// Runs act on the modal T that the next call opens, once its loop is idle, so the
        /// dialog does not block the test.
        /// </summary>
        private static void WhenShown<T>(Action<T> act) where T : Form {
            EventHandler idle = null;
            idle = (s, e) => {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                Application.Idle -= idle;
                act(form);
            };
            Application.Idle += idle;
        }

        private static void AddContragents() {
            foreach (string[] c in new[] { new[] { "Бета", "Минск", "200" }, new[] { "Альфа", "Гомель", "100" },
                    new[] { "Гамма", "Минск, пр. Мира", "300" } })
                ContragentManager.Instance.createModel(new Contragent { Title = c[0], Address = c[1], Inn = c[2] });
        }

        [Fact]
        public void ContragentsAreListedFilteredAndSorted() {
            AddContragents();
            using (FrmContragents frm = new FrmContragents(0) { Tag = 0u }) {
                frm.Show();
                DataGridView grid = Field<DataGridView>(frm, "dgvContragents");
                Assert.Equal(3, grid.Rows.Count);

                // The filter looks in the column of the current cell
                grid.CurrentCell = grid.Rows[0].Cells["ColumnAddress"];
                Field<RichTextBox>(frm, "filterInfo").Text = "Минск";
                frm.btnSearch_Click(null, null);
                Assert.Equal(2, grid.Rows.Count);

                Call(frm, "btnClear_Click", null, EventArgs.Empty);
                int title = grid.Columns["ColumnTitle"].Index;
                foreach (string expected in new[] { "Альфа,Бета,Гамма", "Гамма,Бета,Альфа" }) {
                    Call(frm, "dgvContragents_ColumnHeaderMouseClick", grid,
                        new DataGridViewCellMouseEventArgs(title, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                    Assert.Equal(expected, Column(grid, "ColumnTitle"));
                }
            }
        }

        [Fact]
        public void ContragentsAreAddedEditedAndDeleted() {
            using (FrmContragents frm = new FrmContragents(0) { Tag = 0u }) {
                frm.Show();
                DataGridView grid = Field<DataGridView>(frm, "dgvContragents");

                WhenShown<FrmContragent>(fc => {
                    Field<TextBox>(fc, "tbTitle").Text = " Дельта ";
                    Field<TextBox>(fc, "tbAddress").Text = "Брест";
                    Field<TextBox>(fc, "tbInn").Text = "400";
                    Call(fc, "btnSave_Click", null, EventArgs.Empty);
                });
                Call(frm, "btnNew_Click", null, EventArgs.Empty);
                Assert.Equal("Дельта", Column(grid, "ColumnTitle"));

                string shown = null;
                grid.CurrentCell = grid.Rows[0].Cells["ColumnTitle"];
                WhenShown<FrmContragent>(fc => {
                    shown = Field<TextBox>(fc, "tbAddress").Text;
                    Field<TextBox>(fc, "tbAddress").Text = "Брест, ул. Ленина";
                    Call(fc, "btnSave_Click", null, EventArgs.Empty);
                });
                Call(frm, "btnEdit_Click", null, EventArgs.Empty);
                Assert.Equal("Брест", shown);
                NHibernateSessionManager.Instance.CloseSession();
                Contragent stored = ContragentManager.Instance.getList(null, new List<Expression>(), null).RetList.Single();
                Assert.Equal("Дельта Брест, ул. Ленина 400", stored.Title + " " + stored.Address + " " + stored.Inn);

                // The list is read again in the new session before the row is deleted
                frm.btnSearch_Click(null, null);
                grid.CurrentCell = grid.Rows[0].Cells["ColumnTitle"];
                Call(frm, "btnDelete_Click", null, EventArgs.Empty);
                Assert.Equal(0, grid.Rows.Count);
                Assert.Empty(ContragentManager.Instance.getList(null, new List<Expression>(), null).RetList);
            }
        }

        [Fact]
        public void ContragentsPickerHandsBackTheChosenRow() {
            AddContragents();
            FrmContragents frm = new FrmContragents(1);
            Contragent chosen = null;
            frm.ChooseModel += (s, e) => chosen = e.ChoosenModel;
            frm.Show();
            DataGridView grid = Field<DataGridView>(frm, "dgvContragents");
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => "Гамма".Equals(r.Cells["ColumnTitle"].Value)).Cells["ColumnTitle"];
            Call(frm, "btnChoose_Click", null, EventArgs.Empty);
            Assert.Equal("300", chosen.Inn);
            Assert.True(frm.IsDisposed);
        }

        /// <summary>
        /// Shows the picker and gives the first cell of each listed row.
        /// </summary>
        private static string Show<MODEL>(FrmChoose<MODEL> frm) where MODEL : class {
            frm.Show();
            return string.Join(",", Field<DataGridView>(frm, "dgvList").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
        }

        /// <summary>
        /// Picks the listed row at index row and gives what ChooseModel handed back; the picker
        /// must have closed.
        /// </summary>
        private static MODEL Choose<MODEL>(FrmChoose<MODEL> frm, int row) where MODEL : class {
            MODEL chosen = null;
            frm.ChooseModel += new FrmChoose<MODEL>.ChooseModelEventHandler((s, e) => chosen = e.ChoosenModel);
            DataGridView grid = Field<DataGridView>(frm, "dgvList");
            grid.CurrentCell = grid[0, row];
            Call(frm, "btnChoose_Click", null, EventArgs.Empty);
            Assert.True(frm.IsDisposed);
            return chosen;
        }

        [Fact]
        public void GoodsPickerHandsBackTheChosenRow() {
            foreach (string title in new[] { "соль", "сахар", "мука" })
                GoodsManager.Instance.createModel(new Goods(title));
            FrmGoods frm = new FrmGoods(1);
            Assert.Equal("мука,сахар,соль", Show(frm));
            Field<TextBox>(frm, "tbFilter").Text = "СА";
            Assert.Equal("сахар", Choose(frm, 0).Title);
        }

        [Fact]
        public void PackageTypePickerHandsBackTheChosenRow() {
            foreach (string title in new[] { "ящик", "мешок" })
                CodEManager.Instance.createModel(new Ecod(title));
            FrmEcod frm = new FrmEcod(1);
            Assert.Equal("0,0", Show(frm));
            Assert.Equal("ящик", Choose(frm, 1).Title);
        }

        [Fact]
        public void CriteriaPickerListsItsTypeAndHandsBackTheChosenRow() {
            CodFManager.Instance.InsertNewData(new List<Fcod> {
                new Fcod { Code = "Т", Description = "товар", Type = 2 },
                new Fcod { Code = "П", Description = "полностью произведенный", Type = 3 },
                new Fcod { Code = "Д", Description = "достаточная переработка", Type = 3 } });
            FrmChooseFcod frm = new FrmChooseFcod(3);
            Assert.Equal("Д,П", Show(frm));
            Assert.Equal("полностью произведенный", Choose(frm, 1).Description);
        }
    }
}
