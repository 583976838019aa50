/*
 * Reads a local media file's details once, in the constructor, and afterwards only holds them: the
 * get and set pairs read and overwrite fields and never go back to the file. Title, format, size
 * and creation time come from the path and the file system, while duration, the video flag,
 * resolution and thumbnail come from MediaInfo.Read. If that read fails, the error is written to
 * the trace and those later values keep their defaults (0, false, empty strings), while the
 * path-derived values stay filled.
 */
using System;
using System.Diagnostics;
using System.IO;
using WsMediaInfo;

/// <summary>
/// The media information of a local file, read when it is created: path, title, duration, size, format,
/// resolution ("W * H", empty for audio), a thumbnail image and whether it has video.
/// </summary>
[Serializable]
public class LocalMediaInfo : ISettingsStore
{
    private string name;
    private string title;
    private double duration;
    private long size;
    private string format;
    private string resolution = string.Empty;
    private string thumbnail = string.Empty;
    private DateTime created;
    private bool hasVideo;

    public LocalMediaInfo(string fileName)
    {
        this.name = fileName;
        this.title = Path.GetFileNameWithoutExtension(fileName);
        // "clip.mp4" gives title "clip" and format "MP4"; a name without an extension gives an
        // empty format.
        this.format = Path.GetExtension(fileName).TrimStart('.').ToUpper();
        // A missing file gives size 0 and the current time as its creation time instead of
        // throwing.
        this.size = File.Exists(fileName) ? new FileInfo(fileName).Length : 0;
        this.created = File.Exists(fileName) ? File.GetCreationTime(fileName) : DateTime.Now;
        try
        {
            MediaInfo info = MediaInfo.Read(fileName);
            this.duration = info.Duration;
            this.hasVideo = info.HasVideo;
            // Resolution and thumbnail are filled only for video, so audio keeps both as empty
            // strings.
            if (this.hasVideo)
            {
                this.resolution = string.Format("{0} * {1}", info.Width, info.Height);
                // A new GUID in "N" form gives each thumbnail its own name in the cache folder, so
                // two files with the same title don't overwrite each other's image.
                string thumbnailPath = Path.Combine(AppSettings.Instance.GetPathSettings().GetThumbnailCachePath(), Guid.NewGuid().ToString("N") + ".png");
                // The path is kept only when SaveThumbnail reports success; otherwise the
                // thumbnail stays empty.
                if (info.SaveThumbnail(thumbnailPath, AppHelpers.ThumbnailSize.Width, AppHelpers.ThumbnailSize.Height))
                {
                    this.thumbnail = thumbnailPath;
                }
            }
        }
        catch (Exception ex)
        {
            // Values set before an exception stay set: if the thumbnail step throws, duration,
            // hasVideo and resolution keep what was read.
            Trace.WriteLine("[LocalMediaInfo] " + fileName + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Gives back the instance itself.
    /// </summary>
    public LocalMediaInfo GetGroup() { return this; }

    public string GetName() { return this.name; }

    public void SetName(string value) { this.name = value; }

    public string GetTitle() { return this.title; }

    public void SetTitle(string value) { this.title = value; }

    public double GetDuration() { return this.duration; }

    public void SetDuration(double value) { this.duration = value; }

    public long GetSize() { return this.size; }

    public void SetSize(long value) { this.size = value; }

    public string GetFormat() { return this.format; }

    public void SetFormat(string value) { this.format = value; }

    public string GetResolution() { return this.resolution; }

    public void SetResolution(string value) { this.resolution = value; }

    public string GetThumbnailPath() { return this.thumbnail; }

    public void SetThumbnailPath(string value) { this.thumbnail = value; }

    public DateTime GetCreated() { return this.created; }

    public void SetCreated(DateTime value) { this.created = value; }

    /// <summary>Whether the file has video; audio files answer false.</summary>
    public bool HasVideo() { return this.hasVideo; }

    public void SetHasVideo(bool value) { this.hasVideo = value; }
}
