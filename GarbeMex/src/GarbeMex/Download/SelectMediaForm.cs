/*
 * Runs an AnalyseTask for a page URL in a modal dialog, then lets the user pick either one video
 * format or one MP3 bitrate, plus a subtitle language, before downloading. ShowSelectMediaDialog
 * creates the form and assigns the task. OnLoad subscribes to MediaChecked and starts the
 * analysis. A successful result fills the lists and preselects the saved defaults. Focusing one
 * list clears the other's selection, so only one media kind is chosen. Each selection change
 * re-checks free disk space against the chosen item's size. Download copies the choices into
 * fields, optionally stores them as defaults, and hands them back through the ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using GarbeMex.Dialogs;
using WUL.Localization;
using DownloadMgr;


namespace GarbeMex.Download
{
    public class SelectMediaForm : BaseForm
    {
        #region Fields
        private System.ComponentModel.IContainer components;
        private GLabel lblTitle;
        private GLabel lblDuration;
        private GLabel lblVideo;
        private GLabel lblAudio;
        private GLabel lblSubtitle;
        private GCustomListBox lbVideo;
        private GImage imgLine1;
        private GImage imgLine2;
        private GImage imgLine3;
        private GImage imgLine4;
        private GButton btnDownload;
        private GCheckBox cbSubtitle;
        private GLabel lblLanguage;
        private GComboBox cbLanguage;
        private GCheckBox cbSetDefault;
        private GImage imgVideo;
        private GImage imgAudio;
        private GImage imgSubtitle;
        private GPanel pnlAnalyse;
        private GLabel lblStatus;
        private GImage imgScanning;
        private GCustomListBox lbAudio;
        private GLinkLabel lblNoEnoughSpace;
        private GLinkLabel lblFreeHint;
        /// <summary>
        /// Must be assigned before the form is shown: OnLoad and FormClosing dereference it without
        /// a null check.
        /// </summary>
        AnalyseTask analyseTask;
        /// <summary>
        /// The four result fields are filled by SaveData; resolution is -1 for an audio pick and
        /// audioBitrate is -1 for a video pick.
        /// </summary>
        int resolution;
        string fileExt;
        string subtitleLanguage;
        int audioBitrate;
        /// <summary>
        /// Height captured in OnLoad; the disk-space warning grows the form from this baseline and
        /// shrinks it back to it.
        /// </summary>
        int originalHeight;
        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.lblTitle = new WUL.Ctrls.GLabel();
            this.lblDuration = new WUL.Ctrls.GLabel();
            this.cbLanguage = new GComboBox();
            this.lblLanguage = new WUL.Ctrls.GLabel();
            this.lblVideo = new WUL.Ctrls.GLabel();
            this.lblAudio = new WUL.Ctrls.GLabel();
            this.lblSubtitle = new WUL.Ctrls.GLabel();
            this.lbVideo = new GCustomListBox();
            this.imgLine1 = new GImage();
            this.imgLine2 = new GImage();
            this.imgLine3 = new GImage();
            this.imgLine4 = new GImage();
            this.btnDownload = new GButton();
            this.cbSubtitle = new WUL.Ctrls.GCheckBox();
            this.cbSetDefault = new WUL.Ctrls.GCheckBox();
            this.imgVideo = new WUL.Ctrls.GImage();
            this.imgAudio = new WUL.Ctrls.GImage();
            this.imgSubtitle = new WUL.Ctrls.GImage();
            this.lbAudio = new GCustomListBox();
            this.pnlAnalyse = new GPanel();
            this.lblStatus = new WUL.Ctrls.GLabel();
            this.imgScanning = new WUL.Ctrls.GImage();
            this.lblNoEnoughSpace = new GLinkLabel();
            this.lblFreeHint = new WUL.Ctrls.GLinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgVideo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAudio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSubtitle)).BeginInit();
            this.pnlAnalyse.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgScanning)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.Font = new Font("Tahoma", 10.5F);
            this.lblTitle.Location = new Point(9, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(398, 17);
            this.lblTitle.Text = "Media Name";
            // 
            // lblDuration
            // 
            this.lblDuration.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblDuration.ForeColor = Color.FromArgb(164, 164, 164);
            this.lblDuration.Location = new Point(416, 9);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new Size(60, 14);
            this.lblDuration.TabIndex = 1;
            this.lblDuration.Text = "00:00:00";
            // 
            // cbLanguage
            // 
            this.cbLanguage.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.cbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbLanguage.Enabled = false;
            this.cbLanguage.Location = new Point(344, 335);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new Size(121, 24);
            this.cbLanguage.TabIndex = 3;
            this.cbLanguage.TabStop = true;
            // 
            // lblLanguage
            // 
            this.lblLanguage.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new Point(270, 339);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new Size(68, 16);
            this.lblLanguage.TabIndex = 8;
            this.lblLanguage.Text = "Language:";
            // 
            // lblVideo
            // 
            this.lblVideo.AutoSize = true;
            this.lblVideo.Location = new Point(31, 36);
            this.lblVideo.Name = "lblVideo";
            this.lblVideo.Size = new Size(100, 16);
            this.lblVideo.Text = "Download Video";
            // 
            // lblAudio
            // 
            this.lblAudio.AutoSize = true;
            this.lblAudio.Location = new Point(31, 191);
            this.lblAudio.Name = "lblAudio";
            this.lblAudio.Size = new Size(100, 16);
            this.lblAudio.TabIndex = 2;
            this.lblAudio.Text = "Download Audio";
            // 
            // lblSubtitle
            // 
            this.lblSubtitle.AutoSize = true;
            this.lblSubtitle.Location = new Point(31, 311);
            this.lblSubtitle.Name = "lblSubtitle";
            this.lblSubtitle.Size = new Size(117, 16);
            this.lblSubtitle.TabIndex = 3;
            this.lblSubtitle.Text = "Download Subtitles";
            // 
            // lbVideo
            // 
            this.lbVideo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lbVideo.BorderColor = Color.LightGray;
            this.lbVideo.BorderStyle = BorderStyle.None;
            this.lbVideo.Location = new Point(32, 58);
            this.lbVideo.Name = "lbVideo";
            this.lbVideo.ScrollBarSize = new Size(9, 0);
            this.lbVideo.Size = new Size(428, 130);
            this.lbVideo.TabStop = true;
            this.lbVideo.SelectedIndexChanged += new System.EventHandler(this.lbVideo_SelectedIndexChanged);
            // 
            // imgLine1
            // 
            this.imgLine1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.imgLine1.Location = new Point(137, 44);
            this.imgLine1.Name = "imgLine1";
            this.imgLine1.Size = new Size(339, 1);
            this.imgLine1.SkinName = "ImgLine";
            // 
            // imgLine2
            // 
            this.imgLine2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.imgLine2.Location = new Point(137, 199);
            this.imgLine2.Name = "imgLine2";
            this.imgLine2.Size = new Size(339, 1);
            this.imgLine2.SkinName = "ImgLine";
            this.imgLine2.TabIndex = 4;
            // 
            // imgLine3
            // 
            this.imgLine3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.imgLine3.Location = new Point(148, 319);
            this.imgLine3.Name = "imgLine3";
            this.imgLine3.Size = new Size(328, 1);
            this.imgLine3.SkinName = "ImgLine";
            this.imgLine3.TabIndex = 5;
            // 
            // imgLine4
            // 
            this.imgLine4.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.imgLine4.Location = new Point(12, 374);
            this.imgLine4.Name = "imgLine4";
            this.imgLine4.Size = new Size(464, 1);
            this.imgLine4.SkinName = "ImgLine";
            this.imgLine4.TabIndex = 6;
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = AnchorStyles.Bottom;
            this.btnDownload.BackgroundSkin = "BigBlueButton";
            this.btnDownload.GlyphSkin = "BtnDownloadIcon";
            this.btnDownload.Location = new Point(177, 410);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new Size(132, 38);
            this.btnDownload.TabIndex = 5;
            this.btnDownload.Text = "Download";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // cbSubtitle
            // 
            this.cbSubtitle.AutoSize = true;
            this.cbSubtitle.Checked = true;
            this.cbSubtitle.CheckState = CheckState.Checked;
            this.cbSubtitle.Location = new Point(34, 337);
            this.cbSubtitle.Name = "cbSubtitle";
            this.cbSubtitle.Size = new Size(126, 20);
            this.cbSubtitle.TabIndex = 2;
            this.cbSubtitle.TabStop = true;
            this.cbSubtitle.Text = "Original Subtitles";
            this.cbSubtitle.Click += new System.EventHandler(this.cbSubtitle_Click);
            // 
            // cbSetDefault
            // 
            this.cbSetDefault.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.cbSetDefault.Location = new Point(15, 374);
            this.cbSetDefault.Name = "cbSetDefault";
            this.cbSetDefault.Size = new Size(461, 32);
            this.cbSetDefault.TabIndex = 4;
            this.cbSetDefault.TabStop = true;
            this.cbSetDefault.Text = "Set my choices as default and don\'t show me again.";
            this.cbSetDefault.WordWrap = true;
            // 
            // imgVideo
            // 
            this.imgVideo.Location = new Point(12, 36);
            this.imgVideo.Name = "imgVideo";
            this.imgVideo.Size = new Size(17, 17);
            this.imgVideo.SkinName = "MediaType(Video)";
            // 
            // imgAudio
            // 
            this.imgAudio.Location = new Point(12, 190);
            this.imgAudio.Name = "imgAudio";
            this.imgAudio.Size = new Size(17, 17);
            this.imgAudio.SkinName = "MediaType(Audio)";
            this.imgAudio.TabIndex = 9;
            // 
            // imgSubtitle
            // 
            this.imgSubtitle.Location = new Point(12, 310);
            this.imgSubtitle.Name = "imgSubtitle";
            this.imgSubtitle.Size = new Size(17, 18);
            this.imgSubtitle.SkinName = "MediaType(Subtitle)";
            this.imgSubtitle.TabIndex = 10;
            // 
            // lbAudio
            // 
            this.lbAudio.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lbAudio.BorderColor = Color.LightGray;
            this.lbAudio.BorderStyle = BorderStyle.None;
            this.lbAudio.Location = new Point(32, 213);
            this.lbAudio.Name = "lbAudio";
            this.lbAudio.ScrollBarSize = new Size(9, 0);
            this.lbAudio.Size = new Size(428, 83);
            this.lbAudio.TabIndex = 1;
            this.lbAudio.TabStop = true;
            this.lbAudio.SelectedIndexChanged += new System.EventHandler(this.lbAudio_SelectedIndexChanged);
            // 
            // pnlAnalyse
            // 
            this.pnlAnalyse.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.pnlAnalyse.GControls.Add(this.lblStatus);
            this.pnlAnalyse.GControls.Add(this.imgScanning);
            this.pnlAnalyse.Location = new Point(52, 66);
            this.pnlAnalyse.Name = "pnlAnalyse";
            this.pnlAnalyse.Size = new Size(374, 119);
            this.pnlAnalyse.TabIndex = 12;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoHeight = true;
            this.lblStatus.Location = new Point(16, 61);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(355, 16);
            this.lblStatus.TabIndex = 6;
            this.lblStatus.Text = "解析中……";
            this.lblStatus.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // imgScanning
            // 
            this.imgScanning.ErrorImage = null;
            this.imgScanning.InitialImage = null;
            this.imgScanning.Location = new Point(165, 17);
            this.imgScanning.Name = "imgScanning";
            this.imgScanning.Size = new Size(44, 44);
            this.imgScanning.SkinName = "ImgScanning";
            this.imgScanning.TabIndex = 4;
            // 
            // lblNoEnoughSpace
            // 
            this.lblNoEnoughSpace.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lblNoEnoughSpace.AutoHeight = true;
            this.lblNoEnoughSpace.ForeColor = Color.Red;
            this.lblNoEnoughSpace.LinkColor = Color.Red;
            this.lblNoEnoughSpace.Location = new Point(12, 412);
            this.lblNoEnoughSpace.Name = "lblNoEnoughSpace";
            this.lblNoEnoughSpace.Size = new Size(464, 33);
            this.lblNoEnoughSpace.TabStop = true;
            this.lblNoEnoughSpace.Text = "No enough space, please organize your disk space or <a>change another save folder" +
                "</a>.";
            this.lblNoEnoughSpace.UseCompatibleTextRendering = true;
            this.lblNoEnoughSpace.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.lblNoEnoughSpace_LinkClicked);
            // 
            // lblFreeHint
            // 
            this.lblFreeHint.ActiveLinkColor = Color.CornflowerBlue;
            this.lblFreeHint.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lblFreeHint.AutoHeight = true;
            this.lblFreeHint.Location = new Point(12, 430);
            this.lblFreeHint.Name = "lblFreeHint";
            this.lblFreeHint.Size = new Size(464, 32);
            this.lblFreeHint.TabIndex = 13;
            this.lblFreeHint.TabStop = true;
            this.lblFreeHint.Text = "The free version doesn\'t support downloading YouTube HD videos and songs. Upgrade" +
                " to the full version ($10 off, only $19) to remove the limitations. ";
            this.lblFreeHint.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.lblFreeHint_LinkClicked);
            // 
            // SelectMediaForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(488, 460);
            this.GControls.Add(this.lblFreeHint);
            this.GControls.Add(this.lblNoEnoughSpace);
            this.GControls.Add(this.lblTitle);
            this.GControls.Add(this.lblDuration);
            this.GControls.Add(this.cbLanguage);
            this.GControls.Add(this.lblLanguage);
            this.GControls.Add(this.lblVideo);
            this.GControls.Add(this.lblAudio);
            this.GControls.Add(this.lblSubtitle);
            this.GControls.Add(this.lbVideo);
            this.GControls.Add(this.imgLine1);
            this.GControls.Add(this.imgLine2);
            this.GControls.Add(this.imgLine3);
            this.GControls.Add(this.imgLine4);
            this.GControls.Add(this.btnDownload);
            this.GControls.Add(this.cbSubtitle);
            this.GControls.Add(this.cbSetDefault);
            this.GControls.Add(this.imgVideo);
            this.GControls.Add(this.imgAudio);
            this.GControls.Add(this.imgSubtitle);
            this.GControls.Add(this.lbAudio);
            this.GControls.Add(this.pnlAnalyse);
            this.Name = "SelectMediaForm";
            this.Text = "Select Media Format";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectMediaForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.imgLine1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgVideo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAudio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSubtitle)).EndInit();
            this.pnlAnalyse.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgScanning)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The ref arguments are overwritten only when the dialog ends with OK. On any other result
        /// the callers' values are left untouched and the task's sniffer is stopped, including
        /// after a canceled or failed analysis.
        /// </summary>
        public static bool ShowSelectMediaDialog(IWin32Window parent, AnalyseTask analyseTask,
            ref int resolution, ref string fileExt, 
            ref string subtitleLanguage, ref int audioBitrate) {
            using (var form = new SelectMediaForm()) 
            {
                form.analyseTask = analyseTask;
                if (DialogResult.OK == form.ShowDialog(parent)) {
                    resolution = form.resolution;
                    fileExt = form.fileExt;
                    subtitleLanguage = form.subtitleLanguage;
                    audioBitrate = form.audioBitrate;
                    return true;
                }
                else {
                    analyseTask.StopSniffer();
                    return false;
                }
            }
        }

        public SelectMediaForm() {
            InitializeComponent();
            // Puts the analysis panel on top so it covers the video list while the scan runs. Both
            // hint labels stay hidden until a result needs them.
            this.pnlAnalyse.BringToFront();
            this.lblNoEnoughSpace.Visible = false;
            this.lblFreeHint.Visible = false;
            this.lbVideo.HighlightForeColor = lbAudio.HighlightForeColor = this.ForeColor;
            this.lbVideo.GotFocus += lbVideo_GotFocus;
            this.lbAudio.GotFocus += lbAudio_GotFocus;
        }
        /// <summary>
        /// Last valid selection in each list, restored when a click lands on empty space or a
        /// disabled item; -1 means nothing has been accepted yet.
        /// </summary>
        int lastVideoItemIndex = -1;
        int lastAudioItemIndex = -1;

        /// <summary>
        /// Entering video mode clears the audio choice. The subtitle checkbox is enabled only when
        /// at least one language was recognised, and the language combo also requires the checkbox
        /// to be ticked.
        /// </summary>
        private void lbVideo_GotFocus(object sender, EventArgs e) {
            this.lbAudio.ClearSelected();
            this.cbSubtitle.Enabled = this.cbLanguage.Items.Count > 0;
            this.cbLanguage.Enabled = this.cbSubtitle.Enabled && this.cbSubtitle.Checked;
            this.cbLanguage.ForeColor = this.cbLanguage.Enabled ?
                this.ForeColor : SystemColors.ControlDark;
        }

        /// <summary>
        /// Audio mode disables the subtitle controls. Because cbLanguage is then disabled, SaveData
        /// reports an empty subtitle language for audio picks.
        /// </summary>
        private void lbAudio_GotFocus(object sender, EventArgs e) {
            this.lbVideo.ClearSelected();
            this.cbSubtitle.Enabled = this.cbLanguage.Enabled = false;
            this.cbLanguage.ForeColor = SystemColors.ControlDark;
        }

        protected override void ApplyLayout() {
            // Each header rule starts 6 DPI-scaled pixels right of its label, and the language
            // label is right-aligned to the combo with the same gap.
            this.AutoAdjustLine(this.imgLine1, lblVideo.Left + lblVideo.Width + AppHelpers.DPI(6), true);
            this.AutoAdjustLine(this.imgLine2, lblAudio.Left + lblAudio.Width + AppHelpers.DPI(6), true);
            this.AutoAdjustLine(this.imgLine3, lblSubtitle.Left + lblSubtitle.Width + AppHelpers.DPI(6), true);
            this.lblLanguage.Left = cbLanguage.Left - (lblLanguage.Width + AppHelpers.DPI(6));
		}

        protected override void OnLoad(EventArgs eventArgs) {
			base.OnLoad(eventArgs);
            this.originalHeight = this.Height;
            // Ampersands are doubled so WinForms shows them literally instead of treating them as
            // mnemonic prefixes.
            this.Text = analyseTask.PageUrl.Replace("&", "&&");
            this.SetControlsEnabled(false, this.pnlAnalyse);
			this.lblTitle.Text = ML.GetText("INF_Analyzing", "Analyzing…");
            this.lblNoEnoughSpace.Text = ML.GetText("INF_NotEnoughDiskSpace", "No enough space. Please organize your disk space or <a>change another save folder.</a>");
            this.lblFreeHint.Text = ML.GetText("INF_FreeDownloadHint", "The free version doesn't support downloading YouTube HD video and song. Upgrade to the full version ($10 off, only $19) to remove the limitations.");
            // Subscribing before Start ensures a result raised during Start is not missed.
            analyseTask.MediaChecked += analyseTask_MediaChecked;
			analyseTask.Start();
        }

        void analyseTask_MediaChecked(object sender, AnalyseEventArgs e) {
            // Forwards the event through SafeInvoke to the Core method, where all control updates
            // happen.
            this.SafeInvoke(new AnalyseCallback(analyseTask_MediaCheckedCore), 
                sender, e);
        }

        /// <summary>
        /// There are three outcomes. Success enables the controls, hides the scan panel, turns the
        /// disk warning orange and loads the media. Cancel sets DialogResult, which closes the
        /// modal dialog. Failure stops the animation and shows the error in the panel, leaving the
        /// other controls disabled.
        /// </summary>
        void analyseTask_MediaCheckedCore(object sender, AnalyseEventArgs e) {
			if (e.Succeeded) {
				this.SetControlsEnabled(true, null);
                this.lblDuration.ForeColor = Color.FromArgb(164, 164, 164);
                this.pnlAnalyse.Visible = false;
                this.lblNoEnoughSpace.ForeColor = this.lblNoEnoughSpace.LinkColor = TaskViewResources.ProgressOrangeColor;
                LoadMediaInfo();
            }
            else if (e.Canceled) {
                this.DialogResult = DialogResult.Cancel;
            }
            else {
                this.imgScanning.Animated = false;
                string err = e.Error;
				this.lblStatus.Text = string.Format(ML.GetText("INF_Analyzefailed", "Analyze failed…: {0}"), err);
				Trace.WriteLine(string.Format("Failed to analyze url: {0}, err: {1}", analyseTask.PageUrl, err));
            }
        }

        /// <summary>
        /// Uses the video selection if there is one, otherwise the audio one; with neither, the
        /// current state is kept. Free space must be strictly greater than the item size. Example:
        /// 500 MB free for a 500 MB item shows the warning, grows the form by the label height plus
        /// 12 scaled pixels, and disables Download.
        /// </summary>
        void ChecknRefreshNoEnoughSpace() {
            if (null == lbVideo.SelectedItem && null == lbAudio.SelectedItem)
                return;

            long mediaSize = 0;
            MediaListItem item = null != lbVideo.SelectedItem ?
                lbVideo.SelectedItem as MediaListItem :
                lbAudio.SelectedItem as MediaListItem;
            if (null != item) {
                mediaSize = item.MediaSize;
            }

            long freeByte = AppHelpers.GetFreeBytes(AppSettings.Instance.GetPathSettings().GetDownloadedSavePath());
            if (freeByte > mediaSize) {
                if (this.Height != this.originalHeight) {
                    this.Height = this.originalHeight;
                }
                this.lblNoEnoughSpace.Visible = false;
                this.btnDownload.Enabled = true;
            }
            else {
                this.lblNoEnoughSpace.Visible = true;
                this.Height = this.originalHeight + this.lblNoEnoughSpace.Height + AppHelpers.DPI(12);
                this.btnDownload.Enabled = false;
            }
        }

        private void lblNoEnoughSpace_LinkClicked(object sender, WUL.Ctrls.GLinkLabelLinkClickedEventArgs e) {
            // The save folder may have changed in the options dialog, so space is re-checked only
            // when the options dialog returns true.
            if (OptionForm.Execute(this, true)) {
                ChecknRefreshNoEnoughSpace();
            }
        }

        private void lblFreeHint_LinkClicked(object sender, WUL.Ctrls.GLinkLabelLinkClickedEventArgs e) {
            AppHelpers.OpenUrl(ActivationStore.GetValue("C2"), false);
        }

		private void ReloadMediaInfo() {
            // A null media list leaves the dialog showing the "Analyzing…" title with empty lists.
            List<MediaDownloader.YTBMediaInfo> ytbMedias = this.analyseTask.YtbMedias;
            if (ytbMedias == null)
                return;

            // Convert.ToInt32 rounds the seconds to the nearest integer, with ties going to the
            // even number (90.5 becomes 90); the result is passed to every list item.
            int totalSeconds = System.Convert.ToInt32(this.analyseTask.Duration.TotalSeconds);
            this.lblDuration.Text = this.analyseTask.Duration.ToString();

            foreach (MediaDownloader.YTBMediaInfo mediaInfo in ytbMedias) {
                if (mediaInfo.Quality >= 240) {
                    // Inserting at index 0 reverses the source order: qualities 360 then 720
                    // display as 720 above 360. Entries below 240 are skipped.
                    this.lbVideo.Items.Insert(0, new MediaListItem(mediaInfo, totalSeconds, false));
                }
            }

            // Audio entries do not come from the analysis: one MP3 item is built for each value in
            // AppHelpers.AudioBitrates.
            foreach (int quality in AppHelpers.AudioBitrates) {
                MediaDownloader.YTBMediaInfo audioMediaInfo = new MediaDownloader.YTBMediaInfo();
                audioMediaInfo.Format = "MP3";
                audioMediaInfo.Quality = quality;
                this.lbAudio.Items.Add(new MediaListItem(audioMediaInfo, totalSeconds, true));
            }

            //LoadSubtitlesInfo
            List<string> subtitles = this.analyseTask.Subtitles;
            if (subtitles.Count > 0) {
                Dictionary<string, string> languages = AppHelpers.GetSubtitleLanguages();
                // Codes are matched against the lookup in lower case, but each LangItem keeps the
                // code as reported; unrecognised codes are dropped.
                foreach (string lang in subtitles) {
                    if (languages.ContainsKey(lang.ToLower()))
                        this.cbLanguage.Items.Add(new LangItem(lang, languages[lang.ToLower()]));
                }

                this.cbLanguage.Enabled = this.cbLanguage.Items.Count > 0;
                if (this.cbLanguage.Enabled)
                    this.cbLanguage.SelectedIndex = 0;
            }
            else {
                this.cbSubtitle.Checked = false;
                this.cbSubtitle.Enabled = false;
                this.cbLanguage.Enabled = false;
                this.cbLanguage.ForeColor = SystemColors.ControlDark;
            }

            this.lblTitle.Text = this.analyseTask.Title;
		}

		/// <summary>
		/// Runs after the lists are filled and applies the saved defaults on top of them.
		/// </summary>
		private void LoadMediaInfo() {
            if (null == this.analyseTask)
                return;

			ReloadMediaInfo();

			AppSettings.DownloadSettings data = AppSettings.Instance.GetDownloadSettings();
            string defaultLanguage = data.GetSubtitleLanguage();
            foreach (LangItem langItem in this.cbLanguage.Items) {
                if (langItem.Value == defaultLanguage) {
                    this.cbLanguage.SelectedItem = langItem;
                    break;
                }
            }
            this.cbSubtitle.Checked = data.GetDownloadSubtitle();
            // Setting Checked in code does not raise Click, so the handler is called directly to
            // sync the language combo.
            cbSubtitle_Click(this.cbSubtitle, EventArgs.Empty);

			// Video default: among enabled items at the saved resolution, the first format found
			// in the order saved format, mp4, flv, 3gp wins. Example: saved 720 and "mp4" with 720
			// FLV and 720 MP4 available picks MP4. If nothing matches, the first enabled item is
			// selected.
			if (DownloadMediaKind.Video == data.GetMediaType()) {
				int resolution = data.GetResolution();
                string[] defFileExts = new string[] { 
                    data.GetVideoFormat(), "mp4", "flv", "3gp" };
                List<MediaListItem> tmpItems = new List<MediaListItem>();
                foreach (MediaListItem videoItem in this.lbVideo.Items) {
                    if (videoItem.MediaInfo.Quality == resolution && videoItem.Enabled)
                        tmpItems.Add(videoItem);
                }
				MediaListItem lstItem = null;
				foreach (string ext in defFileExts) {
                    string fileExtTmp = ext;
					lstItem = tmpItems.Find(delegate(MediaListItem mediaListItem) {
                        return mediaListItem.MediaInfo.Format.ToLower() == fileExtTmp;
                    });

					if (null != lstItem)
						break;
				}
				
				if (null != lstItem) {
					this.lbVideo.SelectedItem = lstItem;
				}
				else {
					for (int itemIndex = 0; itemIndex <= this.lbVideo.Items.Count - 1; itemIndex++) {
						if (this.lbVideo.Items[itemIndex].Enabled) {
							this.lbVideo.Items[itemIndex].Selected = true;
							break;
						}
					}
				}
				this.lastVideoItemIndex = this.lbVideo.SelectedIndex;
                // Records the starting index and runs the video-mode focus logic, so the audio
                // list is cleared and the subtitle controls are set.
                lbVideo_GotFocus(lbVideo, EventArgs.Empty);
			}
			else {
				// Audio default: the item with the saved bitrate is selected. If none matches,
				// nothing is selected and the subtitle controls stay as set above.
				int bitrate = data.GetAudioBitrate();
				foreach (MediaListItem item in this.lbAudio.Items) {
					if (item.MediaInfo.Quality == bitrate) {
						this.lbAudio.SelectedItem = item;
                        lbAudio_GotFocus(lbAudio, EventArgs.Empty);
						break;
					}
				}
			}
		}

		/// <summary>
		/// A video selection takes precedence. With no item selected, the media fields keep their
		/// previous values. The subtitle language falls back to "en" when none is chosen, and
		/// becomes empty whenever the combo is disabled. Exceptions are logged and swallowed, so
		/// the dialog still closes with OK.
		/// </summary>
		private void SaveData() {
			try {
				bool isVideo;
				MediaListItem item = (isVideo = null != this.lbVideo.SelectedItem) ? 
                    this.lbVideo.SelectedItem as MediaListItem : 
                    this.lbAudio.SelectedItem as MediaListItem;
				if (null != item) {
                    this.resolution = isVideo ? item.MediaInfo.Quality : -1;
                    this.fileExt = item.MediaInfo.Format;
                    this.audioBitrate = !isVideo ? item.MediaInfo.Quality : -1;
				}

                //Subtitle
                LangItem langItem = cbLanguage.SelectedItem as LangItem;
                this.subtitleLanguage = langItem == null ? "en" : langItem.Value;
                this.subtitleLanguage = (this.cbLanguage.Enabled) ?
                    this.subtitleLanguage : string.Empty;
                
				AppSettings.DownloadSettings data = AppSettings.Instance.GetDownloadSettings();
				// The subtitle flag is stored only while its checkbox is enabled, so an audio pick
				// does not overwrite it.
				if (this.cbSubtitle.Enabled)
					data.SetDownloadSubtitle(this.cbSubtitle.Checked);
                
                data.SetKeepLastSelectedInfo(this.cbSetDefault.Checked);
				// Defaults are stored only when the "set as default" box is ticked, and only for
				// the chosen media kind.
				if (data.GetKeepLastSelectedInfo()) {
					if (isVideo) {
						data.SetResolution(this.resolution);
						data.SetVideoFormat(this.fileExt);
                        data.SetMediaType(DownloadMediaKind.Video);
						data.SetSubtitleLanguage(this.subtitleLanguage);
					}
					else {
						data.SetAudioBitrate(this.audioBitrate);
                        data.SetMediaType(DownloadMediaKind.Audio);
					}
				}
			}
			catch (Exception ex) {
                Trace.WriteLine(string.Format(
                    "SelectMediaForm - SaveData Exception: {0}", ex.Message));
			}
		}

		private void btnDownload_Click(object sender, EventArgs e) {
			// If CheckURL returns false, the dialog stays open and nothing is saved.
			if (!ConfirmationDialog.CheckURL(this))
				return;
			
			SaveData();
			
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The disk check runs for every change. The remaining steps act only when the cursor is
		/// inside the list, which filters out selections made in code. A click on blank space or on
		/// a disabled row restores the previous index; any other change is recorded.
		/// </summary>
		private void lbVideo_SelectedIndexChanged(object sender, EventArgs e) {
            ChecknRefreshNoEnoughSpace();

			Point cursorPos = this.lbVideo.PointToClient(Control.MousePosition);
			if (!this.lbVideo.ClientRectangle.Contains(cursorPos))
				return;

			if (-1 == this.lbVideo.IndexFromPoint(cursorPos) && -1 != this.lastVideoItemIndex) {
				this.lbVideo.SelectedIndex = this.lastVideoItemIndex;
                return;
			}

            GControl ctrlAtPoint = this.lbVideo.GetControlAtPoint(cursorPos);
			if (null != ctrlAtPoint && !ctrlAtPoint.Enabled
                && this.lastVideoItemIndex != -1) {
				this.lbVideo.SelectedIndex = this.lastVideoItemIndex;
				return;
			}

			this.lastVideoItemIndex = this.lbVideo.SelectedIndex;
		}

		/// <summary>
		/// Also called from LoadMediaInfo. The combo needs both a ticked box and at least one
		/// language.
		/// </summary>
		private void cbSubtitle_Click(object sender, EventArgs e) {
            this.cbLanguage.Enabled = cbSubtitle.Checked && this.cbLanguage.Items.Count > 0;
            this.cbLanguage.ForeColor = this.cbLanguage.Enabled ? 
                this.ForeColor : SystemColors.ControlDark;
		}
		
        private void lbAudio_SelectedIndexChanged(object sender, EventArgs e) {
            ChecknRefreshNoEnoughSpace();

			Point cursorPos = this.lbAudio.PointToClient(Control.MousePosition);
			if (!this.lbAudio.ClientRectangle.Contains(cursorPos))
				return;

            // Restoration is skipped while a video is selected, so clearing the audio list after a
            // video pick is not undone.
            if (-1 == this.lbAudio.IndexFromPoint(cursorPos) && 
                -1 != this.lastAudioItemIndex && null == this.lbVideo.SelectedItem) {
                this.lbAudio.SelectedIndex = this.lastAudioItemIndex;
                return;
			}
            
            this.lastAudioItemIndex = this.lbAudio.SelectedIndex;
		}

		private void SelectMediaForm_FormClosing(object sender, FormClosingEventArgs e) {
			// Detaches the handler so later MediaChecked events from the task no longer reach this
			// closed form.
			this.analyseTask.MediaChecked -= analyseTask_MediaChecked;
		}
    }
}
