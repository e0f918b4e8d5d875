/*
 * Shows a search dialog for certificates that reads and writes the criteria held in the owning
 * FrmCertificates' ActionForSearch. On Load it checks the owner, builds the status list and two
 * ten-row grids (goods titles and senders), then loads each stored criterion into its control.
 * Picker forms for goods, service marks and senders fill these controls through their ChooseModel
 * events. On OK the blank number is validated, each control is written back as a criterion (empty
 * input becomes null), FindCertificates is raised so the owner can run the search, and the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using JalvaTor.Brivaria_certificate.Forms.reference;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.Forms.messages;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using JalvaTor.Framework.service;
using System.Resources;
using JalvaTor.Brivaria_certificate.util;

namespace JalvaTor.Brivaria_certificate.Forms.certificate
{
    public partial class FrmSearch : Form
    {
        /// <summary>
        /// Raised once per confirmed search, after every criterion in the owner's ActionForSearch
        /// has been written, so a handler can read the finished criteria straight away.
        /// </summary>
        public event FindCertificatesEventHandler FindCertificates;
        public delegate void FindCertificatesEventHandler(object sender, EventArgs e);
        public virtual void OnFindCertificates()
        {
            // With no subscriber the delegate is null, so the call is skipped.
            if (FindCertificates != null)
                FindCertificates(this, new EventArgs());
        }

        public FrmSearch()
        {
            // The culture is set before InitializeComponent because the designer code loads the
            // localized resources by the current UI culture; set afterwards, the controls would
            // keep the texts of the previous culture.
            SetCultureInfo(Program.appSettings.Culture);
            InitializeComponent(); 
        }

        private void SetCultureInfo(string culture)
        {
            CultureInfo ci = new CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Created in InitForm. InitSatusList and the tooltip setup need it, so it must exist
        /// before they run.
        /// </summary>
        private ResourceManager localRm;

        private void InitSatusList()
        {
            // Keyed by display text and mapped to the enum's integer value. Dictionary.Add throws
            // if two statuses end up with the same display text.
            Dictionary<string, int> sl = new Dictionary<string, int>();
            string sts;

            foreach (CertificateStatus s in Enum.GetValues(typeof(CertificateStatus)))
            {
                sts = localRm.GetString(
                    ExtentionCertificateStatus.GetDescription(s));
                
                // If the resources have no text for a description, or the text is empty, the
                // description itself is shown.
                if (string.IsNullOrEmpty(sts))
                {
                    sl.Add(ExtentionCertificateStatus.GetDescription(s), (int)s);
                }
                else
                {
                    sl.Add(sts, (int)s);
                }
            }

            cbStatus.DisplayMember = "Key";
            cbStatus.ValueMember = "Value";
            cbStatus.DataSource = new BindingSource(sl, null);
            // The handler is attached after DataSource is set, so binding the list does not raise
            // it during setup.
            cbStatus.SelectedValueChanged += new EventHandler(cbStatus_SelectedValueChanged);
        }

        private void InitGrid()
        {
            // Exactly ten empty rows are added. InitForm writes stored lists into them by index,
            // and the choose handlers pick a target row from this count.
            dgvGoodList.RowHeadersWidth = 4;
            dgvGoodList.Rows.Add(10);

            dgvSenderList.RowHeadersWidth = 4;
            dgvSenderList.Rows.Add(10);
        }
            
        private void InitForm()
        {
            // The cast relies on FrmSearch_Load having already checked that Owner is a
            // FrmCertificates.
            FrmCertificates frm = (FrmCertificates)Owner;

            localRm = new ResourceManager(typeof(FrmSearch));

            rbGoodsAnd.Checked = true;
            rbSendersAnd.Checked = true;

            // The status list and the grids must exist before the stored criteria below are copied
            // into cbStatus and the grid rows.
            InitSatusList();

            InitGrid();

            string refNo = (string)frm.ActionForSearch.getExpression("ReferenceNo").ExpValue;
            // A stored year of null is shown as an empty box. The BELMEVEL value is never read
            // back here and is always taken from the workstation.
            tbRefNoYNr.Text = ((string)frm.ActionForSearch.getExpression("RefYear").ExpValue) == null ? String.Empty : (string)frm.ActionForSearch.getExpression("RefYear").ExpValue;
            // The BELMEVEL index is padded to three digits (5 becomes "005") and locked, so every
            // search is tied to the current workstation's BELMEVEL.
            tbRefNoBelmevelNr.Text = GlobalContextService.GetCurrentArm().Belmevel.Idx.ToString("000");
            tbRefNoBelmevelNr.Enabled = false;
            tbRefNoNr.Text = ((string)frm.ActionForSearch.getExpression("RefNoNr").ExpValue) == null ? String.Empty : (string)frm.ActionForSearch.getExpression("RefNoNr").ExpValue;
            tbBlankNo.Text = frm.ActionForSearch.getExpression("BlankNo").ExpValue == null ? string.Empty : frm.ActionForSearch.getExpression("BlankNo").ExpValue.ToString();
            // The pickers' Checked flag says whether a date bound is in use. A null bound leaves
            // the old picker value in place and only unchecks it.
            if (frm.ActionForSearch.getExpression("CreatedFrom").ExpValue == null)
                dtFrom.Checked = false;
            else
            {
                dtFrom.Value = (DateTime)frm.ActionForSearch.getExpression("CreatedFrom").ExpValue;
                dtFrom.Checked = true;
            }

            if (frm.ActionForSearch.getExpression("CreatedTo").ExpValue == null)
                dtTo.Checked = false;
            else
            {
                dtTo.Value = (DateTime)frm.ActionForSearch.getExpression("CreatedTo").ExpValue;
                dtTo.Checked = true;
            }
            // Setting the check boxes runs their CheckedChanged handlers, which write the same
            // value back to the pickers, so the two stay in step.
            cbFrom.Checked = dtFrom.Checked;
            cbTo.Checked = dtTo.Checked;

            // A stored status of null selects the entry whose value is 0. InitSearch turns 0 back
            // into no status filter.
            cbStatus.SelectedValue = ((int?)frm.ActionForSearch.getExpression("Status").ExpValue) == null ? 0 :
                (int)frm.ActionForSearch.getExpression("Status").ExpValue;
            tbServiceMark.Text = (string)frm.ActionForSearch.getExpression("SupportInfo").ExpValue;
            tbExpert.Text = (string)frm.ActionForSearch.getExpression("Expert").ExpValue;

            // A missing or false Or flag means the goods titles are combined with AND.
            if (frm.ActionForSearch.getExpression("CertificateItem.Title.Or").ExpValue == null || (bool)frm.ActionForSearch.getExpression("CertificateItem.Title.Or").ExpValue == false)
            {
                rbGoodsAnd.Checked = true;
                rbGoodsOr.Checked = false;
            }
            else
            {
                rbGoodsAnd.Checked = false;
                rbGoodsOr.Checked = true;
            }

            if (frm.ActionForSearch.getExpression("CertificateItem.Title").ExpValue != null)
            {
                List<string> col = (List<string>)frm.ActionForSearch.getExpression("CertificateItem.Title").ExpValue;
                
                // The stored titles go into the first column of rows 0, 1, 2 and so on. The list
                // may hold at most the ten rows that InitGrid created.
                for (int i = 0; i < col.Count; i++)
                {
                    dgvGoodList[0, i].Value = col[i];
                }
            }

            // Follows the same rule as the goods flag: a null or false value selects AND for
            // senders.
            if (frm.ActionForSearch.getExpression("SenderListOr").ExpValue == null || (bool)frm.ActionForSearch.getExpression("SenderListOr").ExpValue == false)
            {
                rbSendersAnd.Checked = true;
                rbSendersOr.Checked = false;
            }
            else
            {
                rbSendersAnd.Checked = false;
                rbSendersOr.Checked = true;
            }

            if (frm.ActionForSearch.getExpression("SenderList").ExpValue != null)
            {
                List<string> col = (List<string>)frm.ActionForSearch.getExpression("SenderList").ExpValue;

                for (int i = 0; i < col.Count; i++)
                {
                    dgvSenderList[0, i].Value = col[i];
                }
            }

            // The texts come from localRm, so they follow the culture chosen in the constructor.
            ttChoose.SetToolTip(btnChooseGoods, localRm.GetString("label_choose_button"));
            ttChoose.SetToolTip(btnChooseServiceMark, localRm.GetString("label_choose_button"));
            ttChoose.SetToolTip(btnChooseSender, localRm.GetString("label_choose_button"));

            ttDelete.SetToolTip(btnDeleteGoods, localRm.GetString("label_delete_button"));
            ttDelete.SetToolTip(btnSenderClear, localRm.GetString("label_delete_button"));
            ttDelete.SetToolTip(btnOriginClear, localRm.GetString("label_delete_button"));

            ttDeleteAll.SetToolTip(btnGoodsClear, localRm.GetString("label_clear_button"));
        }

        private void FrmSearch_Load(object sender, EventArgs e)
        {
            // Any other owner closes the dialog before InitForm runs, so no criterion is read or
            // written.
            if (!Owner.GetType().Equals(typeof(FrmCertificates)))
            {
                Close();
                return;
            }
            
            InitForm();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The mask leaves a place that was skipped blank, and such a number is refused before
            // any criterion is written.
            int blankNo;
            // Blank or whitespace-only text is accepted and means no blank-number filter. Only
            // text that is not empty and does not parse as an int stops the search.
            if (tbBlankNo.Text.Trim().Length > 0 && !int.TryParse(tbBlankNo.Text.Trim(), out blankNo))
            {
                ErrorMessage.Show("message_error", "error_search_blankNo_notnumber");
                return;
            }
            InitSearch();
        }

        private void InitSearch()
        {
            FrmCertificates frm = (FrmCertificates)Owner;

            // Starts as null. Appending to a null string treats it as empty, so the first filled
            // part becomes the whole value.
            string refNo = null;

            if (string.IsNullOrEmpty(tbRefNoYNr.Text))
                frm.ActionForSearch.getExpression("RefYear").ExpValue = null;
            else
            {
                frm.ActionForSearch.getExpression("RefYear").ExpValue = tbRefNoYNr.Text;

                // The stored RefYear is the full Text, while the combined reference number takes
                // only its first line.
                refNo += tbRefNoYNr.Lines[0];
            }

            if (string.IsNullOrEmpty(tbRefNoBelmevelNr.Text))
                frm.ActionForSearch.getExpression("RefNoBelmevelNr").ExpValue = null;
            else
                frm.ActionForSearch.getExpression("RefNoBelmevelNr").ExpValue = tbRefNoBelmevelNr.Text;
            // The BELMEVEL part is appended whether or not it has text. This relies on InitForm always
            // filling the box from the current workstation.
            refNo += tbRefNoBelmevelNr.Lines[0];

            if (string.IsNullOrEmpty(tbRefNoNr.Text))
                frm.ActionForSearch.getExpression("RefNoNr").ExpValue = null;
            else
            {
                frm.ActionForSearch.getExpression("RefNoNr").ExpValue = tbRefNoNr.Text;

                refNo += tbRefNoNr.Lines[0];
            }

            // Filled parts are appended in the order year, BELMEVEL number, number, then wrapped in
            // '%'. For example "12", "005" and "34" give "%1200534%", and "12" with "005" alone
            // gives "%12005%".
            refNo = '%' + refNo + '%';

            // int.Parse relies on btnOk_Click having already rejected text that is not numeric.
            if (string.IsNullOrEmpty(tbBlankNo.Text.Trim()))
                frm.ActionForSearch.getExpression("BlankNo").ExpValue = null;
            else
                frm.ActionForSearch.getExpression("BlankNo").ExpValue = int.Parse(tbBlankNo.Text.Trim());
            
            if (string.IsNullOrEmpty(refNo))
                frm.ActionForSearch.getExpression("ReferenceNo").ExpValue = null;
            else
                frm.ActionForSearch.getExpression("ReferenceNo").ExpValue = refNo;

            // The from bound is passed through DateUtil.BeginOfDay and the to bound through
            // DateUtil.EndOfDay. An unchecked picker clears the bound.
            if (dtFrom != null && dtFrom.Checked)
                frm.ActionForSearch.getExpression("CreatedFrom").ExpValue = DateUtil.BeginOfDay(dtFrom.Value);
            else
                frm.ActionForSearch.getExpression("CreatedFrom").ExpValue = null;

            if (dtTo != null && dtTo.Checked)
                frm.ActionForSearch.getExpression("CreatedTo").ExpValue = DateUtil.EndOfDay(dtTo.Value);
            else
                frm.ActionForSearch.getExpression("CreatedTo").ExpValue = null;

            // 0 is the value InitForm selects when no status is stored, and here it means no
            // status filter. Any other enum value is stored as an int.
            if ((int)cbStatus.SelectedValue == 0)
                frm.ActionForSearch.getExpression("Status").ExpValue = null;
            else
                frm.ActionForSearch.getExpression("Status").ExpValue = (int)cbStatus.SelectedValue;

            if (string.IsNullOrEmpty(tbServiceMark.Text.Trim()))
                frm.ActionForSearch.getExpression("SupportInfo").ExpValue = null;
            else
                frm.ActionForSearch.getExpression("SupportInfo").ExpValue = tbServiceMark.Text.Trim();

            if (string.IsNullOrEmpty(tbExpert.Text.Trim()))
                frm.ActionForSearch.getExpression("Expert").ExpValue = null;
            else
                frm.ActionForSearch.getExpression("Expert").ExpValue = tbExpert.Text.Trim();

            // Null or whitespace-only cells are skipped and the rest are trimmed. For example,
            // cells "  wool ", "" and null give the list ["wool"].
            List<string> list = new List<string>();
            string s;

            foreach (DataGridViewRow row in dgvGoodList.Rows)
            {
                s = (string)row.Cells[0].Value;
                
                if (s != null && !s.Trim().Equals(string.Empty))
                {
                    list.Add(s.Trim());
                }
            }
            
            // With no titles, both the list and its Or flag are cleared, so a later InitForm falls
            // back to AND. Otherwise the flag is true exactly when OR is selected.
            if (list.Count == 0)
            {
                frm.ActionForSearch.getExpression("CertificateItem.Title").ExpValue = null;
                frm.ActionForSearch.getExpression("CertificateItem.Title.Or").ExpValue = null;
            }
            else
            {
                frm.ActionForSearch.getExpression("CertificateItem.Title").ExpValue = list;
                frm.ActionForSearch.getExpression("CertificateItem.Title.Or").ExpValue = !rbGoodsAnd.Checked;
            }

            List<string> s_list = new List<string>();
            string sd;

            foreach (DataGridViewRow row in dgvSenderList.Rows)
            {
                sd = (string)row.Cells[0].Value;

                if (sd != null && !sd.Trim().Equals(string.Empty))
                {
                    s_list.Add(sd.Trim());
                }
            }

            // Uses the same rule as the goods: an empty sender list clears both the list and the
            // flag.
            if (s_list.Count == 0)
            {
                frm.ActionForSearch.getExpression("SenderList").ExpValue = null;
                frm.ActionForSearch.getExpression("SenderListOr").ExpValue = null;
            }                
            else
            {
                frm.ActionForSearch.getExpression("SenderList").ExpValue = s_list;
                frm.ActionForSearch.getExpression("SenderListOr").ExpValue = !rbSendersAnd.Checked;
            }

            // The event comes before Close, so handlers run while this dialog still exists.
            OnFindCertificates();

            Close();
        }

        private void cbStatus_SelectedValueChanged(object sender, EventArgs e)
        {
            int status = (int)cbStatus.SelectedValue;
        }

        private void OnChooseServiceMark(object sender, ChooseEventArgs<Fcod> e)
        {
            // Only the chosen model's Description is kept. Any identifier it has is not stored in
            // the criteria.
            tbServiceMark.Text = e.ChoosenModel.Description;
        }

        private void btnOriginClear_Click(object sender, EventArgs e)
        {
            tbServiceMark.Text = "";
        }

        private void btnChooseGoods_Click(object sender, EventArgs e)
        {
            // The picker is modal, so OnChooseGoods runs while ShowDialog is still open. The
            // picker is disposed once the dialog returns.
            FrmGoods frm = new FrmGoods(1);
                  
            frm.Owner = this;
            frm.ChooseModel += new FrmGoods.ChooseModelEventHandler(OnChooseGoods);

            frm.ShowDialog();
            frm.Dispose();
        }

        private void OnChooseGoods(object sender, ChooseEventArgs<Goods> e)
        {
            // With no current row, a target row is chosen from the row count. With fewer than ten
            // rows it is the last row; with ten rows, for example, Rows.Count - 2 = 8 picks the
            // ninth row. The chosen title then overwrites that row's cell.
            if(dgvGoodList.CurrentRow == null)
            {
                if (dgvGoodList.Rows.Count < 10)
                    dgvGoodList.CurrentCell = dgvGoodList[0, dgvGoodList.Rows.Count - 1];
                else
                    dgvGoodList.CurrentCell = dgvGoodList[0, dgvGoodList.Rows.Count - 2];
            }
            dgvGoodList.CurrentRow.Cells["ColumnGoodTitle"].Value = e.ChoosenModel.Title;
        }

        private void btnDeleteGoods_Click(object sender, EventArgs e)
        {
            if (dgvGoodList.CurrentRow == null || dgvGoodList.CurrentCell == null)
                return;
            
            // Only the value is cleared and the row stays, so the grid keeps its ten slots.
            // InitSearch skips the empty cell.
            dgvGoodList.CurrentCell.Value = string.Empty;
        }

        private void btnGoodsClear_Click(object sender, EventArgs e)
        {
            // Every row is blanked but none is removed, so the ten rows remain for later choices.
            foreach (DataGridViewRow row in dgvGoodList.Rows)
                row.Cells[0].Value = string.Empty;
        }

        private void dgvGoodList_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Editing a cell is refused once the grid holds more than ten rows.
            if (dgvGoodList.Rows.Count > 10)
                e.Cancel = true;
        }

        private void btnDeleteSender_Click(object sender, EventArgs e)
        {
            if (dgvSenderList.CurrentRow == null || dgvSenderList.CurrentCell == null)
                return;

            // Like the goods delete, this clears the current cell but keeps the row.
            dgvSenderList.CurrentCell.Value = string.Empty;
        }

        private void btnSenderClear_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgvSenderList.Rows)
                row.Cells[0].Value = string.Empty;
        }

        private void btnChooseServiceMark_Click(object sender, EventArgs e)
        {
            // The choice comes back through OnChooseServiceMark and replaces the text in
            // tbServiceMark.
            FrmChooseFcod frm = new FrmChooseFcod(2);
            frm.Owner = this;
            frm.ChooseModel += new FrmChooseFcod.ChooseModelEventHandler(OnChooseServiceMark);

            frm.ShowDialog();
            frm.Dispose();
        }

        private void btnChooseSender_Click(object sender, EventArgs e)
        {
            FrmContragents frm = new FrmContragents(1);
            frm.ChooseModel += new FrmContragents.ChooseModelEventHandler(OnChooseSender);

            frm.ShowDialog();
            frm.Dispose();
        }

        /// <summary>
        /// Uses the same target-row rule as OnChooseGoods, writing the chosen contragent's Title
        /// into the sender column.
        /// </summary>
        private void OnChooseSender(object sender, ChooseEventArgs<Contragent> e)
        {
            if (dgvSenderList.CurrentRow == null)
            {
                if (dgvSenderList.Rows.Count < 10)
                    dgvSenderList.CurrentCell = dgvSenderList[0, dgvSenderList.Rows.Count - 1];
                else
                    dgvSenderList.CurrentCell = dgvSenderList[0, dgvSenderList.Rows.Count - 2];
            }

            dgvSenderList.CurrentRow.Cells["ColumnSenderTitle"].Value = e.ChoosenModel.Title;
        }

        private void dgvSenderList_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (dgvSenderList.Rows.Count > 10)
                e.Cancel = true;
        }

        private void cbFrom_CheckedChanged(object sender, EventArgs e)
        {
            // The check box is the visible switch for the From bound. InitSearch reads only
            // dtFrom.Checked, so the two must match.
            dtFrom.Checked = cbFrom.Checked;
        }

        private void cbTo_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the To check box into dtTo.Checked, which InitSearch reads to decide whether
            // an upper date bound is set.
            dtTo.Checked = cbTo.Checked;
        }
    }
}
