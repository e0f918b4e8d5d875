/*
 * Builds every request by appending a relative path, "documents" or "document/" plus the id, to
 * simUrl. The Shown handler fills the drop-down from the list response. The download button
 * fetches one document, raises SimDownloadDocument with its text and sets DialogResult OK.
 * Download turns each WebException into an AppException carrying a resource key, and the handlers
 * show it through ErrorMessage.ShowAndLog.
 */
using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.Forms.messages;
using JalvaTor.Framework.exception;

namespace JalvaTor.Brivaria_certificate.Forms.WysiwygEditor
{
    /// <summary>
    /// Downloads a prepared document from SIM, at the SimUrl address of app.config. The expert
    /// picks one of the documents the service lists or types its id; the downloaded document is
    /// handed on through SimDownloadDocument and the dialog closes. A failed download is shown and
    /// the dialog stays open.
    /// </summary>
    public class FrmSimConnection : Form
    {
        public delegate void SimDownloadDocumentEventHandler(object sender, SimDownloadDocumentEventArgs e);
        public event SimDownloadDocumentEventHandler SimDownloadDocument;

        /// <summary>
        /// Read once per dialog instance and joined to paths with no separator added, so SimUrl
        /// needs its trailing "/".
        /// </summary>
        private string simUrl = ConfigurationManager.AppSettings["SimUrl"];

        public FrmSimConnection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The service is asked for its documents once the dialog shows; when it does not answer,
        /// the dialog closes.
        /// </summary>
        private void FrmSimConnection_Shown(object sender, EventArgs e)
        {
            try
            {
                // Entries are split on '\n' only, and empty lines are dropped. A '\r' before each
                // '\n' stays part of the entry.
                cbDocument.Items.AddRange(Download("documents").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (AppException aex)
            {
                ErrorMessage.ShowAndLog(aex.Message, aex);
                // Closing from within Shown means the dialog disappears right after appearing when
                // the list cannot be fetched.
                this.Close();
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            string document;
            try
            {
                // Uses whatever text the combo holds, picked or typed. Empty text requests
                // "document/" with no id.
                document = Download("document/" + cbDocument.Text.Trim());
            }
            catch (AppException aex)
            {
                ErrorMessage.ShowAndLog(aex.Message, aex);
                return;
            }
            // With no subscriber, the downloaded text is discarded but the dialog still closes
            // with OK.
            if (SimDownloadDocument != null)
            {
                SimDownloadDocument(this, new SimDownloadDocumentEventArgs(document));
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// An unknown document (refused by the service) and a service that does not answer are
        /// thrown as AppException.
        /// </summary>
        private string Download(string path)
        {
            try
            {
                using (WebClient client = new WebClient() { Encoding = Encoding.UTF8 })
                {
                    return client.DownloadString(simUrl + path);
                }
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered with an HTTP error status such as 404. A
                // timeout, a name lookup failure or a refused connection gives the connection
                // error instead.
                throw new AppException(ex.Status == WebExceptionStatus.ProtocolError ? "error_sim_document_notfound" : "error_sim_connection", ex);
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbDocument = new System.Windows.Forms.Label();
            this.cbDocument = new System.Windows.Forms.ComboBox();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbDocument
            // 
            this.lbDocument.AutoSize = true;
            this.lbDocument.Location = new System.Drawing.Point(12, 15);
            this.lbDocument.Text = "Номер документа:";
            // 
            // cbDocument
            // 
            this.cbDocument.Location = new System.Drawing.Point(130, 12);
            this.cbDocument.Size = new System.Drawing.Size(190, 21);
            this.cbDocument.TabIndex = 0;
            // 
            // btnDownload
            // 
            this.btnDownload.Location = new System.Drawing.Point(164, 50);
            this.btnDownload.Size = new System.Drawing.Size(75, 25);
            this.btnDownload.TabIndex = 1;
            this.btnDownload.Text = "Загрузить";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(245, 50);
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FrmSimConnection
            // 
            this.AcceptButton = this.btnDownload;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(332, 87);
            this.Controls.Add(this.lbDocument);
            this.Controls.Add(this.cbDocument);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSimConnection";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Загрузка документа из SIM";
            this.Shown += new System.EventHandler(this.FrmSimConnection_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbDocument;
        private System.Windows.Forms.ComboBox cbDocument;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button btnCancel;
        #endregion
    }
}
