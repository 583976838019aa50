/// <summary>What a download keeps: the video, or its audio only. The stored default 1 is Video.</summary>
public enum DownloadMediaKind
{
    /// <summary>
    /// Audio is 0 and Video 1, so reordering changes what stored values mean.
    /// </summary>
    Audio,
    Video
}
