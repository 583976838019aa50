/*
 * Runs as a modal dialog that starts a playlist analysis, lists the found media with checkboxes
 * and lets the user pick video resolution or audio bitrate. On Download it turns each checked item
 * into a download task added to the caller's list. SelectMedia sets the fields before ShowDialog,
 * and OnLoad reads them to start the analysis. The completion callback is passed to the form's
 * thread before the list is filled. Check changes and format combo changes go through
 * UpdateQualityAndBitrateComb, which resizes items, rechecks disk space, updates the count and
 * sets the Download button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GarbeMex.Download;
using GarbeMex.Dialogs;
using Tasks;
using WUL.Ctrls;
using WUL.Localization;
using System.Diagnostics;
using Configuration;

namespace GarbeMex.Download
{
    public partial class SelectPlaylistForm : BaseForm
    {
        /// <summary>
        /// Requested format on entry; true selects index 1 (Audio) of cbMedia.
        /// </summary>
        bool isMp3;
        /// <summary>
        /// Form height without the disk-space warning; CheckFreeSpace restores this height when
        /// there is enough space.
        /// </summary>
        int originalHeight;
        /// <summary>
        /// Supplied by SelectMedia; gives the page URL, title and Medias list, and is stopped once
        /// the dialog closes.
        /// </summary>
        DownloadMgr.AnalysePlaylist analysePlaylist;
        /// <summary>
        /// Caller-owned list; CreateDownloadTasks appends to it and SelectMedia reports whether it
        /// is non-empty.
        /// </summary>
        List<KVDownloadTask> tasks;

        System.ComponentModel.IContainer components;
        WUL.Ctrls.GLabel lblTitle;
        WUL.Ctrls.GCustomListView lvMedia;
        WUL.Ctrls.GImage imgLine1;
        WUL.Ctrls.GImage imgLine2;
        WUL.Ctrls.GButton btnDownload;
        WUL.Ctrls.GLabel lblCount;
        WUL.Ctrls.GHeader.GHeaderItem hiCheck;
        WUL.Ctrls.GHeader.GHeaderItem hiName;
        WUL.Ctrls.GHeader.GHeaderItem hiDuration;
        WUL.Ctrls.GHeader.GHeaderItem hiSize;
        WUL.Ctrls.GCheckBox cbSelectAll;
        WUL.Ctrls.GPanel pnlAnalyse;
        WUL.Ctrls.GLabel lblStatus;
        WUL.Ctrls.GImage imgScanning;
        WUL.Ctrls.GPanel pnlMedia;
        WUL.Ctrls.GComboBox cbBiterate;
        WUL.Ctrls.GLabel lblBitrate;
        WUL.Ctrls.GComboBox cbMedia;
        WUL.Ctrls.GLabel lblSaveAs;
        WUL.Ctrls.GComboBox cbResolution;
        WUL.Ctrls.GLabel lblQuality;
        WUL.Ctrls.GLinkLabel lblNoEnoughSpace;

        /// <summary>
        /// The fields must be set before ShowDialog because OnLoad reads them. The result is true
        /// only for OK with a non-empty list. StopSniffer runs whatever the dialog result is.
        /// </summary>
        public static bool SelectMedia(IWin32Window owner, DownloadMgr.AnalysePlaylist analysePlaylist, List<KVDownloadTask> tasks, bool isMp3)
        {
            using (SelectPlaylistForm playListForm = new SelectPlaylistForm())
            {
                playListForm.analysePlaylist = analysePlaylist;
                playListForm.tasks = tasks;
                playListForm.isMp3 = isMp3;

                bool ret = playListForm.ShowDialog(owner) == DialogResult.OK && tasks.Count != 0;

                analysePlaylist.StopSniffer();

                return ret;
            }
        }

        public SelectPlaylistForm()
        {
            InitializeComponent();

            // Puts the analysis panel on top so it covers the list until results arrive.
            pnlAnalyse.BringToFront();
        }

        int Quality
        {
            // Returns the first entry of AppHelpers.Resolutions whose digits occur in the combo
            // text. If none match, for example while the combo is still empty, it returns 720.
            get
            {
                foreach (int resolution in AppHelpers.Resolutions)
                {
                    if (cbResolution.Text.Contains(resolution.ToString()))
                        return resolution;
                }

                return 720;
            }
        }

        int Bitrate
        {
            get
            {
                // Removes STR_KBPS without regard to case and parses the rest, so "320" + STR_KBPS
                // gives 320. The text must reduce to a plain integer or int.Parse throws.
                return int.Parse(this.cbBiterate.Text.ToLower().Replace(AppHelpers.STR_KBPS.ToLower(), ""));
            }
        }

        protected override void ApplyLayout()
        {
            base.ApplyLayout();

            AppHelpers.SetControlsInHeigth(cbMedia, lblSaveAs, 6, false);
            AppHelpers.SetControlsInHeigth(lblQuality, cbResolution, 6, false);
            AppHelpers.SetControlsInHeigth(lblBitrate, cbBiterate, 6, false);
            AppHelpers.SetObjectHorizontalAlignment(btnDownload, HorizontalAlignment.Center, 12, false);
        }


        protected override void OnLoad(EventArgs eventArgs)
        {
            base.OnLoad(eventArgs);

            // Taken before any shrinking so it can be reduced by the same amount as the form
            // below.
            originalHeight = this.Height;

            // The format panel shows only for YouTube URLs. Otherwise the form and originalHeight
            // both lose the panel height minus DPI(2), so a later restore does not bring back the
            // hidden panel's space.
            if (!DownloadMgr.AnalyseTask.IsYoutubeURL(analysePlaylist.PageUrl))
            {
                this.Height -= pnlMedia.Height - AppHelpers.DPI(2);
                pnlMedia.Visible = false;
                imgLine2.Visible = false;
                originalHeight -= pnlMedia.Height - AppHelpers.DPI(2);
            }

            this.Text = analysePlaylist.PageUrl.Replace("&", "&&");

            cbMedia.SelectedIndex = isMp3 ? 1 : 0;
            lblNoEnoughSpace.Text = ML.GetText("INF_NotEnoughDiskSpace", "No enough space. Please organize your disk space or <a>change another save folder.</a>");
            lblTitle.Text = ML.GetText("INF_Analyzing", "Analyzing…");
            // Controls stay disabled until a successful analysis re-enables them.
            SetControlsEnabled(false, pnlAnalyse);

            // Registered before Run so the completion cannot be missed.
            analysePlaylist.AddCompletedHandler(new AnalyseCallback(OnPlaylistAnalyseCompleted));
            analysePlaylist.Run();
        }

        void OnPlaylistAnalyseCompleted(object sender, AnalyseEventArgs e)
        {
            // SafeInvoke forwards the same arguments so HandleAnalyseCompleted's control updates
            // run on the form's thread.
            this.SafeInvoke(new AnalyseCallback(HandleAnalyseCompleted), sender, e);
        }

        void HandleAnalyseCompleted(object sender, AnalyseEventArgs e)
        {
            // A success that finds zero media takes the error branch, leaving the analysis panel
            // up with a status message.
            if (e.IsSuccessful() && analysePlaylist.Medias.Count > 0)
            {
                SetControlsEnabled(true, null);

                pnlAnalyse.Visible = false;
                // Recolours the warning from the designer's red once results are shown.
                lblNoEnoughSpace.ForeColor = lblNoEnoughSpace.LinkColor = TaskViewResources.ProgressOrangeColor;
                // Must come first: the refresh that follows reads the combos and list items filled
                // here.
                UpdateData();
                UpdateQualityAndBitrateComb();
            }
            else if (e.IsCanceled())
            {
                // Setting DialogResult closes the modal dialog, and SelectMedia then returns
                // false.
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                imgScanning.Animated = false;
                string err = e.GetErrorMessage();
                lblStatus.Text = string.Format(ML.GetText("INF_Analyzefailed", "Analyze failed…: {0}"), err);
                Trace.WriteLine(string.Format("Failed to analyze playlist: {0}, err: {1}", analysePlaylist.PageUrl, err));
            }
        }

        private void CheckFreeSpace()
        {
            // Sums FileSize over checked items only; with nothing checked the total is 0.
            long curDownloadFileSize = 0;
            foreach (PlaylistMediaItem item in lvMedia.Items)
            {
                if (item.Checked)
                    curDownloadFileSize += item.FileSize;
            }

            long freeSpace = AppHelpers.GetFreeBytes(AppSettings.Instance.GetPathSettings().GetDownloadedSavePath());

            // Strictly greater: free space equal to the total counts as not enough.
            if (freeSpace > curDownloadFileSize)
            {
                if (this.Height != originalHeight)
                    this.Height = originalHeight;

                lblNoEnoughSpace.Visible = false;
                btnDownload.Enabled = GetCheckedMedias(true).Count != 0;
            }
            else
            {
                lblNoEnoughSpace.Visible = true;
                // Grows the form by the warning's height plus DPI(6) to reveal it below the panel.
                this.Height = originalHeight + lblNoEnoughSpace.Height + AppHelpers.DPI(6);
                btnDownload.Enabled = false;
            }
        }

        private void lblNoEnoughSpace_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
        {
            // Rechecks only when the options dialog reports true, since the save folder may have
            // changed.
            if (OptionForm.Execute(this, true))
            {
                CheckFreeSpace();
            }
        }

        void UpdateData()
        {
            lblTitle.Text = analysePlaylist.Title;

            cbResolution.Items.Clear();
            foreach (int res in AppHelpers.Resolutions)
            {
                cbResolution.Items.Add(string.Format("{0}" + AppHelpers.STR_PIXEK, res.ToString()));
            }
            // If 720 is not among the resolutions, IndexOf gives -1 and nothing is selected.
            cbResolution.SelectedIndex = cbResolution.Items.IndexOf("720" + AppHelpers.STR_PIXEK);
            cbMedia.SelectedIndex = isMp3 ? 1 : 0;

            cbBiterate.Items.Clear();
            foreach (int br in AppHelpers.AudioBitrates)
            {
                cbBiterate.Items.Add(string.Format("{0}" + AppHelpers.STR_KBPS, br.ToString()));
            }
            // Defaults to the first bitrate in AppHelpers.AudioBitrates, replacing the designer's
            // items.
            cbBiterate.SelectedIndex = 0;

            foreach (MediaDownloader.PLMediaInfo item in analysePlaylist.Medias)
            {
                lvMedia.Items.Add(new PlaylistMediaItem(item));
            }

            // Shows checked/total, for example "12/30".
            lblCount.Text = string.Format("{0}/{1}", GetCheckedMedias(true).Count, analysePlaylist.Medias.Count);
            // Hidden here; UpdateQualityAndBitrateComb, called next by HandleAnalyseCompleted,
            // sets the right visibility.
            lblBitrate.Visible = false;
            cbBiterate.Visible = false;
        }

        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);
            this.cbBiterate.Text = "320" + AppHelpers.STR_KBPS;
        }

        /// <summary>
        /// Replaces invalid filename characters with spaces. It then counts stored names that
        /// contain the cleaned name, ignoring case, and uses the count as a suffix. For "Mix" with
        /// "Mix" and "My Mix" stored, the count is 2, giving "Mix(2)". It raises the number while
        /// that key exists. "playlist" is returned only for an empty result: an empty title with no
        /// named entries.
        /// </summary>
        private string GetUniquePlaylistName(string oldName)
        {
            string validName = oldName;
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                validName = validName.Replace(invalidChar, ' ');
            }

            int fileNameNum = 0;
            AppSettings.Instance.GetPathSettings().GetDownloadedSavePath();
            foreach (var item in PlaylistInfos.Instance)
            {
                PlaylistInfo info = item.Value;
                if (!string.IsNullOrEmpty(info.Name) && info.Name.ToLower().Contains(validName.ToLower()))
                    fileNameNum++;
            }

            string uniqueName = fileNameNum == 0 ? validName : string.Format("{0}({1})", validName, fileNameNum);
            while (PlaylistInfos.Instance.ContainsKey(uniqueName))
            {
                uniqueName = string.Format("{0}({1})", validName, ++fileNameNum);
            }
            if (!string.IsNullOrEmpty(uniqueName))
                return uniqueName;

            return "playlist";
        }

        /// <summary>One task per checked item, saved in the playlist's own folder and grouped under its name.</summary>
        private void CreateDownloadTasks()
        {
            // Registers the unique name before any task refers to it.
            string playlistName = GetUniquePlaylistName(analysePlaylist.Title);
            PlaylistInfos.Instance[playlistName] = new PlaylistInfo(playlistName);
            bool isVideo = cbMedia.SelectedIndex == 0;
            List<PlaylistMediaItem> items = GetCheckedMedias(true);
            foreach (PlaylistMediaItem item in items)
            {
                // Video tasks get the resolution, "mp4" and bitrate 0. Audio tasks get quality -1,
                // "mp3" and the chosen bitrate. All tasks share the playlist name.
                KVDownloadTask task = KVDownloadTask.CreateInstance(new DownloadMgr.AnalyseTask(item.MediaInfo.Url, null), isVideo ? Quality : -1, isVideo ? "mp4" : "mp3", isVideo ? 0 : Bitrate, playlistName);
                ((IGroupItem)task).SetGroupName(analysePlaylist.Title);
                ((IGroupItem)task).SetKey(playlistName);
                ((IGroupItem)task).SetCount(items.Count);
                // The group name is the page title, the key is the unique name, and the count is
                // the number of checked items.
                tasks.Add(task);
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // If the network check fails, no tasks are created and the dialog stays open.
            if (!ConfirmationDialog.CheckNetworkAnyNotify(this, Level.Level6))
                return;

            CreateDownloadTasks();

            // Closes the modal dialog as OK.
            this.DialogResult = DialogResult.OK;
        }

        private void lvMedia_ItemCheck(object sender, GCustomListItemCheckEventArgs e)
        {
            // Unhooks the select-all handler so setting its state does not recheck every item. The
            // finally block re-attaches it even if the count throws.
            cbSelectAll.CheckedChanged -= cbSelectAll_CheckedChanged;
            try
            {
                int count = 0;
                foreach (GCustomListViewItem item in lvMedia.Items)
                {
                    if (item.Checked)
                        count++;
                }

                // Tri-state summary: for example, 3 of 5 checked gives Indeterminate.
                if (count == 0)
                {
                    cbSelectAll.CheckState = CheckState.Unchecked;
                }
                else if (count == lvMedia.Items.Count)
                {
                    cbSelectAll.CheckState = CheckState.Checked;
                }
                else
                {
                    cbSelectAll.CheckState = CheckState.Indeterminate;
                }
            }
            finally
            {
                cbSelectAll.CheckedChanged += cbSelectAll_CheckedChanged;
            }

            UpdateQualityAndBitrateComb();
        }

        private void cbSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Detaches ItemCheck so changing each item does not recompute the select-all state
            // item by item.
            lvMedia.ItemCheck -= lvMedia_ItemCheck;
            try
            {
                foreach (GCustomListViewItem item in lvMedia.Items)
                {
                    item.Checked = cbSelectAll.Checked;
                }
                // Provisional; UpdateQualityAndBitrateComb below recomputes the button state.
                btnDownload.Enabled = (cbSelectAll.Checked && !lblNoEnoughSpace.Visible);
            }
            finally
            {
                lvMedia.ItemCheck += lvMedia_ItemCheck;
            }

            UpdateQualityAndBitrateComb();
        }

        private void lvMedia_KeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the check of the selected item, if there is one.
            if (e.KeyCode == Keys.Space)
            {
                if (null != lvMedia.SelectedItem)
                {
                    lvMedia.SelectedItem.Checked = !lvMedia.SelectedItem.Checked;
                }
            }
        }

        /// <summary>
        /// Pushes the current format settings into every item so each size label matches the chosen
        /// output. CheckFreeSpace runs afterwards so its sum uses the updated sizes. Bitrate is
        /// parsed on every call, even for video.
        /// </summary>
        private void UpdateQualityAndBitrateComb()
        {
            bool isVideo = cbMedia.SelectedIndex == 0;
            cbResolution.Visible = isVideo;
            lblQuality.Visible = isVideo;
            lblBitrate.Visible = !isVideo;
            cbBiterate.Visible = !isVideo;

            foreach (PlaylistMediaItem item in lvMedia.Items)
            {
                item.Quality = Quality;
                item.Bitrate = Bitrate;
                item.IsVideo = isVideo;

                item.RefreshSizeLabel();
            }
            CheckFreeSpace();

            lblCount.Text = string.Format("{0}/{1}", GetCheckedMedias(true).Count, analysePlaylist.Medias.Count);

            // Download needs at least one checked item and no visible space warning.
            btnDownload.Enabled = (GetCheckedMedias(true).Count != 0 && !lblNoEnoughSpace.Visible);
        }

        /// <summary>
        /// With onlyChecked false, returns every item in list order.
        /// </summary>
        List<PlaylistMediaItem> GetCheckedMedias(bool onlyChecked)
        {
            List<PlaylistMediaItem> playlistMedias = new List<PlaylistMediaItem>();

            foreach (PlaylistMediaItem item in lvMedia.Items)
            {
                if (onlyChecked)
                {
                    if (item.Checked)
                        playlistMedias.Add(item);
                }
                else
                {
                    playlistMedias.Add(item);
                }
            }

            return playlistMedias;
        }

        private void cbMedia_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All three combos route through the same refresh.
            UpdateQualityAndBitrateComb();
        }

        private void cbBiterate_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateQualityAndBitrateComb();
        }

        private void cbResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateQualityAndBitrateComb();
        }
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when one was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: cbSelectAll starts checked. cbBiterate and cbResolution share one
        /// position and only one is shown at a time. The texts of lblCount and lblTitle are
        /// replaced at run time.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMedia = new WUL.Ctrls.GPanel();
            this.cbBiterate = new WUL.Ctrls.GComboBox();
            this.lblBitrate = new WUL.Ctrls.GLabel();
            this.cbMedia = new WUL.Ctrls.GComboBox();
            this.lblSaveAs = new WUL.Ctrls.GLabel();
            this.cbResolution = new WUL.Ctrls.GComboBox();
            this.lblQuality = new WUL.Ctrls.GLabel();
            this.btnDownload = new WUL.Ctrls.GButton();
            this.lblCount = new WUL.Ctrls.GLabel();
            this.lblTitle = new WUL.Ctrls.GLabel();
            this.lvMedia = new WUL.Ctrls.GCustomListView();
            this.hiCheck = new WUL.Ctrls.GHeader.GHeaderItem();
            this.hiName = new WUL.Ctrls.GHeader.GHeaderItem();
            this.hiDuration = new WUL.Ctrls.GHeader.GHeaderItem();
            this.hiSize = new WUL.Ctrls.GHeader.GHeaderItem();
            this.imgLine1 = new WUL.Ctrls.GImage();
            this.imgLine2 = new WUL.Ctrls.GImage();
            this.cbSelectAll = new WUL.Ctrls.GCheckBox();
            this.pnlAnalyse = new WUL.Ctrls.GPanel();
            this.lblStatus = new WUL.Ctrls.GLabel();
            this.imgScanning = new WUL.Ctrls.GImage();
            this.lblNoEnoughSpace = new WUL.Ctrls.GLinkLabel();
            this.pnlMedia.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine2)).BeginInit();
            this.pnlAnalyse.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgScanning)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMedia
            // 
            this.pnlMedia.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMedia.GControls.Add(this.cbBiterate);
            this.pnlMedia.GControls.Add(this.lblBitrate);
            this.pnlMedia.GControls.Add(this.cbMedia);
            this.pnlMedia.GControls.Add(this.lblSaveAs);
            this.pnlMedia.GControls.Add(this.cbResolution);
            this.pnlMedia.GControls.Add(this.lblQuality);
            this.pnlMedia.Location = new System.Drawing.Point(3, 334);
            this.pnlMedia.Name = "pnlMedia";
            this.pnlMedia.Size = new System.Drawing.Size(482, 50);
            this.pnlMedia.TabIndex = 14;
            // 
            // cbBiterate
            // 
            this.cbBiterate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBiterate.Items.AddRange(new object[] {
            "320KBps",
            "256KBps",
            "128KBps"});
            this.cbBiterate.Location = new System.Drawing.Point(370, 13);
            this.cbBiterate.Name = "cbBiterate";
            this.cbBiterate.Size = new System.Drawing.Size(90, 24);
            this.cbBiterate.TabIndex = 18;
            this.cbBiterate.TabStop = true;
            this.cbBiterate.Text = "320Kpbs";
            this.cbBiterate.SelectedIndexChanged += new System.EventHandler(this.cbBiterate_SelectedIndexChanged);
            // 
            // lblBitrate
            // 
            this.lblBitrate.AutoSize = true;
            this.lblBitrate.Location = new System.Drawing.Point(312, 17);
            this.lblBitrate.MaximumSize = new System.Drawing.Size(75, 0);
            this.lblBitrate.Name = "lblBitrate";
            this.lblBitrate.Size = new System.Drawing.Size(52, 16);
            this.lblBitrate.TabIndex = 19;
            this.lblBitrate.Text = "Quality:";
            // 
            // cbMedia
            // 
            this.cbMedia.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMedia.Items.AddRange(new object[] {
            "Video",
            "Audio"});
            this.cbMedia.Location = new System.Drawing.Point(70, 14);
            this.cbMedia.Name = "cbMedia";
            this.cbMedia.Size = new System.Drawing.Size(75, 24);
            this.cbMedia.TabIndex = 16;
            this.cbMedia.TabStop = true;
            this.cbMedia.Text = "Video";
            this.cbMedia.SelectedIndexChanged += new System.EventHandler(this.cbMedia_SelectedIndexChanged);
            // 
            // lblSaveAs
            // 
            this.lblSaveAs.AutoSize = true;
            this.lblSaveAs.Location = new System.Drawing.Point(5, 17);
            this.lblSaveAs.MaximumSize = new System.Drawing.Size(75, 0);
            this.lblSaveAs.Name = "lblSaveAs";
            this.lblSaveAs.Size = new System.Drawing.Size(59, 16);
            this.lblSaveAs.TabIndex = 17;
            this.lblSaveAs.Text = "Save As:";
            // 
            // cbResolution
            // 
            this.cbResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbResolution.Location = new System.Drawing.Point(370, 13);
            this.cbResolution.Name = "cbResolution";
            this.cbResolution.Size = new System.Drawing.Size(90, 24);
            this.cbResolution.TabIndex = 20;
            this.cbResolution.TabStop = true;
            this.cbResolution.SelectedIndexChanged += new System.EventHandler(this.cbResolution_SelectedIndexChanged);
            // 
            // lblQuality
            // 
            this.lblQuality.AutoSize = true;
            this.lblQuality.Location = new System.Drawing.Point(312, 17);
            this.lblQuality.MaximumSize = new System.Drawing.Size(75, 0);
            this.lblQuality.Name = "lblQuality";
            this.lblQuality.Size = new System.Drawing.Size(52, 16);
            this.lblQuality.TabIndex = 21;
            this.lblQuality.Text = "Quality:";
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnDownload.BackgroundSkin = "BigBlueButton";
            this.btnDownload.GlyphSkin = "BtnDownloadIcon";
            this.btnDownload.Location = new System.Drawing.Point(184, 399);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(132, 38);
            this.btnDownload.TabIndex = 7;
            this.btnDownload.Text = "Download";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // lblCount
            // 
            this.lblCount.Location = new System.Drawing.Point(13, 313);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new System.Drawing.Size(463, 16);
            this.lblCount.TabIndex = 11;
            this.lblCount.Text = "1 of 90 items";
            this.lblCount.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 10.5F);
            this.lblTitle.Location = new System.Drawing.Point(9, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(467, 17);
            this.lblTitle.Text = "Playlist Name";
            // 
            // lvMedia
            // 
            this.lvMedia.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvMedia.BorderColor = System.Drawing.Color.LightGray;
            this.lvMedia.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvMedia.CheckBoxes = true;
            this.lvMedia.Columns.AddRange(new WUL.Ctrls.GHeader.GHeaderItem[] {
            this.hiCheck,
            this.hiName,
            this.hiDuration,
            this.hiSize});
            this.lvMedia.FullHorizontalLines = true;
            this.lvMedia.FullLastColumnWidth = true;
            this.lvMedia.GridLines = WUL.Ctrls.ListViewGridLines.Horizontal;
            this.lvMedia.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvMedia.Location = new System.Drawing.Point(12, 32);
            this.lvMedia.Name = "lvMedia";
            this.lvMedia.ScrollBarSize = new System.Drawing.Size(6, 0);
            this.lvMedia.Size = new System.Drawing.Size(464, 277);
            this.lvMedia.TabStop = true;
            this.lvMedia.ItemCheck += new WUL.Ctrls.GCustomListItemCheckEventHandler(this.lvMedia_ItemCheck);
            this.lvMedia.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvMedia_KeyDown);
            // 
            // hiCheck
            // 
            this.hiCheck.AllowResize = false;
            this.hiCheck.Name = "hiCheck";
            this.hiCheck.Width = 23;
            // 
            // hiName
            // 
            this.hiName.AllowResize = false;
            this.hiName.Name = "hiName";
            this.hiName.Text = "Name";
            this.hiName.Width = 250;
            // 
            // hiDuration
            // 
            this.hiDuration.AllowResize = false;
            this.hiDuration.Name = "hiDuration";
            this.hiDuration.Text = "Duration";
            this.hiDuration.Width = 90;
            // 
            // hiSize
            // 
            this.hiSize.AllowResize = false;
            this.hiSize.Name = "hiSize";
            this.hiSize.Text = "Size";
            this.hiSize.Width = 90;
            // 
            // imgLine1
            // 
            this.imgLine1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.imgLine1.Location = new System.Drawing.Point(12, 333);
            this.imgLine1.Name = "imgLine1";
            this.imgLine1.Size = new System.Drawing.Size(464, 1);
            this.imgLine1.SkinName = "ImgLine";
            this.imgLine1.TabIndex = 4;
            // 
            // imgLine2
            // 
            this.imgLine2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.imgLine2.Location = new System.Drawing.Point(12, 385);
            this.imgLine2.Name = "imgLine2";
            this.imgLine2.Size = new System.Drawing.Size(464, 1);
            this.imgLine2.SkinName = "ImgLine";
            this.imgLine2.TabIndex = 6;
            // 
            // cbSelectAll
            // 
            this.cbSelectAll.AutoSize = true;
            this.cbSelectAll.Checked = true;
            this.cbSelectAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSelectAll.Location = new System.Drawing.Point(17, 38);
            this.cbSelectAll.Name = "cbSelectAll";
            this.cbSelectAll.Size = new System.Drawing.Size(13, 13);
            this.cbSelectAll.TabStop = true;
            this.cbSelectAll.CheckedChanged += new System.EventHandler(this.cbSelectAll_CheckedChanged);
            // 
            // pnlAnalyse
            // 
            this.pnlAnalyse.GControls.Add(this.lblStatus);
            this.pnlAnalyse.GControls.Add(this.imgScanning);
            this.pnlAnalyse.Location = new System.Drawing.Point(71, 106);
            this.pnlAnalyse.Name = "pnlAnalyse";
            this.pnlAnalyse.Size = new System.Drawing.Size(346, 153);
            this.pnlAnalyse.TabIndex = 13;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoHeight = true;
            this.lblStatus.Location = new System.Drawing.Point(34, 80);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(279, 16);
            this.lblStatus.TabIndex = 6;
            this.lblStatus.Text = "解析中……";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // imgScanning
            // 
            this.imgScanning.ErrorImage = null;
            this.imgScanning.InitialImage = null;
            this.imgScanning.Location = new System.Drawing.Point(151, 37);
            this.imgScanning.Name = "imgScanning";
            this.imgScanning.Size = new System.Drawing.Size(44, 44);
            this.imgScanning.SkinName = "ImgScanning";
            this.imgScanning.TabIndex = 4;
            // 
            // lblNoEnoughSpace
            // 
            this.lblNoEnoughSpace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNoEnoughSpace.AutoHeight = true;
            this.lblNoEnoughSpace.ForeColor = System.Drawing.Color.Red;
            this.lblNoEnoughSpace.LinkColor = System.Drawing.Color.Red;
            this.lblNoEnoughSpace.Location = new System.Drawing.Point(12, 391);
            this.lblNoEnoughSpace.Name = "lblNoEnoughSpace";
            this.lblNoEnoughSpace.Size = new System.Drawing.Size(464, 33);
            this.lblNoEnoughSpace.TabIndex = 15;
            this.lblNoEnoughSpace.TabStop = true;
            this.lblNoEnoughSpace.Text = "No enough space, please organize your disk space or <a>change another save folder" +
    "</a>.";
            this.lblNoEnoughSpace.UseCompatibleTextRendering = true;
            this.lblNoEnoughSpace.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.lblNoEnoughSpace_LinkClicked);
            // 
            // SelectPlaylistForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(488, 448);
            this.GControls.Add(this.lblNoEnoughSpace);
            this.GControls.Add(this.pnlMedia);
            this.GControls.Add(this.btnDownload);
            this.GControls.Add(this.lblCount);
            this.GControls.Add(this.lblTitle);
            this.GControls.Add(this.lvMedia);
            this.GControls.Add(this.imgLine1);
            this.GControls.Add(this.imgLine2);
            this.GControls.Add(this.cbSelectAll);
            this.GControls.Add(this.pnlAnalyse);
            this.Name = "SelectPlaylistForm";
            this.Text = "Select Media Format";
            this.pnlMedia.ResumeLayout(false);
            this.pnlMedia.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine2)).EndInit();
            this.pnlAnalyse.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgScanning)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
