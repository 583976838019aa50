/*
 * Times a span of work with a Stopwatch started in the constructor. A "Begin" line is logged only
 * for a named logger, and LogEnd stops timing and logs the elapsed milliseconds.
 */
using System;
using System.Diagnostics;
using ZALRELIN.Common;

public class TimingLogger {
    private string name = "";

    private Stopwatch stopwatch = new Stopwatch();

    public TimingLogger(string name = "") {
        this.name = name;
        stopwatch.Start();
        if (!string.IsNullOrEmpty(name)) {
            Logger.Write(string.Format("{0} Begin", name), LogLevel.Info);
        }
    }

    /// <summary>
    /// Elapsed time counts from construction. Calling LogEnd again logs the same frozen total,
    /// because the watch stays stopped.
    /// </summary>
    public void LogEnd() {
        stopwatch.Stop();
        TimeSpan timeSpan = stopwatch.Elapsed;
        if (string.IsNullOrEmpty(name)) {
            Logger.Write(string.Format("costtime: {0} ms", timeSpan.TotalMilliseconds), LogLevel.Info);
            return;
        }
        Logger.Write(string.Format("{0} End costtime: {1} ms", name, timeSpan.TotalMilliseconds), LogLevel.Info);
    }
}
