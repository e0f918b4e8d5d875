/*
 * Lists the certificates found by one shared search action in the upper grid and the items of the
 * current row in the lower grid, and runs the menu commands on them. The search action holds both
 * the criteria and the result list: FindCertificates and miRelated_Click replace that list,
 * ShowList binds it, and a change of current row rebinds the items. Commands on a certificate take
 * the summary row's Id, load the full certificate through CertificateManager inside Run, which
 * turns an AppException into the error dialog, and then read the list again. The statistics and
 * settings dialogs are built in code with NewDialog and AddField. Closing the window warns about
 * unsynced certificates and ends the application.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.Forms.messages;
using JalvaTor.Brivaria_certificate.Forms.reference;
using JalvaTor.Brivaria_certificate.Forms.WysiwygEditor;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.helper;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Brivaria_certificate.Forms.certificate
{
    /// <summary>
    /// The main window: the workstation's certificates and the items of the selected one, the
    /// operations on it, the reference lists, synchronization with the central office, statistics
    /// and the workstation settings. Closing it ends the program.
    /// </summary>
    public class FrmCertificates : Form
    {
        /// <summary>
        /// Kept for the life of the window: the search dialog, the statistics command and the list
        /// grids all read and write this one instance, so criteria set in FrmSearch stay in force
        /// for later refreshes.
        /// </summary>
        private readonly CertificateDTOListAction actionForSearch = new CertificateDTOListAction();

        /// <summary>
        /// The search criteria of the list. FrmSearch writes into them and raises
        /// FindCertificates, which re-runs the list.
        /// </summary>
        public CertificateDTOListAction ActionForSearch { get { return actionForSearch; } }

        public FrmCertificates()
        {
            // Only builds the controls; the first search waits for Load, so the grids are filled
            // once the window exists.
            InitializeComponent();
        }

        private void FrmCertificates_Load(object sender, EventArgs e)
        {
            FindCertificates();
        }

        /// <summary>
        /// The shared session is closed first, so rows changed since the last search are read
        /// again instead of being taken from the session.
        /// </summary>
        private void FindCertificates()
        {
            NHibernateSessionManager.Instance.CloseSession();
            // find fills List from the current criteria; the status then shows its count, e.g. 12
            // rows give "Сертификатов: 12".
            actionForSearch.find();
            ShowList("Сертификатов: " + actionForSearch.List.Count);
        }

        private void ShowList(string status)
        {
            // Rebinding replaces the rows, so ShowItems is called next to make the item grid
            // follow the new current row.
            dgvCertificates.DataSource = actionForSearch.List;
            lbStatus.Text = status;
            ShowItems();
        }

        private CertificateDTO SelectedCertificate()
        {
            // CurrentRow is null when the list is empty, so callers get null and every command
            // returns early instead of acting.
            return dgvCertificates.CurrentRow == null ? null : (CertificateDTO)dgvCertificates.CurrentRow.DataBoundItem;
        }

        private void ShowItems()
        {
            CertificateDTO selected = SelectedCertificate();
            // With no current row the item grid is cleared; otherwise the items are put into a new
            // List so the grid is bound to a list rather than to whatever GetItems returns.
            dgvItems.DataSource = selected == null ? null : new List<CertificateItem>(actionForSearch.GetItems(selected));
        }

        private void dgvCertificates_CurrentCellChanged(object sender, EventArgs e)
        {
            ShowItems();
        }

        private void dgvCertificates_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The status is stored as a number and shown as its text.
            if (dgvCertificates.Columns[e.ColumnIndex].DataPropertyName == "Status" && e.Value is int)
            {
                // The number is turned into a resource key by GetDescription and then into text by
                // the global resource manager; setting FormattingApplied stops the grid from
                // formatting the value again.
                e.Value = GlobalContextService.GetGlobalResourseManager().GetString(
                    ExtentionCertificateStatus.GetDescription((int)e.Value));
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Runs a command and shows its result in the status bar; an application error is shown
        /// in the error dialog instead.
        /// </summary>
        private void Run(Func<string> command)
        {
            // Only AppException is caught, so any other exception leaves this method; on an error
            // the status label keeps its earlier text.
            try
            {
                lbStatus.Text = command();
            }
            catch (AppException ex)
            {
                ErrorMessage.ShowAndLog(ex.Message, ex);
            }
        }

        #region Search
        private void miSearch_Click(object sender, EventArgs e)
        {
            // A new dialog is made on each click, so the handler below is attached to it exactly
            // once; it must be attached before ShowDialog, because the event is raised while the
            // modal dialog is open.
            FrmSearch frm = new FrmSearch() { Owner = this };
            frm.FindCertificates += new FrmSearch.FindCertificatesEventHandler(OnFindCertificates);
            frm.ShowDialog();
        }

        private void OnFindCertificates(object sender, EventArgs e)
        {
            FindCertificates();
        }

        private void miRefresh_Click(object sender, EventArgs e)
        {
            FindCertificates();
        }

        /// <summary>
        /// The list shows the selected certificate and those linked to it until the next search.
        /// </summary>
        private void miRelated_Click(object sender, EventArgs e)
        {
            CertificateDTO selected = SelectedCertificate();
            // With no current row there is nothing to relate, and the list is left as it is.
            if (selected == null) return;
            actionForSearch.GetRelatedCertificates(selected);
            ShowList("Связанные с сертификатом " + selected.ReferenceNo);
        }
        #endregion

        #region Operations on the selected certificate
        /// <summary>
        /// The operation gets the selected certificate with its items; the list is read again
        /// afterwards, whether it succeeded or not.
        /// </summary>
        private void Operate(Action<Certificate> operation, string done)
        {
            // The selection is read before the operation runs, because FindCertificates afterwards
            // rebinds the grid.
            CertificateDTO selected = SelectedCertificate();
            if (selected == null) return;
            Run(delegate
            {
                // The grid row is only a summary; the operation needs the full certificate, so it
                // is loaded again by Id.
                operation(CertificateManager.Instance.findModelById(selected.Id));
                return done + ": " + selected.ReferenceNo;
            });
            FindCertificates();
        }

        private void miIssue_Click(object sender, EventArgs e)
        {
            // Issuing, cancelling, corrupting and returning each record the expert from the
            // workstation settings and the current workstation; deleting, below, passes only the
            // certificate.
            Operate(c => CertificateManager.Instance.DoIssue(c, ArmSettingsHelper.Expert, GlobalContextService.GetCurrentArm()), "Выдан");
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            Operate(c => CertificateManager.Instance.DoCancel(c, ArmSettingsHelper.Expert, GlobalContextService.GetCurrentArm()), "Аннулирован");
        }

        private void miCorrupt_Click(object sender, EventArgs e)
        {
            Operate(c => CertificateManager.Instance.DoCorrupt(c, ArmSettingsHelper.Expert, GlobalContextService.GetCurrentArm()), "Испорчен");
        }

        private void miReturn_Click(object sender, EventArgs e)
        {
            Operate(c => CertificateManager.Instance.DoIssueReturn(c, ArmSettingsHelper.Expert, GlobalContextService.GetCurrentArm()), "Отозван");
        }

        private void miDelete_Click(object sender, EventArgs e)
        {
            Operate(c => CertificateManager.Instance.DeleteCertificate(c), "Удалён");
        }
        #endregion

        #region Editor
        /// <summary>
        /// Opens the editor in a mode (0 new, 1 edit, 2 revise, 3 duplicate) on the certificate;
        /// the list is read again when the editor has saved it.
        /// </summary>
        private void OpenEditor(uint mode, Certificate certificate)
        {
            // The editor is shown modeless, so several can be open at once; each gets an action of
            // its own rather than sharing actionForSearch.
            FrmWysiwygEditor editor = new FrmWysiwygEditor(mode, certificate) { Owner = this, currentAction = new CertificateListAction() };
            editor.CertificateChanged += delegate { FindCertificates(); };
            editor.Show();
        }

        /// <summary>
        /// Opens the editor on the certificate that open builds from the selected one.
        /// </summary>
        private void OpenEditor(uint mode, Func<int, Certificate> open)
        {
            CertificateDTO selected = SelectedCertificate();
            // Without a selection the editor is not opened at all.
            if (selected == null) return;
            Run(delegate
            {
                // If open throws an AppException the editor is never built, and Run shows the
                // error instead of the status text.
                OpenEditor(mode, open(selected.Id));
                return "Редактируется: " + selected.ReferenceNo;
            });
        }

        private void miNew_Click(object sender, EventArgs e)
        {
            // A new certificate needs no selection, so it bypasses Run and the loading step.
            OpenEditor(0u, new Certificate());
        }

        private void miEdit_Click(object sender, EventArgs e)
        {
            // Editing and revising load the certificate the same way; only the mode given to the
            // editor differs.
            OpenEditor(1u, id => CertificateManager.Instance.findModelById(id));
        }

        private void miRevise_Click(object sender, EventArgs e)
        {
            OpenEditor(2u, id => CertificateManager.Instance.findModelById(id));
        }

        private void miDuplicate_Click(object sender, EventArgs e)
        {
            OpenEditor(3u, id =>
            {
                // The duplicate gets numbers of its own, given by the editor's action as a new
                // certificate gets them.
                Certificate duplicate = CertificateManager.Instance.GetDuplicateCertificate(id);
                duplicate.ReferenceNo = null;
                duplicate.BlankNo = 0;
                return duplicate;
            });
        }

        /// <summary>
        /// The replacement is a new certificate; the editor's action saves it through
        /// CreateReplaceBy.
        /// </summary>
        private void miReplace_Click(object sender, EventArgs e)
        {
            // SelectedCertificate is called again inside the lambda; it returns the same row as
            // the selection checked in OpenEditor, since nothing runs between the two calls.
            OpenEditor(0u, id => CertificateManager.Instance.GetReplaceByCertificate(id, Program.appSettings.AppType,
                "Выдан взамен сертификата № " + SelectedCertificate().ReferenceNo.Trim()));
        }
        #endregion

        #region References
        private void ShowReference(Form frm)
        {
            // The reference dialogs are modal, so the list cannot change behind them.
            frm.Owner = this;
            frm.ShowDialog();
        }

        private void miContragents_Click(object sender, EventArgs e)
        {
            // Mode 0 edits; the editor is opened with this Tag.
            ShowReference(new FrmContragents(0u) { Tag = 0u });
        }

        private void miGoods_Click(object sender, EventArgs e)
        {
            ShowReference(new FrmGoods(0u));
        }

        private void miPackageTypes_Click(object sender, EventArgs e)
        {
            ShowReference(new FrmEcod(0u));
        }

        private void miCriteria_Click(object sender, EventArgs e)
        {
            ShowReference(new FrmChooseFcod(3u));
        }

        private void miFillGoods_Click(object sender, EventArgs e)
        {
            // The reference commands touch no certificate, so the list is not read again after
            // them.
            Run(delegate { GoodsManager.Instance.FillGoods(); return "Справочник товаров заполнен"; });
        }

        private void miClearGoods_Click(object sender, EventArgs e)
        {
            Run(delegate { GoodsManager.Instance.Clear(); return "Справочник товаров очищен"; });
        }

        private void miFillContragents_Click(object sender, EventArgs e)
        {
            Run(delegate { ContragentManager.Instance.FillContragentList(); return "Справочник контрагентов заполнен"; });
        }

        private void miClearContragents_Click(object sender, EventArgs e)
        {
            Run(delegate { ContragentManager.Instance.Clear(); return "Справочник контрагентов очищен"; });
        }

        private void miClearPackageTypes_Click(object sender, EventArgs e)
        {
            Run(delegate { CodEManager.Instance.ClearReference(); return "Справочник видов упаковки очищен"; });
        }
        #endregion

        #region Synchronization, statistics, settings
        /// <summary>
        /// Sends the unsynced certificates in one package and marks them synced, then applies the
        /// reference files that are newer at the office.
        /// </summary>
        private void miSync_Click(object sender, EventArgs e)
        {
            Run(delegate
            {
                // Certificates are marked synced only after DoSyncCertificate returns: if sending
                // throws, the loop is skipped and they are sent again at the next synchronization.
                Arm arm = GlobalContextService.GetCurrentArm();
                IList<Certificate> certificates = CertificateManager.Instance.GetUnsyncCertificates(arm);
                SynchronizationManager sync = new SynchronizationManager(arm);
                // The office refuses a package without certificates.
                if (certificates.Count > 0)
                {
                    sync.DoSyncCertificate(certificates);
                    foreach (Certificate certificate in certificates)
                        CertificateManager.Instance.UpdateSyncCertificate(certificate);
                }
                // References are received even when nothing was sent; the status then reports 0
                // certificates.
                sync.DoReceiveReferences();
                return "Синхронизация выполнена, отправлено сертификатов: " + certificates.Count;
            });
            FindCertificates();
        }

        /// <summary>
        /// Counts per status for the goods, senders and dates of the current search.
        /// </summary>
        private void miStatistics_Click(object sender, EventArgs e)
        {
            // The criteria are read back from the search action, and null means a criterion was
            // not set.
            object or = actionForSearch.getExpression("CertificateItem.Title.Or").ExpValue;
            object from = actionForSearch.getExpression("CreatedFrom").ExpValue;
            object to = actionForSearch.getExpression("CreatedTo").ExpValue;
            CertificateStat stat;
            try
            {
                // The flag is true unless the Or criterion is set to true: null gives true, false
                // gives true, true gives false. Missing dates become DateTime.MinValue and
                // DateTime.MaxValue so the period is open at that end.
                stat = CertificateManager.Instance.GetCertificateStat(GlobalContextService.GetCurrentArm(),
                    or == null || !(bool)or,
                    (IList<string>)actionForSearch.getExpression("CertificateItem.Title").ExpValue,
                    (IList<string>)actionForSearch.getExpression("SenderList").ExpValue,
                    from == null ? DateTime.MinValue : (DateTime)from,
                    to == null ? DateTime.MaxValue : (DateTime)to);
            }
            catch (AppException ex)
            {
                ErrorMessage.ShowAndLog(ex.Message, ex);
                return;
            }

            DataGridView grid = new DataGridView()
            {
                ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            grid.Columns.Add("Status", "Статус");
            grid.Columns.Add("Count", "Количество");
            // Element 1 of each row goes into the Status column and element 0 into the Count
            // column.
            foreach (object[] row in stat.StatList)
                grid.Rows.Add(row[1], row[0]);
            // Disposing the dialog also disposes the grid and the label it holds. The label is
            // added last, and WinForms docks later-added controls first, so it takes the top strip
            // before the filling grid gets the rest.
            using (Form frm = NewDialog("Статистика", 360, 300, grid, false))
            {
                frm.Controls.Add(new Label()
                {
                    Dock = DockStyle.Top, Height = 36, Text = stat.BelmevelInfo + ", рабочее место " + stat.Arm
                        + Environment.NewLine + "с " + stat.DateFrom + " по " + stat.DateTo
                });
                frm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Each setting gets a field named after its ArmSettingsHelper property. A changed number
        /// range records the year, so the range is reset when a new year begins.
        /// </summary>
        private void miSettings_Click(object sender, EventArgs e)
        {
            // Two columns: AddField adds a label and then its field, so each setting fills one
            // row.
            TableLayoutPanel fields = new TableLayoutPanel() { ColumnCount = 2, Padding = new Padding(6) };
            using (Form frm = NewDialog("Настройки рабочего места", 480, 300, fields, true))
            {
                TextBox belmevelInfo = AddField(fields, "BelmevelInfo", "Информация для сертификата",
                    new TextBox() { Multiline = true, Height = 48, Text = ArmSettingsHelper.BelmevelInfo });
                TextBox expert = AddField(fields, "Expert", "Эксперт", new TextBox() { Text = ArmSettingsHelper.Expert });
                NumericUpDown start = AddField(fields, "ReferenceNrStart", "Начальный номер сертификата",
                    new NumericUpDown() { Maximum = 999999, Value = ArmSettingsHelper.ReferenceNrStart });
                NumericUpDown end = AddField(fields, "ReferenceNrEnd", "Конечный номер сертификата",
                    new NumericUpDown() { Maximum = 999999, Value = ArmSettingsHelper.ReferenceNrEnd });
                CheckBox referBlankNr = AddField(fields, "ReferBlankNr", "Привязка к номеру бланка",
                    new CheckBox() { Checked = ArmSettingsHelper.ReferBlankNr });
                TextBox archiveFilePath = AddField(fields, "ArchiveFilePath", "Путь к архиву",
                    new TextBox() { Text = ArmSettingsHelper.ArchiveFilePath });
                CheckBox archWhenStart = AddField(fields, "CreateArchWhenStart", "Создавать архив при входе",
                    new CheckBox() { Checked = ArmSettingsHelper.CreateArchWhenStart });
                CheckBox archWhenFinished = AddField(fields, "CreateArchWhenFinished", "Создавать архив при выходе",
                    new CheckBox() { Checked = ArmSettingsHelper.CreateArchWhenFinished });
                // Cancel returns before any setting is written and before the save below; the
                // using block still disposes the dialog.
                if (frm.ShowDialog(this) != DialogResult.OK) return;

                // The comparison must come before the new numbers are assigned, or it would always
                // find them equal; changing the start from 1 to 500, for example, records the
                // current year.
                if (ArmSettingsHelper.ReferenceNrStart != (int)start.Value || ArmSettingsHelper.ReferenceNrEnd != (int)end.Value)
                    ArmSettingsHelper.RangeModifyYear = DateTime.Now.Year;
                ArmSettingsHelper.BelmevelInfo = belmevelInfo.Text;
                // Expert and the archive path are trimmed; the multiline information text is kept
                // exactly as typed.
                ArmSettingsHelper.Expert = expert.Text.Trim();
                ArmSettingsHelper.ReferenceNrStart = (int)start.Value;
                ArmSettingsHelper.ReferenceNrEnd = (int)end.Value;
                ArmSettingsHelper.ReferBlankNr = referBlankNr.Checked;
                ArmSettingsHelper.ArchiveFilePath = archiveFilePath.Text.Trim();
                ArmSettingsHelper.CreateArchWhenStart = archWhenStart.Checked;
                ArmSettingsHelper.CreateArchWhenFinished = archWhenFinished.Checked;
            }
            // Reached only after OK; the settings just written are persisted for the current
            // workstation.
            Run(delegate
            {
                ArmManager.Instance.SaveArmSettings(GlobalContextService.GetCurrentArm());
                return "Настройки сохранены";
            });
        }

        /// <summary>
        /// A dialog filled by its content, with a Close button, or OK and Cancel.
        /// </summary>
        private static Form NewDialog(string text, int width, int height, Control content, bool okCancel)
        {
            Form frm = new Form()
            {
                Text = text, ClientSize = new System.Drawing.Size(width, height), StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false
            };
            // The content is added before the button panel, so the panel is docked first and the
            // content fills what is left above it.
            content.Dock = DockStyle.Fill;
            frm.Controls.Add(content);
            // Right-to-left flow puts the first button added, Cancel, at the right edge and OK to
            // its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button btnCancel = new Button() { Text = okCancel ? "Отмена" : "Закрыть", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(btnCancel);
            // CancelButton and AcceptButton bind Escape and Enter; the buttons' DialogResult
            // closes the modal dialog with that result, which miSettings_Click checks.
            frm.CancelButton = btnCancel;
            if (okCancel)
            {
                Button btnOk = new Button() { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(btnOk);
                frm.AcceptButton = btnOk;
            }
            frm.Controls.Add(buttons);
            return frm;
        }

        private static T AddField<T>(TableLayoutPanel fields, string name, string label, T field) where T : Control
        {
            fields.Controls.Add(new Label() { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            field.Name = name;
            // Anchoring to both sides stretches the field across its column.
            field.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            fields.Controls.Add(field);
            return field;
        }
        #endregion

        private void miExit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing and then FormClosed, so the unsynced warning and the exit
            // also run for this menu item.
            Close();
        }

        private void FrmCertificates_FormClosing(object sender, FormClosingEventArgs e)
        {
            Arm arm = GlobalContextService.GetCurrentArm();
            // The warning is only shown: e.Cancel is never set, so the window closes whatever the
            // user answers.
            if (CertificateManager.Instance.IsExistsUnsync(arm))
                MessageBox.Show(CertificateManager.Instance.GetUnsyncCertificatesToString(arm).ToString(),
                    "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// FrmStarter stays hidden behind this window, so the program ends with it.
        /// </summary>
        private void FrmCertificates_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the whole message loop, so forms still open, such as modeless editors, close
            // with it.
            Application.Exit();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds a menu item with its click handler, keeping the menu table below to one line per
        /// command.
        /// </summary>
        private static ToolStripMenuItem MenuItem(string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Click += click;
            return item;
        }

        /// <summary>
        /// AutoGenerateColumns is off in both grids, so only columns added here appear, each bound
        /// to the property named by propertyName.
        /// </summary>
        private static void AddColumn(DataGridView grid, string propertyName, string headerText, int width)
        {
            grid.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = propertyName,
                HeaderText = headerText,
                Width = width
            });
        }

        /// <summary>
        /// Layout is suspended while the controls are added. The split container is added first and
        /// the status strip and menu, which dock to bottom and top by default, after it, so they
        /// are docked first and the split container fills the space between them.
        /// </summary>
        private void InitializeComponent()
        {
            this.msMain = new System.Windows.Forms.MenuStrip();
            this.scMain = new System.Windows.Forms.SplitContainer();
            this.dgvCertificates = new System.Windows.Forms.DataGridView();
            this.dgvItems = new System.Windows.Forms.DataGridView();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.lbStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.msMain.SuspendLayout();
            this.scMain.Panel1.SuspendLayout();
            this.scMain.Panel2.SuspendLayout();
            this.scMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // msMain
            // 
            ToolStripMenuItem miCertificates = new ToolStripMenuItem("Сертификаты");
            miCertificates.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem("Поиск...", this.miSearch_Click),
                MenuItem("Обновить список", this.miRefresh_Click),
                MenuItem("Связанные сертификаты", this.miRelated_Click),
                new ToolStripSeparator(),
                MenuItem("Новый", this.miNew_Click),
                MenuItem("Редактировать", this.miEdit_Click),
                MenuItem("Исправить выданный", this.miRevise_Click),
                MenuItem("Дубликат", this.miDuplicate_Click),
                MenuItem("Взамен", this.miReplace_Click),
                new ToolStripSeparator(),
                MenuItem("Выдать", this.miIssue_Click),
                MenuItem("Аннулировать", this.miCancel_Click),
                MenuItem("Испортить", this.miCorrupt_Click),
                MenuItem("Отозвать", this.miReturn_Click),
                MenuItem("Удалить", this.miDelete_Click),
                new ToolStripSeparator(),
                MenuItem("Выход", this.miExit_Click)});
            ToolStripMenuItem miReferences = new ToolStripMenuItem("Справочники");
            miReferences.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem("Контрагенты", this.miContragents_Click),
                MenuItem("Товары", this.miGoods_Click),
                MenuItem("Виды упаковки", this.miPackageTypes_Click),
                MenuItem("Критерии", this.miCriteria_Click),
                new ToolStripSeparator(),
                MenuItem("Заполнить справочник товаров", this.miFillGoods_Click),
                MenuItem("Очистить справочник товаров", this.miClearGoods_Click),
                MenuItem("Заполнить справочник контрагентов", this.miFillContragents_Click),
                MenuItem("Очистить справочник контрагентов", this.miClearContragents_Click),
                MenuItem("Очистить справочник видов упаковки", this.miClearPackageTypes_Click)});
            ToolStripMenuItem miService = new ToolStripMenuItem("Сервис");
            miService.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem("Синхронизация с центральным офисом", this.miSync_Click),
                MenuItem("Статистика", this.miStatistics_Click),
                MenuItem("Настройки рабочего места", this.miSettings_Click)});
            this.msMain.Items.AddRange(new ToolStripItem[] { miCertificates, miReferences, miService });
            this.msMain.Location = new System.Drawing.Point(0, 0);
            this.msMain.Size = new System.Drawing.Size(1000, 24);
            this.msMain.TabIndex = 0;
            // 
            // scMain
            // 
            this.scMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.scMain.Panel1.Controls.Add(this.dgvCertificates);
            this.scMain.Panel2.Controls.Add(this.dgvItems);
            this.scMain.Size = new System.Drawing.Size(1000, 554);
            this.scMain.SplitterDistance = 360;
            this.scMain.TabIndex = 1;
            // 
            // dgvCertificates
            // 
            this.dgvCertificates.AllowUserToAddRows = false;
            this.dgvCertificates.AllowUserToDeleteRows = false;
            this.dgvCertificates.AutoGenerateColumns = false;
            this.dgvCertificates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCertificates.MultiSelect = false;
            this.dgvCertificates.ReadOnly = true;
            this.dgvCertificates.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            AddColumn(this.dgvCertificates, "ReferenceNo", "Регистрационный номер", 150);
            AddColumn(this.dgvCertificates, "BlankNo", "Номер бланка", 90);
            AddColumn(this.dgvCertificates, "Status", "Статус", 100);
            AddColumn(this.dgvCertificates, "Created", "Создан", 120);
            AddColumn(this.dgvCertificates, "Issued", "Дата выдачи", 120);
            AddColumn(this.dgvCertificates, "Sender", "Отправитель", 200);
            AddColumn(this.dgvCertificates, "Expert", "Эксперт", 150);
            this.dgvCertificates.CurrentCellChanged += new System.EventHandler(this.dgvCertificates_CurrentCellChanged);
            this.dgvCertificates.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvCertificates_CellFormatting);
            // 
            // dgvItems
            // 
            this.dgvItems.AllowUserToAddRows = false;
            this.dgvItems.AllowUserToDeleteRows = false;
            this.dgvItems.AutoGenerateColumns = false;
            this.dgvItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvItems.ReadOnly = true;
            AddColumn(this.dgvItems, "ItemOrder", "№", 40);
            AddColumn(this.dgvItems, "Title", "Наименование товара", 330);
            AddColumn(this.dgvItems, "PackageCount", "Количество мест", 100);
            AddColumn(this.dgvItems, "PackageType", "Вид упаковки", 120);
            AddColumn(this.dgvItems, "Origin", "Критерий", 100);
            AddColumn(this.dgvItems, "ItemCount", "Количество", 100);
            AddColumn(this.dgvItems, "Documents", "Счёт-фактура", 150);
            // 
            // ssMain
            // 
            this.ssMain.Items.Add(this.lbStatus);
            // 
            // FrmCertificates
            // 
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.scMain);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.msMain);
            this.MainMenuStrip = this.msMain;
            this.Name = "FrmCertificates";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Сертификаты происхождения";
            this.Load += new System.EventHandler(this.FrmCertificates_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmCertificates_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmCertificates_FormClosed);
            this.msMain.ResumeLayout(false);
            this.msMain.PerformLayout();
            this.scMain.Panel1.ResumeLayout(false);
            this.scMain.Panel2.ResumeLayout(false);
            this.scMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Fields are created in InitializeComponent; lbStatus is the one status label written by
        /// Run, ShowList and the commands.
        /// </summary>
        private System.Windows.Forms.MenuStrip msMain;
        private System.Windows.Forms.SplitContainer scMain;
        private System.Windows.Forms.DataGridView dgvCertificates;
        private System.Windows.Forms.DataGridView dgvItems;
        private System.Windows.Forms.StatusStrip ssMain;
        private System.Windows.Forms.ToolStripStatusLabel lbStatus;
        #endregion
    }
}
