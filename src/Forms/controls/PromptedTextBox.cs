using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalvaTor.Brivaria_certificate.Forms.controls
{
    /// <summary>
    /// A TextBox that shows PromptText, in PromptFont and PromptForeColor, while it is empty and
    /// does not have the focus. With FocusSelect its whole text is selected when it is entered.
    /// </summary>
    public class PromptedTextBox : TextBox
    {
        private const int WM_PAINT = 0x000F;

        public string PromptText { get; set; }
        public Font PromptFont { get; set; }
        public Color PromptForeColor { get; set; }
        public bool FocusSelect { get; set; }

        public PromptedTextBox()
        {
            // Mono's TextBox keeps a menu of its own, shown instead of ContextMenuStrip until
            // ContextMenu is set.
            ContextMenu = null;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (FocusSelect)
            {
                SelectAll();
            }
        }

        // The prompt comes and goes with the focus and the text.
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        /// <summary>
        /// The box paints itself first; the prompt is drawn over the empty box afterwards.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && TextLength == 0 && !Focused && !string.IsNullOrEmpty(PromptText))
            {
                using (Graphics g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, PromptText, PromptFont ?? Font, ClientRectangle, PromptForeColor, BackColor, TextFormatFlags.Left | TextFormatFlags.Top);
                }
            }
        }
    }
}
