// Replacement (stand-in) for the maker's download task (DownloadMgr.DownloadTask, DownloadStep), written from
// KVDownloadTask and the download list's needs. Start downloads the chosen media over HTTP in 64 KB blocks to
// savePath, analysing the URL first when nobody did; pause (AnalyseTaskEvents.Pause) keeps the partial file and the
// next Start resumes it with a Range request; Cancel deletes it. SpeedUp is kept but a single connection is used.
// Audio only (Resolution -1) of a file of another kind is taken out of the download by Debian's ffmpeg.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using MediaDownloader;
using Multimedia;

namespace DownloadMgr
{
    public enum DownloadStep
    {
        Downloading,
        Paused,
        Success,
        Failed,
        Canceled
    }

    public class DownloadTask : AnalyseTaskEvents
    {
        private readonly object sync = new object();
        private readonly ManualResetEvent idle = new ManualResetEvent(true);
        private readonly AnalyseTask analyse;
        private string savePath;
        private Sniffer sniffer;
        private Thread worker;
        private bool pausing;
        private bool canceling;

        protected string destFileName;

        public DownloadTask()
        {
        }

        public DownloadTask(AnalyseTask analyse, string savePath, string thumbSavePath)
        {
            this.analyse = analyse;
            this.savePath = savePath;
        }

        /// <summary>Raised on every state change and progress step, on the worker thread.</summary>
        public event EventHandler<EventArgs> NotifyEvent;

        /// <summary>Raised once when the download ends: Succeeded, Failed (Error = the reason) or Canceled.</summary>
        public event AnalyseCallback Completed;

        public event ProgressChangedEventHandler ProgressChanged;

        public bool SpeedUp { get; set; }

        public DownloadStep DownloadStep { get; set; }

        /// <summary>Video height wanted, -1 for audio only.</summary>
        public int Resolution { get; set; }

        private string fileExt;

        /// <summary>Wanted extension, kept with a leading dot (".mp4", ".MP3").</summary>
        public string FileExt
        {
            get { return fileExt; }
            set { fileExt = string.IsNullOrEmpty(value) || value.StartsWith(".") ? value : "." + value; }
        }

        public int AudioBitrate { get; set; }

        public string PageUrl => analyse?.PageUrl;

        public string Title => string.IsNullOrEmpty(analyse?.Title) ? PageUrl : analyse.Title;

        public int Progress { get; private set; }

        public long DownloadedBytes { get; private set; }

        /// <summary>-1 while unknown.</summary>
        public long TotalBytes { get; private set; } = -1;

        public string DestFileName => destFileName;

        public string ErrorMessage { get; private set; }

        /// <summary>Starts the download, or resumes it after a pause or a failure.</summary>
        public void Start()
        {
            lock (sync)
            {
                if (worker != null || DownloadStep == DownloadStep.Success)
                {
                    return;
                }
                sniffer = new Sniffer();
                pausing = false;
                canceling = false;
                ErrorMessage = null;
                DownloadStep = DownloadStep.Downloading;
                idle.Reset();
                worker = new Thread(Work) { IsBackground = true };
                worker.Start();
            }
            PropertyChanged();
        }

        void AnalyseTaskEvents.Pause()
        {
            lock (sync)
            {
                if (worker != null)
                {
                    pausing = true;
                    sniffer.Abort();
                }
            }
        }

        /// <summary>Stops the download and deletes the partial file; a finished download is left alone.</summary>
        public void Cancel()
        {
            lock (sync)
            {
                if (DownloadStep == DownloadStep.Success || DownloadStep == DownloadStep.Canceled)
                {
                    return;
                }
                canceling = true;
                if (worker != null)
                {
                    sniffer.Abort();
                    return;
                }
            }
            Finish(null);
        }

        public void AddProgressChangedHandler(ProgressChangedEventHandler handler)
        {
            ProgressChanged += handler;
        }

        public void WaitForCompletion()
        {
            idle.WaitOne();
        }

        protected virtual string GetDestFileName(string destFileName)
        {
            return destFileName;
        }

        /// <summary>Points an unfinished download at another folder, moving its partial file there.</summary>
        protected void ResetPath(string savePath, string thumbSavePath)
        {
            lock (sync)
            {
                this.savePath = savePath;
                if (worker != null || destFileName == null || DownloadStep == DownloadStep.Success)
                {
                    return;
                }
                Directory.CreateDirectory(savePath);
                string moved = GetDestFileName(Path.Combine(savePath, Path.GetFileName(destFileName)));
                if (File.Exists(destFileName))
                {
                    File.Move(destFileName, moved);
                }
                destFileName = moved;
            }
        }

        protected void PropertyChanged()
        {
            NotifyEvent?.Invoke(this, EventArgs.Empty);
        }

