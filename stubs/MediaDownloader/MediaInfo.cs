// Replacement (stand-in) for the maker's media descriptions (MediaDownloader.YTBMediaInfo, PLMediaInfo),
// filled by the replacement analysis in DownloadMgr from what the URL really serves.
namespace MediaDownloader
{
    /// <summary>One downloadable stream: Quality is the video height, or the audio kbps for audio only.</summary>
    public class YTBMediaInfo
    {
        public int Quality { get; set; }

        /// <summary>Container or extension without a dot ("mp4", "webm", "mp3").</summary>
        public string Format { get; set; }

        /// <summary>Bytes from Content-Length, -1 when the server does not say.</summary>
        public long Size { get; set; }

        internal string Url { get; set; }
    }

    /// <summary>One entry of a playlist page.</summary>
    public class PLMediaInfo
    {
        internal PLMediaInfo(string title, int duration, string url)
        {
            Title = title;
            Duration = duration;
            Url = url;
        }

        public string Title { get; }

        /// <summary>Seconds, 0 when unknown.</summary>
        public int Duration { get; }

        public string Url { get; }
    }
}
