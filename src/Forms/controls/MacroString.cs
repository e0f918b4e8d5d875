/*
 * Edits one certificate item as a row of fields: three multi-line rich text boxes (Title, Origin,
 * Documents) and four single-line prompted boxes, each with its Text bound to the item and its
 * Font bound to a size string on the certificate. The owning page subscribes to the events raised
 * here. When a rich text box's content grows or shrinks, richTextBox_ContentsResized resizes the
 * row and raises maximize/minimize events, so the page can move text between rows and pages
 * through GetTransferText, GetTransferTextForMaximize, GetTransferTextForMinimize, AddValueBegin
 * and AddValueEnd. Text moved out is selected and cut via CuttingText, which sets the shared skip
 * flag so the resize caused by that cut raises no events, and which deletes the row through the
 * page once every rich text box is empty. A shared context menu offers font sizes, row
 * add/insert/delete, per-field reference pickers and clipboard actions.
 */
using log4net.Core;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.command;
using JalvaTor.Brivaria_certificate.Forms.events;
using JalvaTor.Brivaria_certificate.Forms.messages;
using JalvaTor.Brivaria_certificate.Forms.reference;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Brivaria_certificate.util.exception;
using JalvaTor.Brivaria_certificate.util.settings;
using JalvaTor.Brivaria_certificate.Forms.WysiwygEditor;
using JalvaTor.Framework.exception;
using log4net;

namespace JalvaTor.Brivaria_certificate.Forms.controls
{
    public partial class MacroString : UserControl
    {
        /// <summary>
        /// Win32 call that returns the handle of the window currently holding the clipboard open;
        /// only getOpenClipboardWindowText uses it.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetOpenClipboardWindow();

        /// <summary>
        /// Copies up to count characters of the given window's title into text.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int GetWindowText(int hwnd, StringBuilder text, int count);

        /// <summary>
        /// Point size used when a bound size string is empty and when a font menu item has no Tag.
        /// </summary>
        private const float DEFAULT_FONT_SIZE = 10;
        private const int TEXT_PADDING = 5;
        /// <summary>
        /// Page that hosts this row. It supplies the font family, free-space queries, page
        /// transfers and row deletion, and it receives the events wired by the Attach methods; it
        /// stays null when the two-argument constructor is used.
        /// </summary>
        public JalvaTor.Brivaria_certificate.Forms.WysiwygEditor.Page owner;
        /// <summary>
        /// Clipboard text saved by CuttingText before a Cut and put back afterwards; it is reset to
        /// empty only after a successful restore.
        /// </summary>
        private string clipboard = "";
        /// <summary>
        /// Reference menu items built in SetupControls rather than by the designer, and shown or
        /// hidden per field in cmsMacroString_Opening.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem mi_choose_packageType;
        private System.Windows.Forms.ToolStripMenuItem mi_choose_good;
        private System.Windows.Forms.ToolStripMenuItem mi_choose_criteria;
        private System.Windows.Forms.ToolStripMenuItem mi_add_packageType;
        private System.Windows.Forms.ToolStripMenuItem mi_add_good;
        /// <summary>
        /// Set true by CuttingText just before it cuts, so the ContentsResized that the cut
        /// triggers resizes the row without raising the maximize/minimize events; each normal exit
        /// of richTextBox_ContentsResized, MaximizeCtrl and MinimizeCtrl clears it again.
        /// </summary>
        public bool skip;

        public MacroString()
        {
            // Sets the culture of the whole calling thread, not just of this control. It has to
            // come before InitializeComponent so that ApplyResources loads resources for that UI
            // culture, and it also decides how float.Parse reads font sizes in FontFormat and the
            // menu handlers.
            SetCultureInfo(Program.appSettings.Culture);
            InitializeComponent();
            // Wheel scrolling in the three rich text boxes is forwarded to the page through
            // richTextBox_MouseWheel; the single-line prompted boxes are not hooked.
            tbTitle.MouseWheel += richTextBox_MouseWheel;
            tbCriteria.MouseWheel += richTextBox_MouseWheel;
            tbDocument.MouseWheel += richTextBox_MouseWheel;
        }

        /// <summary>
        /// Builds and binds a row without an owner page. SetMacroString is not run, so every field
        /// stays enabled, and members that read owner need it assigned first.
        /// </summary>
        public MacroString(CertificateItem item, Certificate certificate)
            : this()
        {
            SetupControls(item, certificate);           
        }

        public MacroString(JalvaTor.Brivaria_certificate.Forms.WysiwygEditor.Page owner, CertificateItem item, Certificate certificate)
            : this()
        {
            this.owner = owner;
            // The bindings may format at once (Mono does), and FontFormat reads owner.Font.
            SetupControls(item, certificate);
            // Runs after binding so the enabled state follows the page's Tag.
            SetMacroString();
        }

        /// <summary>
        /// Subscribes the page to all eight events. Attaching the same row twice gives its size
        /// events two handlers, and richTextBox_ContentsResized then throws on the next content
        /// resize.
        /// </summary>
        public void AttachMacroString(TableLayoutColumnStyleCollection columnStyles) 
        {
            this.MacroStringMaximize += owner.OnMacroStringMaximize;
            this.AfterMacroStringMaximize += owner.OnAfterMacroStringMaximize;
            this.AfterMacroStringMinimize += owner.OnAfterMacroStringMinimize;
            this.MacroStringFontChange += owner.OnMacroStringFontChange;
            this.MacroStringMinimize += owner.OnMacroStringMinimize;
            this.DeleteGood += owner.OnDeleteGood;
            this.AddMacroString += owner.OnAddMacroString;
            this.InsertMacroStringBefore += owner.OnInsertMacroStringBefore;
        }

        /// <summary>
        /// Copies the page's column widths into tlpMain by position, so columnStyles must not have
        /// more entries than tlpMain has columns. It then subscribes the page only to the font,
        /// delete, add and insert events; content resizes still change Height, but the
        /// maximize/minimize events reach no handler.
        /// </summary>
        public void AttachMacroStringWithoutEvents(TableLayoutColumnStyleCollection columnStyles)
        {
            int i = 0;
            foreach (ColumnStyle c in columnStyles)
            {
                this.tlpMain.ColumnStyles[i].SizeType = c.SizeType;
                this.tlpMain.ColumnStyles[i].Width = c.Width;
                i++;
            }
            this.MacroStringFontChange += owner.OnMacroStringFontChange;
            this.DeleteGood += owner.OnDeleteGood;
            this.AddMacroString += owner.OnAddMacroString;
            this.InsertMacroStringBefore += owner.OnInsertMacroStringBefore;
        }

