// Part of the replacement (stand-in) for the maker's download engine (DownloadMgr): the HTTP and ffprobe
// work shared by AnalyseTask, AnalysePlaylist and DownloadTask, with abort support, and the run-once
// completion of an analysis.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MediaDownloader;

namespace DownloadMgr
{
    internal sealed class Sniffer
    {
        private static readonly string[] MediaExts =
        {
            ".mp4", ".m4v", ".flv", ".3gp", ".webm", ".mkv", ".avi", ".mov", ".wmv", ".mpg", ".mpeg", ".ts",
            ".mp3", ".m4a", ".aac", ".ogg", ".oga", ".opus", ".wav", ".flac", ".wma"
        };

        private static readonly Regex LinkRx = new Regex(
            @"(?:href|src)\s*=\s*[""']?([^""'\s>]+)|(https?://[^\s""'<>]+)|^\s*([^\s""'<>]+)\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Multiline);

        private static readonly Regex TitleRx = new Regex(@"<title[^>]*>([^<]*)<", RegexOptions.IgnoreCase);

        private readonly object sync = new object();
        private HttpWebRequest request;
        private Process probe;
        private Action<AnalyseEventArgs> finish;
        private int run;
        private int runCount;
        private volatile bool stopped;

        internal sealed class Resource
        {
            public Uri Uri;
            public long Length;
            public bool IsMedia;
            public string Format;
            public string Title;
            public string Text;
        }

        public bool Stopped => stopped;

        /// <summary>Runs work on a worker thread and calls done once: success, failure or Stop.</summary>
        public void Run(Action work, Action<AnalyseEventArgs> done)
        {
            int id;
            lock (sync)
            {
                if (run != 0)
                {
                    return;
                }
                id = run = ++runCount;
                stopped = false;
                finish = done;
            }
            new Thread(() =>
            {
                string error = null;
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    error = Describe(ex);
                }
                Finish(id, error == null ? PlatformState.Succeeded : PlatformState.Failed, error);
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            Abort();
            int id;
            lock (sync)
            {
                id = run;
            }
            Finish(id, PlatformState.Canceled, null);
        }

        /// <summary>Aborts the running request or probe; later requests fail until the next Run.</summary>
        public void Abort()
        {
            lock (sync)
            {
                stopped = true;
                request?.Abort();
                try
                {
                    if (probe != null && !probe.HasExited)
                    {
                        probe.Kill();
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private void Finish(int id, PlatformState state, string error)
        {
            Action<AnalyseEventArgs> done;
            lock (sync)
            {
                if (id == 0 || run != id)
                {
                    return;
                }
                run = 0;
                done = finish;
            }
            if (stopped)
            {
                state = PlatformState.Canceled;
                error = null;
            }
            VideoDownloader.Log("Analysis " + state + (error == null ? "" : ": " + error));
            done(new AnalyseEventArgs(state, error, null));
        }

        public static string Describe(Exception ex)
        {
            WebException we = ex as WebException;
            if (we?.Response is HttpWebResponse r)
            {
                return (int)r.StatusCode + " " + r.StatusDescription;
            }
            return ex.Message;
        }

        public HttpWebResponse Open(string url, long from)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            if (from > 0)
            {
                req.AddRange(from);
            }
            lock (sync)
            {
                if (stopped)
                {
                    throw new OperationCanceledException();
                }
                request = req;
            }
            return (HttpWebResponse)req.GetResponse();
        }

        /// <summary>GET url; reads the headers of a media file, or the body of a text page.</summary>
        public Resource Fetch(string url)
        {
            HttpWebResponse r = Open(url, 0);
            try
            {
                Resource res = new Resource { Uri = r.ResponseUri, Length = r.ContentLength };
                string type = (r.ContentType ?? "").ToLowerInvariant();
                Match m = Regex.Match(r.Headers["Content-Disposition"] ?? "", @"filename\*?=(?:UTF-8'')?""?([^"";]+)", RegexOptions.IgnoreCase);
                string name = m.Success ? Uri.UnescapeDataString(m.Groups[1].Value) : NameOf(res.Uri);
                string ext = Extension(name);
                res.IsMedia = type.StartsWith("video/") || type.StartsWith("audio/") || IsMediaExt(ext) && !type.StartsWith("text/");
                res.Title = ext.Length > 0 ? name.Substring(0, name.Length - ext.Length) : name;
                res.Format = IsMediaExt(ext) ? ext.Substring(1) : FormatOf(type);
                if (!res.IsMedia)
                {
                    res.Text = "";
                    if (type.Length == 0 || type.StartsWith("text/") || type.Contains("html") || type.Contains("xml"))
                    {
                        using (StreamReader reader = new StreamReader(r.GetResponseStream(), Encoding.UTF8, true))
                        {
                            res.Text = reader.ReadToEnd();
                        }
                        Match t = TitleRx.Match(res.Text);
                        if (t.Success && t.Groups[1].Value.Trim().Length > 0)
                        {
                            res.Title = WebUtility.HtmlDecode(t.Groups[1].Value.Trim());
                        }
                    }
                }
                return res;
            }
            finally
            {
                lock (sync)
                {
                    request?.Abort();
                }
                r.Close();
            }
        }

        /// <summary>The absolute media URLs named on a page (href/src attributes, bare URLs, one name per line).</summary>
        public static List<string> FindMediaLinks(Resource page)
        {
            List<string> links = new List<string>();
            foreach (Match m in LinkRx.Matches(page.Text ?? ""))
            {
                string value = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                Uri uri;
                if (Uri.TryCreate(page.Uri, WebUtility.HtmlDecode(value), out uri) && uri.Scheme.StartsWith("http")
                    && IsMediaExt(Extension(uri.AbsolutePath)) && !links.Contains(uri.AbsoluteUri))
                {
                    links.Add(uri.AbsoluteUri);
                }
            }
            return links;
        }

        /// <summary>Asks ffprobe for the duration in seconds, the video height and the audio kbps (0 when unknown).</summary>
        public double Probe(string url, out int height, out int audioKbps)
        {
            height = 0;
            audioKbps = 0;
            double seconds = 0;
            ProcessStartInfo psi = new ProcessStartInfo("ffprobe",
                "-v quiet -rw_timeout 20000000 -show_entries stream=codec_type,height,bit_rate:format=duration -of default=nw=1 \"" + url + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            Process p;
            lock (sync)
            {
                if (stopped)
                {
                    throw new OperationCanceledException();
                }
                try
                {
                    p = probe = Process.Start(psi);
                }
                catch (Win32Exception ex)
                {
                    VideoDownloader.Log("ffprobe not available: " + ex.Message);
                    return 0;
                }
            }
            using (p)
            {
                string type = null;
                string line;
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    int eq = line.IndexOf('=');
                    string key = eq < 0 ? line : line.Substring(0, eq);
                    string value = eq < 0 ? "" : line.Substring(eq + 1);
                    double number;
                    double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                    if (key == "codec_type")
                    {
                        type = value;
                    }
                    else if (key == "height" && type == "video")
                    {
                        height = Math.Max(height, (int)number);
                    }
                    else if (key == "bit_rate" && type == "audio")
                    {
                        audioKbps = Math.Max(audioKbps, (int)Math.Round(number / 1000));
                    }
                    else if (key == "duration")
                    {
                        seconds = number;
                    }
                }
                p.WaitForExit();
            }
            if (stopped)
            {
                throw new OperationCanceledException();
            }
            return seconds;
        }

        public static string NameOf(Uri uri)
        {
            string path = uri.AbsolutePath.TrimEnd('/');
            string name = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
            return name.Length > 0 ? name : uri.Host;
        }

        public static string TitleOf(Uri uri)
        {
            string name = NameOf(uri);
            return name.Substring(0, name.Length - Extension(name).Length);
        }

        private static string Extension(string name)
        {
            int dot = name.LastIndexOf('.');
            return dot > name.LastIndexOf('/') && dot > 0 ? name.Substring(dot).ToLowerInvariant() : "";
        }

        private static bool IsMediaExt(string ext)
        {
            return Array.IndexOf(MediaExts, ext) >= 0;
        }

        private static string FormatOf(string contentType)
        {
            string sub = contentType.Substring(contentType.IndexOf('/') + 1).Split(';')[0].Trim();
            if (sub.StartsWith("x-"))
            {
                sub = sub.Substring(2);
            }
            return sub == "mpeg" && contentType.StartsWith("audio/") ? "mp3" : sub;
        }
    }
}
