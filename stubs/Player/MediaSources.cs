// Stand-in for the media engine's source, renderer and topology objects (MediaOpenRequest, AudioRenderer,
// TopologyBuilder, SubtitleBuilder, Topology). A replacement: opening a request asks ffprobe for the
// duration and the streams of the file; a file ffprobe cannot read, or one with neither audio nor
// video, fails to open with MediaPlayerException. Nothing is decoded or rendered.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public interface MediaSource
{
    object VideoStream();
}

public interface AudioSource
{
}

public interface IMediaRequest : MediaSource, AudioSource
{
}

public enum OpenMode
{
    Default
}

public class MediaFilter
{
}

public class OverlayItem
{
}

public class MediaOpenRequest : IMediaRequest
{
    private const int E_FAIL = unchecked((int)0x80004005);

    private string videoCodec;
    internal double Duration;
    internal bool HasAudio;

    public MediaOpenRequest(string url, OpenMode mode, MediaFilter video, MediaFilter audio, InputFlags flags)
    {
        Probe(url);
    }

    public MediaOpenRequest(string url, IInputProvider provider, OpenMode mode, MediaFilter video, MediaFilter audio, InputFlags flags)
    {
        Probe(url);
    }

    // The codec name of the first real video stream (cover art is not video), or null.
    public object VideoStream()
    {
        return videoCodec;
    }

    private void Probe(string url)
    {
        ProcessStartInfo info = new ProcessStartInfo("ffprobe",
            "-v error -show_entries format=duration:stream=codec_name,codec_type:stream_disposition=attached_pic -of csv=p=0 \"" + url + "\"");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        string output, error;
        int exitCode;
        using (Process process = Process.Start(info))
        {
            Task<string> errorText = process.StandardError.ReadToEndAsync();
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            error = errorText.Result.Trim();
            exitCode = process.ExitCode;
        }
        // Stream lines are "codec_name,codec_type,attached_pic"; the format line is the duration.
        foreach (string line in output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] fields = line.Split(',');
            if (fields.Length == 3 && fields[1] == "video" && fields[2] != "1" && videoCodec == null)
                videoCodec = fields[0];
            else if (fields.Length == 3 && fields[1] == "audio")
                HasAudio = true;
            else if (fields.Length == 1)
                double.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out Duration);
        }
        if (exitCode != 0 || (videoCodec == null && !HasAudio))
            throw new MediaPlayerException("Cannot open media file " + url + ": " + error, E_FAIL);
    }
}

public struct AudioInfo
{
}

public struct VideoInfo
{
}

public class TopologyNode
{
    private static readonly IntPtr audioFormat = Allocate(new AudioInfo());
    private static readonly IntPtr videoFormat = Allocate(new VideoInfo());

    private readonly double duration;

    internal TopologyNode(double duration)
    {
        this.duration = duration;
    }

    private static IntPtr Allocate(object format)
    {
        IntPtr block = Marshal.AllocHGlobal(Marshal.SizeOf(format));
        Marshal.StructureToPtr(format, block, false);
        return block;
    }

    public double Duration()
    {
        return duration;
    }

    public IntPtr AudioFormat()
    {
        return audioFormat;
    }

    public IntPtr VideoFormat()
    {
        return videoFormat;
    }
}

public class Topology
{
    private readonly TopologyNode node;

    internal Topology(TopologyNode node)
    {
        this.node = node;
    }

    // Null when the source has no stream of this kind.
    public TopologyNode FirstNode()
    {
        return node;
    }
}

public class AudioRenderer : IDisposable
{
    internal AudioSource Source;
    internal int Volume = 100;

    public AudioRenderer(AudioSource source)
    {
        Source = source;
    }

    public void SetSource(AudioSource source)
    {
        Source = source;
    }

    // 0..200; the stand-in keeps the level, it has no sound output.
    public void SetVolume(int level)
    {
        Volume = level;
    }

    public void Dispose()
    {
        Source = null;
    }
}

public class TopologyBuilder : IDisposable
{
    private AudioRenderer renderer;

    public TopologyBuilder(AudioRenderer renderer)
    {
        this.renderer = renderer;
    }

    public void SetSource(AudioRenderer renderer)
    {
        this.renderer = renderer;
    }

    // The stand-in builds one kind of audio topology whatever the mode.
    public void SetMode(int mode)
    {
    }

    public Topology Build()
    {
        MediaOpenRequest request = renderer.Source as MediaOpenRequest;
        return new Topology(request != null && request.HasAudio ? new TopologyNode(request.Duration) : null);
    }

    public void Dispose()
    {
        renderer = null;
    }
}

// Subtitles are not drawn; the track keeps which of its streams is selected.
public class SubtitleTrack
{
    internal int Selected = -1;

    public void Select(int index)
    {
        Selected = index;
    }
}

public class SubtitleBuilder : IDisposable
{
    private MediaSource source;
    private readonly List<SubtitleTrack> subtitles = new List<SubtitleTrack>();

    public SubtitleBuilder(MediaSource source)
    {
        this.source = source;
    }

    public void SetSource(MediaSource source)
    {
        this.source = source;
    }

    public SubtitleTrack AddSubtitle(string name, IInputProvider provider)
    {
        SubtitleTrack track = new SubtitleTrack();
        subtitles.Add(track);
        return track;
    }

    public void RemoveSubtitle(SubtitleTrack track)
    {
        subtitles.Remove(track);
    }

    public Topology Build()
    {
        MediaOpenRequest request = source as MediaOpenRequest;
        return new Topology(request != null && request.VideoStream() != null ? new TopologyNode(request.Duration) : null);
    }

    public void Dispose()
    {
        subtitles.Clear();
        source = null;
    }
}
