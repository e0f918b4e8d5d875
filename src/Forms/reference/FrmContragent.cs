/*
 * A fixed dialog that copies a Contragent's title, address and taxpayer number into text boxes. On
 * save it writes the trimmed texts back and chooses a create or an update from the Id. On success
 * it raises UpdateList and closes; on failure it shows the error and stays open.
 */
using System;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.Forms.messages;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.Forms.reference
{
    /// <summary>
    /// Edits one counterparty: a model with no Id is added, any other is updated. Saved changes
    /// are reported through UpdateList, then the form closes.
    /// </summary>
    public class FrmContragent : Form
    {
        private readonly Contragent model;

        public event EventHandler UpdateList;

        /// <summary>
        /// mode is the opener's Tag and is kept as this form's Tag.
        /// </summary>
        public FrmContragent(Contragent model, uint mode)
        {
            InitializeComponent();
            this.model = model;
            this.Tag = mode;
            tbTitle.Text = model.Title;
            tbAddress.Text = model.Address;
            tbInn.Text = model.Inn;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The model is changed before the save is tried, so it holds the typed text even when
            // the save fails.
            model.Title = tbTitle.Text.Trim();
            model.Address = tbAddress.Text.Trim();
            model.Inn = tbInn.Text.Trim();

            ContragentListAction action = new ContragentListAction();
            action.setModel(model);
            try
            {
                // An Id of 0 marks a record that has not been stored yet.
                if (model.Id == 0)
                    action.createModel();
                else
                    action.updateModel();
            }
            catch (Exception ex)
            {
                ErrorMessage.ShowAndLog(model.Id == 0 ? "error_create_contragent" : "error_system", ex);
                // Returning keeps the form open with the typed text, so the user can correct it
                // and save again.
                return;
            }

            // UpdateList fires only after a successful save; the Cancel button and Escape close
            // the form without raising it.
            if (UpdateList != null)
                UpdateList(this, EventArgs.Empty);
            this.Close();
        }

        #region Windows Form Designer generated code
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.TextBox tbTitle;
        private System.Windows.Forms.Label lbAddress;
        private System.Windows.Forms.TextBox tbAddress;
        private System.Windows.Forms.Label lbInn;
        private System.Windows.Forms.TextBox tbInn;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;

        private void InitializeComponent()
        {
            this.lbTitle = new System.Windows.Forms.Label();
            this.tbTitle = new System.Windows.Forms.TextBox();
            this.lbAddress = new System.Windows.Forms.Label();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.lbInn = new System.Windows.Forms.Label();
            this.tbInn = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Location = new System.Drawing.Point(12, 15);
            this.lbTitle.Text = "Наименование:";
            // 
            // tbTitle
            // 
            this.tbTitle.Location = new System.Drawing.Point(110, 12);
            this.tbTitle.MaxLength = 720;
            this.tbTitle.Size = new System.Drawing.Size(400, 20);
            this.tbTitle.TabIndex = 0;
            // 
            // lbAddress
            // 
            this.lbAddress.AutoSize = true;
            this.lbAddress.Location = new System.Drawing.Point(12, 41);
            this.lbAddress.Text = "Адрес:";
            // 
            // tbAddress
            // 
            this.tbAddress.Location = new System.Drawing.Point(110, 38);
            this.tbAddress.MaxLength = 720;
            this.tbAddress.Multiline = true;
            this.tbAddress.Size = new System.Drawing.Size(400, 46);
            this.tbAddress.TabIndex = 1;
            // 
            // lbInn
            // 
            this.lbInn.AutoSize = true;
            this.lbInn.Location = new System.Drawing.Point(12, 93);
            this.lbInn.Text = "ИНН:";
            // 
            // tbInn
            // 
            // The column holds at most 10 characters.
            this.tbInn.Location = new System.Drawing.Point(110, 90);
            this.tbInn.MaxLength = 10;
            this.tbInn.Size = new System.Drawing.Size(150, 20);
            this.tbInn.TabIndex = 2;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(354, 122);
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Сохранить";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(435, 122);
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Отмена";
            // 
            // FrmContragent
            // 
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(524, 157);
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.tbTitle);
            this.Controls.Add(this.lbAddress);
            this.Controls.Add(this.tbAddress);
            this.Controls.Add(this.lbInn);
            this.Controls.Add(this.tbInn);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Контрагент";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