        private void SetCultureInfo(string culture)
        {         
            System.Globalization.CultureInfo culInfo = new System.Globalization.CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = culInfo;
            Thread.CurrentThread.CurrentUICulture = culInfo;
        }

        /// <summary>
        /// Turns every field and the context menu on or off by the page's Tag: they are enabled
        /// only when Tag is below 3, so Tag 2 enables them and Tag 3 disables them. With no owner
        /// or no Tag the current state is left as it is.
        /// </summary>
        private void SetMacroString()
        {
            if (this.owner == null)
            {
                return;
            }
            if (this.owner.Tag == null)
            {
                return;
            }

            // Tag is unboxed as uint, so a Tag holding any other type, int included, throws
            // InvalidCastException.
            tbItemOrder.Enabled = (uint)(owner.Tag) < 3;
            tbPackageCount.Enabled = (uint)(owner.Tag) < 3;
            tbPackageType.Enabled = (uint)(owner.Tag) < 3;
            tbTitle.Enabled = (uint)(owner.Tag) < 3;
            tbCriteria.Enabled = (uint)(owner.Tag) < 3;
            tbItemCount.Enabled = (uint)(owner.Tag) < 3;
            tbDocument.Enabled = (uint)(owner.Tag) < 3;
            this.cmsMacroString.Enabled = (uint)(owner.Tag) < 3;
        }

        /// <summary>
        /// Format handler of every Font binding. It turns the certificate's size string into a Font
        /// in the page's font family: an empty or null value gives DEFAULT_FONT_SIZE, otherwise the
        /// string is parsed with the thread culture, so "8" yields an 8 pt font and a non-numeric
        /// string throws FormatException.
        /// </summary>
        private void FontFormat(object sender, ConvertEventArgs cevent)
        {
            // Conversions to any other target type pass through untouched.
            if (cevent.DesiredType != typeof(Font))
            {
                return;
            }
            if (string.IsNullOrEmpty((string)cevent.Value))
            {
                cevent.Value = new Font(owner.Font.FontFamily, DEFAULT_FONT_SIZE);                
            }
            else
            {
                cevent.Value = new Font(owner.Font.FontFamily, float.Parse((string)cevent.Value));
            }
        }

        /// <summary>
        /// Parse handler, the reverse of FontFormat: it writes the control's font size back as a
        /// string in the thread culture, so a 9 pt font stores "9".
        /// </summary>
        private void FontSizeParse(object sender, ConvertEventArgs cevent)
        {
            if (cevent.DesiredType != typeof(string))
            {
                return;
            }
            cevent.Value = ((Font)cevent.Value).Size.ToString();
        }
      
        /// <summary>
        /// Raised by MaximizeCtrl when the content would need more height than the page has free;
        /// it carries the field Tag and the free height.
        /// </summary>
        public delegate void MacroStringMaximizeEventHandler(object sender, MacroStringEventArgs e);
        public event MacroStringMaximizeEventHandler MacroStringMaximize;
        protected virtual void OnMacroStringMaximize(String fieldName, int available_size)
        {
            if (MacroStringMaximize != null)
            {
                MacroStringMaximize(this, new MacroStringEventArgs(fieldName, available_size));
            }
        }

        /// <summary>
        /// Raised after every maximize, whether or not the height had to be capped.
        /// </summary>
        public delegate void AfterMacroStringMaximizeEventHandler(object sender, AfterMacroStringSizeChangeEventArgs e);
        public event AfterMacroStringMaximizeEventHandler AfterMacroStringMaximize;
        protected virtual void OnAfterMacroStringMaximize(String fieldName)
        {
            if (AfterMacroStringMaximize != null)
            {
                AfterMacroStringMaximize(this, new AfterMacroStringSizeChangeEventArgs(fieldName));
            }
        }

        /// <summary>
        /// Raised by mi_font_size_Click with the chosen size and the Tag of the field the menu was
        /// opened on.
        /// </summary>
        public delegate void MacroStringFontChangeEventHandler(object sender, MacroStringFontChangeEventArgs e);
        public event MacroStringFontChangeEventHandler MacroStringFontChange;
        protected virtual void OnMacroStringFontChange(float newFontSize, String fieldName)
        {
            if (MacroStringFontChange != null)
            {
                MacroStringFontChange(this, new MacroStringFontChangeEventArgs(newFontSize, fieldName));
            }
        }

        /// <summary>
        /// Raised at the end of MinimizeCtrl unless a cut is in progress.
        /// </summary>
        public delegate void AfterMacroStringMinimizeEventHandler(object sender, AfterMacroStringSizeChangeEventArgs e);
        public event AfterMacroStringMinimizeEventHandler AfterMacroStringMinimize;
        protected virtual void OnAfterMacroStringMinimize(String fieldName)
        {
            if (AfterMacroStringMinimize != null)
            {
                AfterMacroStringMinimize(this, new AfterMacroStringSizeChangeEventArgs(fieldName));
            }
        }

        /// <summary>
        /// Raised by MinimizeCtrl when the page has at least one line of free space for the field;
        /// it carries the Tag, how far the content shrank and the caret position.
        /// </summary>
        public delegate void MacroStringMinimizeEventHandler(object sender, MacroStringMinimizeEventArgs e);
        public event MacroStringMinimizeEventHandler MacroStringMinimize;
        protected virtual void OnMacroStringMinimize(String fieldName, int available_size, int current_cursor_pos)
        {
            if (MacroStringMinimize != null)
            {
                MacroStringMinimize(this, new MacroStringMinimizeEventArgs(fieldName, available_size, current_cursor_pos));
            }
        }
       
        /// <summary>
        /// This event and the next two are relayed unchanged from the row menu items mi_ms_delete,
        /// mi_ms_add and mi_ms_insert.
        /// </summary>
        public delegate void DeleteGoodEventHandler(object sender, EventArgs e);
        public event DeleteGoodEventHandler DeleteGood;
        protected virtual void OnDeleteGood()
        {
            if (DeleteGood != null)
            {
                DeleteGood(this, new EventArgs());
            }
        }

