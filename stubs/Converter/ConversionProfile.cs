// Replacement for the converter engine's output profile and request types (stand-in, not the maker's code). Codes
// (Format, VideoCodec, AudioCodec) are packed FourCC values resolved by Multimedia.AVProp.FfmpegCodecTable.
using Multimedia.AVProp;

/// <summary>What to produce: container, video and audio encoder settings. Bit rates are in bits per second.</summary>
public class ConversionProfile
{
    /// <summary>Container code.</summary>
    public uint Format { get; set; }

    /// <summary>Output extension with the dot, e.g. ".mp4".</summary>
    public string OutputExt { get; set; }

    /// <summary>Video code; 0 = no video.</summary>
    public uint VideoCodec { get; set; }

    public int VideoBitRate { get; set; }

    public double FrameRate { get; set; }

    public int VideoWidth { get; set; }

    public int VideoHeight { get; set; }

    public bool UseOriginalVideoSize { get; set; }

    public int VideoBitRateMode { get; set; }

    public int VideoProfile { get; set; }

    public bool Interlaced { get; set; }

    public int AspectRatio { get; set; }

    public int VideoPreset { get; set; }

    /// <summary>Audio code; 0 = no audio.</summary>
    public uint AudioCodec { get; set; }

    public int AudioBitRate { get; set; }

    public int AudioBitRateMode { get; set; }

    public int AudioChannels { get; set; }

    public int SampleRate { get; set; }

    public void SetFourCC(uint code) => Format = code;

    public void SetFormatExt(string ext) => OutputExt = ext;

    public void SetVideoFourCC(uint code) => VideoCodec = code;

    public void SetVideoBitRate(int bitRate) => VideoBitRate = bitRate;

    public void SetFrameRate(double frameRate) => FrameRate = frameRate;

    public void SetWidth(int width) => VideoWidth = width;

    public void SetHeight(int height) => VideoHeight = height;

    public void SetAudioFourCC(uint code) => AudioCodec = code;

    public void SetAudioBitRate(int bitRate) => AudioBitRate = bitRate;

    public void SetChannel(int channels) => AudioChannels = channels;

    public void SetSampleRate(int sampleRate) => SampleRate = sampleRate;

    /// <summary>Container by name ("mp3"): sets the container code and the extension.</summary>
    public void SetFormat(string name)
    {
        Format = FfmpegCodecTable.Pack(name);
        OutputExt = "." + name;
    }
}

/// <summary>Options of one conversion: the profile, the output folder and the after-task actions.</summary>
public class ConvertOptions
{
    public ConvertOptions(ConversionProfile profile)
    {
        AVSettings = profile;
    }

    public ConversionProfile AVSettings { get; }

    public bool IsInvalid => AVSettings == null;

    public string OutputFileDir { get; private set; }

    public bool DeleteSourceFiles { get; set; }

    public bool OpenOutputFolder { get; set; }

    public void SetOutputFolder(string dir) => OutputFileDir = dir;
}

public class ConversionRequest : ConvertOptions
{
    public ConversionRequest(ConversionProfile profile) : base(profile)
    {
    }
}
