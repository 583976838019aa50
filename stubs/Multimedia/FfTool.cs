// Stand-in/replacement for the engine's process plumbing: starts Debian's ffmpeg/ffprobe (found on PATH) with
// quoted arguments and collects their output. Used by the media-info, thumbnail and converter replacements.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Multimedia
{
    internal static class FfTool
    {
        // Mono on Linux splits the command line the shell way: inside double quotes only \ and " need a backslash.
        public static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public static ProcessStartInfo StartInfo(string program, IEnumerable<string> args)
        {
            List<string> quoted = new List<string>();
            foreach (string a in args)
            {
                quoted.Add(Quote(a));
            }
            return new ProcessStartInfo(program, string.Join(" ", quoted))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
        }

        /// <summary>Runs the program to its end; returns the exit code, stdout and stderr.</summary>
        public static int Run(string program, IEnumerable<string> args, out string output, out string error)
        {
            using (Process p = Process.Start(StartInfo(program, args)))
            {
                p.StandardInput.Close();
                var err = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                error = err.Result.Trim();
                return p.ExitCode;
            }
        }
    }
}
