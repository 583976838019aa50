// Stand-in for the converter engine's codec registry (replacement, not the maker's code): THE ONE TABLE that maps the
// FourCC-like codes of Format.dat (FormatInfo FourCC, VideoFourCC, AudioFourCC) to ffmpeg muxers and encoders.
// A code reaches the engine as a uint packed MAKEFOURCC-style: first character in the lowest byte ("MP4 " =
// 'M' | 'P' << 8 | '4' << 16 | ' ' << 24). Codes are matched case-insensitively with trailing spaces/NULs ignored.
using System;
using System.Collections.Generic;

namespace Multimedia.AVProp
{
    internal static class FfmpegCodecTable
    {
        // container code -> ffmpeg muxer (-f)
        private static readonly Dictionary<string, string> Containers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "MP4", "mp4" }, { "MOV", "mov" }, { "M4V", "mp4" }, { "AVI", "avi" }, { "MKV", "matroska" },
            { "WMV", "asf" }, { "ASF", "asf" }, { "FLV", "flv" }, { "3GP", "3gp" }, { "MPG", "mpeg" },
            { "VOB", "vob" }, { "TS", "mpegts" }, { "WEBM", "webm" }, { "GIF", "gif" },
            { "MP3", "mp3" }, { "M4A", "ipod" }, { "AAC", "adts" }, { "WAV", "wav" }, { "OGG", "ogg" },
            { "FLAC", "flac" }, { "WMA", "asf" }, { "AC3", "ac3" }, { "MP2", "mp2" },
        };

        // video code -> ffmpeg encoder followed by any options it needs
        private static readonly Dictionary<string, string> VideoCodecs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "H264", "libx264 -pix_fmt yuv420p" }, { "AVC1", "libx264 -pix_fmt yuv420p" },
            { "HEVC", "libx265 -pix_fmt yuv420p" }, { "MP4V", "mpeg4" }, { "XVID", "mpeg4 -vtag XVID" },
            { "WMV2", "wmv2" }, { "MPG1", "mpeg1video" }, { "MPG2", "mpeg2video" }, { "VP80", "libvpx" },
            { "VP90", "libvpx-vp9" }, { "FLV1", "flv" }, { "H263", "h263" }, { "MJPG", "mjpeg" }, { "GIF", "gif" },
        };

        // audio code -> ffmpeg encoder
        private static readonly Dictionary<string, string> AudioCodecs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "AAC", "aac" }, { "MP4A", "aac" }, { "MP3", "libmp3lame" }, { "MP2", "mp2" }, { "VORB", "libvorbis" },
            { "OPUS", "libopus" }, { "PCM", "pcm_s16le" }, { "WMA2", "wmav2" }, { "AC3", "ac3" }, { "FLAC", "flac" },
        };

        public static uint Pack(string code)
        {
            uint value = 0;
            for (int i = 0; i < 4; i++)
            {
                value |= (uint)(i < code.Length ? (byte)char.ToUpperInvariant(code[i]) : (byte)' ') << (8 * i);
            }
            return value;
        }

        public static string Unpack(uint code)
        {
            char[] c = { (char)(code & 0xFF), (char)((code >> 8) & 0xFF), (char)((code >> 16) & 0xFF), (char)(code >> 24) };
            return new string(c).TrimEnd(' ', '\0');
        }

        public static string Muxer(uint code)
        {
            return Find(Containers, code, "container");
        }

        public static string VideoEncoder(uint code)
        {
            return Find(VideoCodecs, code, "video codec");
        }

        public static string AudioEncoder(uint code)
        {
            return Find(AudioCodecs, code, "audio codec");
        }

        private static string Find(Dictionary<string, string> table, uint code, string what)
        {
            string value;
            if (!table.TryGetValue(Unpack(code), out value))
            {
                throw new NotSupportedException(string.Format("Unknown {0} code '{1}' (0x{2:X8})", what, Unpack(code), code));
            }
            return value;
        }
    }
}
