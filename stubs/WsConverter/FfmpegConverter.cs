// Replacement for the maker's converter engine (stand-in): turns the driver's output profile into one Debian ffmpeg
// run (ZALRELIN.Conversion.FfmpegJob) and reports back through IConverterEventSink with progress in per-mille.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Multimedia.AVProp;
using StreamHelper;
using WsMultimedia;
using ZALRELIN.Conversion;

namespace WsConverter
{
    internal class FfmpegConverter : IMediaConverter, IConverterControl, IComStatus, IOutputProfile, IEncoderSettings, IDisposable
    {
        private const int ProgressMax = 1000;
        private FfmpegJob job;

        public IConverterEventSink Progress { get; set; }

        public string ContainerName { get; set; }

        public object Output { get; set; }

        public SourceList Sources { get; } = new SourceList();

        public IOutputProfile Params => this;

        public IEncoderSettings ConvertParams => this;

        public uint Format { get; set; }

        public bool SoundOnly { get; set; }

        public bool VideoDisabled { get; set; }

        public bool AudioDisabled { get; set; }

        public IVideoSettings Video { get; } = new VideoSettings();

        public IAudioSettings Audio { get; } = new AudioSettings();

        public long SpaceNeed
        {
            get
            {
                long bitRate = (VideoDisabled ? 0 : Video.BitRate) + (AudioDisabled ? 0 : Audio.BitRate);
                return (long)(bitRate * TotalSeconds() / 8);
            }
        }

        public string SubFileName { get; set; }

        public int SubPercentage { get; set; }

        public SubPicInfo SubPicInfo { get; } = new SubPicInfo();

        /// <summary>Last failure reason (ffmpeg's last stderr lines or why it could not start).</summary>
        public string FailureReason { get; private set; }

        private double TotalSeconds()
        {
            double total = 0;
            for (int i = 0; i < Sources.Count; i++)
            {
                total += Sources[i].Duration;
            }
            return total;
        }

        private List<string> BuildArguments()
        {
            if (Sources.Count != 1)
            {
                throw new NotSupportedException("ffmpeg converter takes exactly one source, got " + Sources.Count);
            }
            string output = ContainerName ?? ((StorageOutputTarget)Output).Storage.FilePath;
            List<string> args = new List<string> { "-hide_banner", "-nostats", "-loglevel", "error", "-y" };
            if (Sources[0].Offset > 0)
            {
                args.AddRange(new[] { "-ss", Num(Sources[0].Offset) });
            }
            args.AddRange(new[] { "-i", Sources[0].Input });
            if (VideoDisabled || SoundOnly)
            {
                args.Add("-vn");
            }
            else
            {
                AddEncoder(args, "-c:v", FfmpegCodecTable.VideoEncoder(Video.Codec));
                AddIfSet(args, "-b:v", Video.BitRate);
                AddIfSet(args, "-r", Video.FrameRate);
                AddIfSet(args, "-g", (int)Video.GopSize);
                List<string> filters = new List<string>();
                if (Video.Width > 0 && Video.Height > 0)
                {
                    filters.Add(string.Format("scale={0}:{1}", Video.Width / 2 * 2, Video.Height / 2 * 2));
                }
                if (!string.IsNullOrEmpty(SubFileName) && File.Exists(SubFileName))
                {
                    filters.Add("subtitles=filename=" + Escape(Escape(SubFileName, "\\':"), "\\'[],;")
                        + (SubPicInfo.FontSize > 0 ? ":force_style=Fontsize=" + SubPicInfo.FontSize : string.Empty));
                }
                if (filters.Count > 0)
                {
                    args.AddRange(new[] { "-vf", string.Join(",", filters) });
                }
            }
            if (AudioDisabled)
            {
                args.Add("-an");
            }
            else
            {
                AddEncoder(args, "-c:a", FfmpegCodecTable.AudioEncoder(Audio.Codec));
                AddIfSet(args, "-b:a", Audio.BitRate);
                AddIfSet(args, "-ac", Audio.Channels);
                AddIfSet(args, "-ar", Audio.SampleRate);
            }
            args.AddRange(new[] { "-f", FfmpegCodecTable.Muxer(Format), output });
            return args;
        }

