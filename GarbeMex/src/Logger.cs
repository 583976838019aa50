using System;
using System.Diagnostics;
using ZALRELIN.Common;

/// <summary>
/// The program's log: every line goes to the trace listeners that AppStartup.InitLog sets up (logs/GarbeMexPro.log).
/// </summary>
public static class Logger
{
    public static void Write(string message, LogLevel level)
    {
        // The level is only a text prefix. Nothing is filtered by it, so every level reaches the
        // trace listeners.
        Trace.WriteLine(string.Format("[{0}] {1}", level, message));
    }

    public static void Error(string message, Exception ex)
    {
        Write(message + " " + ex, LogLevel.Error);
    }

    public static void Publish(Exception ex)
    {
        Write(ex.ToString(), LogLevel.Error);
    }
}