        private void Work()
        {
            Sniffer s = sniffer;
            string error = null;
            try
            {
                if (analyse == null)
                {
                    throw new InvalidOperationException("no URL to download");
                }
                if (analyse.YtbMedias == null)
                {
                    analyse.Analyse(s);
                }
                YTBMediaInfo media = ChooseMedia();
                if (destFileName == null)
                {
                    Directory.CreateDirectory(savePath);
                    destFileName = GetDestFileName(Path.Combine(savePath, SafeName(Title) + "." + media.Format));
                }
                long from = File.Exists(destFileName) ? Math.Min(DownloadedBytes, new FileInfo(destFileName).Length) : 0;
                VideoDownloader.Log("Download " + media.Url + " -> " + destFileName + (from > 0 ? " from byte " + from : ""));
                using (HttpWebResponse r = s.Open(media.Url, from))
                {
                    if (r.StatusCode != HttpStatusCode.PartialContent)
                    {
                        from = 0;
                    }
                    TotalBytes = r.ContentLength < 0 ? -1 : from + r.ContentLength;
                    DownloadedBytes = from;
                    using (Stream input = r.GetResponseStream())
                    using (FileStream output = new FileStream(destFileName, from > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = new byte[65536];
                        int n;
                        while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, n);
                            DownloadedBytes += n;
                            int percent = TotalBytes > 0 ? (int)(DownloadedBytes * 100 / TotalBytes) : 0;
                            if (percent != Progress || TotalBytes <= 0)
                            {
                                Progress = percent;
                                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percent, null));
                                PropertyChanged();
                            }
                        }
                    }
                }
                if (TotalBytes > 0 && DownloadedBytes < TotalBytes)
                {
                    throw new IOException("the connection closed after " + DownloadedBytes + " of " + TotalBytes + " bytes");
                }
                if (Resolution == -1 && !FileExt.Equals(Path.GetExtension(destFileName), StringComparison.OrdinalIgnoreCase))
                {
                    destFileName = ExtractAudio(destFileName);
                }
                Progress = 100;
            }
            catch (Exception ex)
            {
                error = Sniffer.Describe(ex);
            }
            Finish(error);
        }

        private void Finish(string error)
        {
            DownloadStep step;
            lock (sync)
            {
                worker = null;
                step = canceling ? DownloadStep.Canceled : error == null ? DownloadStep.Success : pausing ? DownloadStep.Paused : DownloadStep.Failed;
                if (step == DownloadStep.Canceled && destFileName != null)
                {
                    File.Delete(destFileName);
                    DownloadedBytes = 0;
                    Progress = 0;
                }
                ErrorMessage = step == DownloadStep.Failed ? error : null;
                DownloadStep = step;
            }
            VideoDownloader.Log("Download " + step + ": " + (step == DownloadStep.Failed ? error : destFileName));
            idle.Set();
            PropertyChanged();
            if (step != DownloadStep.Paused)
            {
                PlatformState state = step == DownloadStep.Success ? PlatformState.Succeeded : step == DownloadStep.Canceled ? PlatformState.Canceled : PlatformState.Failed;
                Completed?.Invoke(this, new AnalyseEventArgs(state, ErrorMessage, null));
            }
        }

        /// <summary>Audio only was asked for: ffmpeg writes the sound of the downloaded file as FileExt, at AudioBitrate
        /// kbps when one was chosen, and the downloaded file is deleted.</summary>
        private string ExtractAudio(string source)
        {
            string target = GetDestFileName(Path.ChangeExtension(source, FileExt.ToLowerInvariant()));
            List<string> args = new List<string> { "-v", "error", "-y", "-i", source, "-vn" };
            if (AudioBitrate > 0)
            {
                args.AddRange(new[] { "-b:a", AudioBitrate + "k" });
            }
            args.Add(target);
            string output, error;
            if (FfTool.Run("ffmpeg", args, out output, out error) != 0)
            {
                File.Delete(target);
                throw new InvalidOperationException("ffmpeg could not extract the audio: " + error);
            }
            File.Delete(source);
            return target;
        }

        private YTBMediaInfo ChooseMedia()
        {
            string ext = (FileExt ?? "").TrimStart('.');
            return analyse.YtbMedias.Find(m => (Resolution == -1 || m.Quality == Resolution) && string.Equals(m.Format, ext, StringComparison.OrdinalIgnoreCase))
                ?? analyse.YtbMedias.Find(m => m.Quality == Resolution)
                ?? analyse.YtbMedias[0];
        }

        private static string SafeName(string title)
        {
            foreach (char c in "\\/:*?\"<>|\t\r\n")
            {
                title = (title ?? "").Replace(c, '_');
            }
            title = title.Trim();
            return title.Length > 0 ? title : "download";
        }
    }
}
