/*
 * Displays one playlist entry as a checkable details-view row with name, duration and
 * estimated-size columns. The constructor that takes a PLMediaInfo fills the labels once. The
 * estimate depends on IsVideo, Quality and Bitrate, which are plain properties, so after changing
 * them callers must call RefreshSizeLabel for the size column to update. Rows start checked and
 * highlight while the pointer is over them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using System.ComponentModel;

namespace GarbeMex.Download
{
    public class PlaylistMediaItem : GCustomListViewItem
    {
        private MediaDownloader.PLMediaInfo mediaInfo;

        /// <summary>
        /// Leaves mediaInfo unset, so FileSize and the refresh methods need the object from the
        /// other constructor first.
        /// </summary>
        public PlaylistMediaItem()
        {
            InitializeComponent();
        }

        public PlaylistMediaItem(MediaDownloader.PLMediaInfo mediaInfo) : this()
        {
            this.mediaInfo = mediaInfo;
            RefreshLabels();
        }

        public MediaDownloader.PLMediaInfo MediaInfo
        {
            get { return mediaInfo; }
        }

        public bool IsVideo{ get; set; }

        public int Quality { get; set; }

        public int Bitrate { get; set; }

        public long FileSize
        {
            get 
            {
                // Audio estimates use only Bitrate and video estimates use only Quality, so the
                // setting for the other mode has no effect.
                int duration = mediaInfo.Duration;
                if (!IsVideo)
                    return AppHelpers.GetAudioFileSize(duration, Bitrate);
                return AppHelpers.GetVideoFileSize(duration, Quality);
            }
        }

        public void RefreshSizeLabel()
        {
            lblSize.Text = AppHelpers.FormatFileSize(FileSize);
        }

        public void RefreshLabels()
        {
            lblName.Text = mediaInfo.Title;
            lblDuration.Text = AppHelpers.FormatDuration(mediaInfo.Duration);
            RefreshSizeLabel();
        }

        protected override void ConfigureCheckBox(GCheckBox checkBox)
        {
            // The checkbox is docked to fill its cell before the base initialisation is applied.
            checkBox.Dock = DockStyle.Fill;// 稍微调整一下Checkbox
            base.InitCheckBox(checkBox);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.BackColor = AppHelpers.HoverColor;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Transparent restores the parent's background after the hover color.
            this.BackColor = Color.Transparent;
        }
        #region 控件
        private IContainer components;

        private GCustomListViewSubItem checkItem;

        private GCustomListViewSubItem nameItem;

        private GCustomListViewSubItem durationItem;

        private GCustomListViewSubItem sizeItem;

        private GLabel lblName;

        private GLabel lblDuration;

        private GLabel lblSize;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds four columns, 23, 200, 63 and 67 pixels wide, adding each both as a child control
        /// and as a sub-item in the same order; the first column holds no label.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkItem = new GCustomListViewSubItem();
            this.nameItem = new GCustomListViewSubItem();
            this.lblName = new GLabel();
            this.durationItem = new GCustomListViewSubItem();
            this.lblDuration = new GLabel();
            this.sizeItem = new GCustomListViewSubItem();
            this.lblSize = new GLabel();
            this.nameItem.SuspendLayout();
            this.durationItem.SuspendLayout();
            this.sizeItem.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkItem
            // 
            this.checkItem.Name = "checkItem";
            this.checkItem.Width = 23;
            // 
            // nameItem
            // 
            this.nameItem.GControls.Add(this.lblName);
            this.nameItem.Name = "nameItem";
            this.nameItem.Padding = new Padding(3, 0, 0, 0);
            this.nameItem.Width = 200;
            // 
            // lblName
            // 
            this.lblName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.lblName.AutoEllipsis = true;
            this.lblName.Location = new Point(3, 3);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(197, 14);
            this.lblName.Text = "media title";
            // 
            // duration
            // 
            this.durationItem.GControls.Add(this.lblDuration);
            this.durationItem.Name = "durationItem";
            this.durationItem.Padding = new Padding(3, 0, 0, 0);
            this.durationItem.Width = 63;
            // 
            // lblDuration
            // 
            this.lblDuration.AutoSize = true;
            this.lblDuration.ForeColor = Color.FromArgb(164, 164, 164);
            this.lblDuration.Location = new Point(3, 3);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new Size(57, 14);
            this.lblDuration.Text = "00:59:00";
            // 
            // size
            // 
            this.sizeItem.Name = "sizeItem";
            this.sizeItem.GControls.Add(this.lblSize);
            this.sizeItem.Padding = new Padding(3, 0, 0, 0);
            this.sizeItem.Width = 67;
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.ForeColor = Color.FromArgb(164, 164, 164);
            this.lblSize.Location = new Point(3, 3);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new Size(48, 14);
            this.lblSize.TabIndex = 1;
            this.lblSize.Text = "900 MB";
            // 
            // PlaylistMediaItem
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Checked = true;
            this.CheckState = CheckState.Checked;
            this.Font = new Font("Tahoma", 9F);
            this.ForeColor = Color.FromArgb(59, 59, 59);
            this.GControls.Add(this.checkItem);
            this.GControls.Add(this.nameItem);
            this.GControls.Add(this.durationItem);
            this.GControls.Add(this.sizeItem);
            this.Name = "PlaylistMediaItem";
            this.Size = new Size(373, 21);
            this.SubItems.Add(checkItem);
            this.SubItems.Add(nameItem);
            this.SubItems.Add(durationItem);
            this.SubItems.Add(sizeItem);
            this.View = View.Details;
            this.nameItem.ResumeLayout(false);
            this.durationItem.ResumeLayout(false);
            this.durationItem.PerformLayout();
            this.sizeItem.ResumeLayout(false);
            this.sizeItem.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
