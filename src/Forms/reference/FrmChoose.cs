/*
 * A reusable list form that subclasses fill in from their constructors. They call AddColumn for
 * each column, then SetList with the rows and a function giving each row's searchable text. Typing
 * in the filter box rebinds the grid to the matching rows. Choosing works on the grid's current
 * row, reached by the Choose button or a double-click on a data row. It raises ChooseModel with
 * that row's bound MODEL and then closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms.events;

namespace JalvaTor.Brivaria_certificate.Forms.reference
{
    /// <summary>
    /// The common part of the reference pickers: a read-only list with a filter box. When the
    /// form chooses, a double-click or Choose raises ChooseModel with the current row and closes;
    /// otherwise the list is only shown.
    /// </summary>
    public class FrmChoose<MODEL> : Form where MODEL : class
    {
        /// <summary>
        /// The double-click handler reaches btnChoose_Click even when the button is hidden, so this
        /// flag is checked again there.
        /// </summary>
        private readonly bool choose;
        private IList<MODEL> list;
        private Func<MODEL, string> filterText;

        public delegate void ChooseModelEventHandler(object sender, ChooseEventArgs<MODEL> e);
        public event ChooseModelEventHandler ChooseModel;

        protected FrmChoose(bool choose)
        {
            InitializeComponent();
            this.choose = choose;
            btnChoose.Visible = choose;
        }

        /// <summary>
        /// AutoGenerateColumns is false, so only the columns added here appear; propertyName binds
        /// through DataPropertyName to a public property of MODEL.
        /// </summary>
        protected void AddColumn(string propertyName, string headerText, int width)
        {
            dgvList.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = propertyName,
                HeaderText = headerText,
                Width = width
            });
        }

        /// <summary>
        /// filterText gives the text of a row that the filter box looks in.
        /// </summary>
        protected void SetList(IList<MODEL> list, Func<MODEL, string> filterText)
        {
            this.list = list;
            this.filterText = filterText;
            dgvList.DataSource = list;
        }

        /// <summary>
        /// Keeps the rows whose text holds the typed text, ignoring case.
        /// </summary>
        private void tbFilter_TextChanged(object sender, EventArgs e)
        {
            string text = tbFilter.Text.Trim().ToLower();
            // An empty trimmed filter rebinds the original list. Otherwise a new list holding the
            // same MODEL objects is bound, so DataBoundItem still returns the object from the
            // original list. For example, " ab " becomes "ab" and matches a row whose text is
            // "XAB".
            dgvList.DataSource = text.Length == 0 ? list
                : list.Where(m => (filterText(m) ?? string.Empty).ToLower().Contains(text)).ToList();
        }

        private void btnChoose_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid shows no rows, for example when the filter matched
            // nothing.
            if (!choose || dgvList.CurrentRow == null)
                return;
            if (ChooseModel != null)
                ChooseModel(this, new ChooseEventArgs<MODEL>((MODEL)dgvList.CurrentRow.DataBoundItem));
            this.Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void dgvList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the column header, so double-clicking a header does not choose.
            if (e.RowIndex >= 0)
                btnChoose_Click(sender, e);
        }

        #region Windows Form Designer generated code
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.Label lbFilter;
        private System.Windows.Forms.TextBox tbFilter;
        private System.Windows.Forms.DataGridView dgvList;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnChoose;

        private void InitializeComponent()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.lbFilter = new System.Windows.Forms.Label();
            this.tbFilter = new System.Windows.Forms.TextBox();
            this.dgvList = new System.Windows.Forms.DataGridView();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnChoose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).BeginInit();
            this.tlpMain.SuspendLayout();
            this.flpButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowCount = 3;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpMain.Controls.Add(this.lbFilter, 0, 0);
            this.tlpMain.Controls.Add(this.tbFilter, 1, 0);
            this.tlpMain.Controls.Add(this.dgvList, 0, 1);
            this.tlpMain.SetColumnSpan(this.dgvList, 2);
            this.tlpMain.Controls.Add(this.flpButtons, 0, 2);
            this.tlpMain.SetColumnSpan(this.flpButtons, 2);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // lbFilter
            // 
            this.lbFilter.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbFilter.AutoSize = true;
            this.lbFilter.Text = "Поиск:";
            // 
            // tbFilter
            // 
            this.tbFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbFilter.TabIndex = 0;
            this.tbFilter.TextChanged += new System.EventHandler(this.tbFilter_TextChanged);
            // 
            // dgvList
            // 
            this.dgvList.AllowUserToAddRows = false;
            this.dgvList.AllowUserToDeleteRows = false;
            this.dgvList.AutoGenerateColumns = false;
            this.dgvList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvList.ReadOnly = true;
            this.dgvList.RowHeadersWidth = 25;
            this.dgvList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvList.TabIndex = 1;
            this.dgvList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvList_CellDoubleClick);
            // 
            // flpButtons
            // 
            this.flpButtons.AutoSize = true;
            this.flpButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flpButtons.Controls.Add(this.btnClose);
            this.flpButtons.Controls.Add(this.btnChoose);
            // 
            // btnClose
            // 
            this.btnClose.Size = new System.Drawing.Size(90, 25);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Закрыть";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnChoose
            // 
            this.btnChoose.Size = new System.Drawing.Size(90, 25);
            this.btnChoose.TabIndex = 2;
            this.btnChoose.Text = "Выбрать";
            this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
            // 
            // FrmChoose
            // 
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(560, 480);
            this.Controls.Add(this.tlpMain);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).EndInit();
            this.flpButtons.ResumeLayout(false);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