        public delegate void AddMacroStringEventHandler(object sender, EventArgs e);
        public event AddMacroStringEventHandler AddMacroString;
        protected virtual void OnAddMacroString()
        {
            if (AddMacroString != null)
            {
                AddMacroString(this, new EventArgs());
            }
        }

        public delegate void InsertMacroStringBeforeEventHandler(object sender, EventArgs e);
        public event InsertMacroStringBeforeEventHandler InsertMacroStringBefore;
        protected virtual void OnInsertMacroStringBefore()
        {
            if (InsertMacroStringBefore != null)
            {
                InsertMacroStringBefore(this, new EventArgs());
            }
        }

        /// <summary>
        /// Points both binding sources at the data, then binds each field's Font to a size string
        /// on the certificate and its Text to a property of the item. Call it once per instance: a
        /// second call would add a second binding for the same control property, which
        /// DataBindings.Add rejects with ArgumentException.
        /// </summary>
        public void SetupControls(CertificateItem item, Certificate certificate)
        {
            this.bsCertificate.DataSource = certificate;
            this.bsCertificateItem.DataSource = item;

            // Each Font binding gets the FontFormat/FontSizeParse pair. The size keys differ per
            // field: ItemOrder uses FSize4, Title FSize5, both package boxes share FSize6, Origin
            // uses FSize7, ItemCount FSize8 and Documents FSize9.
            Binding bindingFont = new Binding("Font", bsCertificate, "FSize4",
                                                       false, DataSourceUpdateMode.OnPropertyChanged);
            bindingFont.Format += new ConvertEventHandler(FontFormat);
            bindingFont.Parse += new ConvertEventHandler(FontSizeParse);
            tbItemOrder.DataBindings.Add(bindingFont);
            tbItemOrder.DataBindings.Add("Text", bsCertificateItem, "itemOrder", false, DataSourceUpdateMode.OnPropertyChanged);

            bindingFont = new Binding("Font", bsCertificate, "FSize6",
                                                 false, DataSourceUpdateMode.OnPropertyChanged);
            bindingFont.Format += new ConvertEventHandler(FontFormat);
            bindingFont.Parse += new ConvertEventHandler(FontSizeParse);
            tbPackageType.DataBindings.Add(bindingFont);
            tbPackageType.DataBindings.Add("Text", bsCertificateItem, "PackageType", false, DataSourceUpdateMode.OnPropertyChanged);

            bindingFont = new Binding("Font", bsCertificate, "FSize6",
                                                 false, DataSourceUpdateMode.OnPropertyChanged);
            bindingFont.Format += new ConvertEventHandler(FontFormat);
            bindingFont.Parse += new ConvertEventHandler(FontSizeParse);
            tbPackageCount.DataBindings.Add(bindingFont);
            tbPackageCount.DataBindings.Add("Text", bsCertificateItem, "PackageCount", false, DataSourceUpdateMode.OnPropertyChanged);

            bindingFont = new Binding("Font", bsCertificate, "FSize5",
                                                  false, DataSourceUpdateMode.OnPropertyChanged);
            bindingFont.Format += new ConvertEventHandler(FontFormat);
            bindingFont.Parse += new ConvertEventHandler(FontSizeParse);
            tbTitle.DataBindings.Add(bindingFont);
            // The three rich text boxes write their Text only on validation, unlike the
            // single-line boxes, so code that changes their text programmatically calls WriteValue
            // itself to push the text to the item.
            tbTitle.DataBindings.Add("Text", bsCertificateItem, "Title", false, DataSourceUpdateMode.OnValidation);

            bindingFont = new Binding("Font", bsCertificate, "FSize7",
                                                 false, DataSourceUpdateMode.OnPropertyChanged);
            bindingFont.Format += new ConvertEventHandler(FontFormat);
            bindingFont.Parse += new ConvertEventHandler(FontSizeParse);
            tbCriteria.DataBindings.Add(bindingFont);
            tbCriteria.DataBindings.Add("Text", bsCertificateItem, "Origin", false, DataSourceUpdateMode.OnValidation);

            bindingFont = new Binding("Font", bsCertificate, "FSize8",
                                                 false, DataSourceUpdateMode.OnPropertyChanged);
            bindingFont.Format += new ConvertEventHandler(FontFormat);
            bindingFont.Parse += new ConvertEventHandler(FontSizeParse);
            tbItemCount.DataBindings.Add(bindingFont);
            tbItemCount.DataBindings.Add("Text", bsCertificateItem, "ItemCount", false, DataSourceUpdateMode.OnPropertyChanged);

            bindingFont = new Binding("Font", bsCertificate, "FSize9",
                                                 false, DataSourceUpdateMode.OnPropertyChanged);
            bindingFont.Format += new ConvertEventHandler(FontFormat);
            bindingFont.Parse += new ConvertEventHandler(FontSizeParse);
            tbDocument.DataBindings.Add(bindingFont);
            tbDocument.DataBindings.Add("Text", bsCertificateItem, "Documents", false, DataSourceUpdateMode.OnValidation);

            // The extra menu items are created here, with their names and captions taken from
            // resources. The three choose items share the name and resource key mi_choose and the
            // two add items share mi_add, so a lookup by name cannot tell them apart.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacroString));

            this.mi_choose_packageType = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_choose_packageType.Click += new System.EventHandler(this.mi_choose_packageType_Click);
            this.mi_choose_packageType.Name = "mi_choose";
            resources.ApplyResources(this.mi_choose_packageType, "mi_choose");

            this.mi_choose_good = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_choose_good.Click += new System.EventHandler(this.mi_choose_good_Click);
            this.mi_choose_good.Name = "mi_choose";
            resources.ApplyResources(this.mi_choose_good, "mi_choose");

            this.mi_choose_criteria = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_choose_criteria.Click += new System.EventHandler(this.mi_choose_criteria_Click);
            this.mi_choose_criteria.Name = "mi_choose";
            resources.ApplyResources(this.mi_choose_criteria, "mi_choose");

            this.mi_add_packageType = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_add_packageType.Click += new System.EventHandler(this.mi_add_packageType_Click);
            this.mi_add_packageType.Name = "mi_add";
            resources.ApplyResources(this.mi_add_packageType, "mi_add");

            this.mi_add_good = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_add_good.Click += new System.EventHandler(this.mi_add_good_Click);
            this.mi_add_good.Name = "mi_add";
            resources.ApplyResources(this.mi_add_good, "mi_add");

            // Each Insert at index 0 pushes the earlier ones down. The menu therefore opens with
            // add good, add package type, choose criteria, choose good and choose package type,
            // followed by the designer items.
            this.cmsMacroString.Items.Insert(0, this.mi_choose_packageType);
            this.cmsMacroString.Items.Insert(0, this.mi_choose_good);
            this.cmsMacroString.Items.Insert(0, this.mi_choose_criteria);
            this.cmsMacroString.Items.Insert(0, this.mi_add_packageType);
            this.cmsMacroString.Items.Insert(0, this.mi_add_good);
        }
        
