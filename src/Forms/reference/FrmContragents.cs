/*
 * Lists Contragent records in a grid bound through a BindingSource to the List of a
 * ContragentListAction, which holds the filter expressions, sort state and current model. A
 * formMode of 0 is management mode: New, Edit and Delete are enabled, and a double-click edits.
 * Any other mode hides nothing but those buttons' use, shows Choose, and a double-click raises
 * ChooseModel and closes the form. Search sets at most one of the Title, Address and Inn
 * expressions from the current grid column, calls find and rebinds. Edits and deletes end in
 * OnUpdateList, which clears both filter boxes and searches again. The quick-find box only moves
 * the grid selection and runs no query.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using JalvaTor.Framework.util;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.models;
using System.Linq;
using System.Threading;

namespace JalvaTor.Brivaria_certificate.Forms.reference
{
	public class FrmContragents : Form
	{
		#region Components properties
		/// <summary>
		/// Shared by every handler; search, sort, edit, delete and choose all work on its list and
		/// current model.
		/// </summary>
		protected ContragentListAction currentAction;
		private uint formMode;
		/// <summary>
		/// Holds the Name of the current cell's column, for example "ColumnTitle", and is used as
		/// the Cells key in quick-find.
		/// </summary>
		private String selectedColumn = string.Empty;
		private System.Resources.ResourceManager localRm;
		/// <summary>
		/// The current cell's column index; quick-find keeps this column and changes only the row.
		/// </summary>
		private int columnIdx;
		private int rowIdx;
		#endregion
		
		public delegate void ChooseModelEventHandler(object sender, ChooseEventArgs<Contragent> e);
		/// <summary>
		/// Raised only in choose mode, when a row is double-clicked or Choose is pressed.
		/// </summary>
		public event ChooseModelEventHandler ChooseModel;

		public ContragentListAction CurrentAction { get { return currentAction; } }

		public virtual void OnChooseModel(Contragent model)
		{
			if (ChooseModel != null)
				ChooseModel(this, new ChooseEventArgs<Contragent>(model));
		}

		/// <summary>
		/// The parameterless constructor sets the culture and builds the controls first. The list
		/// is then bound and the columns are configured, and one search runs so the grid is filled
		/// when the form opens.
		/// </summary>
		public FrmContragents(uint formMode) : this()
		{
            currentAction = new ContragentListAction();
			this.formMode = formMode;
            this.bsContragents.DataSource = currentAction.List;
			InitForm();
			InitGrid();
			this.btnSearch_Click(null, null);
		}

		public FrmContragents()
		{
			// The culture has to be set before InitializeComponent, because ApplyResources picks
			// localized resources by the thread's CurrentUICulture.
			SetCultureInfo(Program.appSettings.Culture);
			InitializeComponent();

		}
        
        /// <summary>
        /// Changes the culture of the whole calling thread, not just this form; an unknown culture
        /// name makes the CultureInfo constructor throw.
        /// </summary>
        private void SetCultureInfo(string culture)
		{
			CultureInfo ci = new System.Globalization.CultureInfo(culture);
			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
		}
        
        /// <summary>
        /// Инициализация таблицы
        /// </summary>
        public void InitGrid()
		{
            // Search and sort read DataPropertyName, so these names must match Contragent
            // properties. The Id column is hidden, but its cell value is the key the row handlers
            // check.
            dgvContragents.RowHeadersWidth = 25;

			ColumnId.DataPropertyName = "Id";
			ColumnId.Visible = false;

			ColumnTitle.DataPropertyName = "Title";
            ColumnTitle.Width = 200;

            ColumnAddress.DataPropertyName = "Address";
            ColumnAddress.Width = 250;

		    ColumnInn.DataPropertyName = "Inn";
            ColumnInn.Width = 150;

		}
        
		private void InitForm()
		{
			localRm = new System.Resources.ResourceManager(typeof(FrmContragents));
			// Choose is shown only outside mode 0, and editing is allowed only in mode 0.
			btnChoose.Visible = (formMode != 0u) ? true : false;
			btnNew.Enabled = (formMode == 0u);
			btnEdit.Enabled = (formMode == 0u);
            btnDelete.Enabled = (formMode == 0u);
		}

		#region Filtering-Sorting handlers
        /// <summary>
        /// Запуск фильтрации по заданным критериям
        /// </summary>
		public void btnSearch_Click(object sender, EventArgs e)
		{
			tbFilter.Text = "";

			// Text that is only whitespace counts as empty and clears all three expressions.
			if (!String.IsNullOrEmpty(filterInfo.Text.Trim()))
			{
				string filterField = string.Empty;

                // Определяем колонку фильтрации
				if (dgvContragents.CurrentCell != null)
				{
					filterField = dgvContragents.CurrentCell.OwningColumn.DataPropertyName;
				}
				// With no current cell, filterField stays empty and no expression is changed, so
				// find reuses the previous filter.
				if (!String.IsNullOrEmpty(filterField))
				{
                    // Only the expression for the current column gets the value. For example, with
                    // the current cell in Address and the text " Main ", Address becomes "Main"
                    // and Title and Inn become null. Any column other than Title or Address
                    // filters on Inn.
                    if (filterField.Equals("Title"))
                    {
                        currentAction.getExpression("Inn").ExpValue = null;
                        currentAction.getExpression("Address").ExpValue = null; 
                        currentAction.getExpression("Title").ExpValue = filterInfo.Text.Trim();
                    }
                    else if (filterField.Equals("Address"))
                    {
                        currentAction.getExpression("Inn").ExpValue = null;
                        currentAction.getExpression("Address").ExpValue = filterInfo.Text.Trim();
                        currentAction.getExpression("Title").ExpValue = null; 
                    }
                    else
                    {
                        currentAction.getExpression("Inn").ExpValue = 
                            filterInfo.Text.Trim(); 
                        currentAction.getExpression("Address").ExpValue = null;
                        currentAction.getExpression("Title").ExpValue = null; 
                    }
				}
			}
			else
			{
                currentAction.getExpression("Inn").ExpValue = null;
                currentAction.getExpression("Address").ExpValue = null; 
                currentAction.getExpression("Title").ExpValue = null; 
			}

            // выполняем действие 
            currentAction.find();
            // Rebinds to whatever list the action holds after find. ResetBindings(false) refreshes
            // values without a schema change. Mono's grid keeps the old position on rebinding, so
            // the position must fit the new list first.
            bsContragents.Position = Math.Min(bsContragents.Position, currentAction.List.Count - 1);
            // With the clamp above, a position of 7 and 3 results gives 2, and an empty result
            // gives -1.
            bsContragents.DataSource = currentAction.List;
            bsContragents.ResetBindings(false);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

        private void btnNew_Click(object sender, EventArgs e)
		{
			// Tag must hold a boxed uint set by whoever opens this form, or the cast throws.
			FrmContragent fc = new FrmContragent(new Contragent(), (uint)Tag);
			fc.Owner = this;
			// When the child form raises UpdateList, this list reloads with cleared filters.
			fc.UpdateList += this.OnUpdateList;
            fc.ShowDialog();
            // ShowDialog does not dispose a modal form, so it is disposed here once it closes.
            fc.Dispose();
		}

        private void btnEdit_Click(object sender, EventArgs e)
		{
			// Skips when there is no row or the row has no Id.
			if (dgvContragents.CurrentRow == null) { return; }
			if (dgvContragents.CurrentRow.Index < 0) { return; }
			if (dgvContragents.CurrentRow.Cells["ColumnId"].Value == null) { return; }

            Contragent selected = (Contragent)dgvContragents.CurrentRow.DataBoundItem;

            if (selected == null)
            {
                MessageBox.Show("error_edit_contragent_modelnotfound", 
                    "message_error", 
                    MessageBoxButtons.OK);
                return;
            }
            // The edit form receives the action's current model, which is the bound row object
            // just selected.
            currentAction.setModel(selected);
            FrmContragent fc = 
                new FrmContragent(currentAction.getModel(), (uint)Tag);
			fc.Owner = this;
			fc.UpdateList += this.OnUpdateList;
			fc.ShowDialog();
			fc.Dispose();
		}
        
        private void btnDelete_Click(object sender, EventArgs e)
		{
			if (dgvContragents.CurrentRow == null) { return; }
			if (dgvContragents.CurrentRow.Index < 0) { return; }
			if (dgvContragents.CurrentRow.Cells["ColumnId"].Value == null) { return; }
            
            Contragent selected = (Contragent)dgvContragents.CurrentRow.DataBoundItem;
            if (selected == null) {
				MessageBox.Show("error.delete.contragent.modelnotfound", "message.error", MessageBoxButtons.OK);
				return;
			}
            currentAction.setModel(selected);
            // Deletes the action's current model at once, then reloads the list with the filters
            // cleared.
            currentAction.eraseModel();
            OnUpdateList(this, new EventArgs());
		}
        
        private void dgvContragents_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (dgvContragents.CurrentRow == null) { return; }
			if (dgvContragents.CurrentRow.Index < 0) { return; }
			if (dgvContragents.CurrentRow.Cells["ColumnId"].Value == null) { return; }

			// Unlike Edit and Delete, this looks the model up by Id through the action rather than
			// using the bound row object, and stops if none is found.
			this.currentAction.setModelById(dgvContragents.CurrentRow.Cells["ColumnId"].Value);
            if (currentAction.getModel() == null) { return; }

			if (this.formMode == 0u)
			{
				btnEdit_Click(this, new EventArgs());
			}
			else
			{
				this.OnChooseModel(this.currentAction.getModel());
				this.Close();
			}
		}

        private void btnChoose_Click(object sender, EventArgs e)
		{
			// The handler does not read its arguments, so passing nulls is enough.
			dgvContragents_CellDoubleClick(null, null);
		}

		private void dgvContragents_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			DataGridViewColumn col = dgvContragents.Columns[e.ColumnIndex];
            string propColName = col.DataPropertyName;
            if (String.IsNullOrEmpty(propColName)) { return; }
			// Columns without a DataPropertyName are ignored; the action keeps the direction for
			// each sort field.
			currentAction.sort(propColName);

            this.bsContragents.DataSource = currentAction.List;
            this.bsContragents.ResetBindings(false);

            // Shows ascending when the action has no sort field for the column or that field is
            // ascending.
            col.HeaderCell.SortGlyphDirection = 
                currentAction.getSortField(propColName) == null 
                || currentAction.getSortField(propColName).isAsc() ?
                    SortOrder.Ascending : SortOrder.Descending;
            this.dgvContragents.Refresh();
		}

        /// <summary>
        /// Фильтрация по вводимой букве.
        /// </summary>
		private void tbFilter_TextChanged(object sender, System.EventArgs e)
		{
			// Matches a case-insensitive prefix against the string value of each row in the
			// selected column, treating null as empty. For example, "ab" selects the first row
			// starting with "Ab". Cell values must be strings for the cast to succeed.
			if (tbFilter.Text.Trim().Length == 0 || String.IsNullOrEmpty(selectedColumn)) { return; }
            DataGridViewRow dRow = dgvContragents.Rows.Cast<DataGridViewRow>()
                .Where(r => ((String)r.Cells[selectedColumn].Value ?? String.Empty).ToLower()
                    .StartsWith(tbFilter.Text.Trim().ToLower())).FirstOrDefault();
			if (dRow != null) {
				// Setting CurrentCell raises CurrentCellChanged, which refreshes selectedColumn
				// and the indexes.
				dgvContragents.CurrentCell = dgvContragents[columnIdx, dRow.Index];
			}
		}

		private void dgvContragents_CurrentCellChanged(object sender, EventArgs e)
		{
			if (dgvContragents.CurrentCell == null) { return; }
			selectedColumn = dgvContragents.CurrentCell.OwningColumn.Name;
			columnIdx = dgvContragents.CurrentCell.ColumnIndex;
			rowIdx = dgvContragents.CurrentCell.RowIndex;
		}
		#endregion

        /// <summary>
        /// Clearing the filter text makes the search reset all three expressions, so the full list
        /// loads.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            this.filterInfo.Text = String.Empty;
            this.tbFilter.Text = String.Empty;
            this.btnSearch_Click(this, new EventArgs());
        }

        /// <summary>
        /// Also called after Delete; any filter the user typed is discarded.
        /// </summary>
        public void OnUpdateList(object sender, System.EventArgs e)
        {
            this.btnClear_Click(this, new EventArgs());
        }

	    private void FrmContragents_Shown(object sender, EventArgs e)
	    {
	        // In choose mode the window is forced back to Normal when shown; mode 0 keeps the
	        // state the form was given.
	        if (this.formMode != 0u)
	        {
                this.WindowState = FormWindowState.Normal;
	        }
	    }

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ToolStrip toolStripMain;
		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private System.Windows.Forms.DataGridView dgvContragents;
		private System.Windows.Forms.BindingSource bsContragents;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TableLayoutPanel tlpFilter;
		private System.Windows.Forms.RichTextBox filterInfo;
		private System.Windows.Forms.TableLayoutPanel tlpButtons;
		private System.Windows.Forms.Button btnChoose;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Label labelFilterInfo;
		private System.Windows.Forms.Label labelTypes;
		private System.Windows.Forms.ToolStripButton btnNew;
		private System.Windows.Forms.ToolStripButton btnEdit;
		private System.Windows.Forms.ToolStripButton btnDelete;
		private System.Windows.Forms.TextBox tbFilter;
		private System.Windows.Forms.TableLayoutPanel tlpFilterButton;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnId;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnTitle;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnAddress;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnInn;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// AutoGenerateColumns is false, so only the four declared columns appear. The grid is
		/// read-only, and the BindingSource belongs to the components container, so Dispose
		/// releases it with the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmContragents));
			this.toolStripMain = new System.Windows.Forms.ToolStrip();
			this.btnNew = new System.Windows.Forms.ToolStripButton();
			this.btnEdit = new System.Windows.Forms.ToolStripButton();
			this.btnDelete = new System.Windows.Forms.ToolStripButton();
			this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
			this.dgvContragents = new System.Windows.Forms.DataGridView();
			this.bsContragents = new System.Windows.Forms.BindingSource(this.components);
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tlpFilter = new System.Windows.Forms.TableLayoutPanel();
			this.filterInfo = new System.Windows.Forms.RichTextBox();
			this.labelFilterInfo = new System.Windows.Forms.Label();
			this.labelTypes = new System.Windows.Forms.Label();
			this.tbFilter = new System.Windows.Forms.TextBox();
			this.tlpFilterButton = new System.Windows.Forms.TableLayoutPanel();
			this.btnSearch = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
			this.btnChoose = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.ColumnId = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnInn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toolStripMain.SuspendLayout();
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvContragents)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bsContragents)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.tlpFilter.SuspendLayout();
			this.tlpFilterButton.SuspendLayout();
			this.tlpButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripMain
			// 
			this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnNew,
			this.btnEdit,
			this.btnDelete});
			resources.ApplyResources(this.toolStripMain, "toolStripMain");
			this.toolStripMain.Name = "toolStripMain";
			// 
			// btnNew
			// 
			resources.ApplyResources(this.btnNew, "btnNew");
			this.btnNew.Name = "btnNew";
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// btnEdit
			// 
			resources.ApplyResources(this.btnEdit, "btnEdit");
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnDelete
			// 
			resources.ApplyResources(this.btnDelete, "btnDelete");
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// tlpMain
			// 
			resources.ApplyResources(this.tlpMain, "tlpMain");
			this.tlpMain.Controls.Add(this.dgvContragents, 0, 0);
			this.tlpMain.Controls.Add(this.groupBox1, 0, 1);
			this.tlpMain.Controls.Add(this.tlpButtons, 0, 2);
			this.tlpMain.Name = "tlpMain";
			// 
			// dgvContragents
			// 
			this.dgvContragents.AllowUserToAddRows = false;
			this.dgvContragents.AllowUserToDeleteRows = false;
			this.dgvContragents.AllowUserToOrderColumns = true;
			this.dgvContragents.AutoGenerateColumns = false;
			this.dgvContragents.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvContragents.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.ColumnId,
			this.ColumnTitle,
			this.ColumnAddress,
			this.ColumnInn});
			this.dgvContragents.DataSource = this.bsContragents;
			resources.ApplyResources(this.dgvContragents, "dgvContragents");
			this.dgvContragents.Name = "dgvContragents";
			this.dgvContragents.ReadOnly = true;
			this.dgvContragents.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvContragents_CellDoubleClick);
			this.dgvContragents.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvContragents_ColumnHeaderMouseClick);
			this.dgvContragents.CurrentCellChanged += new System.EventHandler(this.dgvContragents_CurrentCellChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tlpFilter);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// tlpFilter
			// 
			resources.ApplyResources(this.tlpFilter, "tlpFilter");
			this.tlpFilter.Controls.Add(this.filterInfo, 0, 1);
			this.tlpFilter.Controls.Add(this.labelFilterInfo, 0, 0);
			this.tlpFilter.Controls.Add(this.labelTypes, 1, 0);
			this.tlpFilter.Controls.Add(this.tbFilter, 1, 1);
			this.tlpFilter.Controls.Add(this.tlpFilterButton, 0, 2);
			this.tlpFilter.Name = "tlpFilter";
			// 
			// filterInfo
			// 
			resources.ApplyResources(this.filterInfo, "filterInfo");
			this.filterInfo.Name = "filterInfo";
			// 
			// labelFilterInfo
			// 
			resources.ApplyResources(this.labelFilterInfo, "labelFilterInfo");
			this.labelFilterInfo.Name = "labelFilterInfo";
			// 
			// labelTypes
			// 
			resources.ApplyResources(this.labelTypes, "labelTypes");
			this.labelTypes.Name = "labelTypes";
			// 
			// tbFilter
			// 
			resources.ApplyResources(this.tbFilter, "tbFilter");
			this.tbFilter.Name = "tbFilter";
			this.tbFilter.TextChanged += new System.EventHandler(this.tbFilter_TextChanged);
			// 
			// tlpFilterButton
			// 
			resources.ApplyResources(this.tlpFilterButton, "tlpFilterButton");
			this.tlpFilter.SetColumnSpan(this.tlpFilterButton, 2);
			this.tlpFilterButton.Controls.Add(this.btnSearch, 0, 0);
			this.tlpFilterButton.Controls.Add(this.btnClear, 1, 0);
			this.tlpFilterButton.Name = "tlpFilterButton";
			// 
			// btnSearch
			// 
			resources.ApplyResources(this.btnSearch, "btnSearch");
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.UseVisualStyleBackColor = true;
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// btnClear
			// 
			resources.ApplyResources(this.btnClear, "btnClear");
			this.btnClear.Name = "btnClear";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// tlpButtons
			// 
			resources.ApplyResources(this.tlpButtons, "tlpButtons");
			this.tlpButtons.Controls.Add(this.btnChoose, 2, 0);
			this.tlpButtons.Controls.Add(this.btnClose, 3, 0);
			this.tlpButtons.Name = "tlpButtons";
			// 
			// btnChoose
			// 
			resources.ApplyResources(this.btnChoose, "btnChoose");
			this.btnChoose.Name = "btnChoose";
			this.btnChoose.UseVisualStyleBackColor = true;
			this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.Name = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// ColumnId
			// 
			resources.ApplyResources(this.ColumnId, "ColumnId");
			this.ColumnId.Name = "ColumnId";
			this.ColumnId.ReadOnly = true;
			// 
			// ColumnTitle
			// 
			resources.ApplyResources(this.ColumnTitle, "ColumnTitle");
			this.ColumnTitle.Name = "ColumnTitle";
			this.ColumnTitle.ReadOnly = true;
			// 
			// ColumnAddress
			// 
			resources.ApplyResources(this.ColumnAddress, "ColumnAddress");
			this.ColumnAddress.Name = "ColumnAddress";
			this.ColumnAddress.ReadOnly = true;
			// 
			// ColumnInn
			// 
			resources.ApplyResources(this.ColumnInn, "ColumnInn");
			this.ColumnInn.Name = "ColumnInn";
			this.ColumnInn.ReadOnly = true;
			// 
			// FrmContragents
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tlpMain);
			this.Controls.Add(this.toolStripMain);
			this.Name = "FrmContragents";
			this.Shown += new System.EventHandler(this.FrmContragents_Shown);
			this.toolStripMain.ResumeLayout(false);
			this.toolStripMain.PerformLayout();
			this.tlpMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvContragents)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bsContragents)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.tlpFilter.ResumeLayout(false);
			this.tlpFilter.PerformLayout();
			this.tlpFilterButton.ResumeLayout(false);
			this.tlpButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

	}
}
