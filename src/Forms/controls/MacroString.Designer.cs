using System;
using System.Windows.Forms;

namespace JalvaTor.Brivaria_certificate.Forms.controls
{
    partial class MacroString
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacroString));
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.tbTitle = new System.Windows.Forms.RichTextBox();
            this.cmsMacroString = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ms_add = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ms_insert = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ms_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_font_size_6 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_font_size_7 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_font_size_8 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_font_size_9 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_font_size_10 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tbDocument = new System.Windows.Forms.RichTextBox();
            this.tbCriteria = new System.Windows.Forms.RichTextBox();
            this.tlpPackage = new System.Windows.Forms.TableLayoutPanel();
            this.tbPackageCount = new PromptedTextBox();
            this.tbPackageType = new PromptedTextBox();
            this.tlpQuantity = new System.Windows.Forms.TableLayoutPanel();
            this.tbItemCount = new PromptedTextBox();
            this.tlpGrafa4 = new System.Windows.Forms.TableLayoutPanel();
            this.tbItemOrder = new PromptedTextBox();
            this.bsCertificate = new System.Windows.Forms.BindingSource(this.components);
            this.bsCertificateItem = new System.Windows.Forms.BindingSource(this.components);
            this.m_ErrorProvider = new ErrorProvider(this.components);
            this.tlpMain.SuspendLayout();
            this.cmsMacroString.SuspendLayout();
            this.tlpPackage.SuspendLayout();
            this.tlpQuantity.SuspendLayout();
            this.tlpGrafa4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bsCertificate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsCertificateItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            resources.ApplyResources(this.tlpMain, "tlpMain");
            this.tlpMain.Controls.Add(this.tbTitle, 1, 0);
            this.tlpMain.Controls.Add(this.tbDocument, 5, 0);
            this.tlpMain.Controls.Add(this.tbCriteria, 3, 0);
            this.tlpMain.Controls.Add(this.tlpPackage, 2, 0);
            this.tlpMain.Controls.Add(this.tlpQuantity, 4, 0);
            this.tlpMain.Controls.Add(this.tlpGrafa4, 0, 0);
            this.tlpMain.Name = "tlpMain";
            // 
            // tbTitle
            // 
            this.tbTitle.BackColor = System.Drawing.SystemColors.Info;
            this.tbTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbTitle.ContextMenuStrip = this.cmsMacroString;
            resources.ApplyResources(this.tbTitle, "tbTitle");
            this.tbTitle.MinimumSize = new System.Drawing.Size(0, 42);
            this.tbTitle.Name = "tbTitle";
            this.tbTitle.Tag = "Title";
            this.tbTitle.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.richTextBox_ContentsResized);
            // 
            // cmsMacroString
            // 
            this.cmsMacroString.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator3,
            this.mi_ms_add,
            this.mi_ms_insert,
            this.mi_ms_delete,
            this.toolStripSeparator2,
            this.mi_font_size_6,
            this.mi_font_size_7,
            this.mi_font_size_8,
            this.mi_font_size_9,
            this.mi_font_size_10,
            this.toolStripSeparator1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.selectAllToolStripMenuItem});
            this.cmsMacroString.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cmsMacroString, "cmsMacroString");
            this.cmsMacroString.Opening += new System.ComponentModel.CancelEventHandler(this.cmsMacroString_Opening);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // mi_ms_add
            // 
            this.mi_ms_add.Name = "mi_ms_add";
            resources.ApplyResources(this.mi_ms_add, "mi_ms_add");
            this.mi_ms_add.Click += new System.EventHandler(this.mi_ms_add_Click);
            // 
            // mi_ms_insert
            // 
            this.mi_ms_insert.Name = "mi_ms_insert";
            resources.ApplyResources(this.mi_ms_insert, "mi_ms_insert");
            this.mi_ms_insert.Click += new System.EventHandler(this.mi_ms_insert_Click);
            // 
            // mi_ms_delete
            // 
            this.mi_ms_delete.Name = "mi_ms_delete";
            resources.ApplyResources(this.mi_ms_delete, "mi_ms_delete");
            this.mi_ms_delete.Click += new System.EventHandler(this.mi_ms_delete_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // mi_font_size_6
            // 
            this.mi_font_size_6.Name = "mi_font_size_6";
            resources.ApplyResources(this.mi_font_size_6, "mi_font_size_6");
            this.mi_font_size_6.Tag = "6";
            this.mi_font_size_6.Click += new System.EventHandler(this.mi_font_size_Click);
            // 
            // mi_font_size_7
            // 
            this.mi_font_size_7.Name = "mi_font_size_7";
            resources.ApplyResources(this.mi_font_size_7, "mi_font_size_7");
            this.mi_font_size_7.Tag = "7";
            this.mi_font_size_7.Click += new System.EventHandler(this.mi_font_size_Click);
            // 
            // mi_font_size_8
            // 
            this.mi_font_size_8.Name = "mi_font_size_8";
            resources.ApplyResources(this.mi_font_size_8, "mi_font_size_8");
            this.mi_font_size_8.Tag = "8";
            this.mi_font_size_8.Click += new System.EventHandler(this.mi_font_size_Click);
            // 
            // mi_font_size_9
            // 
            this.mi_font_size_9.Name = "mi_font_size_9";
            resources.ApplyResources(this.mi_font_size_9, "mi_font_size_9");
            this.mi_font_size_9.Tag = "9";
            this.mi_font_size_9.Click += new System.EventHandler(this.mi_font_size_Click);
            // 
            // mi_font_size_10
            // 
            this.mi_font_size_10.Name = "mi_font_size_10";
            resources.ApplyResources(this.mi_font_size_10, "mi_font_size_10");
            this.mi_font_size_10.Tag = "10";
            this.mi_font_size_10.Click += new System.EventHandler(this.mi_font_size_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // tbDocument
            // 
            this.tbDocument.BackColor = System.Drawing.SystemColors.Info;
            this.tbDocument.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbDocument.ContextMenuStrip = this.cmsMacroString;
            resources.ApplyResources(this.tbDocument, "tbDocument");
            this.tbDocument.MinimumSize = new System.Drawing.Size(0, 42);
            this.tbDocument.Name = "tbDocument";
            this.tbDocument.Tag = "Documents";
            this.tbDocument.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.richTextBox_ContentsResized);
            // 
            // tbCriteria
            // 
            this.tbCriteria.BackColor = System.Drawing.SystemColors.Info;
            this.tbCriteria.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbCriteria.ContextMenuStrip = this.cmsMacroString;
            resources.ApplyResources(this.tbCriteria, "tbCriteria");
            this.tbCriteria.MinimumSize = new System.Drawing.Size(0, 42);
            this.tbCriteria.Name = "tbCriteria";
            this.tbCriteria.Tag = "Origin";
            this.tbCriteria.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.richTextBox_ContentsResized);
            // 
            // tlpPackage
            // 
            resources.ApplyResources(this.tlpPackage, "tlpPackage");
            this.tlpPackage.Controls.Add(this.tbPackageCount, 0, 0);
            this.tlpPackage.Controls.Add(this.tbPackageType, 0, 1);
            this.tlpPackage.Name = "tlpPackage";
            // 
            // tbPackageCount
            // 
            this.tbPackageCount.BackColor = System.Drawing.SystemColors.Info;
            this.tbPackageCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbPackageCount.ContextMenuStrip = this.cmsMacroString;
            resources.ApplyResources(this.tbPackageCount, "tbPackageCount");
            this.tbPackageCount.FocusSelect = true;
            this.tbPackageCount.Name = "tbPackageCount";
            this.tbPackageCount.PromptFont = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbPackageCount.PromptForeColor = System.Drawing.SystemColors.GrayText;
            this.tbPackageCount.PromptText = "Кол-во мест";
            this.tbPackageCount.Tag = "PackageCount";
            // 
            // tbPackageType
            // 
            this.tbPackageType.BackColor = System.Drawing.SystemColors.Info;
            this.tbPackageType.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbPackageType.ContextMenuStrip = this.cmsMacroString;
            resources.ApplyResources(this.tbPackageType, "tbPackageType");
            this.tbPackageType.FocusSelect = true;
            this.tbPackageType.Name = "tbPackageType";
            this.tbPackageType.PromptFont = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbPackageType.PromptForeColor = System.Drawing.SystemColors.GrayText;
            this.tbPackageType.PromptText = "Вид упаковки";
            this.tbPackageType.Tag = "PackageType";
            // 
            // tlpQuantity
            // 
            resources.ApplyResources(this.tlpQuantity, "tlpQuantity");
            this.tlpQuantity.Controls.Add(this.tbItemCount, 0, 0);
            this.tlpQuantity.Name = "tlpQuantity";
            // 
            // tbItemCount
            // 
            this.tbItemCount.BackColor = System.Drawing.SystemColors.Info;
            this.tbItemCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbItemCount.ContextMenuStrip = this.cmsMacroString;
            resources.ApplyResources(this.tbItemCount, "tbItemCount");
            this.tbItemCount.FocusSelect = true;
            this.tbItemCount.Name = "tbItemCount";
            this.tbItemCount.PromptFont = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbItemCount.PromptForeColor = System.Drawing.SystemColors.GrayText;
            this.tbItemCount.PromptText = "Кол-во товара";
            this.tbItemCount.Tag = "ItemCount";
            // 
            // tlpGrafa4
            // 
            resources.ApplyResources(this.tlpGrafa4, "tlpGrafa4");
            this.tlpGrafa4.Controls.Add(this.tbItemOrder, 0, 0);
            this.tlpGrafa4.Name = "tlpGrafa4";
            // 
            // tbItemOrder
            // 
            this.tbItemOrder.BackColor = System.Drawing.SystemColors.Info;
            this.tbItemOrder.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbItemOrder.ContextMenuStrip = this.cmsMacroString;
            resources.ApplyResources(this.tbItemOrder, "tbItemOrder");
            this.tbItemOrder.FocusSelect = true;
            this.tbItemOrder.Name = "tbItemOrder";
            this.tbItemOrder.PromptFont = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbItemOrder.PromptForeColor = System.Drawing.SystemColors.GrayText;
            this.tbItemOrder.PromptText = "№";
            this.tbItemOrder.Tag = "ItemOrder";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // MacroString
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tlpMain);
            this.MinimumSize = new System.Drawing.Size(0, 36);
            this.Name = "MacroString";
            this.Validated += new System.EventHandler(this.MacroString_Validated);
            this.Resize += new System.EventHandler(this.MacroString_Resize);
            this.tlpMain.ResumeLayout(false);
            this.cmsMacroString.ResumeLayout(false);
            this.tlpPackage.ResumeLayout(false);
            this.tlpPackage.PerformLayout();
            this.tlpQuantity.ResumeLayout(false);
            this.tlpQuantity.PerformLayout();
            this.tlpGrafa4.ResumeLayout(false);
            this.tlpGrafa4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bsCertificate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsCertificateItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.BindingSource bsCertificate;
        private System.Windows.Forms.ContextMenuStrip cmsMacroString;
        private System.Windows.Forms.ToolStripMenuItem mi_font_size_6;
        private System.Windows.Forms.ToolStripMenuItem mi_font_size_7;
        private System.Windows.Forms.ToolStripMenuItem mi_font_size_8;
        private System.Windows.Forms.ToolStripMenuItem mi_font_size_9;
        private System.Windows.Forms.ToolStripMenuItem mi_font_size_10;
        private System.Windows.Forms.ToolStripMenuItem mi_ms_add;
        private System.Windows.Forms.ToolStripMenuItem mi_ms_insert;
        private System.Windows.Forms.ToolStripMenuItem mi_ms_delete;
        private System.Windows.Forms.RichTextBox tbTitle;
        private System.Windows.Forms.RichTextBox tbDocument;
        public System.Windows.Forms.BindingSource bsCertificateItem;
        private System.Windows.Forms.RichTextBox tbCriteria;
        public System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel tlpPackage;
        private System.Windows.Forms.TableLayoutPanel tlpQuantity;
        private System.Windows.Forms.TableLayoutPanel tlpGrafa4;
        private PromptedTextBox tbItemOrder;
        private PromptedTextBox tbPackageCount;
        private PromptedTextBox tbPackageType;
        private PromptedTextBox tbItemCount;
        private ErrorProvider m_ErrorProvider;
    }
}
