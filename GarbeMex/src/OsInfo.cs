using System;

/// <summary>The operating system named in the first lines of the log.</summary>
public static class OsInfo
{
    public static string Name = Environment.OSVersion.VersionString;

    /// <summary>
    /// Describes the OS, not this process: a 32-bit process on 64-bit Windows still gets x64.
    /// </summary>
    public static string Architecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
}
