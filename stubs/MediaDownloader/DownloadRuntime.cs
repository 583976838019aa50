// Replacement (stand-in) for the maker's download runtime (MediaDownloader: VideoDownloader, DownloadRuntime),
// written from AppStartup's calls. It prepares the resource folder and the sniffer log that the replacement
// engine in DownloadMgr writes to, and raises the HTTP connection limit so several downloads run at once.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace MediaDownloader
{
    public static class VideoDownloader
    {
        private static readonly object logLock = new object();
        private static string logFile;

        public static void InitRuntime(string resourceFolder, string resourceFolder2, string logFile)
        {
            Directory.CreateDirectory(resourceFolder);
            Directory.CreateDirectory(resourceFolder2);
            VideoDownloader.logFile = logFile;
            Log("Runtime initialised, resources in " + resourceFolder);
        }

        internal static void Log(string message)
        {
            Trace.WriteLine("[Downloader] " + message);
            lock (logLock)
            {
                if (logFile == null)
                {
                    return;
                }
                try
                {
                    File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    public static class DownloadRuntime
    {
        private static volatile bool initialized;

        /// <summary>Called on the UI thread while InitRuntime may still run on its own thread; needs nothing from it.</summary>
        public static void Start()
        {
            ServicePointManager.DefaultConnectionLimit = Math.Max(ServicePointManager.DefaultConnectionLimit, 16);
            VideoDownloader.Log("Runtime started" + (initialized ? "" : " (initialisation still running)"));
        }

        public static void SetInitialized(bool value)
        {
            initialized = value;
        }
    }
}
