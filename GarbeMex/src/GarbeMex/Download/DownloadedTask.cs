/*
 * Wraps a downloaded media item as a conversion task so it can act both as a track and as a group
 * header in a list. Track queries and the name-based properties all read through the inherited
 * mediaInfo object, while group name, key, count and first item are plain per-instance fields set
 * and read through the explicit IGroupItem members. Group selection follows the checkbox of
 * whichever first list item was assigned, and output goes to the downloaded-files folder from the
 * path settings, created on demand.
 */
using System.IO;
using GarbeMex.Convert;

namespace GarbeMex.Download
{
    public class DownloadedTask : ConvertTaskItem, ITrackInfo, IGroupItem
    {
        /// <summary>
        /// Both constructors set the same two inherited flags to true, so a change to one must be
        /// mirrored in the other.
        /// </summary>
        public DownloadedTask()
        {
            deleteSubPicFile = true;
            oneClickConvertTask = true;
        }

        public DownloadedTask(ISettingsStore mediaInfo) : base(mediaInfo)
        {
            deleteSubPicFile = true;
            oneClickConvertTask = true;
        }

        string ITrackInfo.GetFilePath()
        {
            return mediaInfo.GetName();
        }

        double ITrackInfo.GetDuration()
        {
            return mediaInfo.GetDuration();
        }

        bool ITrackInfo.HasVideo()
        {
            return mediaInfo.HasVideo();
        }

        bool IGroupItem.IsSelected()
        {
            // Reports unselected until a first item is assigned; after that it mirrors that item's
            // checked state.
            return firstItem != null && firstItem.IsChecked();
        }

        public bool CanDeleteSubtitle()
        {
            DeletableFileChecker<DownloadedTask> checker = DeletableFileChecker<DownloadedTask>.GetInstance();
            // Deletion is refused when no shared checker exists; otherwise the match is made on
            // the current media name.
            return checker != null && checker.IsCurrent(this.FileName);
        }

        protected override string GetSavePath()
        {
            string dir = AppSettings.Instance.GetPathSettings().GetDownloadedSavePath();
            // The folder is created here if it is missing, so callers get a path that exists when
            // this returns.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        #region Additional
        public string FileName
        {
            get { return mediaInfo.GetName(); }

            set { mediaInfo.SetName(value); }
        }

        #region IGroupItem
        private string groupName;

        string IGroupItem.GroupName()
        {
            return groupName;
        }

        void IGroupItem.SetGroupName(string value)
        {
            groupName = value;
        }

        private string key;

        string IGroupItem.Key()
        {
            return key;
        }

        void IGroupItem.SetKey(string value)
        {
            key = value;
        }

        private int count;

        int IGroupItem.Count()
        {
            return count;
        }

        void IGroupItem.SetCount(int value)
        {
            count = value;
        }

        public string Title
        {
            // Strips both directory and extension, so a name like a/b/clip.mp4 gives clip.
            get { return Path.GetFileNameWithoutExtension(mediaInfo.GetName()); }
        }

        public string PageUrl;

        public string SiteIcon { get; set; }

        private IListItem firstItem;

        IListItem IGroupItem.GetFirstItem()
        {
            return firstItem;
        }

        void IGroupItem.SetFirstItem(IListItem value)
        {
            firstItem = value;
        }
        #endregion
        #endregion
    }
}
