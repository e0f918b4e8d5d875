/*
 * Shows an error dialog whose title and message are resource keys, resolved through the global
 * resource manager when the form loads, with an optional support section holding the exception's
 * message and stack trace. Every public constructor chains to the private one that builds the
 * controls. The two shorter overloads default the title key to "message_error" or leave the
 * exception null. The support link appears only when there is trace text; clicking it reveals a
 * read-only box that grows to fit its contents. LogError logs the label text, so it logs the
 * resolved message only after Load has run.
 */
using System;
using System.Windows.Forms;
using JalvaTor.Framework.util;
using System.ComponentModel;
using JalvaTor.Framework.service;
using log4net;

namespace JalvaTor.Brivaria_certificate.Forms.messages
{
    public class FrmErrorMessage : Form
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(FrmErrorMessage));

        private const string _suppurtInfo = "info_supportinfo";
        /// <summary>
        /// Resource keys, not display text; Load resolves them.
        /// </summary>
        private readonly string _title;
        private readonly string _content;
        /// <summary>
        /// May be null, in which case the support link is hidden and LogError logs the text alone.
        /// </summary>
        private readonly Exception _exception;
        private readonly JalvaTor.Framework.util.IGlobalResourceManager _globalRm;

        public FrmErrorMessage(string title, string content, Exception ex)
            : this()
        {
            this._title = title;
            this._content = content;
            this._exception = ex;
            this._globalRm = GlobalContextService.GetGlobalResourseManager();
        }

        public FrmErrorMessage(string content, Exception ex)
            : this("message_error", content, ex)
        { }

        public FrmErrorMessage(string title, string content)
            : this(title, content, null)
        { }

        private FrmErrorMessage()
        {
            InitializeComponent();
        }

        private void FrmErrorMessage_Load(object sender, EventArgs e)
        {
            this.Text = this._globalRm.GetString(this._title);
            String content = this._globalRm.GetString(this._content);
            // Adds a final period when one is missing, so "File not found" becomes "File not
            // found.".
            this.lbContent.Text = !content.EndsWith(".") ? content + "." : content;
            this.lbSupportInfo.Text = this._globalRm.GetString(_suppurtInfo);
            // With no exception GetStackTrace returns an empty string, which keeps the link
            // hidden.
            this.linkSupportInfo.Visible = !String.IsNullOrEmpty(GetStackTrace());
            this.linkSupportInfo.Text = this._globalRm.GetString("info_supportinfo_label");
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void linkSupportInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.rtbSupportInfo.Visible = true;
            this.lbSupportInfoTodo.Visible = true;
            this.lbSupportInfoTodo.Text = _globalRm.GetString("info_supportinfo_todo");
            this.rtbSupportInfo.Text = this.GetStackTrace();
        }

        private void rtbSupportInfo_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            // Follows the text height; MaximumSize has a zero height, so only the width is capped
            // at 410.
            this.rtbSupportInfo.Height = e.NewRectangle.Height;
        }

        private String GetStackTrace()
        {
            // An exception that was never thrown has an empty StackTrace, so the method falls back
            // to the innermost exception's message and trace.
            if (_exception != null)
                if (!String.IsNullOrEmpty(_exception.StackTrace))
                    return _exception.Message + "\n " + _exception.StackTrace;
                else
                {
                    Exception ex = _exception.GetBaseException();
                    return ex.Message + "\n " + ex.StackTrace;
                }
            else
                return String.Empty;
        }

        /// <summary>
        /// Reads lbContent.Text, so call it after the form has loaded to log the resolved message
        /// rather than an empty label.
        /// </summary>
        public void LogError()
        {
            if (this._exception == null)
                _log.Error(this.lbContent.Text);
            else
                _log.Error(this.lbContent.Text, this._exception);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.Label lbContent;
        private System.Windows.Forms.TableLayoutPanel tlpFooter;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lbSupportInfo;
        private System.Windows.Forms.LinkLabel linkSupportInfo;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lbSupportInfoTodo;
        private System.Windows.Forms.RichTextBox rtbSupportInfo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The picture sits in cell 0,0 and spans three rows. The message is in row 1, the support
        /// label in row 3, the footer with the link and OK button in row 5, the hint in row 6 and
        /// the trace box in row 7.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmErrorMessage));
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.lbContent = new System.Windows.Forms.Label();
            this.tlpFooter = new System.Windows.Forms.TableLayoutPanel();
            this.btnOk = new System.Windows.Forms.Button();
            this.linkSupportInfo = new System.Windows.Forms.LinkLabel();
            this.lbSupportInfo = new System.Windows.Forms.Label();
            this.rtbSupportInfo = new System.Windows.Forms.RichTextBox();
            this.lbSupportInfoTodo = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tlpMain.SuspendLayout();
            this.tlpFooter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            resources.ApplyResources(this.tlpMain, "tlpMain");
            this.tlpMain.Controls.Add(this.lbContent, 1, 1);
            this.tlpMain.Controls.Add(this.tlpFooter, 1, 5);
            this.tlpMain.Controls.Add(this.lbSupportInfo, 1, 3);
            this.tlpMain.Controls.Add(this.rtbSupportInfo, 1, 7);
            this.tlpMain.Controls.Add(this.lbSupportInfoTodo, 1, 6);
            this.tlpMain.Controls.Add(this.pictureBox1, 0, 0);
            this.tlpMain.Name = "tlpMain";
            // 
            // lbContent
            // 
            resources.ApplyResources(this.lbContent, "lbContent");
            this.lbContent.MaximumSize = new System.Drawing.Size(410, 0);
            this.lbContent.Name = "lbContent";
            // 
            // tlpFooter
            // 
            resources.ApplyResources(this.tlpFooter, "tlpFooter");
            this.tlpFooter.Controls.Add(this.btnOk, 1, 0);
            this.tlpFooter.Controls.Add(this.linkSupportInfo, 0, 0);
            this.tlpFooter.Name = "tlpFooter";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // linkSupportInfo
            // 
            resources.ApplyResources(this.linkSupportInfo, "linkSupportInfo");
            this.linkSupportInfo.Name = "linkSupportInfo";
            this.linkSupportInfo.TabStop = true;
            this.linkSupportInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSupportInfo_LinkClicked);
            // 
            // lbSupportInfo
            // 
            resources.ApplyResources(this.lbSupportInfo, "lbSupportInfo");
            this.lbSupportInfo.MaximumSize = new System.Drawing.Size(410, 0);
            this.lbSupportInfo.Name = "lbSupportInfo";
            // 
            // rtbSupportInfo
            // 
            this.rtbSupportInfo.BackColor = System.Drawing.SystemColors.Info;
            this.rtbSupportInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtbSupportInfo, "rtbSupportInfo");
            this.rtbSupportInfo.MaximumSize = new System.Drawing.Size(410, 0);
            this.rtbSupportInfo.Name = "rtbSupportInfo";
            this.rtbSupportInfo.ReadOnly = true;
            this.rtbSupportInfo.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.rtbSupportInfo_ContentsResized);
            // 
            // lbSupportInfoTodo
            // 
            resources.ApplyResources(this.lbSupportInfoTodo, "lbSupportInfoTodo");
            this.lbSupportInfoTodo.MaximumSize = new System.Drawing.Size(410, 0);
            this.lbSupportInfoTodo.Name = "lbSupportInfoTodo";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.tlpMain.SetRowSpan(this.pictureBox1, 3);
            this.pictureBox1.TabStop = false;
            // 
            // FrmErrorMessage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpMain);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmErrorMessage";
            this.Load += new System.EventHandler(this.FrmErrorMessage_Load);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tlpFooter.ResumeLayout(false);
            this.tlpFooter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
