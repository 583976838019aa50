/*
 * Compares the running Windows version from Environment.OSVersion against fixed thresholds. The
 * Ensure methods throw PlatformNotSupportedException when the version is too old.
 */
using System;

public static class PlatformChecks
{
    public static void EnsureVistaOrNewer()
    {
        if (!IsVistaOrNewer())
        {
            throw new PlatformNotSupportedException("Only supported on Windows Vista or newer.");
        }
    }

    public static void EnsureWindows7OrNewer()
    {
        if (!IsWindows7OrNewer())
        {
            throw new PlatformNotSupportedException("Only supported on Windows 7 or newer.");
        }
    }

    public static void EnsureXpOrNewer()
    {
        if (!IsXpOrNewer())
        {
            throw new PlatformNotSupportedException("Only supported on Windows XP or newer.");
        }
    }

    public static bool IsVistaOrNewer()
    {
        return (Environment.OSVersion.Version.Major >= 6);
    }

    public static bool IsWindows7OrNewer()
    {
        // Windows 7 is version 6.1. Version 6.0 fails, 6.1 and 6.2 pass, and any major version
        // above 6, such as 10.0, passes whatever its minor version.
        return ((Environment.OSVersion.Version.Major > 6) || ((Environment.OSVersion.Version.Major == 6) && !(Environment.OSVersion.Version.Minor < 1)));
    }

    public static bool IsXpOrNewer()
    {
        return (Environment.OSVersion.Version.Major >= 5);
    }
}
