/*
 * A clickable tile for one TFormatItem that shows its icon, name and description tooltip. Its
 * background skin reflects state: pressed while selected, hot while hovered, and none otherwise.
 * The hover handlers leave the skin alone while the tile is selected, so the pressed frame
 * survives the mouse entering and leaving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;

namespace GarbeMex.Format
{
    public class FormatItemControl : GPhotoItem
    {
        private IContainer components;
        private GImage imgFormatIcon;
        private GLabel lbFormatName;
        private TFormatItem fmtItem;

        /// <summary>
        /// Built this way, fmtItem stays null, so FormatID returns 0 and FormatItem returns null.
        /// </summary>
        public FormatItemControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() creates the child controls before they are filled from formatItem.
        /// </summary>
        public FormatItemControl(TFormatItem formatItem)
            : this()
        {
            this.fmtItem = formatItem;
            this.imgFormatIcon.SkinName = formatItem.Icon;
            this.lbFormatName.Text = formatItem.Name;
            this.ToolTip = formatItem.Description;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (this.Selected)
                return;
            this.BackgroundSkin = "imgFormatFrame(hot)";
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.Selected)
                return;
            this.BackgroundSkin = string.Empty;
        }

        protected override void OnSelectedChanged(GCustomListSelectItemEventArgs e)
        {
            base.OnSelectedChanged(e);
            if (this.Selected)
                this.BackgroundSkin = "imgFormatFrame(press)";
            else
                this.BackgroundSkin = string.Empty;
        }

        public int FormatID
        {
            get
            {
                if (this.fmtItem != null)
                    return this.fmtItem.ID;
                return 0;
            }
        }

        public TFormatItem FormatItem
        {
            get
            {
                return this.fmtItem;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The icon skin and label text set here are placeholders that the format-item constructor
        /// replaces.
        /// </summary>
        private void InitializeComponent()
        {
            this.imgFormatIcon = new GImage();
            this.lbFormatName = new GLabel();
            ((ISupportInitialize)this.imgFormatIcon).BeginInit();
            this.SuspendLayout();
            this.imgFormatIcon.Location = new Point(27, 42);
            this.imgFormatIcon.Name = "imgFormatIcon";
            this.imgFormatIcon.Size = new Size(74, 74);
            this.imgFormatIcon.SizeMode = PictureBoxSizeMode.AutoSize;
            this.imgFormatIcon.SkinName = "IconFacebookVIDEO";
            this.lbFormatName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbFormatName.AutoHeight = true;
            this.lbFormatName.Location = new Point(5, 127);
            this.lbFormatName.Name = "lbFormatName";
            this.lbFormatName.Size = new Size(118, 13);
            this.lbFormatName.Text = "facebook video";
            this.lbFormatName.TextAlign = ContentAlignment.TopCenter;
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.GControls.Add(this.imgFormatIcon);
            this.GControls.Add(this.lbFormatName);
            this.Name = "FormatItemControl";
            this.Size = new Size(127, 182);
            ((ISupportInitialize)this.imgFormatIcon).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
