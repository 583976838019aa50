// Replacement (stand-in) for the maker's out-of-process converter (WsConverter.exe): one running Debian ffmpeg.
// It reads ffmpeg's "-progress pipe:1" report, pauses/resumes it with SIGSTOP/SIGCONT (kill -STOP/-CONT <pid>),
// stops it with "q" on stdin (so the output is finalised) or a kill of this process only, and keeps the last stderr
// lines as the failure reason. A cut (the driver's "stop here" answer to a progress report) also trims the output to
// that position: ffmpeg runs ahead of its reports and its encoders flush the frames they hold.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Multimedia;

namespace ZALRELIN.Conversion
{
    internal class FfmpegJob : IDisposable
    {
        private readonly Queue<string> lastErrors = new Queue<string>();
        private Process process;
        private readonly object stopLock = new object();
        private bool paused;
        private List<string> arguments;

        /// <summary>Raised on a worker thread with the seconds of output written so far.</summary>
        public event Action<double> Progress;

        /// <summary>Raised on a worker thread once ffmpeg has ended: exit code and failure reason.</summary>
        public event Action<int, string> Exited;

        public bool StopRequested { get; private set; }

        public bool HasExited => process != null && process.HasExited;

        public int ExitCode => process.ExitCode;

        public string FailureReason
        {
            get
            {
                lock (lastErrors)
                {
                    return string.Join(Environment.NewLine, lastErrors.ToArray());
                }
            }
        }

        /// <summary>Starts ffmpeg; the last argument must be the output file.</summary>
        public void Start(IEnumerable<string> args)
        {
            List<string> all = new List<string>(args);
            all.InsertRange(all.Count - 1, new[] { "-progress", "pipe:1", "-stats_period", "0.05" });
            arguments = all;
            process = Process.Start(FfTool.StartInfo("ffmpeg", all));
            process.ErrorDataReceived += (s, e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.Data))
                {
                    lock (lastErrors)
                    {
                        lastErrors.Enqueue(e.Data.Trim());
                        if (lastErrors.Count > 6)
                        {
                            lastErrors.Dequeue();
                        }
                    }
                }
            };
            process.BeginErrorReadLine();
            new Thread(ReadProgress) { IsBackground = true }.Start();
        }

        private void ReadProgress()
        {
            string line;
            double seconds = 0;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                long us;
                if (line.StartsWith("out_time_us=") && long.TryParse(line.Substring(12), NumberStyles.Integer, CultureInfo.InvariantCulture, out us))
                {
                    seconds = us / 1000000.0;
                }
                else if (line.StartsWith("progress="))
                {
                    Progress?.Invoke(seconds);
                }
            }
            process.WaitForExit();
            int code = process.ExitCode;
            Exited?.Invoke(code, code == 0 ? null : FailureReason.Length > 0 ? FailureReason : "ffmpeg exit code " + code);
        }

        public bool Pause()
        {
            paused = Signal("STOP");
            return paused;
        }

        public bool Resume()
        {
            bool ok = Signal("CONT");
            paused = paused && !ok;
            return ok;
        }

        private bool Signal(string name)
        {
            if (process == null || process.HasExited)
            {
                return false;
            }
            using (Process kill = Process.Start(new ProcessStartInfo("kill", "-" + name + " " + process.Id) { UseShellExecute = false }))
            {
                kill.WaitForExit();
                return kill.ExitCode == 0;
            }
        }

        /// <summary>Asks ffmpeg to finish ("q"), waits up to waitMs, then kills it.</summary>
        public void Stop(int waitMs)
        {
            lock (stopLock)
            {
                StopRequested = true;
                if (process == null || process.HasExited)
                {
                    return;
                }
                if (paused)
                {
                    Resume();
                }
                try
                {
                    process.StandardInput.Write("q");
                    process.StandardInput.Flush();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("[FfmpegJob] stdin: " + ex.Message);
                }
                if (!process.WaitForExit(waitMs))
                {
                    process.Kill();
                    process.WaitForExit(1000);
                }
            }
        }

        /// <summary>Stops ffmpeg and keeps the output up to that many seconds.</summary>
        public void Cut(double seconds)
        {
            lock (stopLock)
            {
                Stop(2000);
                if (process.HasExited && process.ExitCode == 0 && seconds > 0)
                {
                    Trim(seconds);
                }
            }
        }

        private void Trim(double seconds)
        {
            string output = arguments[arguments.Count - 1];
            string muxer = arguments[arguments.LastIndexOf("-f") + 1];
            string cut = Path.Combine(Path.GetDirectoryName(output), "cut-" + Path.GetFileName(output));
            string stdout, stderr;
            if (FfTool.Run("ffmpeg", new[] { "-v", "error", "-y", "-i", output, "-t", seconds.ToString(CultureInfo.InvariantCulture), "-c", "copy", "-f", muxer, cut }, out stdout, out stderr) == 0)
            {
                File.Delete(output);
                File.Move(cut, output);
            }
            else
            {
                Trace.WriteLine("[FfmpegJob] trim: " + stderr);
                File.Delete(cut);
            }
        }

        public void Dispose()
        {
            Stop(1000);
        }
    }
}