        #region methods for maximize and minimize
        /// <summary>
        /// Handles content that got shorter. It stops and clears skip when the page reports no free
        /// space for this field or when MacroStringUtils finds no font to measure. Otherwise it may
        /// ask the page to pull text back, then recomputes Height and reports completion.
        /// </summary>
        private void MinimizeCtrl(int newSize, int offset, RichTextBox sender)
        {
            int free_space = owner.GetFreeSpaceForText((string)sender.Tag);
            if (free_space <= 0)
            {
                skip = false;
                return;
            }

            string transfer_font = MacroStringUtils.GetColumnNameMaximumHeightFont(this);
            if (string.IsNullOrEmpty(transfer_font))
            {
                skip = false;
                return;
            }

            // One line in that font is the least free space worth refilling. Below that amount, or
            // while a cut is in progress, the minimize event is not raised.
            int minimal_line_size = MacroStringUtils.GetRichTextBoxHeightLines(this, transfer_font, 1);
            if (free_space >= minimal_line_size && !skip)
            {
                OnMacroStringMinimize((string)sender.Tag, offset, sender.SelectionStart);
            }
            // Height becomes the largest of each rich text box's measured height (each raised to
            // at least newSize), 36 for the single-line columns, and MinimumSize. For example,
            // title 60, criteria 20, documents 30, newSize 40 and minimum 36 give 60.
            int titleSize = System.Math.Max(MacroStringUtils.GetRichTextBoxHeight(this.tbTitle), newSize);
            int itemSize = 36;
            int criteriaSize = System.Math.Max(MacroStringUtils.GetRichTextBoxHeight(this.tbCriteria), newSize);
            int docSize = System.Math.Max(MacroStringUtils.GetRichTextBoxHeight(this.tbDocument), newSize);

            this.Height = System.Math.Max(
                            System.Math.Max(
                                System.Math.Max(itemSize,titleSize),
                                System.Math.Max(criteriaSize, 36)
                            )
                            , System.Math.Max(docSize,this.MinimumSize.Height)
            );                    
            if (!skip)
            {
                OnAfterMacroStringMinimize((string)sender.Tag);
            }

            skip = false;
        }

        /// <summary>
        /// Handles content that got taller. During a cut the new height is applied as is; otherwise
        /// it is capped at the page's free space for this row. For example, newSize 120 with 80
        /// free sets Height to 80 and raises MacroStringMaximize with 80 so the page can deal with
        /// the overflow.
        /// </summary>
        private void MaximizeCtrl(int newSize, RichTextBox sender)
        {
            if (skip == true)
            {
                this.Height = newSize;
            }
            else
            {
                int free = owner.GetFreeSpaceForThisString(this);
                if (newSize > free)
                {
                    OnMacroStringMaximize((string)sender.Tag, free);
                    this.Height = free;
                }
                else
                {
                    this.Height = newSize;
                }
            }
            OnAfterMacroStringMaximize((string)sender.Tag);
            skip = false;
        }
        #endregion

