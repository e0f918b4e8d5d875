/*
 * Drives the counterparty list FrmContragents and the FrmChoose pickers FrmGoods and FrmChooseFcod
 * by calling their handlers by name and reading their bound grids. Counterparty forms are opened
 * with argument 0 and Tag 0u for list use, or with argument 1 where a chosen row is handed back
 * through ChooseModel. The picker tests subscribe to that event, choose a row and check that the
 * form was disposed. Storage is read again after CloseSession wherever a test checks what was
 * saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms.reference;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.util;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.Ui;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// The counterparty list with its editor, and the goods, criteria and package-type pickers,
    /// driven through their own handlers.
    /// </summary>
    [Collection("Db")]
    public class ReferenceFormsTests {

        public ReferenceFormsTests(DbFixture db) {
            // The call sets up the workstation state the forms need; its result is not kept.
            db.BehindKeyCheck();
        }

        private static string Column(DataGridView grid, string property) {
            // Cells are read by column name, so a column's position in the grid does not matter.
            return string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[property].Value));
        }

        private static void AddContragents() {
            // The counterparties are stored out of title order so that sorting is visible, and two
            // of the three addresses share a city for the filter test.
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
                // Only the two rows whose address contains the filter text stay.
                Assert.Equal(2, grid.Rows.Count);

                // Clearing the filter lists all three rows again before sorting.
                Call(frm, "btnClear_Click");
                int title = grid.Columns["ColumnTitle"].Index;
                foreach (string expected in new[] { "Альфа,Бета,Гамма", "Гамма,Бета,Альфа" }) {
                    // The first click on the title header sorts ascending, the second descending.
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

                Assert.Empty(Dialogs(() => Call(frm, "btnNew_Click"), fc => {
                    // The title is stored trimmed.
                    Field<TextBox>(fc, "tbTitle").Text = " Дельта ";
                    Field<TextBox>(fc, "tbAddress").Text = "Брест";
                    Field<TextBox>(fc, "tbInn").Text = "400";
                    Call(fc, "btnSave_Click");
                }));
                Assert.Equal("Дельта", Column(grid, "ColumnTitle"));

                string shown = null;
                grid.CurrentCell = grid.Rows[0].Cells["ColumnTitle"];
                Assert.Empty(Dialogs(() => Call(frm, "btnEdit_Click"), fc => {
                    // The editor opens filled with the stored values of the current row.
                    shown = Field<TextBox>(fc, "tbAddress").Text;
                    Field<TextBox>(fc, "tbAddress").Text = "Брест, ул. Ленина";
                    Call(fc, "btnSave_Click");
                }));
                Assert.Equal("Брест", shown);
                // A new session makes the stored row be read from the database.
                NHibernateSessionManager.Instance.CloseSession();
                Contragent stored = ContragentManager.Instance.getList(null, new List<Expression>(), null).RetList.Single();
                Assert.Equal("Дельта Брест, ул. Ленина 400", stored.Title + " " + stored.Address + " " + stored.Inn);

                // The list is read again in the new session before the row is deleted
                frm.btnSearch_Click(null, null);
                grid.CurrentCell = grid.Rows[0].Cells["ColumnTitle"];
                Call(frm, "btnDelete_Click");
                // Delete removes the row from the grid and from storage.
                Assert.Equal(0, grid.Rows.Count);
                Assert.Empty(ContragentManager.Instance.getList(null, new List<Expression>(), null).RetList);
            }
        }

        [Fact]
        public void DeletingTheLastRowLeavesTheShorterListShown() {
            AddContragents();
            using (FrmContragents frm = new FrmContragents(0) { Tag = 0u }) {
                frm.Show();
                DataGridView grid = Field<DataGridView>(frm, "dgvContragents");
                // The current cell is in the address column, and delete acts on that row all the
                // same.
                grid.CurrentCell = grid.Rows[2].Cells["ColumnAddress"];
                string deleted = (string)grid.Rows[2].Cells["ColumnTitle"].Value;
                Call(frm, "btnDelete_Click");
                // Deleting the last row leaves the form open with the two remaining rows.
                Assert.True(frm.Visible);
                Assert.Equal(2, grid.Rows.Count);
                Assert.DoesNotContain(deleted, Column(grid, "ColumnTitle"));
            }
        }

        [Fact]
        public void ContragentsPickerHandsBackTheChosenRow() {
            AddContragents();
            FrmContragents frm = new FrmContragents(1);
            Contragent chosen = null;
            // e.ChoosenModel is the counterparty of the chosen row.
            frm.ChooseModel += (s, e) => chosen = e.ChoosenModel;
            frm.Show();
            DataGridView grid = Field<DataGridView>(frm, "dgvContragents");
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => "Гамма".Equals(r.Cells["ColumnTitle"].Value)).Cells["ColumnTitle"];
            Call(frm, "btnChoose_Click");
            Assert.Equal("300", chosen.Inn);
            // A choice disposes the picker.
            Assert.True(frm.IsDisposed);
        }

        /// <summary>
        /// Shows the picker and gives the first cell of each listed row.
        /// </summary>
        private static string Show<MODEL>(FrmChoose<MODEL> frm) where MODEL : class {
            frm.Show();
            // Column 0 of each row, joined by commas.
            return string.Join(",", Field<DataGridView>(frm, "dgvList").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
        }

        /// <summary>
        /// Picks the listed row at index row and gives what ChooseModel handed back; the picker
        /// must have closed.
        /// </summary>
        private static MODEL Choose<MODEL>(FrmChoose<MODEL> frm, int row) where MODEL : class {
            MODEL chosen = null;
            // The handler is subscribed before choosing, since the event fires inside the choose
            // handler.
            frm.ChooseModel += new FrmChoose<MODEL>.ChooseModelEventHandler((s, e) => chosen = e.ChoosenModel);
            DataGridView grid = Field<DataGridView>(frm, "dgvList");
            // The current cell marks the row that btnChoose_Click hands back.
            grid.CurrentCell = grid[0, row];
            Call(frm, "btnChoose_Click");
            Assert.True(frm.IsDisposed);
            return chosen;
        }

        [Fact]
        public void GoodsPickerHandsBackTheChosenRow() {
            foreach (string title in new[] { "соль", "сахар", "мука" })
                GoodsManager.Instance.createModel(new Goods(title));
            FrmGoods frm = new FrmGoods(1);
            // Goods are listed sorted by title.
            Assert.Equal("мука,сахар,соль", Show(frm));
            // Typing in the filter narrows the list with no further click, and "СА" matches
            // "сахар" despite the case.
            Field<TextBox>(frm, "tbFilter").Text = "СА";
            Assert.Equal("сахар", Choose(frm, 0).Title);
        }

        [Fact]
        public void CriteriaPickerListsItsTypeAndHandsBackTheChosenRow() {
            CodFManager.Instance.InsertNewData(new List<Fcod> {
                new Fcod { Code = "Т", Description = "товар", Type = 2 },
                new Fcod { Code = "П", Description = "полностью произведенный", Type = 3 },
                new Fcod { Code = "Д", Description = "достаточная переработка", Type = 3 } });
            // The picker for type 3 lists only the two type-3 codes, ordered by code, so row 1 is
            // the one coded П.
            FrmChooseFcod frm = new FrmChooseFcod(3);
            Assert.Equal("Д,П", Show(frm));
            Assert.Equal("полностью произведенный", Choose(frm, 1).Description);
        }
    }
}
