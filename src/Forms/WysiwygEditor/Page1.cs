using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.Forms.reference;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util;
using ErrorProvider = JalvaTor.Brivaria_certificate.Forms.controls.ErrorProvider;

namespace JalvaTor.Brivaria_certificate.Forms.WysiwygEditor
{
    /// <summary>
    /// The first sheet of the blank: the certificate's own fields, bound to it, above the goods
    /// table. The fields can be changed while the form mode is below 3, as the rows can.
    /// </summary>
    public class Page1 : Page
    {
        private const int TABLE_TOP = 500;
        private const int FIELD_WIDTH = PAGE_WIDTH - 2 * PAGE_MARGIN - 210;

        private IContainer components = new Container();
        private ErrorProvider errorProvider;
        private TextBox tbSender;
        private TextBox tbSenderAddress;
        private TextBox tbBlankNo;
        private TextBox tbReferenceNo;
        private DateTimePicker dtpDeclaration;
        private DateTimePicker dtpIssued;
        private TextBox tbDeclaratorFio;
        private TextBox tbExpert;
        private TextBox tbSupportInfo;
        private Button btnChooseServiceMark;
        private DataGridView dgvExpertise;
        private int fieldTop = PAGE_MARGIN;

        public Page1(uint formMode, Certificate certificate, int pageNr, FrmWysiwygEditor editor)
            : base(formMode, certificate, pageNr, editor, TABLE_TOP)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.errorProvider = new ErrorProvider(this.components) { ContainerControl = this };
            this.tbSender = AddField("1. Грузоотправитель (экспортёр)", new TextBox() { Multiline = true }, FIELD_WIDTH, 48, "Sender");
            this.tbSenderAddress = AddField("Адрес грузоотправителя", new TextBox() { Multiline = true }, FIELD_WIDTH, 48, "SenderAddress");
            this.tbBlankNo = AddField("Бланк №", new TextBox(), 160, 22, "BlankNo");
            // A duplicate goes on a new blank, so its number stays editable in mode 3.
            this.tbBlankNo.Enabled = true;
            this.tbReferenceNo = AddField("Регистрационный №", new TextBox(), 160, 22, "ReferenceNo");
            this.dtpDeclaration = AddField("Дата заявления", new DateTimePicker() { Format = DateTimePickerFormat.Short }, 160, 22, "Declaration");
            this.dtpIssued = AddField("Дата выдачи", new DateTimePicker() { Format = DateTimePickerFormat.Short }, 160, 22, "Issued");
            this.tbDeclaratorFio = AddField("Ф.И.О. заявителя", new TextBox(), FIELD_WIDTH, 22, "DeclaratorFio");
            this.tbExpert = AddField("Ф.И.О. эксперта", new TextBox() { Multiline = true }, FIELD_WIDTH, 36, "Expert");
            this.tbSupportInfo = AddField("Служебные отметки", new TextBox() { Multiline = true }, FIELD_WIDTH - 40, 48, "SupportInfo");
            this.btnChooseServiceMark = new Button() { Text = "...", Location = new Point(this.tbSupportInfo.Right + 6, this.tbSupportInfo.Top), Size = new Size(34, 23), Enabled = (uint)Tag < 3 };
            this.btnChooseServiceMark.Click += new EventHandler(this.btnChooseServiceMark_Click);
            this.Controls.Add(this.btnChooseServiceMark);
            // 
            // dgvExpertise: the expertises, date and number, each row holding its expertise in Tag.
            // Unbound: Mono's grid cannot add a row the user types to a bound list.
            // 
            this.dgvExpertise = AddField("Экспертизы", new DataGridView() { RowHeadersWidth = 25 }, FIELD_WIDTH, 110, null);
            this.dgvExpertise.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Дата", Width = 120, ValueType = typeof(DateTime), DefaultCellStyle = { Format = "d" } });
            this.dgvExpertise.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Номер", Width = 300 });
            foreach (Expertise expertise in certificate.Expertises)
            {
                this.dgvExpertise.Rows[this.dgvExpertise.Rows.Add(expertise.Edate, expertise.Enumber)].Tag = expertise;
            }
        }