        /// <summary>
        /// Removes and returns the text at the start of the named rich text box that fits into
        /// offset pixels, counted in whole lines. Only the three rich text boxes can match, because
        /// the type test is exact and the prompted boxes sit inside nested panels; any other name
        /// gives an empty string.
        /// </summary>
        public string GetTransferText(string fieldName, int offset)
        {
            foreach (Control item in tlpMain.Controls)
            {
                if (item.Tag != null && ((string)item.Tag).Equals(fieldName) && item.GetType().Equals(typeof(RichTextBox)))
                {
                    if (string.IsNullOrEmpty(item.Text))
                    {
                        return string.Empty;
                    }

                    int line_h = MacroStringUtils.GetRichTextBoxHeightLines((RichTextBox)item,  1);
                    if (offset < line_h)
                    {
                        return string.Empty;
                    }

                    // Counts the whole lines that fit, rounded down: offset 45 with a 15 px line
                    // gives 3.
                    int lines = offset / line_h;
                    
                    int max_point_h = MacroStringUtils.GetRichTextBoxHeightLines((RichTextBox)item, lines);
                    // Probes at the right edge, one line height above the helper's height for that
                    // many lines, so the probe lands inside the last whole line and finds the last
                    // character that fits.
                    int char_index_from_pos = ((RichTextBox)item).GetCharIndexFromPosition(new Point(item.Width, max_point_h - line_h));
                    int int_line = ((RichTextBox)item).GetLineFromCharIndex(char_index_from_pos);

                    string result = string.Empty;

                    //Если передача целиком все оставшиеся строки
                    if (int_line == ((RichTextBox)item).Lines.Count() - 1)
                    {
                        result = item.Text.Substring(0);
                        ((RichTextBox)item).Select(0, ((RichTextBox)item).TextLength);
                    }
                    else //Если передается только часть
                    {
                        // Returns the text before the probed character. If a newline sits at that
                        // index it is selected too, so it is cut away with the moved part but is
                        // not part of the result.
                        result = item.Text.Substring(0, char_index_from_pos);
                        if (item.Text[char_index_from_pos].Equals('\n'))
                        {
                            ((RichTextBox)item).Select(0, char_index_from_pos + 1);
                        }
                        else
                        {
                            ((RichTextBox)item).Select(0, char_index_from_pos);
                        }
                    }

                    if (result.EndsWith("\n"))
                    {
                        result = result.Substring(0, result.Length - 1);
                    }

                    // The cut goes through CuttingText, so the user's clipboard is kept, and the
                    // row may be deleted if this left every rich text box empty.
                    CuttingText((RichTextBox)item);

                    return result;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Cuts the current selection while keeping the user's clipboard. It saves any clipboard
        /// text, sets skip so the resulting ContentsResized raises no events, cuts, puts the saved
        /// text back, pushes the new Text to the item, and asks the page to delete this row when
        /// all rich text boxes are now empty.
        /// </summary>
        private void CuttingText(RichTextBox richTextBox)
        {
            try
            {
                // ContainsText, as Mono's GetDataObject gives null for an empty clipboard.
                if (Clipboard.ContainsText())
                {
                    //Необходимо сохранить содержимое буфера обмена, так как оно будет изменено 
                    clipboard = (string)Clipboard.GetDataObject().GetData(DataFormats.Text);
                }
            }
            catch (Exception ex)
            {
                // A failure to read the clipboard is shown to the user but does not stop the cut.
                ErrorMessage.Show(ex.StackTrace, ex);
            }
          
            // Set before Cut so that the resize Cut causes already sees the flag.
            this.skip = true;
            richTextBox.Cut();
            // When nothing was saved, the cut text stays on the clipboard.
            if(!string.IsNullOrEmpty(clipboard))
            {
                try
                {
                    // Passing false means the restored text is not kept on the clipboard after the
                    // application exits.
                    Clipboard.SetDataObject(new DataObject(DataFormats.Text, clipboard), false);
                    clipboard = "";
                }
                catch (Exception)
                {
                    // If the restore fails, the title of the window holding the clipboard is read;
                    // the restore is not retried and the field keeps the saved text.
                    getOpenClipboardWindowText();
                }
            }
            // Cut changes Text without validation, so the OnValidation binding is written by hand.
            richTextBox.DataBindings["Text"].WriteValue();

            if (MacroStringIsEmpty())
            {
                owner.DeleteMacroString(false, this);
            }
        }

        /// <summary>
        /// Returns the title of the window that has the clipboard open, read into a 501-character
        /// buffer with a limit of 500.
        /// </summary>
        private string getOpenClipboardWindowText()
        {
            IntPtr hWnd = GetOpenClipboardWindow();
            StringBuilder title = new StringBuilder(501);
            GetWindowText(hWnd.ToInt32(), title, 500);
            return title.ToString();
        }

        /// <summary>
        /// True when every RichTextBox or plain TextBox directly in tlpMain is empty. The prompted
        /// boxes are nested in their own panels and are not of exactly those types, so only Title,
        /// Origin and Documents count.
        /// </summary>
        private bool MacroStringIsEmpty()
        {
            foreach (Control item in tlpMain.Controls)
            {
                if (item.GetType().Equals(typeof(RichTextBox)) || item.GetType().Equals(typeof(TextBox)))
                {
                    if (!string.IsNullOrEmpty(item.Text))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Removes and returns the tail of sender, starting at the row found at y = freeSpace, or
        /// at the box's own height when freeSpace is not positive. It returns an empty string for
        /// empty text or when that row starts at index 0.
        /// </summary>
        private string GetTransferText(RichTextBox sender, int freeSpace)
        {
            int index = sender.GetCharIndexFromPosition(new Point(0, ((freeSpace <= 0) ? sender.Height : freeSpace)));
            if (string.IsNullOrEmpty(sender.Text) || index == 0)
            {
                return string.Empty;
            }

            string transfer_text = string.Empty;

            // A row that starts on a newline is taken from that newline. Otherwise the cut starts
            // one character earlier, so the separator before the row goes too; for example, a row
            // beginning at index 12 moves the text from index 11 on.
            if (sender.Text[index].Equals('\n'))
            {
                sender.Select(index, sender.TextLength - index + 1);
                transfer_text = sender.Text.Substring(index);
            }
            else
            {
                sender.Select(index - 1, sender.TextLength - index + 1);
                transfer_text = sender.Text.Substring(index - 1);
            }

            //Если первый перевоход строки, то его нужно удалить
            if (transfer_text.Length > 1 && transfer_text.StartsWith("\n"))
            {
                transfer_text = transfer_text.Substring(1);
            }
            
            CuttingText(sender);

            return transfer_text;
        }

        /// <summary>
        /// Looks up the named rich text box and moves its tail beyond freeSpace out through
        /// GetTransferText. Unknown names, names of non-rich-text fields and empty fields give an
        /// empty string.
        /// </summary>
        public string GetTransferTextForMaximize(string fieldName, int freeSpace)
        {
            foreach (Control item in tlpMain.Controls)
            {
                if (item.Tag != null && ((string)item.Tag).Equals(fieldName) && item.GetType().Equals(typeof(RichTextBox)))
                {
                    if (string.IsNullOrEmpty(item.Text))
                    {
                        return string.Empty;
                    }
                    
                    string transfer_text = GetTransferText((RichTextBox)item, freeSpace);

                    return transfer_text;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup, but moves the head of the field up to freeSpace instead of the
        /// tail.
        /// </summary>
        public string GetTransferTextForMinimize(string fieldName, int freeSpace)
        {
            foreach (Control item in tlpMain.Controls)
            {
                if (item.Tag != null && ((string)item.Tag).Equals(fieldName) && item.GetType().Equals(typeof(RichTextBox)))
                {
                    if (string.IsNullOrEmpty(item.Text))
                    {
                        return string.Empty;
                    }

                    string transfer_text = GetTransferTextForMinimize((RichTextBox)item, freeSpace);

                    return transfer_text;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes and returns all text before the row found at y = freeSpace (or at the box height
        /// when freeSpace is not positive), without a trailing newline. For example, freeSpace 30
        /// landing on index 20 takes characters 0 to 19.
        /// </summary>
        private string GetTransferTextForMinimize(RichTextBox sender, int freeSpace)
        {
            int index = sender.GetCharIndexFromPosition(new Point(0, ((freeSpace <= 0) ? sender.Height : freeSpace)));
            if (string.IsNullOrEmpty(sender.Text) || index == 0)
            {
                return string.Empty;
            }

            string result = string.Empty;
            sender.Select(0, index);
            result = sender.Text.Substring(0, index);
            if (result.EndsWith("\n"))
            {
                result = result.Substring(0, result.Length - 1);
            }

            CuttingText(sender);

            return result;
        }

        //Добавление строки в начало строки
        public void AddValueBegin(string fieldName, string value)
        {
            // Prepends value as its own line, so value "x" before "y" gives "x" + newline + "y",
            // while an empty field just receives value. Only the first rich text box with that Tag
            // is changed, and its binding is written at once.
            foreach (Control item in tlpMain.Controls)
            {
                if (item.Tag != null && ((string)item.Tag).Equals(fieldName) && item.GetType().Equals(typeof(RichTextBox)))
                {
                    string text = item.Text;
                    item.Text = value + (string.IsNullOrEmpty(text) ? "" : "\n" + text);
                    item.DataBindings["Text"].WriteValue();
                    break;
                }
            }
        }

        //Добавление строки в конец строки
        public void AddValueEnd(string fieldName, string value, int cursor_pos)
        {
            // Appends value on a new line and always inserts the newline, so an empty field ends
            // up starting with a blank line. A cursor_pos of 0 leaves the caret alone.
            foreach (Control item in tlpMain.Controls)
            {
                if (item.Tag != null && ((string)item.Tag).Equals(fieldName) && item.GetType().Equals(typeof(RichTextBox)))
                {
                    item.Text = item.Text + "\n" + value;
                    item.DataBindings["Text"].WriteValue();
                    if (cursor_pos != 0)
                    {
                        ((RichTextBox)item).SelectionStart = cursor_pos;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Shrinks the row by offset and pushes the text that no longer fits to the next page; if
        /// the shrunk height would fall below MinimumSize, the whole item moves instead. For
        /// example, with Height 100 and MinimumSize 36, offset 70 leaves 30 and the item moves,
        /// while offset 50 leaves 50 and only the text below 50 px is transferred.
        /// </summary>
        internal void AfterInsertNewMarcoString(int pageNr, int offset)
        {
            if (this.MinimumSize.Height > (this.Height - offset))
            {
                //макрострока будет перемещена целиком на следующую страницу
                owner.TransferItemOnNextPage(pageNr, (CertificateItem)bsCertificateItem.DataSource);
                return;
            }

            this.Height = this.Height - offset;

            // Height is read back after the assignment because MacroString_Resize may have clamped
            // it.
            int maxHeightAvailable = this.Height;
            foreach (Control item in tlpMain.Controls)
            {
                if (item.GetType().Equals(typeof(RichTextBox)))
                {
                    string transfer_text = GetTransferText((RichTextBox)item, maxHeightAvailable);
                    if (!string.IsNullOrEmpty(transfer_text))
                    {
                        // Tail text goes to owner.pageNr; the pageNr argument is used only for the
                        // whole-item move.
                        owner.TransferOnNextPage(owner.pageNr, (string)item.Tag, transfer_text, (CertificateItem)bsCertificateItem.DataSource);
                    }
                }
            }
        }

        #region method for Event
        /// <summary>
        /// Entry point for every content height change of the three rich text boxes, and the
        /// handler that AddContentsResizedHandlerInString re-adds. Growth goes to MaximizeCtrl and
        /// shrinkage to MinimizeCtrl.
        /// </summary>
        public void richTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            // A row attached twice through AttachMacroString has two handlers on these events and
            // fails here with an exception on its next content resize.
            if (
                this.MacroStringMaximize != null && this.MacroStringMaximize.GetInvocationList().Count() > 1
                || this.AfterMacroStringMaximize != null && this.AfterMacroStringMaximize.GetInvocationList().Count() > 1
                || this.MacroStringMinimize != null && this.MacroStringMinimize.GetInvocationList().Count() > 1
                || this.AfterMacroStringMinimize != null && this.AfterMacroStringMinimize.GetInvocationList().Count() > 1
            )
            {
                throw new Exception("wrong number of event handler");
            }

            // An unchanged height or an emptied box needs no resizing.
            if (this.Height == e.NewRectangle.Height || string.IsNullOrEmpty(((RichTextBox)sender).Text))
            {
                // A cut's skip ends here too.
                skip = false;
                return;
            }

            if (e.NewRectangle.Height > this.Height)
            {
                MaximizeCtrl(e.NewRectangle.Height, (RichTextBox)sender);
            }
            else
            {
                // The offset is the shrink plus one: Height 60 with a new content height of 45
                // passes 16.
                MinimizeCtrl(e.NewRectangle.Height, (this.Height-e.NewRectangle.Height+1), (RichTextBox)sender);
            }
        }
        #endregion

        #region Ctx methods
        /// <summary>
        /// Prepares the shared menu for whichever field opened it. It validates so the OnValidation
        /// bindings are current, ticks the font size equal to that field's size, focuses the field,
        /// enables cut, copy and delete according to the selection, and shows only the reference
        /// items that fit the field.
        /// </summary>
        private void cmsMacroString_Opening(object sender, CancelEventArgs e)
        {
            this.Validate();

            float fSize = ((ContextMenuStrip)sender).SourceControl.Font.Size;
            foreach (ToolStripItem item in ((ContextMenuStrip)sender).Items)
            {
                if (item.GetType().Equals(typeof(ToolStripSeparator)))
                {
                    continue;
                }
                // Every item that is not a separator is treated as a ToolStripMenuItem, and its
                // Tag must be null or a number string; "8" ticks the 8 pt entry when the field's
                // font is 8 pt.
                if (item.Tag != null && float.Parse((string)item.Tag) == fSize)
                {
                    (item as ToolStripMenuItem).Checked = true;
                }
                else
                {
                    (item as ToolStripMenuItem).Checked = false;
                }
            }

            ((ContextMenuStrip)sender).SourceControl.Focus();

            if (((ContextMenuStrip)sender).SourceControl is RichTextBox)
            {
                if ((((ContextMenuStrip)sender).SourceControl as RichTextBox).SelectedText.Length == 0)
                {
                    cmsMacroString.Items["cutToolStripMenuItem"].Enabled = false;
                    cmsMacroString.Items["copyToolStripMenuItem"].Enabled = false;
                    cmsMacroString.Items["deleteToolStripMenuItem"].Enabled = false;
                }
                else
                {
                    cmsMacroString.Items["cutToolStripMenuItem"].Enabled = true;
                    cmsMacroString.Items["copyToolStripMenuItem"].Enabled = true;
                    cmsMacroString.Items["deleteToolStripMenuItem"].Enabled = true;
                }
            }
            
            // Package type offers choose and add, Title offers choose and add for goods, and
            // Origin offers choose only; every other field hides all five items.
            if (((ContextMenuStrip)sender).SourceControl.Equals(tbPackageType))
            {
                mi_choose_packageType.Visible = true;
                mi_choose_good.Visible = false;
                mi_choose_criteria.Visible = false;
                mi_add_packageType.Visible = true;
                mi_add_good.Visible = false;
            }
            else if (((ContextMenuStrip)sender).SourceControl.Equals(tbTitle))
            {
                mi_choose_packageType.Visible = false;
                mi_choose_good.Visible = true;
                mi_choose_criteria.Visible = false;
                mi_add_packageType.Visible = false;
                mi_add_good.Visible = true;
            }
            else if (((ContextMenuStrip)sender).SourceControl.Equals(tbCriteria))
            {
                mi_choose_packageType.Visible = false;
                mi_choose_good.Visible = false;
                mi_choose_criteria.Visible = true;
                mi_add_packageType.Visible = false;
                mi_add_good.Visible = false;
            }
            else
            {
                mi_choose_packageType.Visible = false;
                mi_choose_good.Visible = false;
                mi_choose_criteria.Visible = false;
                mi_add_packageType.Visible = false;
                mi_add_good.Visible = false;
            }
        }

        /// <summary>
        /// Takes the size from the clicked item's Tag, or DEFAULT_FONT_SIZE when there is none, and
        /// reports it with the Tag of the field the menu was opened on. The control changes no font
        /// itself; it only raises MacroStringFontChange.
        /// </summary>
        private void mi_font_size_Click(object sender, EventArgs e)
        {
            ContextMenuStrip cms_item = (ContextMenuStrip)(((ToolStripMenuItem)sender).Owner);
            Control source_control = cms_item.SourceControl;

            float fSize = ((ToolStripMenuItem)sender).Tag == null ? DEFAULT_FONT_SIZE : float.Parse((string)((ToolStripMenuItem)sender).Tag);
            OnMacroStringFontChange(fSize, (string)source_control.Tag);
        }

        /// <summary>
        /// Flushes pending edits first, then shows the goods picker modally with the page as owner
        /// and disposes it once it closes.
        /// </summary>
        private void mi_choose_good_Click(object sender, EventArgs e)
        {
            SaveChanges();
            FrmGoods goods = new FrmGoods(1) { Owner = owner };
            goods.ChooseModel += OnChooseGoods;
            goods.ShowDialog();
            goods.Dispose();
        }

        /// <summary>
        /// Appends the chosen title to Title, separated by a space unless Title was empty, and
        /// writes the result to the item.
        /// </summary>
        private void OnChooseGoods(object sender, ChooseEventArgs<Goods> e)
        {
            tbTitle.AppendText((string.IsNullOrEmpty(tbTitle.Text) ? "" : " ") + e.ChoosenModel.Title);
            tbTitle.DataBindings["Text"].WriteValue();
        }

        //Выбор вида упаковки
        private void mi_choose_packageType_Click(object sender, EventArgs e)
        {
            // Follows the same pattern as the goods picker: flush edits, show the picker modally,
            // then dispose it.
            SaveChanges();
            FrmEcod ecods = new FrmEcod(1) { Owner = owner };
            ecods.ChooseModel += OnChoosePackage;
            ecods.ShowDialog();
            ecods.Dispose();
        }

        /// <summary>
        /// Appends the chosen title to the package type, with a space when the box already had
        /// text, and writes the result to the item.
        /// </summary>
        private void OnChoosePackage(object sender, ChooseEventArgs<Ecod> e)
        {
            tbPackageType.AppendText((string.IsNullOrEmpty(tbPackageType.Text) ? "" : " ") + e.ChoosenModel.Title);
            tbPackageType.DataBindings["Text"].WriteValue();
        }

        //Выбор критериев
        private void mi_choose_criteria_Click(object sender, EventArgs e)
        {
            // Follows the same pattern for the criteria picker.
            SaveChanges();
            FrmChooseFcod fcods = new FrmChooseFcod(3) { Owner = owner };
            fcods.ChooseModel += OnChooseCriteria;
            fcods.ShowDialog();
            fcods.Dispose();
        }

        /// <summary>
        /// Appends the chosen Code, not a title, to Origin, and writes the result to the item.
        /// </summary>
        private void OnChooseCriteria(object sender, ChooseEventArgs<Fcod> e)
        {
            tbCriteria.AppendText((string.IsNullOrEmpty(tbCriteria.Text) ? "" : " ") + e.ChoosenModel.Code);
            tbCriteria.DataBindings["Text"].WriteValue();
        }

        private void mi_ms_add_Click(object sender, EventArgs e)
        {
            OnAddMacroString();
        }

        private void mi_ms_delete_Click(object sender, EventArgs e)
        {
            OnDeleteGood();
        }

        private void mi_ms_insert_Click(object sender, EventArgs e)
        {
            OnInsertMacroStringBefore();
        }

        private void mi_add_packageType_Click(object sender, EventArgs e)
        {
            // AppAddNewReferenceElement is shown as a warning, other AppException types are shown
            // and logged, and any other exception propagates.
            try
            {
                // Adds the trimmed package type as a new reference entry, reported as for goods.
                new JalvaTor.Brivaria_certificate.action.CodEListAction().InsertNew(tbPackageType.Text.Trim());
            }
            catch (AppAddNewReferenceElement ex)
            {
                ErrorMessage.Show("message_warning", ex.Message);
            }
            catch (AppException ex)
            {
                ErrorMessage.ShowAndLog(ex.Message, ex);
            }
        }

        private void mi_add_good_Click(object sender, EventArgs e)
        {
            try
            {
                // Adds the trimmed Title text through InsertNewGoodCommand; the catch blocks
                // mirror those in mi_add_packageType_Click.
                InsertNewGoodCommand command = new InsertNewGoodCommand(tbTitle.Text.Trim());
                command.Execute();
            }
            catch (AppAddNewReferenceElement ex)
            {
                ErrorMessage.Show("message_warning", ex.Message);
            }
            catch (AppException ex)
            {
                ErrorMessage.ShowAndLog(ex.Message, ex);
            }           
        }
        #endregion

        #region service methods
        /// <summary>
        /// Keeps Height between MinimumSize and the page's table height; without an owner nothing
        /// is clamped. Assigning Height here raises Resize again, and the second pass then finds
        /// the height in range.
        /// </summary>
        public void MacroString_Resize(object sender, EventArgs e)
        {
            if (sender != null && owner != null)
            {
                if (this.Height > owner.table_height_px)
                {
                    this.Height = owner.table_height_px;
                }
                if (this.Height < this.MinimumSize.Height)
                {
                    this.Height = this.MinimumSize.Height;
                }
            }
        }
        #endregion

        //Добавление строки значений в начало полей макрострок
        internal void AddValuesBegin(Hashtable values)
        {
            // Hashtable order is unspecified, so fields are filled in no set order; null or empty
            // values are skipped.
            foreach (string fieldName in values.Keys)
            {
                if (!string.IsNullOrEmpty((string)values[fieldName]))
                {
                    AddValueBegin(fieldName, (string)values[fieldName]);
                }
            }
        }

        /// <summary>
        /// Pushes the Text of each tagged rich text box in tlpMain to the item. This is needed
        /// because those bindings otherwise write only on validation, for example before a picker
        /// dialog opens.
        /// </summary>
        internal void SaveChanges()
        {
            foreach (Control ctrl in tlpMain.Controls)
            {
                if (ctrl.Tag != null)
                {
                    // проверяем, что Control это TextBox или RichText
                    if (ctrl.GetType().Equals(typeof(RichTextBox)) || ctrl.GetType().Equals(typeof(TextBox)))
                    {
                        ctrl.DataBindings["Text"].WriteValue();
                    }
                }

            }
        }

        //Добавление строки значений в конец полей макрострок
        internal void AddValuesEnd(Hashtable values)
        {
            // Works like AddValuesBegin but appends, and leaves each caret alone.
            foreach (string fieldName in values.Keys)
            {
                if (!string.IsNullOrEmpty((string)values[fieldName]))
                {
                    AddValueEnd(fieldName, (string)values[fieldName], 0);
                }
            }
        }

        /// <summary>
        /// Places the caret in the named rich text box one before position, so position counts from
        /// 1: 1 puts the caret at the start, while 0 gives -1, which SelectionStart rejects with
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal void SetSelection(string fieldName, int position)
        {
            foreach (Control item in tlpMain.Controls)
            {
                if (item.Tag != null && ((string)item.Tag).Equals(fieldName) && item.GetType().Equals(typeof(RichTextBox)))
                {
                    ((RichTextBox)item).SelectionStart = position - 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Detaches the resize handler from the rich text boxes. Removal matches by target and
        /// method, so the new delegate instance removes the handler the designer added.
        /// </summary>
        public void RemoveContentsResizedHandlerInString()
        {
            foreach (Control item in tlpMain.Controls)
            {
                if (item.GetType().Equals(typeof(RichTextBox)))
                {
                    ((RichTextBox)item).ContentsResized -= new ContentsResizedEventHandler(richTextBox_ContentsResized);
                }
            }
        }

        /// <summary>
        /// Pair this with RemoveContentsResizedHandlerInString; adding without removing first makes
        /// each resize run the handler twice.
        /// </summary>
        public void AddContentsResizedHandlerInString()
        {
            foreach (Control item in tlpMain.Controls)
            {
                if (item.GetType().Equals(typeof(RichTextBox)))
                {
                    ((RichTextBox)item).ContentsResized += new ContentsResizedEventHandler(richTextBox_ContentsResized);
                }
            }
        }

        //Ролик мыши
        public void richTextBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // Forwards wheel events of the three rich text boxes to the page, so owner must be
            // set.
            owner.OnRichTextBox_MouseWheel(sender, e);
        }
        #region Ctx methods

        /// <summary>
        /// Cuts and writes the text back at once, because the rich text boxes otherwise bind only
        /// on validation.
        /// </summary>
        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Control ctrl = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
            if (ctrl is TextBoxBase)
            {
                (ctrl as TextBoxBase).Cut();
                (ctrl as TextBoxBase).DataBindings["Text"].WriteValue();
            }
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Control ctrl = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
            if (ctrl is TextBoxBase)
            {
                (ctrl as TextBoxBase).Copy();
                
            }
        }

        /// <summary>
        /// Non-text clipboard content is ignored, so nothing is pasted and the binding is not
        /// written.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                Control ctrl = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
                if (ctrl is TextBoxBase)
                {
                    (ctrl as TextBoxBase).Paste();
                    (ctrl as TextBoxBase).DataBindings["Text"].WriteValue();
                }
            }
        }

        /// <summary>
        /// Deletes the selection by rebuilding Text, then puts the caret back where the selection
        /// began; an empty selection leaves the text unchanged.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Control ctrl = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
            if (ctrl is TextBoxBase)
            {
                TextBoxBase txt = ctrl as TextBoxBase;
                int selectionindex = txt.SelectionStart;
                int selectionlength = txt.SelectionLength;
                txt.Text = txt.Text.Remove(selectionindex, selectionlength);
                txt.SelectionStart = selectionindex;
                txt.DataBindings["Text"].WriteValue();
            }
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Control ctrl = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
            if (ctrl is TextBoxBase)
            {
                (ctrl as TextBoxBase).SelectAll();
            }
        }

        private void MacroString_Validated(object sender, EventArgs e)
        {
        }

        private void TextBox_Validating(object sender, CancelEventArgs e)
        {
        }
        #endregion Ctx methods

        /// <summary>
        /// Возвращает результат валидации
        /// </summary>
        /// <returns></returns>
        public bool ValidateString()
        {
            // A missing or differently typed data source counts as valid.
            var item = bsCertificateItem.DataSource as CertificateItem;
            if (item == null) return true;

            // The item's indexer gives the error text for a property name; SetError shows it next
            // to the field, and an empty message clears the icon.
            m_ErrorProvider.SetError(tbItemOrder, item["ItemOrder"]);
            m_ErrorProvider.SetError(tbPackageCount, item["PackageCount"]);
            m_ErrorProvider.SetError(tbPackageType, item["PackageType"]);
            m_ErrorProvider.SetError(tbCriteria, item["Origin"]);
            m_ErrorProvider.SetError(tbItemCount, item["ItemCount"]);
            m_ErrorProvider.SetError(tbDocument, item["Documents"]);

            return !m_ErrorProvider.HasErrors;
        }
    }
}
