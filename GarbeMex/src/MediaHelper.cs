/*
 * Helps place a media file on a connected device and decides whether it must be converted first.
 * RegisterSizeListener starts an asynchronous storage analysis whose completion handler caches the
 * free bytes of the primary and secondary storage in static fields. SelectTargetFolder and
 * FitsOnPrimaryStorage read those cached values, so they reflect the last completed analysis
 * rather than live figures. NeedsConversion compares the file's extension with the device's
 * supported formats, and TryConvertToMp3 builds a profile through CreateConversionProfile and runs
 * a blocking conversion into the configured output folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using ZALRELIN.Conversion;
using ZALRELIN.Common;
using ZALRELIN.Device;

public class MediaHelper
{
    /// <summary>
    /// 50 MiB must remain free after a file is placed; ReserveBytes adds 1 MiB to each reserved
    /// file.
    /// </summary>
    public const long MinFreeBytes = 52428800L;
    public const long ReserveBytes = 1048576L;
    /// <summary>
    /// Cached free space, written by OnStorageAnalysed; while it is still zero every free-space
    /// check fails, so files go to primary storage.
    /// </summary>
    public static long secondaryBytes;
    public static long primaryBytes;

    public static string SelectTargetFolder(DeviceConnection device, long fileSize, bool reserve)
    {
        string path = string.Empty;
        // With no device an empty path is returned.
        if (device == null)
        {
            return path;
        }
        // Secondary storage wins only if it exists, has a path and keeps more than 50 MiB free;
        // with 200 MiB cached, a 100 MiB reserved file leaves the cache at 99 MiB, so a following
        // 60 MiB file (39 MiB left) goes to primary.
        if (device.StorageInfo().SecondaryStorage() != null && !string.IsNullOrEmpty(device.StorageInfo().SecondaryStorage().Path()) && secondaryBytes - fileSize > MinFreeBytes)
        {
            path = device.StorageInfo().SecondaryStorage().Path();
            if (reserve)
            {
                secondaryBytes -= fileSize + ReserveBytes;
            }
            return path;
        }
        // The primary fallback has no free-space check here; FitsOnPrimaryStorage makes that check
        // separately.
        return device.StorageInfo().PrimaryStorage().Path();
    }

    public static void RegisterSizeListener(DeviceConnection device, AnalyseCallback callback, string path)
    {
        // The device travels in the callback state so the completion handler can read the storage
        // of the same device the analysis ran on.
        ConnectTask task = device.StorageInfo().Analyse(callback, new CallbackState(path, device));
        task.AddCompletedHandler(new AnalyseCallback(OnStorageAnalysed));
    }

    private static void OnStorageAnalysed(object sender, AnalyseEventArgs e)
    {
        // State of any other type, or with no target, leaves the cached sizes unchanged.
        CallbackState state = e.UserState() as CallbackState;
        if (state == null)
        {
            return;
        }
        if (state.Target == null)
        {
            return;
        }
        DeviceConnection device = state.Target as DeviceConnection;
        if (device.StorageInfo().PrimaryStorage() != null)
        {
            // Each cache is only updated when that storage exists, so a missing secondary keeps
            // its previous value.
            primaryBytes = device.StorageInfo().PrimaryStorage().FreeSpace();
        }
        if (device.StorageInfo().SecondaryStorage() != null)
        {
            secondaryBytes = device.StorageInfo().SecondaryStorage().FreeSpace();
        }
    }

    public static bool FitsOnPrimaryStorage(long fileSize)
    {
        // Fits only if more than 50 MiB remain afterwards; unlike SelectTargetFolder this never
        // reduces the cache.
        if (primaryBytes - fileSize > MinFreeBytes)
        {
            return true;
        }
        return false;
    }

    public static bool NeedsConversion(DeviceConnection device, string filePath)
    {
        bool result = false;
        // Platforms other than these return false, meaning no conversion.
        switch (device.GetInfo().GetPlatform())
        {
            case MobilePlatformID.iOS:
                // iOS keeps separate audio and video format lists, while Android uses one combined
                // list.
                if (AppHelpers.IsAudioFile(filePath))
                {
                    result = !IsExtensionListed(device.AudioFormats().Extensions(), filePath);
                }
                else
                {
                    result = !IsExtensionListed(device.VideoFormats().Extensions(), filePath);
                }
                break;
            case MobilePlatformID.Android:
            case MobilePlatformID.AndroidCompatible:
                result = !IsExtensionListed(device.MediaFormats().Extensions(), filePath);
                break;
        }
        return result;
    }

    public static bool IsExtensionListed(string[] extensions, string filePath)
    {
        // "Clip.MP4" yields "mp4"; the comparison also ignores case, so listed extensions may be
        // written in any case.
        string extension = Path.GetExtension(filePath).TrimStart('.').ToLower();
        return Array.Exists(extensions, item => string.Equals(item, extension, StringComparison.CurrentCultureIgnoreCase));
    }

    public static bool TryConvertToMp3(string filePath, out string outputPath, out ConverterTaskItem taskItem, DeviceConnection device, ProgressChangedEventHandler progressHandler)
    {
        bool result = false;
        outputPath = string.Empty;
        taskItem = null;
        try
        {
            // toVideo is false, so the profile is always the device's audio profile forced to mp3.
            ConvertOptions options = new ConversionRequest(CreateConversionProfile(filePath, device, false));
            options.SetOutputFolder(AppSettings.Instance.GetPathSettings().GetConvertedSavePath());
            taskItem = new ConverterTaskItem(filePath, options);
            taskItem.AddProgressChangedHandler(progressHandler);
            taskItem.Start();
            // The call blocks until conversion ends; success is judged only by the output file
            // existing. On an exception the result is false, but taskItem may already be set for
            // the caller.
            taskItem.WaitForCompletion();
            if (File.Exists(taskItem.OutputFileName))
            {
                outputPath = taskItem.OutputFileName;
                result = true;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(string.Format("DeviceManagerUtil ConverterToMp3 {0} Except:", filePath), ex);
        }
        return result;
    }

    public static ConversionProfile CreateConversionProfile(string filePath, DeviceConnection device, bool toVideo = false)
    {
        ConversionProfile profile = null;
        bool isAudio = AppHelpers.IsAudioFile(filePath);
        switch (device.GetInfo().GetPlatform())
        {
            case MobilePlatformID.iOS:
                // Only a non-audio input asked for as video gets a video profile; everything else
                // becomes an mp3 audio profile.
                if (toVideo && !isAudio)
                {
                    profile = device.VideoFormats().DefaultProfile();
                    // Unless the setting asks for the device resolution, video is forced to
                    // 720x480.
                    if (!AppSettings.Instance.GetGeneralSettings().GetSyncConvertUseDeviceRes())
                    {
                        profile.SetWidth(720);
                        profile.SetHeight(480);
                    }
                }
                else
                {
                    profile = device.AudioFormats().DefaultProfile();
                    profile.SetFormat("mp3");
                }
                break;
            // Platforms not listed here return a null profile.
            case MobilePlatformID.Android:
            case MobilePlatformID.AndroidCompatible:
                if (toVideo && !isAudio)
                {
                    profile = device.MediaFormats().GetProfile(MediaType.Video, MediaKind.Video);
                    if (!AppSettings.Instance.GetGeneralSettings().GetSyncConvertUseDeviceRes())
                    {
                        profile.SetWidth(720);
                        profile.SetHeight(480);
                    }
                }
                else
                {
                    profile = device.MediaFormats().GetProfile(MediaType.Audio, MediaKind.Audio);
                    profile.SetFormat("mp3");
                }
                break;
        }
        return profile;
    }
}
