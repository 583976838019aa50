using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// The program's shared helpers: its folders, files and processes, URLs, DPI scaling and page colours.
/// </summary>
public static class AppHelpers
{
    private static bool appActive;

    public static void InitializeEnvironment()
    {
        // Relative paths resolve against the exe's folder from here on, not against the folder the
        // program was started from.
        Environment.CurrentDirectory = GetAppFolder();
        SetAppActive(true);
    }

    public static void SetAppActive(bool active)
    {
        appActive = active;
    }

    public static bool IsAppActive()
    {
        return appActive;
    }

    public static string GetAppFolder()
    {
        return Path.GetDirectoryName(Application.ExecutablePath);
    }

    /// <summary>The per-user folder of the settings file and logs/ (not the roaming folder MigrateSettingsFiles empties).</summary>
    public static string GetUserDataFolder()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppSettings.DataSubfolder);
    }

    public static string GetDocumentsFolder()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }

    public static bool DeleteFile(string path, bool shuttingDown)
    {
        try
        {
            if (File.Exists(path))
            {
                // Clears read-only, which would otherwise make File.Delete throw.
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine("DeleteFile " + path + ": " + ex.Message);
        }
        // Also true when the file never existed; false only if it is still there after a failure.
        return !File.Exists(path);
    }

    public static void DeleteFolder(string path)
    {
        try
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine("DeleteFolder " + path + ": " + ex.Message);
        }
    }

    /// <summary>Ends the helper programs of that name that run from the program's folder; others are left alone.</summary>
    public static void KillProcess(string name, bool waitForExit)
    {
        foreach (Process process in Process.GetProcessesByName(name))
        {
            try
            {
                // Exact, case-sensitive folder match. A process whose MainModule cannot be read
                // throws, is logged and skipped, and the loop goes on.
                if (Path.GetDirectoryName(process.MainModule.FileName) == GetAppFolder())
                {
                    process.Kill();
                    if (waitForExit)
                    {
                        // Waits at most 3 seconds per process. Whether it exited is not checked.
                        process.WaitForExit(3000);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("KillProcess " + name + ": " + ex.Message);
            }
        }
    }

    /// <summary>The customised page URL for the key, else the product's go.php page m.</summary>
    public static string GetPageUrl(string m, string key)
    {
        string url = ActivationStore.GetValue(key);
        if (!string.IsNullOrEmpty(url))
        {
            return url;
        }
        return string.Format("http://cbs.{0}.com/go.php?pid={1}&m={2}", Application.CompanyName, AppSettings.Instance.GetGeneralSettings().GetProductId(), m);
    }

    public static Dictionary<string, string> GetSubtitleLanguages()
    {
        Dictionary<string, string> languages = new Dictionary<string, string>();
        foreach (System.Globalization.CultureInfo culture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.NeutralCultures))
        {
            // The length test drops three-letter codes. ContainsKey keeps only the first culture
            // of a code shared by several neutral cultures.
            if (culture.TwoLetterISOLanguageName.Length == 2 && !languages.ContainsKey(culture.TwoLetterISOLanguageName))
            {
                languages.Add(culture.TwoLetterISOLanguageName, culture.EnglishName);
            }
        }
        return languages;
    }

    /// <summary>Scales a 96-dpi pixel value to the screen's DPI.</summary>
    public static int DPI(int pixels)
    {
        using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
        {
            // Creates a Graphics on every call. At 144 dpi, DPI(10) = 15.
            return (int)Math.Round(pixels * graphics.DpiX / 96f);
        }
    }

    /// <summary>The pixel width of the control's text in its font.</summary>
    public static int CalculateTextWidth(Control control, bool addPadding)
    {
        int width = TextRenderer.MeasureText(control.Text, control.Font).Width;
        // Padding adds the control's horizontal padding plus 10 96-dpi pixels.
        return addPadding ? width + control.Padding.Horizontal + DPI(10) : width;
    }

    /// <summary>The page colours of the skin: white pages with dark grey text.</summary>
    public static void SetChildFormColor(Control control)
    {
        control.BackColor = Color.White;
        control.ForeColor = Color.FromArgb(80, 80, 80);
    }

    public static readonly Color HoverColor = Color.FromArgb(234, 243, 251);

    /// <summary>Text colour of a selected or hovered category of the format dialog.</summary>
    public static readonly Color SelectedTextColor = Color.FromArgb(0, 114, 198);

    public static readonly Size ThumbnailSize = TaskViewResources.ThumbnailVideoSize;

    public static readonly int[] Resolutions = { 1080, 720, 480, 360, 240 };

    public static readonly int[] AudioBitrates = { 320, 256, 192, 128, 96 };

    public const string STR_KBPS = "kbps";

    public const string STR_PIXEK = "P";

    private static readonly string[] AudioExtensions = { ".mp3", ".m4a", ".aac", ".wav", ".wma", ".ogg", ".flac", ".ac3", ".amr", ".ape", ".mka", ".opus" };

    /// <summary>"hh:mm:ss".</summary>
    public static string FormatDuration(double seconds)
    {
        // Negative values become 0 and fractions are rounded. Hours do not wrap at 24: 90061 s
        // gives "25:01:01".
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Math.Round(seconds)));
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>"12.3 MB".</summary>
    public static string FormatFileSize(long bytes)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB" };
        double size = Math.Max(0, bytes);
        int unit = 0;
        // Stops at TB, so larger sizes stay in TB. 500 gives "500 B", 1536 gives "1.5 KB", always
        // with a dot as the decimal separator.
        while (size >= 1024 && unit < units.Length - 1)
        {
            size /= 1024;
            unit++;
        }
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, unit == 0 ? "{0:0} {1}" : "{0:0.0} {1}", size, units[unit]);
    }

    public static long GetAudioFileSize(int seconds, int kbps)
    {
        // kbps counts 1000 bits. The long cast comes before the products so they cannot overflow
        // int: 3600 s at 320 kbps gives 144,000,000 bytes.
        return (long)seconds * kbps * 1000 / 8;
    }

    /// <summary>The size of a video of that height, from a usual bitrate for the height.</summary>
    public static long GetVideoFileSize(int seconds, int resolution)
    {
        int kbps = resolution >= 1080 ? 4500 : resolution >= 720 ? 2500 : resolution >= 480 ? 1200 : resolution >= 360 ? 800 : 500;
        // Adds 128 kbps of audio. Ten minutes at 720 gives (2500 + 128) * 600 * 1000 / 8 =
        // 197,100,000 bytes.
        return GetAudioFileSize(seconds, kbps + 128);
    }

    /// <summary>Free bytes on the drive that holds the path.</summary>
    public static long GetFreeBytes(string path)
    {
        try
        {
            string root = Path.GetPathRoot(Path.GetFullPath(path));
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // The longest matching drive name wins, so a volume mounted inside a folder beats
                // the drive that holds that folder.
                if (drive.IsReady && Path.GetFullPath(path).StartsWith(drive.Name) && (best == null || drive.Name.Length > best.Name.Length))
                {
                    best = drive;
                }
            }
            // When no ready drive matches, falls back to the path's root.
            return (best ?? new DriveInfo(root)).AvailableFreeSpace;
        }
        catch (Exception ex)
        {
            Trace.WriteLine("GetFreeBytes " + path + ": " + ex.Message);
            // 0 on any failure, which callers cannot tell apart from a full drive.
            return 0;
        }
    }

    /// <summary>The full path of a file of that name in the folder that does not exist yet: "name (1).ext", ...</summary>
    public static string GetUniqueFilePath(string folder, string fileName)
    {
        string path = Path.Combine(folder, fileName);
        // Numbers are always built from the original name: "a.mp4", then "a (1).mp4", then "a
        // (2).mp4", never "a (1) (1).mp4".
        for (int i = 1; File.Exists(path); i++)
        {
            path = Path.Combine(folder, string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(fileName), i, Path.GetExtension(fileName)));
        }
        return path;
    }

    public static bool IsAudioFile(string path)
    {
        // Case-insensitive. A path without an extension gives "" and so false.
        return Array.IndexOf(AudioExtensions, Path.GetExtension(path).ToLowerInvariant()) >= 0;
    }

    /// <summary>Widens the control to fit its text with margin (96-dpi pixels) on each side, keeping its left edge,
    /// its right edge or its centre where it was.</summary>
    public static void SetObjectHorizontalAlignment(Control control, HorizontalAlignment alignment, int margin, bool scaled)
    {
        // scaled means margin is already in device pixels and is used as it is.
        int gap = scaled ? margin : DPI(margin);
        // Never narrows the control.
        int width = Math.Max(control.Width, TextRenderer.MeasureText(control.Text, control.Font).Width + 2 * gap);
        // Centre splits the growth: width 100 becoming 140 moves the left edge 20 pixels left.
        int left = alignment == HorizontalAlignment.Left ? control.Left : alignment == HorizontalAlignment.Right ? control.Right - width : control.Left + (control.Width - width) / 2;
        control.SetBounds(left, control.Top, width, control.Height);
    }

    /// <summary>Puts the first control left of the second, gap (96-dpi pixels) between them.</summary>
    public static void SetObjectsHorizontalGap(Control first, Control second, int gap, bool scaled)
    {
        first.Left = second.Left - (scaled ? gap : DPI(gap)) - first.Width;
    }

    /// <summary>Puts a label and its field on one line: the field gap (96-dpi pixels) right of the label, centres aligned.</summary>
    public static void SetControlsInHeigth(Control label, Control field, int gap, bool scaled)
    {
        field.Left = label.Right + (scaled ? gap : DPI(gap));
        // Integer division, so an odd height difference leaves the label one pixel high.
        label.Top = field.Top + (field.Height - label.Height) / 2;
    }

    /// <summary>Puts the first control gap (96-dpi pixels) right of the second, centres aligned.</summary>
    public static void CenterVertical(Control first, Control second, int gap, bool scaled)
    {
        first.Left = second.Right + (scaled ? gap : DPI(gap));
        first.Top = second.Top + (second.Height - first.Height) / 2;
    }

    /// <summary>Narrows the first control so that it ends gap (96-dpi pixels) before the second.</summary>
    public static void NarrowBefore(Control first, Control second, int gap)
    {
        // Only ever narrows the control, never widens it.
        first.Width = Math.Min(first.Width, second.Left - DPI(gap) - first.Left);
    }

    /// <summary>This machine's id, sent with an activation.</summary>
    public static string smethod_55()
    {
        return Environment.MachineName;
    }

    /// <summary>Opens the URL in the system browser (a local folder in the file manager).</summary>
    public static void OpenUrl(string url, bool addSource)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        if (!url.Contains("://") && !Path.IsPathRooted(url))
        {
            url = "http://" + url;
        }
        try
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", "\"" + url + "\"");
            }
            else
            {
                Process.Start(url);
            }
        }
        catch (Exception ex)
        {
            // Failure to open is only logged; the caller is not told.
            Trace.WriteLine("OpenUrl " + url + ": " + ex.Message);
        }
    }

    /// <summary>After a browser is disposed: gives the freed memory back to the system (on Windows by trimming the
    /// working set). Mono's collector does that itself, so there is nothing to do here.</summary>
    public static void ReleaseMemory()
    {
    }
}
