/*
 * Runs the download tab. AnalysePlaylist analyses a URL, and its result is passed through
 * SafeBeginInvoke. Several media open the playlist picker; otherwise the single-media dialog or
 * the saved choices decide. Each chosen KVDownloadTask becomes a row in lbTasks and starts. When
 * it completes, its row becomes a downloaded-file row or its URL goes into failedUrls, and the
 * page checks whether the after-tasks action is due. The static Instance lets the main form route
 * URLs here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DownloadMgr;
using GarbeMex.Controls;
using GarbeMex.Dialogs;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Download
{
    /// <summary>
    /// The Download tab: a box for a URL, the list of downloads and downloaded files, and the choice of what happens
    /// when all downloads are complete.
    /// </summary>
    public class DownloadingPage : BasePage
    {
        /// <summary>
        /// Holds the page URLs of failed analyses and of failed, uncanceled downloads; duplicates
        /// are kept and nothing is removed.
        /// </summary>
        private readonly List<string> failedUrls = new List<string>();
        private GTextBox txtUrl;
        private GButton btnDownload;
        private GCustomListBox lbTasks;
        private GButton btnTask;
        private TaskControl taskControl;

        public DownloadingPage()
        {
            // MainForm.DownloadFast reaches the most recently constructed page through Instance.
            Instance = this;
            InitializeComponent();
        }

        public static DownloadingPage Instance { get; private set; }

        /// <summary>The URLs whose analysis or download failed, one a line, for the feedback mail.</summary>
        public string GetFailedUrlInfo()
        {
            return string.Join(Environment.NewLine, failedUrls.ToArray());
        }

        /// <summary>Analyses the URL: a page that lists several media opens the playlist dialog, anything else the media dialog.</summary>
        public void Download(string url)
        {
            // While any row is working or waiting, a new analysis starts only if
            // ConfirmationDialog.Confirm returns true.
            if (IsDownloading() && !ConfirmationDialog.Confirm(FindForm(), Level.Level1))
            {
                return;
            }
            AnalysePlaylist probe = new AnalysePlaylist(url);
            // The result goes through SafeBeginInvoke rather than being handled inline, because
            // OnUrlAnalysed shows dialogs and edits the list.
            probe.AddCompletedHandler((sender, e) => SafeBeginInvoke(new AnalyseCallback(OnUrlAnalysed), sender, e));
            probe.Run();
        }

        private void OnUrlAnalysed(object sender, AnalyseEventArgs e)
        {
            AnalysePlaylist probe = (AnalysePlaylist)sender;
            if (!e.IsSuccessful())
            {
                // A failed analysis is recorded, yet it still goes on to the code below.
                failedUrls.Add(probe.PageUrl);
            }
            if (e.IsSuccessful() && probe.Medias.Count > 1)
            {
                List<KVDownloadTask> tasks = new List<KVDownloadTask>();
                // The picker gets a fresh AnalysePlaylist for the same page URL, not the finished
                // probe; only a true result starts the collected tasks.
                if (SelectPlaylistForm.SelectMedia(FindForm(), new AnalysePlaylist(probe.PageUrl), tasks, false))
                {
                    tasks.ForEach(AddTask);
                }
                return;
            }
            AppSettings.DownloadSettings settings = AppSettings.Instance.GetDownloadSettings();
            AnalyseTask analyseTask = new AnalyseTask(probe.PageUrl, null);
            bool audio = settings.GetMediaType() == DownloadMediaKind.Audio;
            // Audio gets resolution -1 and extension MP3; video takes both from the settings.
            int resolution = audio ? -1 : settings.GetResolution();
            string fileExt = audio ? "MP3" : settings.GetVideoFormat();
            string subtitleLanguage = settings.GetSubtitleLanguage();
            int audioBitrate = settings.GetAudioBitrate();
            // "Set my choices as default and don't show me again": the saved choice, through the same trial gate
            if (e.IsSuccessful() && settings.GetKeepLastSelectedInfo() ? ConfirmationDialog.CheckURL(FindForm())
                : SelectMediaForm.ShowSelectMediaDialog(FindForm(), analyseTask, ref resolution, ref fileExt, ref subtitleLanguage, ref audioBitrate))
            {
                // The condition groups as (success and keep-last) ? CheckURL : dialog. So a failed
                // analysis, or keep-last turned off, opens SelectMediaForm, which may change the
                // choices by ref. Only a true result adds the task.
                AddTask(KVDownloadTask.CreateInstance(analyseTask, resolution, fileExt, audioBitrate));
            }
        }

        /// <summary>Lists the download and starts it.</summary>
        public void AddTask(KVDownloadTask task)
        {
            // Subscribed before Start, so a completion raised during Start still reaches
            // OnDownloadCompleted.
            task.Completed += (sender, e) => SafeBeginInvoke(new AnalyseCallback(OnDownloadCompleted), sender, e);
            AddRow(new DownloadItem(task), lbTasks.Items.Count);
            task.Start();
        }

        private void AddRow(DownloadItem row, int index)
        {
            // Every row reports its actions to the active main form's OnItemOperation.
            row.OperaterNotifyEvent += AppStartup.GetActiveMainForm().OnItemOperation;
            lbTasks.Items.Insert(index, row);
        }

        /// <summary>A finished download becomes a downloaded file in its row; a failed one keeps its URL for feedback.</summary>
        private void OnDownloadCompleted(object sender, AnalyseEventArgs e)
        {
            KVDownloadTask task = (KVDownloadTask)sender;
            if (e.IsSuccessful())
            {
                UsageCounter.Increment("Download");
                Analytics.Track(CollectAction.Download_Finished, task.DestFileName);
                DownloadedTask downloaded = new DownloadedTask(new LocalMediaInfo(task.DestFileName));
                downloaded.PageUrl = task.PageUrl;
                ((ITaskItem)downloaded).SetFrom(TaskFrom.Downloaded);
                ((ITaskItem)downloaded).SetState(ItemState.Success);
                // The row holding this task is replaced at its old index, so the list order stays;
                // the break stops enumerating the changed collection.
                foreach (BaseItem row in lbTasks.Items)
                {
                    if (((IBrowserPage)row).GetTaskItem() == task)
                    {
                        int index = row.Index;
                        lbTasks.Items.Remove(row);
                        AddRow(new DownloadItem(downloaded), index);
                        break;
                    }
                }
            }
            else if (!e.IsCanceled())
            {
                // A canceled download is not counted as failed.
                failedUrls.Add(task.PageUrl);
            }
            // Runs after every completion, whatever its outcome, so the last one to finish can
            // trigger the action.
            RunAfterTasksAction();
        }

        /// <summary>Whether a download is running or waiting to run (a trial copy runs one at a time).</summary>
        private bool IsDownloading()
        {
            foreach (BaseItem row in lbTasks.Items)
            {
                ItemState state = ((IBrowserPage)row).GetTaskItem().GetState();
                if (state == ItemState.Working || state == ItemState.Waiting)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>When no download runs any more, does what the user chose for that moment, after a countdown.</summary>
        private void RunAfterTasksAction()
        {
            // Stage Prepare stops here before the rows are checked.
            Stage stage = AppSettings.Instance.GetGeneralSettings().GetCloseBehavior();
            if (stage == Stage.Prepare)
            {
                return;
            }
            foreach (BaseItem row in lbTasks.Items)
            {
                ItemState state = ((IBrowserPage)row).GetTaskItem().GetState();
                // Unlike IsDownloading, a paused row also holds the action back: with rows Success
                // and Paused, nothing happens yet.
                if (state == ItemState.Working || state == ItemState.Waiting || state == ItemState.Paused)
                {
                    return;
                }
            }
            if (!TaskExecuteForm.ShowModal(FindForm(), stage))
            {
                return;
            }
            Trace.WriteLine("DownloadingPage: all tasks complete, " + stage);
            // Process shuts the machine down, Finish puts it to sleep and Cleanup exits the
            // application; any other stage does nothing.
            switch (stage)
            {
                case Stage.Process:
                    PowerManager.Shutdown();
                    break;
                case Stage.Finish:
                    PowerManager.Sleep();
                    break;
                case Stage.Cleanup:
                    Application.Exit();
                    break;
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // Blank input is ignored. The URL goes through the main form's DownloadFast, which
            // selects this tab and calls Download.
            string url = txtUrl.Text.Trim();
            if (url.Length > 0)
            {
                AppStartup.GetActiveMainForm().DownloadFast(url, false);
            }
        }

        private void txtUrl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                btnDownload_Click(sender, e);
            }
        }

        private void btnTask_Click(object sender, EventArgs e)
        {
            taskControl.Visible = !taskControl.Visible;
            if (taskControl.Visible)
            {
                taskControl.BringToFront();
            }
        }

        private void taskControl_VisibleChanged(object sender, EventArgs e)
        {
            if (!taskControl.Visible)
            {
                // The label is refreshed on hiding, from TaskDescription; an empty description
                // shows the Do Nothing text.
                btnTask.Text = string.IsNullOrEmpty(taskControl.TaskDescription) ? ML.GetText("INF_WhenComplete", "When complete: Do Nothing") : ML.GetText("INF_WhenCompleteTask", "When complete: ") + taskControl.TaskDescription;
            }
        }

        /// <summary>
        /// Controls dock in reverse order of adding: pnlUrl takes the top, pnlBottom the bottom and
        /// lbTasks the rest. taskControl is not docked and is placed by OnLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtUrl = new GTextBox();
            this.btnDownload = new GButton();
            this.lbTasks = new GCustomListBox();
            this.btnTask = new GButton();
            this.taskControl = new TaskControl();
            Panel pnlUrl = new Panel();
            Panel pnlBottom = new Panel();
            this.SuspendLayout();
            pnlUrl.Dock = DockStyle.Top;
            pnlUrl.Height = 40;
            pnlUrl.Padding = new Padding(8);
            this.txtUrl.Dock = DockStyle.Fill;
            this.txtUrl.Text = string.Empty;
            this.txtUrl.KeyDown += new KeyEventHandler(this.txtUrl_KeyDown);
            this.btnDownload.Dock = DockStyle.Right;
            this.btnDownload.Width = 110;
            this.btnDownload.Text = ML.GetText("INF_Download", "Download");
            this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
            pnlUrl.Controls.Add(this.txtUrl);
            pnlUrl.Controls.Add(this.btnDownload);
            this.lbTasks.Dock = DockStyle.Fill;
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 36;
            pnlBottom.Padding = new Padding(4);
            this.btnTask.Dock = DockStyle.Right;
            this.btnTask.Width = 260;
            this.btnTask.Text = ML.GetText("INF_WhenComplete", "When complete: Do Nothing");
            this.btnTask.Click += new EventHandler(this.btnTask_Click);
            pnlBottom.Controls.Add(this.btnTask);
            this.taskControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.taskControl.Visible = false;
            this.taskControl.VisibleChanged += new EventHandler(this.taskControl_VisibleChanged);
            this.Controls.Add(this.taskControl);
            this.Controls.Add(this.lbTasks);
            this.Controls.Add(pnlBottom);
            this.Controls.Add(pnlUrl);
            this.Name = "DownloadingPage";
            this.Size = new Size(900, 560);
            this.ResumeLayout(false);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Keeps the panel 4 pixels from the right edge, just above the 36-pixel bottom bar: a
            // 900x560 client and a 300x200 panel give (596, 324).
            taskControl.Location = new Point(ClientSize.Width - taskControl.Width - 4, ClientSize.Height - 36 - taskControl.Height);
        }
    }
}
