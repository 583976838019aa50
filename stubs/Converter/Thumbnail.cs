// Replacement for the maker's thumbnail engine (stand-in): one frame of a video grabbed by Debian's ffmpeg through
// WsMediaInfo.MediaInfo and loaded as a bitmap.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using WsMediaInfo;

public class Thumbnail
{
    public Thumbnail(Bitmap image, double position)
    {
        Image = image;
        Position = position;
    }

    public Bitmap Image { get; }

    /// <summary>Second of the media the frame was taken from.</summary>
    public double Position { get; }
}

public class ThumbnailProvider
{
    /// <summary>
    /// Frame of the media at url, fitted into width x height. playSeconds: the second to take (0 = a tenth of the
    /// duration); on return the second actually used. Null when there is no picture.
    /// </summary>
    public Thumbnail GetThumbnailImageFromMemory(string url, int width, int height, InputFlags flags, ref double playSeconds)
    {
        string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        try
        {
            MediaInfo info = MediaInfo.Read(url);
            double at = playSeconds > 0 && playSeconds < info.Duration ? playSeconds : info.Duration / 10;
            if (!info.SaveThumbnail(png, width, height, at))
            {
                return null;
            }
            playSeconds = at;
            using (Bitmap file = new Bitmap(png))
            {
                return new Thumbnail(new Bitmap(file), at);
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine("[ThumbnailProvider] " + url + ": " + ex.Message);
            return null;
        }
        finally
        {
            File.Delete(png);
        }
    }

    public Thumbnail GetThumbnailImageFromExtend(string url, FileSource source, int width, int height, InputFlags flags, ref double playSeconds)
    {
        return GetThumbnailImageFromMemory(source.FileName, width, height, flags, ref playSeconds);
    }
}