        private static void AddEncoder(List<string> args, string option, string encoder)
        {
            string[] parts = encoder.Split(' ');
            args.Add(option);
            args.AddRange(parts);
        }

        private static void AddIfSet(List<string> args, string option, double value)
        {
            if (value > 0)
            {
                args.AddRange(new[] { option, Num(value) });
            }
        }

        private static string Num(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        // ffmpeg filter escaping: a backslash before each special character.
        private static string Escape(string text, string specials)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                sb.Append(specials.IndexOf(c) >= 0 ? "\\" : string.Empty).Append(c);
            }
            return sb.ToString();
        }

        private int Notify(ConverterEventType type, int current)
        {
            IConverterEventSink sink = Progress;
            return sink == null ? 0 : sink.Notify(type, current, ProgressMax);
        }

        public int Start()
        {
            try
            {
                List<string> args = BuildArguments();
                Trace.WriteLine("[WsConverter] ffmpeg " + string.Join(" ", args));
                double total = TotalSeconds();
                int last = -1;
                job = new FfmpegJob();
                job.Progress += seconds =>
                {
                    int current = total > 0 ? (int)Math.Min(ProgressMax, seconds * ProgressMax / total) : 0;
                    // every per-cent on the way is reported, so a sink that stops the run at a point ("stop here") cuts it there
                    while (last < current && !job.StopRequested)
                    {
                        last = Math.Min(current, last / 10 * 10 + 10);
                        if (Notify(ConverterEventType.Running, last) != 0)
                        {
                            job.Cut(last * total / ProgressMax);
                        }
                    }
                };
                job.Exited += OnExited;
                Notify(ConverterEventType.Started, 0);
                job.Start(args);
            }
            catch (Exception ex)
            {
                FailureReason = ex.Message;
                Trace.TraceError("[WsConverter] cannot start ffmpeg: " + ex.Message);
                return 1;
            }
            return 0;
        }

        private void OnExited(int exitCode, string reason)
        {
            if (job.StopRequested)
            {
                return;
            }
            if (exitCode == 0)
            {
                Notify(ConverterEventType.Completed, ProgressMax);
            }
            else
            {
                FailureReason = reason;
                Trace.TraceError("[WsConverter] ffmpeg failed: " + reason);
                Notify(ConverterEventType.Failed, 0);
            }
        }

        public int Stop()
        {
            job?.Stop(2000);
            return 0;
        }

        public int Pause()
        {
            if (job == null || !job.Pause())
            {
                return 1;
            }
            Notify(ConverterEventType.Paused, 0);
            return 0;
        }

        public int Resume()
        {
            return job != null && job.Resume() ? 0 : 1;
        }

        public int Verify()
        {
            return job != null && (!job.HasExited || job.ExitCode == 0) ? 0 : 1;
        }

        public void Dispose()
        {
            job?.Dispose();
        }

        private class VideoSettings : IVideoSettings
        {
            public uint Codec { get; set; }

            public int BitRate { get; set; }

            public uint FourCc { get; set; }

            public int Level { get; set; }

            public double FrameRate { get; set; }

            public int Width { get; set; }

            public int Height { get; set; }

            public int BitRateMode { get; set; }

            public int Profile { get; set; }

            public bool Interlaced { get; set; }

            public int AspectRatio { get; set; }

            public int Preset { get; set; }

            public double GopSize { get; set; }

            public PixelFormat PixelFormat { get; set; }

            public bool MultiPass { get; set; }
        }

        private class AudioSettings : IAudioSettings
        {
            public uint Codec { get; set; }

            public int BitRate { get; set; }

            public int Channels { get; set; }

            public int SampleRate { get; set; }

            public int BitRateMode { get; set; }

            public int BlockAlign { get; set; }

            public int BitsPerSample { get; set; }
        }
    }
}
