using System;

/// <summary>
/// Sorts page URLs for the downloader and keeps the folder of the sniffer's resources (logs/DownloadRes).
/// </summary>
public static class UrlClassifier
{
    /// <summary>
    /// Stays null until SetResourceFolder is called; the getter returns whatever was set last.
    /// </summary>
    private static string resourceFolder;

    public static void SetResourceFolder(string folder)
    {
        resourceFolder = folder;
    }

    public static string GetResourceFolder()
    {
        return resourceFolder;
    }

    /// <summary>Whether the page is a YouTube page: turbo and the audio-only choice apply to those.</summary>
    public static bool IsYoutubeUrl(string pageUrl)
    {
        return DownloadMgr.AnalyseTask.IsYoutubeURL(pageUrl);
    }
}
