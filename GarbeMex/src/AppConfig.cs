using System;
using System.Globalization;
using System.IO;

/// <summary>
/// LiveUpdate.ini beside the exe: where the live update looks for new versions and what it has downloaded.
/// </summary>
public static class AppConfig
{
    public static readonly IniFile IniConfig = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LiveUpdate.ini"));

    public static void SetUpdatePeriod(int days)
    {
        IniConfig.WriteInt(ConfigKeys.MainSection, ConfigKeys.Period, days);
    }

    /// <summary>Whether the automatic update check is due (on, and Period days since the last one); notes the check.</summary>
    public static bool IsUpdateCheckDue(AppSettings.UpdateSettings settings)
    {
        DateTime last;
        // && binds tighter than ||. The check is not due when auto check is off, or when LastCheck
        // parses and Period days have not yet passed. A missing or unreadable LastCheck counts as
        // due. With the last check at 03:00 on a Monday and Period 7, it is due from 03:00 the
        // next Monday.
        if (!settings.GetAutoCheck() || DateTime.TryParse(IniConfig.ReadValue(ConfigKeys.MainSection, ConfigKeys.LastCheck, string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.None, out last) && DateTime.Now < last.AddDays(settings.GetPeriod()))
        {
            return false;
        }
        // Stored in the invariant "s" form so that TryParse above reads it back. It is noted
        // before the check runs, so a check that fails still waits a full period.
        IniConfig.WriteValue(ConfigKeys.MainSection, ConfigKeys.LastCheck, DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
        return true;
    }
}

/// <summary>The sections and keys of LiveUpdate.ini.</summary>
public static class ConfigKeys
{
    public const string MainSection = "MainSection";

    public const string UpdateSection = "UpdateSection";

    public const string OverrideSection = "OverrideSection";

    public const string UpdateUrl = "UpdateUrl";

    public const string IgnoreUpdate = "IgnoreUpdate";

    public const string Period = "Period";

    public const string LastCheck = "LastCheck";

    public const string DownloadedVersion = "DownloadedVersion";

    public const string DownloadedFile = "DownloadedFile";

    public const string UpdateInstalled = "UpdateInstalled";

    public const string Email = "Email";

    public const string RegkeyCode = "RegkeyCode";

    public const string ConfirmText = "ConfirmText";
}
