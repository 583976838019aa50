// Stand-in for the phone library's device object (global namespace: DeviceMainPage, SetupSleepPage and
// ConnectErrorPage name it without importing ZALRELIN.Device). The phone is a folder on this machine (see
// DeviceSupport.cs); CopyFile really copies into it. Replacement written from the callers.
using System;
using System.ComponentModel;
using System.IO;
using MobileDevice;
using Multimedia.AVProp;
using ZALRELIN.Device;

public class DeviceConnection
{
    private readonly Connector connector;
    private readonly StorageInfo storage;

    public DeviceConnection(string folder, MobilePlatformID platform)
    {
        connector = new Connector(folder, platform);
        storage = new StorageInfo(folder);
    }

    public Connector GetConnector() => connector;

    public DeviceInfo GetInfo() => connector.GetInfo();

    /// <summary>The helper app on the phone; a folder has none.</summary>
    public DaemonInfo GetDaemon() => null;

    public StorageInfo StorageInfo() => storage;

    public MediaStreamSet AudioFormats() => new MediaStreamSet(false, "mp3", "aac", "m4a", "wav", "aif", "aiff");

    public MediaStreamSet VideoFormats() => new MediaStreamSet(true, "mp4", "m4v", "mov");

    public MediaStreamSet MediaFormats() => new MediaStreamSet(true, "mp3", "aac", "m4a", "wav", "ogg", "flac", "amr", "mp4", "3gp", "mkv", "webm");

    /// <summary>Copies a file into a folder of the phone (absolute, or relative to the primary storage) with progress.</summary>
    public ConnectTask CopyFile(string sourceFile, string targetFolder, ProgressChangedEventHandler progress, AnalyseCallback completed, object userState)
    {
        ConnectTask copy = new ConnectTask(task =>
        {
            if (!connector.IsConnected())
            {
                throw new IOException("The device is not connected.");
            }
            string folder = Path.Combine(storage.PrimaryStorage().Path(), targetFolder ?? string.Empty);
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(sourceFile));
            byte[] buffer = new byte[81920];
            using (FileStream input = File.OpenRead(sourceFile))
            using (FileStream output = File.Create(target))
            {
                long total = Math.Max(input.Length, 1);
                long copied = 0;
                int lastPercent = -1;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (task.IsCanceled || connector.IsRemoved)
                    {
                        break;
                    }
                    output.Write(buffer, 0, read);
                    copied += read;
                    int percent = (int)(copied * 100 / total);
                    if (percent != lastPercent)
                    {
                        lastPercent = percent;
                        task.Report(percent);
                    }
                }
                if (copied == input.Length)
                {
                    return true;
                }
            }
            File.Delete(target);
            return false;
        }, completed, userState);
        if (progress != null)
        {
            copy.ProgressChanged += progress;
        }
        copy.CallAsync();
        return copy;
    }
}

namespace ZALRELIN.Device
{
    /// <summary>The media formats the phone plays, and the conversion profile for files it does not play.</summary>
    public class MediaStreamSet
    {
        private readonly bool video;
        private readonly string[] extensions;

        public MediaStreamSet(bool video, params string[] extensions)
        {
            this.video = video;
            this.extensions = extensions;
        }

        public string[] Extensions() => extensions;

        public ConversionProfile DefaultProfile() => CreateProfile(video);

        public ConversionProfile GetProfile(MediaType type, MediaKind kind) => CreateProfile(type == MediaType.Video);

        /// <summary>MP4 (H.264 + AAC, source size) for video, MP3 for audio.</summary>
        private static ConversionProfile CreateProfile(bool forVideo)
        {
            ConversionProfile profile = new ConversionProfile();
            profile.SetFormat(forVideo ? "mp4" : "mp3");
            if (forVideo)
            {
                profile.SetVideoFourCC(FfmpegCodecTable.Pack("H264"));
                profile.SetVideoBitRate(2000000);
                profile.SetFrameRate(30);
            }
            profile.SetAudioFourCC(FfmpegCodecTable.Pack(forVideo ? "AAC" : "MP3"));
            profile.SetAudioBitRate(128000);
            profile.SetChannel(2);
            profile.SetSampleRate(44100);
            return profile;
        }
    }
}
