/*
 * Makes a list row for one stream. The constructor works out a download size and builds the
 * display text once, and OnPaint draws that text.
 */
using System.Drawing;
using System.Windows.Forms;
using MediaDownloader;
using WUL.Ctrls;

namespace GarbeMex.Download
{
    /// <summary>A row of the select dialog's video or audio list: format, quality and the size of the download.</summary>
    public class MediaListItem : GCustomListItem
    {
        private readonly string text;

        public MediaListItem(YTBMediaInfo mediaInfo, double totalSeconds, bool isAudio)
        {
            this.MediaInfo = mediaInfo;
            if (isAudio)
            {
                // Audio size is always estimated from duration and quality; totalSeconds is
                // truncated, so 90.9 becomes 90.
                this.MediaSize = AppHelpers.GetAudioFileSize((int)totalSeconds, mediaInfo.Quality);
            }
            else
            {
                // Video uses the reported size when it is positive, otherwise the same kind of
                // estimate.
                this.MediaSize = mediaInfo.Size > 0 ? mediaInfo.Size : AppHelpers.GetVideoFileSize((int)totalSeconds, mediaInfo.Quality);
            }
            this.text = string.Format("{0}   {1}{2}   {3}", mediaInfo.Format.ToUpper(), mediaInfo.Quality, isAudio ? AppHelpers.STR_KBPS : AppHelpers.STR_PIXEK, AppHelpers.FormatFileSize(this.MediaSize));
            this.Height = AppHelpers.DPI(26);
        }

        public YTBMediaInfo MediaInfo { get; private set; }

        public long MediaSize { get; private set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A disabled row draws its text in the system gray.
            TextRenderer.DrawText(e.Graphics, this.text, this.Font, this.ClientRectangle, this.Enabled ? this.ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}
