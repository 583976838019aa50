// Replacement for the converter engine's source side (stand-in, not the maker's code): the inputs of one conversion,
// each probed with ffprobe (WsMediaInfo.MediaInfo) for its duration and picture size.
using System;
using System.Collections.Generic;
using WsMediaInfo;

namespace WsMultimedia
{
    /// <summary>A source backed by a file (or anything ffmpeg can open).</summary>
    public interface LocalMedia
    {
        string VideoFile { get; }

        string StorageName { get; }
    }

    public interface DeletableSource
    {
        void Delete();
    }

    /// <summary>A source that is not a local file; ffmpeg is given its name (a path or URL).</summary>
    public class ItemInputProvider
    {
        public ItemInputProvider(string name, ConversionSource source)
        {
            Name = name;
            Source = source;
        }

        public string Name { get; }

        public ConversionSource Source { get; }
    }

    public class VideoStreamInfo
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class StreamInfo
    {
        /// <summary>Seconds that will be converted (media duration less the start offset).</summary>
        public double Duration { get; set; }

        /// <summary>Null when the source has no video.</summary>
        public VideoStreamInfo VideoStream { get; set; }

        internal string Input { get; set; }

        /// <summary>Seconds skipped at the start of the input.</summary>
        internal double Offset { get; set; }
    }

    public class SourceList
    {
        private readonly List<StreamInfo> items = new List<StreamInfo>();

        public int Count => items.Count;

        public StreamInfo this[int index] => items[index];

        /// <summary>Probes the file; throws InvalidDataException with ffprobe's reason when it is not media.</summary>
        public StreamInfo Add(string file, InputFlags flags, double offsetSeconds)
        {
            MediaInfo info = MediaInfo.Read(file);
            StreamInfo s = new StreamInfo
            {
                Input = file,
                Offset = offsetSeconds,
                Duration = Math.Max(0, info.Duration - offsetSeconds),
                VideoStream = info.HasVideo ? new VideoStreamInfo { Width = info.Width, Height = info.Height } : null
            };
            items.Add(s);
            return s;
        }

        public StreamInfo Add(string name, ItemInputProvider provider, InputFlags flags, double offsetSeconds)
        {
            return Add(provider.Name, flags, offsetSeconds);
        }
    }
}
