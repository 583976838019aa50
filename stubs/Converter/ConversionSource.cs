// Replacement for the converter engine's input sources (stand-in, not the maker's code): a media file given by path.
using System.IO;
using WsMultimedia;

public abstract class ConversionSource
{
}

public class PathMediaSource : ConversionSource, LocalMedia, DeletableSource
{
    public PathMediaSource(string path)
    {
        VideoFile = path;
    }

    public string VideoFile { get; }

    public string StorageName => VideoFile;

    public void Delete()
    {
        File.Delete(VideoFile);
    }
}
