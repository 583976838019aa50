// Replacement (stand-in) for the maker's playlist analyser (DownloadMgr.AnalysePlaylist), written from
// SelectPlaylistForm. A text or HTML page listing media links is the playlist: one PLMediaInfo per link,
// with its URL, its file name as title and its duration from ffprobe. A media URL is a playlist of one.
using System;
using System.Collections.Generic;
using MediaDownloader;

namespace DownloadMgr
{
    public class AnalysePlaylist
    {
        private readonly Sniffer sniffer = new Sniffer();
        private AnalyseCallback completed;

        public AnalysePlaylist(string pageUrl)
        {
            PageUrl = pageUrl;
        }

        public string PageUrl { get; }

        public string Title { get; private set; }

        public List<PLMediaInfo> Medias { get; private set; } = new List<PLMediaInfo>();

        /// <summary>The handler is called once per Run when it succeeds, fails or is stopped, on any thread.</summary>
        public void AddCompletedHandler(AnalyseCallback handler)
        {
            completed += handler;
        }

        public void Run()
        {
            sniffer.Run(Analyse, e => completed?.Invoke(this, e));
        }

        public void StopSniffer()
        {
            sniffer.Stop();
        }

        private void Analyse()
        {
            Sniffer.Resource page = sniffer.Fetch(PageUrl);
            List<PLMediaInfo> medias = new List<PLMediaInfo>();
            foreach (string link in page.IsMedia ? new List<string> { page.Uri.AbsoluteUri } : Sniffer.FindMediaLinks(page))
            {
                int height;
                int kbps;
                double seconds = sniffer.Probe(link, out height, out kbps);
                medias.Add(new PLMediaInfo(Sniffer.TitleOf(new Uri(link)), (int)Math.Round(seconds), link));
            }
            if (medias.Count == 0)
            {
                throw new InvalidOperationException("no media found");
            }
            Title = page.Title;
            Medias = medias;
        }
    }
}
