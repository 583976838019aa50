/*
 * Adapts a download task so it can be listed as a grouped entry and controlled as a task item.
 * CreateInstance builds tasks with paths from the path settings and enables SpeedUp only for
 * YouTube pages. The item state starts as Waiting; SetState raises PropertyChanged when it
 * changes, while ItemStateEx changes it without notifying. The group fields are plain storage for
 * callers, and IsVideo classifies the task by page URL, resolution and format.
 */
namespace GarbeMex.Download
{
    using DownloadMgr;
    using System;
    using System.IO;

    public partial class KVDownloadTask : DownloadTask, IGroupItem
    {
        private ItemState itemState;
        private TaskFrom taskFrom;
        private string groupName;
        private int count;
        private string key;
        private IListItem firstItem;

        public KVDownloadTask()
        {
            // This constructor reads the SpeedUp setting alone, without the YouTube check that
            // CreateInstance adds.
            base.SpeedUp = AppSettings.Instance.GetDownloadSettings().GetSpeedUp();
        }

        public KVDownloadTask(AnalyseTask analyse, string savePath, string thumbSavePath) : base(analyse, savePath, thumbSavePath)
        {
            this.itemState = ItemState.Waiting;
            base.DownloadStep = DownloadMgr.DownloadStep.Downloading;
        }

        public static KVDownloadTask CreateInstance(AnalyseTask analyseTask, int needResolution, string fileExt, int audioBitrate = 0, string playlistName = "")
        {
            // An empty playlistName leaves the downloaded-files path unchanged; a name such as
            // "Mix" puts the file in a "Mix" subfolder.
            string savePath = Path.Combine(AppSettings.Instance.GetPathSettings().GetDownloadedSavePath(), playlistName);
            string thumbSavePath = AppSettings.Instance.GetPathSettings().GetThumbnailCachePath();
            KVDownloadTask task = new KVDownloadTask(analyseTask, savePath, thumbSavePath);
            task.Resolution = needResolution;
            task.FileExt = fileExt;
            task.AudioBitrate = audioBitrate;
            // SpeedUp needs both the setting and a YouTube page URL, so any other site always gets
            // false.
            task.SpeedUp = AppSettings.Instance.GetDownloadSettings().GetSpeedUp() && UrlClassifier.IsYoutubeUrl(analyseTask.PageUrl);
            return task;
        }

        public static KVDownloadTask CreateInstance(string requestUrl, string browser, int needResolution, string fileExt)
        {
            // Takes the defaults: no audio bitrate and no playlist subfolder.
            return CreateInstance(new AnalyseTask(requestUrl, browser), needResolution, fileExt, 0, "");
        }

        protected override string GetDestFileName(string destFileName)
        {
            // Splits the proposed path and passes its directory and file name to
            // GetUniqueFilePath, which returns the path that is used.
            return AppHelpers.GetUniqueFilePath(Path.GetDirectoryName(destFileName), Path.GetFileName(destFileName));
        }

        ItemState ITaskItem.GetState()
        {
            return this.itemState;
        }

        void ITaskItem.SetState(ItemState value)
        {
            // The check means PropertyChanged fires only on a real change, so setting the same
            // state twice notifies listeners once.
            if (this.itemState != value)
            {
                this.itemState = value;
                base.PropertyChanged();
            }
        }

        public ItemState ItemStateEx
        {
            set
            {
                // Unlike SetState, this raises no PropertyChanged, so bound views are not told of
                // the change.
                if (this.itemState != value)
                {
                    this.itemState = value;
                }
            }
        }

        ISettingsStore ITaskItem.GetMediaInfo()
        {
            return null;
        }

        TaskFrom ITaskItem.GetFrom()
        {
            return this.taskFrom;
        }

        void ITaskItem.SetFrom(TaskFrom value)
        {
            this.taskFrom = value;
        }

        public bool DataCollected { get; set; }

        event EventHandler<EventArgs> ITaskItem.NotifyEvent
        {
            add
            {
                // Subscriptions go straight to the base event, so handlers added through ITaskItem
                // receive the base task's notifications.
                base.NotifyEvent += value;
            }
            remove
            {
                base.NotifyEvent -= value;
            }
        }

        private void CheckAndResetPath()
        {
            AppSettings.PathSettings pathSettings = AppSettings.Instance.GetPathSettings();
            // Paths are reset only when a destination exists and does not contain the current
            // downloaded-files path.
            if (!(string.IsNullOrEmpty(base.destFileName) || base.destFileName.Contains(pathSettings.GetDownloadedSavePath())))
            {
                string downloadPath = pathSettings.GetDownloadedSavePath();
                string thumbSavePath = pathSettings.GetThumbnailCachePath();
                base.ResetPath(downloadPath, thumbSavePath);
            }
        }

        public void PauseTask()
        {
            ((AnalyseTaskEvents)this).Pause();
        }

        public void ResumeTask()
        {
            // Resuming runs Start again.
            this.Start();
        }

        public void CancelTask()
        {
            base.Cancel();
        }

        /// <summary>Nothing is left to release: CancelTask has stopped the download and deleted its partial file.</summary>
        public void Remove()
        {
        }

        bool IGroupItem.IsSelected()
        {
            // With no first item stored, the group counts as unselected.
            return this.firstItem != null && this.firstItem.IsChecked();
        }

        string IGroupItem.GroupName()
        {
            return this.groupName;
        }

        void IGroupItem.SetGroupName(string value)
        {
            this.groupName = value;
        }

        int IGroupItem.Count()
        {
            return this.count;
        }

        void IGroupItem.SetCount(int value)
        {
            this.count = value;
        }

        string IGroupItem.Key()
        {
            return this.key;
        }

        void IGroupItem.SetKey(string value)
        {
            this.key = value;
        }

        IListItem IGroupItem.GetFirstItem()
        {
            return this.firstItem;
        }

        void IGroupItem.SetFirstItem(IListItem value)
        {
            this.firstItem = value;
        }

        public string SourceFrom { get; set; }

        public bool IsVideo
        {
            get
            {
                if (string.IsNullOrEmpty(this.PageUrl))
                {
                    return false;
                }
                // A resolution of -1 on a YouTube page marks an audio-only download.
                if (UrlClassifier.IsYoutubeUrl(this.PageUrl) && (base.Resolution == -1))
                {
                    return false;
                }
                if (this.PageUrl.ToLower().Contains("soundcloud"))
                {
                    return false;
                }
                // A FileExt of ".mp3" yields ".mp3" and gives false; ".mp4" gives true.
                return !Path.GetExtension(base.FileExt).Equals(".mp3", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
