using System;
using System.Windows.Forms;
using DownloadMgr;
using WUL.Localization;

namespace GarbeMex.Download
{
    /// <summary>A row of the Download list: a running download with its progress and state, or a downloaded file.</summary>
    public class DownloadItem : BaseItem
    {
        public DownloadItem(ITaskItem task) : base(task)
        {
            // For a running download, the duration, size, format and resolution labels are blanked
            // and their icons hidden.
            if (task is KVDownloadTask)
            {
                lblDuration.Text = lblSize.Text = lblFormat.Text = lblResolution.Text = string.Empty;
                imgDuration.Visible = imgSize.Visible = imgFormat.Visible = imgResolution.Visible = false;
            }
            btnStart.Text = ML.GetText("INF_Download", "Download");
            // Only a running download gets a Start button.
            btnStart.Visible = task is KVDownloadTask;
            // The Opening handler enables items by index: 0 to 3 Play to Open file location, 4
            // Pause, 5 Resume, 6 Cancel, 7 Remove. Keep this order.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(ML.GetText("INF_Play", "Play"), null, (s, e) => RequestPlay());
            menu.Items.Add(ML.GetText("INF_Convert", "Convert"), null, (s, e) => ((IBrowserPage)this).RequestConvert());
            menu.Items.Add(ML.GetText("INF_Transfer", "Transfer"), null, (s, e) => ((IBrowserPage)this).RequestTransfer());
            menu.Items.Add(ML.GetText("INF_OpenLocation", "Open file location"), null, (s, e) => ((IBrowserPage)this).RequestOpenLocation());
            menu.Items.Add(ML.GetText("INF_Pause", "Pause"), null, (s, e) => ((IBrowserPage)this).PauseTask());
            menu.Items.Add(ML.GetText("INF_Resume", "Resume"), null, (s, e) => ((IBrowserPage)this).ResumeTask());
            menu.Items.Add(ML.GetText("INF_Cancel", "Cancel"), null, (s, e) => ((IBrowserPage)this).CancelTask());
            menu.Items.Add(ML.GetText("INF_Remove", "Remove"), null, (s, e) => Remove());
            menu.Opening += (s, e) =>
            {
                ItemState state = taskItem.GetState();
                // File actions need a downloaded file. A KVDownloadTask is never "done", even in
                // Success.
                bool done = state == ItemState.Success && !(taskItem is KVDownloadTask);
                for (int i = 0; i < 4; i++)
                    menu.Items[i].Enabled = done;
                menu.Items[4].Enabled = state == ItemState.Working;
                menu.Items[5].Enabled = state == ItemState.Paused;
                // Cancel applies to any unfinished download. Remove is always enabled.
                menu.Items[6].Enabled = state == ItemState.Working || state == ItemState.Paused || state == ItemState.Waiting;
            };
            ContextMenuStrip = menu;
        }

        /// <summary>Downloads a cancelled task again.</summary>
        public override void OnStartClicked()
        {
            taskItem.Start();
        }

        protected override void OnTaskNotified(object sender, EventArgs e)
        {
            // The state is shown on the control's thread, without waiting for it.
            SafeBeginInvoke(new EventHandler<EventArgs>(ShowTaskState), sender, e);
        }

        private void ShowTaskState(object sender, EventArgs e)
        {
            KVDownloadTask download = taskItem as KVDownloadTask;
            if (download == null)
            {
                HandleTaskNotified(sender, e);
                return;
            }
            // The row's state is updated from the step before the common handling runs.
            download.ItemStateEx = StateOf(download.DownloadStep);
            HandleTaskNotified(sender, e);
            lblTitle.Text = download.Title;
            // Kept within 0 to 100: -5 shows 0 and 130 shows 100.
            progress.Value = Math.Max(0, Math.Min(100, download.Progress));
            switch (download.DownloadStep)
            {
                case DownloadStep.Downloading:
                    // A negative total means the size is unknown and is shown as "?".
                    lblProcessDesc.Text = string.Format("{0} / {1}", AppHelpers.FormatFileSize(download.DownloadedBytes), download.TotalBytes < 0 ? "?" : AppHelpers.FormatFileSize(download.TotalBytes));
                    break;
                case DownloadStep.Failed:
                    lblProcessDesc.Text = ML.GetText("INF_DownloadFailed", "Download failed: ") + download.ErrorMessage;
                    break;
                case DownloadStep.Canceled:
                    lblTaskState.Text = ML.GetText("INF_Canceled", "Canceled");
                    lblTaskState.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Canceled, and any step not listed, become None.
        /// </summary>
        private static ItemState StateOf(DownloadStep step)
        {
            switch (step)
            {
                case DownloadStep.Downloading:
                    return ItemState.Working;
                case DownloadStep.Paused:
                    return ItemState.Paused;
                case DownloadStep.Success:
                    return ItemState.Success;
                case DownloadStep.Failed:
                    return ItemState.Failed;
                default:
                    return ItemState.None;
            }
        }
    }
}
