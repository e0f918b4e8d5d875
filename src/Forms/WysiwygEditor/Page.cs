using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms.controls;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.Forms.WysiwygEditor
{
    /// <summary>
    /// One sheet of the blank, shown inside the editor's panel. It holds the goods table: the column
    /// captions and below them the rows (msList, one MacroString per sub-item of a good), which
    /// together may take table_height_px. What does not fit goes on to the next page. Tag holds the
    /// form mode (uint), which the rows read.
    /// </summary>
    public class Page : Form
    {
        protected const int PAGE_WIDTH = 980;
        protected const int PAGE_HEIGHT = 1386;
        protected const int PAGE_MARGIN = 20;
        private const int PAGE_GAP = 10;
        private const int CAPTION_HEIGHT = 40;
        /// <summary>
        /// A new row is this high (MacroString.resx), so a page with less room left is full.
        /// </summary>
        private const int NEW_ROW_HEIGHT = 42;
        /// <summary>
        /// Mono's RichTextBox never raises ContentsResized, so there the page reports a box's new
        /// content height to its row itself.
        /// </summary>
        private static readonly bool reportContentsResized = Type.GetType("Mono.Runtime") != null;

        public List<MacroString> msList = new List<MacroString>();
        public int pageNr;
        public int table_height_px;

        protected FrmWysiwygEditor editor;
        protected Certificate certificate;
        private TableLayoutPanel tlpCaptions;
        private FlowLayoutPanel flpTable;
        private bool contentsResizedOn = true;
        private readonly Dictionary<RichTextBox, int> contentHeights = new Dictionary<RichTextBox, int>();
        private MacroString caretRow;
        private string caretField;
        private int caretPos;

        /// <summary>
        /// tableTop is where the goods table begins on the sheet; it runs down to the bottom margin.
        /// </summary>
        protected Page(uint formMode, Certificate certificate, int pageNr, FrmWysiwygEditor editor, int tableTop)
        {
            this.Tag = formMode;
            this.certificate = certificate;
            this.pageNr = pageNr;
            this.editor = editor;
            this.table_height_px = PAGE_HEIGHT - PAGE_MARGIN - tableTop - CAPTION_HEIGHT;
            InitializeComponent(tableTop);
        }

        private void InitializeComponent(int tableTop)
        {
            this.tlpCaptions = new TableLayoutPanel();
            this.flpTable = new FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // tlpCaptions: the columns 4-9 of the blank, as wide as the row's columns
            // 
            this.tlpCaptions.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            this.tlpCaptions.ColumnCount = 6;
            this.tlpCaptions.RowCount = 1;
            this.tlpCaptions.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpCaptions.Location = new Point(PAGE_MARGIN, tableTop);
            this.tlpCaptions.Size = new Size(PAGE_WIDTH - 2 * PAGE_MARGIN, CAPTION_HEIGHT);
            string[] captions = { "4. №", "5. Наименование товара", "6. Количество мест и вид упаковки", "7. Критерий происхождения", "8. Количество товара", "9. Номер и дата счёта-фактуры" };
            int[] widths = { 40, 330, 130, 120, 120, 200 };
            for (int i = 0; i < captions.Length; i++)
            {
                this.tlpCaptions.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, widths[i]));
                this.tlpCaptions.Controls.Add(new Label() { Text = captions[i], Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter }, i, 0);
            }
            // 
            // flpTable: the rows, one below the other
            // 
            this.flpTable.FlowDirection = FlowDirection.TopDown;
            this.flpTable.WrapContents = false;
            this.flpTable.Location = new Point(PAGE_MARGIN, tableTop + CAPTION_HEIGHT);
            this.flpTable.Size = new Size(PAGE_WIDTH - 2 * PAGE_MARGIN, table_height_px);
            // 
            // Page
            // 
            this.BackColor = Color.White;
            this.ClientSize = new Size(PAGE_WIDTH, PAGE_HEIGHT);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Controls.Add(this.flpTable);
            this.Controls.Add(this.tlpCaptions);
            this.Load += new EventHandler(this.Page_Load);
            this.ResumeLayout(false);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            RelocatePage(0);
        }

        /// <summary>
        /// The first page sits at the top of the panel's content, less the scroll offset; every
        /// other page sits below the page before it.
        /// </summary>
        public void RelocatePage(int pageOffset)
        {
            int top = pageNr == 0 ? PAGE_GAP - pageOffset : editor.GetPrevPageLocation(pageNr) + PAGE_HEIGHT + PAGE_GAP;
            this.Location = new Point(PAGE_GAP, top);
        }

        #region rows
        private MacroString NewMacroString(CertificateItem item)
        {
            MacroString ms = new MacroString(this, item, certificate) { Margin = Padding.Empty };
            ms.AttachMacroString(tlpCaptions.ColumnStyles);
            if (reportContentsResized)
            {
                foreach (Control c in ms.tlpMain.Controls)
                {
                    if (c.GetType() == typeof(RichTextBox))
                    {
                        c.TextChanged += new EventHandler(this.RichTextBox_TextChanged);
                    }
                }
            }
            return ms;
        }

        /// <summary>
        /// Adds a new good, empty, after the last one of the certificate.
        /// </summary>
        public void AddMacroString()
        {
            CertificateItem item = new CertificateItem() { Certificate = certificate };
            item.SubItems = new List<CertificateItem> { new CertificateItem(item, item) };
            certificate.Items.Add(item);
            AddMacroString(item.SubItems[0]);
        }

        /// <summary>
        /// The row goes to the end of the page; text that does not fit goes on to the next page.
        /// </summary>
        public void AddMacroString(CertificateItem item)
        {
            MacroString ms = NewMacroString(item);
            msList.Add(ms);
            RenderedTable();
            // A row added to a page already shown is laid out here; Show lays out the others
            ms.tlpMain.PerformLayout();
            FitMacroString(ms);
        }

        public void InsertMacroStringEnd(CertificateItem item)
        {
            AddMacroString(item);
        }

        public void InsertMacroString(CertificateItem item)
        {
            InsertMacroString(item, 0);
        }

        /// <summary>
        /// The row takes the height of its text and pushes the rows below it on to the next page;
        /// what the row still cannot show goes after them.
        /// </summary>
        public void InsertMacroString(CertificateItem item, int index)
        {
            MacroString ms = NewMacroString(item);
            msList.Insert(index, ms);
            RenderedTable();
            MacroStringUtils.SetHeightMacroStringByTextBound(ms);
            if (IsOverflow())
            {
                editor.OnPageContentMaximize(this, EventArgs.Empty);
            }
            FitMacroString(ms);
        }

        /// <summary>
        /// The table shows the rows of msList in their order; rows taken out of msList leave it.
        /// </summary>
        public void RenderedTable()
        {
            flpTable.SuspendLayout();
            foreach (Control c in flpTable.Controls.Cast<Control>().Where(c => !msList.Contains(c as MacroString)).ToList())
            {
                flpTable.Controls.Remove(c);
            }
            for (int i = 0; i < msList.Count; i++)
            {
                if (!flpTable.Controls.Contains(msList[i]))
                {
                    flpTable.Controls.Add(msList[i]);
                }
                flpTable.Controls.SetChildIndex(msList[i], i);
            }
            flpTable.ResumeLayout();
        }

        /// <summary>
        /// The editor changes msList directly and then refreshes the page.
        /// </summary>
        public override void Refresh()
        {
            RenderedTable();
            base.Refresh();
        }

        /// <summary>
        /// Reports the height of each box's text to the row, which grows or shrinks and moves text
        /// to or from the next page as it needs.
        /// </summary>
        private void FitMacroString(MacroString ms)
        {
            foreach (Control c in ms.tlpMain.Controls)
            {
                if (c.GetType() == typeof(RichTextBox))
                {
                    contentHeights.Remove((RichTextBox)c);
                    ReportContentHeight(ms, (RichTextBox)c);
                }
            }
        }

        private void RichTextBox_TextChanged(object sender, EventArgs e)
        {
            ReportContentHeight((MacroString)((Control)sender).Parent.Parent, (RichTextBox)sender);
        }

        /// <summary>
        /// As ContentsResized does, a box's content height is reported only when it has changed,
        /// and only for rows still on this page while the resize handlers are attached.
        /// </summary>
        private void ReportContentHeight(MacroString ms, RichTextBox box)
        {
            int height = MacroStringUtils.GetRichTextBoxHeight(box);
            int reported;
            if (box.TextLength == 0)
            {
                // The row ignores an empty box but for ending a cut's skip; its first text is a
                // change whatever its height.
                contentHeights.Remove(box);
            }
            if (!contentsResizedOn || !msList.Contains(ms) || (contentHeights.TryGetValue(box, out reported) && reported == height))
            {
                return;
            }
            if (box.TextLength > 0)
            {
                contentHeights[box] = height;
            }
            ms.richTextBox_ContentsResized(box, new ContentsResizedEventArgs(new Rectangle(0, 0, box.Width, height)));
        }

        public void RemoveContentsResizedHandlerInString()
        {
            contentsResizedOn = false;
            foreach (MacroString ms in msList)
            {
                ms.RemoveContentsResizedHandlerInString();
            }
        }

        public void AddContentsResizedHandlerInString()
        {
            foreach (MacroString ms in msList)
            {
                ms.AddContentsResizedHandlerInString();
            }
            contentsResizedOn = true;
        }

        /// <summary>
        /// keepItem false also drops the row's sub-item from its good (the row's text has gone to
        /// the neighbouring rows).
        /// </summary>
        public void DeleteMacroString(bool keepItem, MacroString ms)
        {
            CertificateItem item = (CertificateItem)ms.bsCertificateItem.DataSource;
            if (!keepItem)
            {
                item.Parent.SubItems.Remove(item);
            }
            msList.Remove(ms);
            RenderedTable();
        }

        /// <summary>
        /// Takes this page's rows of the good out; with deleteItems their sub-items leave the good
        /// too.
        /// </summary>
        public void FindDeleteMacroString(CertificateItem item, bool deleteItems)
        {
            foreach (MacroString ms in msList.Where(m => ((CertificateItem)m.bsCertificateItem.DataSource).Parent.Equals(item.Parent)).ToList())
            {
                if (deleteItems)
                {
                    item.Parent.SubItems.Remove((CertificateItem)ms.bsCertificateItem.DataSource);
                }
                msList.Remove(ms);
            }
            RenderedTable();
        }

        /// <summary>
        /// Deletes the good: a good left without sub-items is removed from the certificate when the
        /// editor collapses its goods.
        /// </summary>
        public void FindDeleteGood(CertificateItem item)
        {
            FindDeleteMacroString(item, true);
            item.Parent.SubItems.Clear();
        }
        #endregion

        #region room on the page
        public bool IsFull()
        {
            return table_height_px - GetWholeTableHeight() < NEW_ROW_HEIGHT;
        }

        public bool IsEmpty()
        {
            return msList.Count == 0;
        }

        public bool IsOverflow()
        {
            return GetWholeTableHeight() > table_height_px;
        }

        public int GetWholeTableHeight()
        {
            return msList.Sum(m => m.Height);
        }

        /// <summary>
        /// A row may take the room below the rows above it: the rows below are pushed on to the
        /// next page.
        /// </summary>
        public int GetFreeSpaceForThisString(MacroString ms)
        {
            return table_height_px - msList.TakeWhile(m => m != ms).Sum(m => m.Height);
        }

        /// <summary>
        /// The room left when every row is as high as its text needs, so a row whose text has just
        /// shrunk counts with its new height.
        /// </summary>
        public int GetFreeSpaceForText(string fieldName)
        {
            int height = 0;
            foreach (MacroString ms in msList)
            {
                int rowHeight = ms.MinimumSize.Height;
                foreach (Control c in ms.tlpMain.Controls)
                {
                    if (c.GetType() == typeof(RichTextBox))
                    {
                        rowHeight = Math.Max(rowHeight, MacroStringUtils.GetRichTextBoxHeight((RichTextBox)c));
                    }
                }
                height += rowHeight;
            }
            return table_height_px - height;
        }

        /// <summary>
        /// Whether one more line of the field fits below the last row.
        /// </summary>
        public bool IsFreeSpaceForTextOnPage(string fieldName)
        {
            return msList.Count > 0 && table_height_px - GetWholeTableHeight() >= MacroStringUtils.GetRichTextBoxHeightLines(msList[msList.Count - 1], fieldName, 1);
        }
        #endregion

        #region neighbours
        /// <summary>
        /// The sub-item that follows the given one in its good, or null.
        /// </summary>
        public CertificateItem GetNextSubItem(CertificateItem item)
        {
            IList<CertificateItem> subItems = item.Parent.SubItems;
            int index = subItems.IndexOf(item);
            return index >= 0 && index + 1 < subItems.Count ? subItems[index + 1] : null;
        }

        /// <summary>
        /// The first row of the page after pageNr, or null.
        /// </summary>
        public MacroString GetNextMacroString(int pageNr)
        {
            Page next = editor.GetPageByNr(pageNr + 1);
            return next == null || next.msList.Count == 0 ? null : next.msList[0];
        }

        public MacroString GetPrevMacroString(MacroString ms)
        {
            int index = msList.IndexOf(ms);
            return index > 0 ? msList[index - 1] : null;
        }

        private MacroString GetMacroString(CertificateItem item)
        {
            return msList.FirstOrDefault(m => m.bsCertificateItem.DataSource == item);
        }
        #endregion

        #region moving text on
        /// <summary>
        /// The row of item has given up text of one field: the row takes the height of what is left,
        /// and the text goes to the top of the good's row on the next page, a new sub-item of the
        /// good when that page does not begin with its next one.
        /// </summary>
        public void TransferOnNextPage(int pageNr, string fieldName, string text, CertificateItem item)
        {
            MacroString ms = GetMacroString(item);
            if (ms != null)
            {
                MacroStringUtils.SetHeightMacroStringByTextBound(ms);
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Page nextPage = editor.GetNextPageByNr(pageNr);
            CertificateItem nextSubItem = GetNextSubItem(item);
            if (nextSubItem != null && nextPage.msList.Count > 0 && nextPage.msList[0].bsCertificateItem.DataSource == nextSubItem)
            {
                nextPage.msList[0].AddValueBegin(fieldName, text);
                return;
            }
            CertificateItem subItem = new CertificateItem() { Parent = item.Parent, Certificate = item.Certificate };
            typeof(CertificateItem).GetProperty(fieldName).SetValue(subItem, text, null);
            item.Parent.SubItems.Insert(item.Parent.SubItems.IndexOf(item) + 1, subItem);
            nextPage.InsertMacroString(subItem);
        }

        /// <summary>
        /// The whole row goes to the next page, joined with the good's row there.
        /// </summary>
        public void TransferItemOnNextPage(int pageNr, CertificateItem item)
        {
            MacroString ms = GetMacroString(item);
            if (ms != null)
            {
                editor.MergeAndTransferMacroStringOnNextPage(this, ms);
            }
        }
        #endregion

        #region row events
        /// <summary>
        /// The row's text needs more than the room below the rows above it (e.Available_size). The
        /// rows below go on to the next page, and then the text below that room, so it comes first
        /// there.
        /// </summary>
        public void OnMacroStringMaximize(object sender, MacroStringEventArgs e)
        {
            MacroString ms = (MacroString)sender;
            bool isTransfered = false;
            for (int i = msList.Count - 1; i > msList.IndexOf(ms); i--)
            {
                if (isTransfered)
                {
                    editor.TransferMacroStringOnNextPage(this, msList[i]);
                }
                else
                {
                    editor.MergeAndTransferMacroStringOnNextPage(this, msList[i]);
                    isTransfered = true;
                }
            }
            // The row measures its text in lines of MacroStringUtils' height, which may differ a
            // little from the lines the box draws, so the text is cut at the top of the first line
            // that does not fit by that measure. The box finds a point only where it shows it: the
            // row takes the room, and the box shows its text from the top.
            ms.Height = e.Available_size;
            RichTextBox box = ms.tlpMain.Controls.OfType<RichTextBox>().First(c => (string)c.Tag == e.FieldName);
            box.Select(0, 0);
            box.ScrollToCaret();
            int border = MacroStringUtils.GetRichTextBoxHeightLines(box, 0);
            int lines = (e.Available_size - border) / (MacroStringUtils.GetRichTextBoxHeightLines(box, 1) - border);
            string text = lines == 0 ? string.Empty
                : ms.GetTransferTextForMaximize(e.FieldName, box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(lines)).Y);
            TransferOnNextPage(pageNr, e.FieldName, text, (CertificateItem)ms.bsCertificateItem.DataSource);
        }

        public void OnAfterMacroStringMaximize(object sender, AfterMacroStringSizeChangeEventArgs e)
        {
            editor.OnPageContentMaximize(this, e);
        }

        /// <summary>
        /// Text is pulled back once the row has its new height (OnAfterMacroStringMinimize); the
        /// caret is kept where it was.
        /// </summary>
        public void OnMacroStringMinimize(object sender, MacroStringMinimizeEventArgs e)
        {
            caretRow = (MacroString)sender;
            caretField = e.FieldName;
            caretPos = e.Current_cursor_pos;
        }

        /// <summary>
        /// The editor pulls back one row, or a part of it, from the next page at a time: it is asked
        /// again while whole rows come back.
        /// </summary>
        public void OnAfterMacroStringMinimize(object sender, AfterMacroStringSizeChangeEventArgs e)
        {
            MacroString next;
            do
            {
                next = GetNextMacroString(pageNr);
                editor.OnPageContentMinimize(this, e);
            } while (next != null && next != GetNextMacroString(pageNr));
            if (caretRow == sender)
            {
                // SetSelection places the caret before the given position.
                caretRow.SetSelection(caretField, caretPos + 1);
            }
            caretRow = null;
        }

        public void OnMacroStringFontChange(object sender, MacroStringFontChangeEventArgs e)
        {
            editor.OnPageFontChange(this, e);
        }

        public void OnDeleteGood(object sender, EventArgs e)
        {
            editor.OnDeleteGood(this, new DeleteMacroStringEventArgs((MacroString)sender));
        }

        /// <summary>
        /// A new good goes after the last one, on the last page or a new one after it.
        /// </summary>
        public void OnAddMacroString(object sender, EventArgs e)
        {
            Page last = editor.GetLastPage();
            if (last.IsFull())
            {
                last = editor.AddNewPage();
            }
            last.AddMacroString();
        }

        public void OnInsertMacroStringBefore(object sender, EventArgs e)
        {
            editor.OnInsertMacroStringOnPageBefore(this, new InsertMacroStringBeforeEventArgs((MacroString)sender));
        }

        public void OnRichTextBox_MouseWheel(object sender, MouseEventArgs e)
        {
            editor.mainPanel_ScrollMouseWheel(sender, e);
        }
        #endregion

        /// <summary>
        /// Every row is checked, even after one fails, so that each marks its wrong fields.
        /// </summary>
        public virtual bool ValidatePage()
        {
            bool valid = true;
            foreach (MacroString ms in msList)
            {
                if (!ms.ValidateString())
                {
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Only the first page holds the expertises.
        /// </summary>
        public virtual IList<Expertise> GetExpertiseList()
        {
            return new List<Expertise>();
        }
    }
}
