// Stand-in for the maker's WUL simple controls, each a thin layer on the nearest Windows Forms control.
// No skin art exists: skin names are kept and report "not valid" so callers use their own fallbacks.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GButton : Button
    {
        private bool isChecked;
        private string toolTip;

        public string BackgroundSkin { get; set; }

        public string GlyphSkin { get; set; }

        public bool UseSysBackground { get; set; } = true;

        /// <summary>Space between glyph and text.</summary>
        public int Spacing { get; set; }

        /// <summary>A click toggles Checked (or checks it, inside a group).</summary>
        public bool AutoCheck { get; set; }

        /// <summary>Buttons of one parent with the same non-zero GroupIndex are checked one at a time.</summary>
        public int GroupIndex { get; set; }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = Tips.Set(this, value); }
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                if (value && GroupIndex != 0 && Parent != null)
                {
                    foreach (Control control in Parent.Controls)
                    {
                        GButton other = control as GButton;
                        if (other != null && other != this && other.GroupIndex == GroupIndex && other.isChecked)
                        {
                            other.isChecked = false;
                            other.Invalidate();
                        }
                    }
                }
                Invalidate();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            if (AutoCheck)
            {
                Checked = GroupIndex != 0 || !Checked;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (isChecked)
            {
                using (Pen pen = new Pen(SystemColors.Highlight, 2))
                {
                    e.Graphics.DrawRectangle(pen, 1, 1, Width - 2, Height - 2);
                }
            }
        }
    }

    public class GLabel : Label
    {
        private bool autoHeight;

        /// <summary>Grows or shrinks the height to fit the wrapped text at the current width.</summary>
        public bool AutoHeight
        {
            get { return autoHeight; }
            set
            {
                autoHeight = value;
                Fit.Height(this, autoHeight);
            }
        }

        public bool DockWithMargin { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Fit.Height(this, autoHeight);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Fit.Height(this, autoHeight);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Fit.Height(this, autoHeight);
        }
    }

    /// <summary>Label whose text may carry &lt;b&gt; markup; the stand-in shows the text without the tags.</summary>
    public class MessageLabel : GLabel
    {
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value == null ? null : Regex.Replace(value, "</?b>", string.Empty, RegexOptions.IgnoreCase); }
        }

        public void SetFontSize(float size)
        {
            Font = new Font(Font.FontFamily, size, Font.Style);
        }
    }

    public class GImage : PictureBox
    {
        private string toolTip;
        private int animateFrame;

        public string SkinName { get; set; }

        /// <summary>No skin art exists, so a skin never resolves.</summary>
        public bool IsSkinValid => false;

        public bool Animated { get; set; }

        /// <summary>Frames of the skin animation: blank placeholder art has one.</summary>
        public int AnimateFrameCount => 1;

        public int AnimateFrame
        {
            get { return animateFrame; }
            set { animateFrame = Math.Max(0, Math.Min(value, AnimateFrameCount - 1)); }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = Tips.Set(this, value); }
        }

        public void BeginInit()
        {
            ((ISupportInitialize)this).BeginInit();
        }

        public void EndInit()
        {
            ((ISupportInitialize)this).EndInit();
        }
    }

    public class GCheckBox : CheckBox
    {
        public bool WordWrap { get; set; }
    }

    internal static class Fit
    {
        /// <summary>Sets a label's height to its wrapped text at the current width.</summary>
        public static void Height(Label label, bool enabled)
        {
            if (!enabled || label.AutoSize || label.Width <= 0)
            {
                return;
            }
            Size size = TextRenderer.MeasureText(label.Text, label.Font, new Size(label.Width - label.Padding.Horizontal, 100000), TextFormatFlags.WordBreak);
            int height = size.Height + label.Padding.Vertical;
            if (height != label.Height)
            {
                label.Height = height;
            }
        }
    }
}
