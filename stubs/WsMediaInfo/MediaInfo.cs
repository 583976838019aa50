// Replacement for the maker's media-info engine (WsMediaInfo.exe): a stand-in that asks Debian's ffprobe for a file's
// duration, size, container and first audio/video stream, and has ffmpeg grab one frame as a thumbnail image.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Multimedia;

namespace WsMediaInfo
{
    public class MediaInfo
    {
        public string FileName { get; private set; }

        /// <summary>Seconds.</summary>
        public double Duration { get; private set; }

        /// <summary>Bytes.</summary>
        public long FileSize { get; private set; }

        /// <summary>ffprobe's format_name, e.g. "mov,mp4,m4a,3gp,3g2,mj2" or "mp3".</summary>
        public string FormatName { get; private set; }

        /// <summary>True when there is a real video stream (cover art does not count).</summary>
        public bool HasVideo { get; private set; }

        public string VideoCodec { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public double FrameRate { get; private set; }

        public bool HasAudio { get; private set; }

        public string AudioCodec { get; private set; }

        /// <summary>Bits per second; 0 when the container does not tell.</summary>
        public int AudioBitRate { get; private set; }

        public int Channels { get; private set; }

        public int SampleRate { get; private set; }

        /// <summary>Probes the file with ffprobe; throws InvalidDataException with ffprobe's reason when it is not media.</summary>
        public static MediaInfo Read(string fileName)
        {
            string output, error;
            int rc = FfTool.Run("ffprobe", new[] { "-v", "error", "-show_entries",
                "format=duration,size,format_name:stream=codec_type,codec_name,width,height,avg_frame_rate,bit_rate,channels,sample_rate:stream_disposition=attached_pic",
                fileName }, out output, out error);
            if (rc != 0)
            {
                throw new InvalidDataException(error.Length > 0 ? error : "ffprobe exit code " + rc);
            }
            MediaInfo info = new MediaInfo { FileName = fileName };
            Dictionary<string, string> section = null;
            foreach (string raw in output.Split('\n'))
            {
                string line = raw.Trim();
                if (line == "[STREAM]" || line == "[FORMAT]")
                {
                    section = new Dictionary<string, string>();
                }
                else if (line == "[/STREAM]")
                {
                    info.AddStream(section);
                }
                else if (line == "[/FORMAT]")
                {
                    info.FormatName = Text(section, "format_name");
                    info.Duration = Number(section, "duration");
                    info.FileSize = (long)Number(section, "size");
                }
                else if (section != null && line.IndexOf('=') > 0)
                {
                    section[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
            }
            if (!info.HasVideo && !info.HasAudio)
            {
                throw new InvalidDataException(fileName + ": no audio or video stream");
            }
            return info;
        }

        private void AddStream(Dictionary<string, string> s)
        {
            string type = Text(s, "codec_type");
            if (type == "video" && !HasVideo && Text(s, "DISPOSITION:attached_pic") != "1")
            {
                HasVideo = true;
                VideoCodec = Text(s, "codec_name");
                Width = (int)Number(s, "width");
                Height = (int)Number(s, "height");
                string[] rate = Text(s, "avg_frame_rate").Split('/');
                double den = rate.Length == 2 ? Number(rate[1]) : 1;
                FrameRate = den > 0 ? Number(rate[0]) / den : 0;
            }
            else if (type == "audio" && !HasAudio)
            {
                HasAudio = true;
                AudioCodec = Text(s, "codec_name");
                AudioBitRate = (int)Number(s, "bit_rate");
                Channels = (int)Number(s, "channels");
                SampleRate = (int)Number(s, "sample_rate");
            }
        }

        /// <summary>
        /// Writes one frame, taken at <paramref name="seconds"/> (a tenth of the duration when negative), scaled to fit
        /// width x height, to imageFile (format from its extension, e.g. .png). False for audio-only files or on failure.
        /// </summary>
        public bool SaveThumbnail(string imageFile, int width, int height, double seconds = -1)
        {
            if (!HasVideo)
            {
                return false;
            }
            if (seconds < 0 || seconds >= Duration)
            {
                seconds = Duration / 10;
            }
            string output, error;
            int rc = FfTool.Run("ffmpeg", new[] { "-hide_banner", "-v", "error", "-y", "-ss", seconds.ToString("0.###", CultureInfo.InvariantCulture),
                "-i", FileName, "-frames:v", "1", "-vf", string.Format("scale={0}:{1}:force_original_aspect_ratio=decrease", width, height),
                imageFile }, out output, out error);
            if (rc != 0 || !File.Exists(imageFile))
            {
                System.Diagnostics.Trace.WriteLine("[WsMediaInfo] thumbnail failed: " + error);
                return false;
            }
            return true;
        }

        private static string Text(Dictionary<string, string> s, string key)
        {
            string value;
            return s != null && s.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static double Number(Dictionary<string, string> s, string key)
        {
            return Number(Text(s, key));
        }

        private static double Number(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