        /// <summary>
        /// Puts a caption and its control on the next line of the sheet. The control is bound to
        /// the certificate's property, each change written at once, and can be changed while the
        /// form mode is below 3, as the rows can.
        /// </summary>
        private T AddField<T>(string caption, T control, int width, int height, string property) where T : Control
        {
            this.Controls.Add(new Label() { Text = caption, Location = new Point(PAGE_MARGIN, fieldTop + 3), Size = new Size(200, 18) });
            control.Location = new Point(PAGE_MARGIN + 210, fieldTop);
            control.Size = new Size(width, height);
            control.Enabled = (uint)Tag < 3;
            if (property != null)
            {
                control.DataBindings.Add(control is DateTimePicker ? "Value" : "Text", certificate, property, true, DataSourceUpdateMode.OnPropertyChanged);
            }
            this.Controls.Add(control);
            fieldTop += height + 6;
            return control;
        }

        private void btnChooseServiceMark_Click(object sender, EventArgs e)
        {
            FrmChooseFcod fcods = new FrmChooseFcod(2) { Owner = editor };
            fcods.ChooseModel += OnChooseServiceMark;
            fcods.ShowDialog();
        }

        /// <summary>
        /// A chosen service mark goes on a line of its own after the marks already there.
        /// </summary>
        private void OnChooseServiceMark(object sender, ChooseEventArgs<Fcod> e)
        {
            tbSupportInfo.AppendText((tbSupportInfo.TextLength == 0 ? "" : Environment.NewLine) + e.ChoosenModel.Description);
        }

        /// <summary>
        /// The rows of the grid that hold a date or a number.
        /// </summary>
        public override IList<Expertise> GetExpertiseList()
        {
            dgvExpertise.EndEdit();
            return dgvExpertise.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(ToExpertise)
                .Where(ex => ex.Edate != null || !string.IsNullOrEmpty(ex.Enumber)).ToList();
        }

        /// <summary>
        /// The row's expertise (a new one for a row the user added) with the row's date and number.
        /// A cell holds the text typed (Mono) or the parsed date, an empty one null or DBNull.
        /// </summary>
        private static Expertise ToExpertise(DataGridViewRow row)
        {
            Expertise expertise = (Expertise)row.Tag ?? new Expertise();
            object date = row.Cells[0].Value;
            expertise.Edate = Convert.ToString(date) == "" ? (DateTime?)null : Convert.ToDateTime(date);
            expertise.Enumber = Convert.ToString(row.Cells[1].Value);
            return expertise;
        }

        /// <summary>
        /// Marks each field that CertificateManager.validateModel or the certificate's own checks
        /// would refuse, with the same texts, and then checks the rows.
        /// </summary>
        public override bool ValidatePage()
        {
            IGlobalResourceManager rm = GlobalContextService.GetGlobalResourseManager();
            errorProvider.SetError(tbSender, string.IsNullOrEmpty(certificate.Sender) ? rm.GetString("error_certificate_validate_sender_isEmpty") : "");
            errorProvider.SetError(tbSenderAddress, string.IsNullOrEmpty(certificate.SenderAddress) ? rm.GetString("error_certificate_validate_senderAddress_isEmpty") : "");
            errorProvider.SetError(tbDeclaratorFio, certificate["DeclaratorFio"]);
            errorProvider.SetError(tbExpert, certificate["Expert"]);
            errorProvider.SetError(tbBlankNo, certificate.BlankNo == 0 ? rm.GetString("error_certificate_validate_blankNo_isEmpty") : "");
            errorProvider.SetError(tbReferenceNo, string.IsNullOrEmpty(certificate.ReferenceNo) ? rm.GetString("error_certificate_validate_referenceNo_isEmpty") : "");
            errorProvider.SetError(dtpIssued,
                DateUtilImpl.DateLessThen2Month(certificate.Issued) == DateUtilImpl.DateComparisonResult.Earlier ? rm.GetString("error_certificate_validate_createdDateLess2Month")
                : DateTime.Compare(certificate.Issued, certificate.Declaration) < 0 ? rm.GetString("error_certificate_validate_createdLessThenDeclaration") : "");
            bool valid = !errorProvider.HasErrors;
            return base.ValidatePage() && valid;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
