// Replacement (stand-in) for the maker's URL analyser (DownloadMgr.AnalyseTask), written from its callers.
// It really fetches the URL: a media file (video/*, audio/* or a media extension) gives one entry; a text or
// HTML page gives one entry per media link on it. Height, audio kbps and duration come from ffprobe.
using System;
using System.Collections.Generic;
using MediaDownloader;

namespace DownloadMgr
{
    public class AnalyseTask
    {
        private readonly Sniffer sniffer = new Sniffer();

        /// <summary>browser names the source browser (cookies, user agent); the replacement does not use it.</summary>
        public AnalyseTask(string requestUrl, string browser)
        {
            PageUrl = requestUrl;
        }

        /// <summary>Raised once per Start when the analysis succeeds, fails or is stopped, on any thread.</summary>
        public event AnalyseCallback MediaChecked;

        public string PageUrl { get; }

        public string Title { get; private set; }

        public TimeSpan Duration { get; private set; }

        /// <summary>null until an analysis succeeded.</summary>
        public List<YTBMediaInfo> YtbMedias { get; private set; }

        /// <summary>Subtitle language codes; plain HTTP media carry none.</summary>
        public List<string> Subtitles { get; } = new List<string>();

        public static bool IsYoutubeURL(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Host.EndsWith("youtube.com", StringComparison.OrdinalIgnoreCase) || uri.Host.Equals("youtu.be", StringComparison.OrdinalIgnoreCase));
        }

        public void Start()
        {
            sniffer.Run(() => Analyse(sniffer), e => MediaChecked?.Invoke(this, e));
        }

        public void StopSniffer()
        {
            sniffer.Stop();
        }

        internal void Analyse(Sniffer s)
        {
            Sniffer.Resource page = s.Fetch(PageUrl);
            List<YTBMediaInfo> medias = new List<YTBMediaInfo>();
            double seconds = 0;
            string error = null;
            foreach (string link in page.IsMedia ? new List<string> { page.Uri.AbsoluteUri } : Sniffer.FindMediaLinks(page))
            {
                try
                {
                    Sniffer.Resource res = page.IsMedia ? page : s.Fetch(link);
                    if (!res.IsMedia)
                    {
                        continue;
                    }
                    int height;
                    int kbps;
                    seconds = Math.Max(seconds, s.Probe(res.Uri.AbsoluteUri, out height, out kbps));
                    medias.Add(new YTBMediaInfo { Quality = height > 0 ? height : kbps, Format = res.Format, Size = res.Length, Url = res.Uri.AbsoluteUri });
                }
                catch (Exception ex) when (!s.Stopped)
                {
                    error = error ?? link + ": " + Sniffer.Describe(ex);
                }
            }
            if (medias.Count == 0)
            {
                throw new InvalidOperationException(error ?? "no media found");
            }
            Title = page.Title;
            Duration = TimeSpan.FromSeconds(Math.Round(seconds));
            YtbMedias = medias;
        }
    }
}
