// Replacement (stand-in) for the engine's COM releaser, converter half: the converter objects are managed now, so
// releasing one disposes it (FfmpegConverter then ends its ffmpeg process). The player's half (Release) and the
// shared InputFlags/FileSource live in stubs/Player/SharedEngineTypes.cs.
using System;

public static partial class ComReleaser
{
    public static void BestReleaseComObject(object o)
    {
        (o as IDisposable)?.Dispose();
    }
}
