// Replacement for the maker's converter engine interface (WsConverter COM server): the types the conversion driver
// (ZALRELIN.Common.ConverterTaskItem) talks to. Stand-in; the work is done by FfmpegConverter with Debian's ffmpeg.
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using WsMultimedia;

namespace WsConverter
{
    public static class ConverterFactory
    {
        public static IMediaConverter NewConvertProvider()
        {
            return new FfmpegConverter();
        }
    }

    public interface IMediaConverter
    {
        /// <summary>Receives Started/Running/Paused/Completed/Failed/Canceled; set to null to stop hearing from it.</summary>
        IConverterEventSink Progress { get; set; }

        /// <summary>Output file.</summary>
        string ContainerName { get; set; }

        /// <summary>A StreamHelper.StorageOutputTarget; its file is used when ContainerName is not set.</summary>
        object Output { get; set; }

        SourceList Sources { get; }

        IOutputProfile Params { get; }

        IEncoderSettings ConvertParams { get; }
    }

    /// <summary>All methods return 0 on success.</summary>
    public interface IConverterControl
    {
        int Start();

        int Stop();

        int Pause();

        int Resume();
    }

    public interface IComStatus
    {
        /// <summary>0 while the conversion is running, paused or ended well.</summary>
        int Verify();
    }

    public interface IOutputProfile
    {
        uint Format { get; set; }

        bool SoundOnly { get; set; }

        bool VideoDisabled { get; set; }

        bool AudioDisabled { get; set; }

        IVideoSettings Video { get; }

        IAudioSettings Audio { get; }

        /// <summary>Estimated output size in bytes.</summary>
        long SpaceNeed { get; }
    }

    public interface IVideoSettings
    {
        uint Codec { get; set; }

        int BitRate { get; set; }

        uint FourCc { get; set; }

        int Level { get; set; }

        double FrameRate { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        int BitRateMode { get; set; }

        int Profile { get; set; }

        bool Interlaced { get; set; }

        int AspectRatio { get; set; }

        int Preset { get; set; }

        double GopSize { get; set; }

        PixelFormat PixelFormat { get; set; }

        bool MultiPass { get; set; }
    }

    public interface IAudioSettings
    {
        uint Codec { get; set; }

        int BitRate { get; set; }

        int Channels { get; set; }

        int SampleRate { get; set; }

        int BitRateMode { get; set; }

        int BlockAlign { get; set; }

        int BitsPerSample { get; set; }
    }

    public interface IEncoderSettings
    {
        /// <summary>Subtitle file burnt into the picture when it exists.</summary>
        string SubFileName { get; set; }

        int SubPercentage { get; set; }

        SubPicInfo SubPicInfo { get; }
    }

    public class SubPicInfo
    {
        public int VedioStreamIndex { get; set; }

        public int FontSize { get; set; }
    }

    public enum PixelFormat
    {
        Default
    }

    public interface IConverterEventSink
    {
        /// <summary>Non-zero return asks the converter to stop.</summary>
        int Notify(ConverterEventType type, int currentValue, int maxValue);
    }

    public enum ConverterEventType
    {
        Started,
        Running,
        Paused,
        Completed,
        Failed,
        Canceled
    }

    public class ConvertProgressArgs : ProgressChangedEventArgs
    {
        public ConvertProgressArgs(int percent, object state) : base(percent, state)
        {
        }

        public bool Cancel { get; set; }
    }

    public enum ConvertErrorReason
    {
        None,
        BadOutputPath
    }

    public interface IDefaultHandler
    {
        void a(AnalyseRunner task);
    }

    /// <summary>
    /// Called for one-click conversions only (GarbeMex.Convert.ConvertTaskItem.Run). What the original did with the task
    /// is not recoverable from the callers and nothing reads a result, so the stand-in leaves the task unchanged.
    /// </summary>
    public class DefaultHandler : IDefaultHandler
    {
        public void a(AnalyseRunner task)
        {
        }
    }

    public static class FileRemover
    {
        /// <summary>Opens the folder holding the file in the desktop's file manager (xdg-open).</summary>
        public static void OpenFolderAndSelectItem(string path)
        {
            Process.Start(new ProcessStartInfo("xdg-open", Multimedia.FfTool.Quote(Path.GetDirectoryName(path))) { UseShellExecute = false });
        }
    }
}
