// Stand-in for engine types that the player shares with the thumbnail and converter code (InputFlags,
// IInputProvider, FileSource, ComReleaser). A replacement written from the callers; ComReleaser is
// partial so the converter stand-in can add its BestReleaseComObject in its own file.
using System;
using System.Runtime.InteropServices;

[Flags]
public enum InputFlags
{
    Default = 0,
    Playback = 1,
    Thumbnail = 2,
    SovMVandMA = 4
}

// A provider of a source stream.
public interface IInputProvider
{
}

public class FileSource : IInputProvider
{
    internal readonly string FileName;

    public FileSource(string path)
    {
        FileName = path;
    }
}

public static partial class ComReleaser
{
    // Releases a real COM object; managed (stand-in) objects need no release and are left alone.
    public static void Release(object o)
    {
        if (o != null && Marshal.IsComObject(o))
            Marshal.ReleaseComObject(o);
    }
}
