// Stand-in for the maker's WUL input and link controls, each a thin layer on the nearest Windows Forms
// control (TextBox, ComboBox, LinkLabel, ProgressBar, TrackBar).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GTextBox : TextBox
    {
        private string placeHolderText;

        /// <summary>Grey hint shown while the box is empty and not focused.</summary>
        public string PlaceHolderText
        {
            get { return placeHolderText; }
            set
            {
                placeHolderText = value;
                Invalidate();
            }
        }

        /// <summary>Scroll bars in the rich-text flavour the callers use; mapped onto the text box's own.</summary>
        public new RichTextBoxScrollBars ScrollBars
        {
            get { return (RichTextBoxScrollBars)base.ScrollBars; }
            set { base.ScrollBars = (ScrollBars)((int)value & 3); }
        }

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

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x000F && TextLength == 0 && !Focused && !string.IsNullOrEmpty(placeHolderText))
            {
                using (Graphics g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, placeHolderText, Font, ClientRectangle, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.Top);
                }
            }
        }
    }

    public class GEdit : GTextBox
    {
    }

    public class GComboBox : ComboBox
    {
    }

    public class GProgressBar : ProgressBar
    {
        public bool NewStyle { get; set; }

        public bool ShowPercent { get; set; }
    }

    public class GTrackBar : TrackBar
    {
        public enum ElementType
        {
            None,
            Background,
            Thumb
        }

        public string SkinName { get; set; }

        public bool DockWithMargin { get; set; }

        /// <summary>A click moves the value straight to the clicked position.</summary>
        public bool DirectLocate { get; set; }

        /// <summary>The part of the bar at a point; the stand-in cannot tell the thumb from the track.</summary>
        public ElementType HitTestElement(Point point)
        {
            return ClientRectangle.Contains(point) ? ElementType.Background : ElementType.None;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (DirectLocate && e.Button == MouseButtons.Left && Width > 0 && Orientation == System.Windows.Forms.Orientation.Horizontal)
            {
                int value = Minimum + (int)((long)(Maximum - Minimum) * Math.Max(0, Math.Min(e.X, Width)) / Width);
                if (value != Value)
                {
                    Value = value;
                    OnScroll(EventArgs.Empty);
                }
            }
            base.OnMouseDown(e);
        }
    }

    public delegate void GLinkLabelLinkClickedEventHandler(object sender, GLinkLabelLinkClickedEventArgs e);

    public class GLinkLabelLinkClickedEventArgs : EventArgs
    {
    }

    /// <summary>Link label whose text marks its link with &lt;a&gt;...&lt;/a&gt;; without the tags the whole
    /// text is the link.</summary>
    public class GLinkLabel : LinkLabel
    {
        private bool autoHeight;

        public new event GLinkLabelLinkClickedEventHandler LinkClicked;

        public bool AutoHeight
        {
            get { return autoHeight; }
            set
            {
                autoHeight = value;
                Fit.Height(this, autoHeight);
            }
        }

        public bool WordWrap { get; set; } = true;

        /// <summary>Mono's LinkLabel draws only top-left aligned text, so the stand-in keeps its text there.</summary>
        public new ContentAlignment TextAlign
        {
            get { return ContentAlignment.TopLeft; }
            set { }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                string text = value ?? string.Empty;
                int start = text.IndexOf("<a>", StringComparison.OrdinalIgnoreCase);
                int end = start < 0 ? -1 : text.IndexOf("</a>", start, StringComparison.OrdinalIgnoreCase);
                if (end > start)
                {
                    text = text.Remove(end, 4).Remove(start, 3);
                    base.Text = text;
                    LinkArea = new LinkArea(start, end - start - 3);
                }
                else
                {
                    base.Text = text;
                    LinkArea = new LinkArea(0, text.Length);
                }
            }
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            LinkClicked?.Invoke(this, new GLinkLabelLinkClickedEventArgs());
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Fit.Height(this, autoHeight);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Fit.Height(this, autoHeight);
        }
    }
}
