/*
 * A clickable category tile that shows an icon and a caption, reports presses through
 * SelectChanged and restyles itself for hover and selection. Presses on the tile, its icon or its
 * caption all end in HandleItemMouseDown. That method raises SelectChanged only while the tile is
 * unselected and does not select the tile itself, so the listener must set IsSelected. Hover and
 * selection both build the highlighted icon name by appending "(1)" to iconSkin.
 */
namespace GarbeMex.Format
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using WUL.Ctrls;

    public class FormatCateItem : GUserControl
    {
        private IContainer components;
        /// <summary>
        /// Base icon skin name from the category, kept so hover and selection can switch between it
        /// and its "(1)" variant and back.
        /// </summary>
        private string iconSkin;
        private GImage imgCateIcon;
        private bool isSelected;
        private GLabel lbCateName;
        /// <summary>
        /// Stays null when the tile is built from the skin-and-text constructor, which makes CateID
        /// report 0.
        /// </summary>
        private ProfileCategory fmtCate;

        public event EventHandler SelectChanged;

        public FormatCateItem(ProfileCategory category)
        {
            this.InitializeComponent();
            this.fmtCate = category;
            this.iconSkin = category.Icon;
            this.imgCateIcon.SkinName = this.iconSkin;
            this.lbCateName.Text = category.Title;
        }

        /// <summary>
        /// Leaves fmtCate and iconSkin unset, so this tile reports CateID 0 and its hover and
        /// selection icons are built from a null iconSkin.
        /// </summary>
        public FormatCateItem(string skinName, string text)
        {
            this.InitializeComponent();
            this.imgCateIcon.SkinName = skinName;
            this.lbCateName.Text = text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The icon and the caption both route their presses here, so a click anywhere on the tile
        /// is handled the same way as one on the tile itself.
        /// </summary>
        private void lbCateName_MouseDown(object sender, MouseEventArgs e) => 
            this.HandleItemMouseDown(e);

        private void InitializeComponent()
        {
            this.imgCateIcon = new GImage();
            this.lbCateName = new GLabel();
            this.imgCateIcon.BeginInit();
            base.SuspendLayout();
            this.imgCateIcon.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.imgCateIcon.BackColor = Color.Transparent;
            this.imgCateIcon.Location = new Point(0x1d, 2);
            this.imgCateIcon.Name = "imgCateIcon";
            this.imgCateIcon.Size = new Size(0x2a, 0x2e);
            this.imgCateIcon.SizeMode = PictureBoxSizeMode.AutoSize;
            this.imgCateIcon.SkinName = "MenuCommonVideo";
            this.imgCateIcon.MouseDown += new MouseEventHandler(this.lbCateName_MouseDown);
            this.lbCateName.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.lbCateName.AutoHeight = true;
            this.lbCateName.Font = new Font("Tahoma", 9f);
            this.lbCateName.Location = new Point(2, 50);
            this.lbCateName.Name = "lbCateName";
            this.lbCateName.Size = new Size(0x5f, 14);
            this.lbCateName.Text = "gLabel1";
            this.lbCateName.TextAlign = ContentAlignment.MiddleCenter;
            this.lbCateName.MouseDown += new MouseEventHandler(this.lbCateName_MouseDown);
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.BackgroundSkin = "FormatCateFrame(press)";
            base.GControls.Add(this.imgCateIcon);
            base.GControls.Add(this.lbCateName);
            base.Margin = new Padding(0);
            base.Name = "FormatCateItem";
            base.Size = new Size(100, 0x57);
            this.imgCateIcon.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.HandleItemMouseDown(e);
        }

        private void HandleItemMouseDown(MouseEventArgs e)
        {
            // Pressing an already selected tile raises nothing; EventArgs is passed as null, so
            // listeners must identify the tile through sender.
            if (!this.isSelected && (this.SelectChanged != null))
            {
                this.SelectChanged(this, null);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Hover styling is skipped while selected so the selected frame, icon and colour are
            // not overwritten; OnMouseLeave undoes it under the same condition.
            if (!this.isSelected)
            {
                base.BackgroundSkin = string.Empty;
                this.imgCateIcon.SkinName = $"{this.iconSkin}(1)";
                this.lbCateName.ForeColor = AppHelpers.SelectedTextColor;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!this.isSelected)
            {
                base.BackgroundSkin = string.Empty;
                this.imgCateIcon.SkinName = this.iconSkin;
                this.lbCateName.ForeColor = Color.Black;
            }
        }

        public int CateID =>
            ((this.fmtCate == null) ? 0 : this.fmtCate.Id);

        public bool IsSelected
        {
            get => 
                this.isSelected;
            set
            {
                // The setter only restyles the tile; it raises no event and does not clear other
                // tiles.
                this.isSelected = value;
                if (this.isSelected)
                {
                    base.BackgroundSkin = "FormatCateFrame(Press)";
                    this.imgCateIcon.SkinName = $"{this.iconSkin}(1)";
                    this.lbCateName.ForeColor = AppHelpers.SelectedTextColor;
                }
                else
                {
                    base.BackgroundSkin = string.Empty;
                    this.imgCateIcon.SkinName = this.iconSkin;
                    this.lbCateName.ForeColor = Color.Black;
                }
            }
        }
    }
}
