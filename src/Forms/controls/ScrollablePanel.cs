using System.Windows.Forms;

namespace JalvaTor.Brivaria_certificate.Forms.controls
{
    /// <summary>
    /// A Panel whose scroll bars are set through plain properties, and which reports its scrolling
    /// and the turns of the mouse wheel over it as events.
    /// </summary>
    public class ScrollablePanel : Panel
    {
        public event MouseEventHandler ScrollMouseWheel;
        public event ScrollEventHandler ScrollVertical;
        public event ScrollEventHandler ScrollHorizontal;

        public int AutoScrollHorizontalMaximum
        {
            get { return HorizontalScroll.Maximum; }
            set { HorizontalScroll.Maximum = value; }
        }

        public int AutoScrollHorizontalMinimum
        {
            get { return HorizontalScroll.Minimum; }
            set { HorizontalScroll.Minimum = value; }
        }

        public int AutoScrollHPos
        {
            get { return HorizontalScroll.Value; }
            set { HorizontalScroll.Value = value; }
        }

        public int AutoScrollVerticalMaximum
        {
            get { return VerticalScroll.Maximum; }
            set { VerticalScroll.Maximum = value; }
        }

        public int AutoScrollVerticalMinimum
        {
            get { return VerticalScroll.Minimum; }
            set { VerticalScroll.Minimum = value; }
        }

        /// <summary>
        /// The vertical scroll position, that is how far the content is scrolled up.
        /// </summary>
        public int AutoScrollVPos
        {
            get { return VerticalScroll.Value; }
            set { VerticalScroll.Value = value; }
        }

        public bool EnableAutoScrollHorizontal
        {
            get { return HorizontalScroll.Enabled; }
            set { HorizontalScroll.Enabled = value; }
        }

        public bool EnableAutoScrollVertical
        {
            get { return VerticalScroll.Enabled; }
            set { VerticalScroll.Enabled = value; }
        }

        public bool VisibleAutoScrollHorizontal
        {
            get { return HorizontalScroll.Visible; }
            set { HorizontalScroll.Visible = value; }
        }

        public bool VisibleAutoScrollVertical
        {
            get { return VerticalScroll.Visible; }
            set { VerticalScroll.Visible = value; }
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            ScrollEventHandler handler = se.ScrollOrientation == ScrollOrientation.VerticalScroll ? ScrollVertical : ScrollHorizontal;
            if (handler != null)
            {
                handler(this, se);
            }
        }

        /// <summary>
        /// Raised after the panel has scrolled, so AutoScrollVPos already holds the new position.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (ScrollMouseWheel != null)
            {
                ScrollMouseWheel(this, e);
            }
        }
    }
}
