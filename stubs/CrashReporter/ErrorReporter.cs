// Stand-in for the maker's crash reporter (BugSplat-style): it uploads nothing; exceptions are handed to the
// program's callback and logged with the files a report would attach.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace ZALRELIN.Common
{
    public static class ErrorReporter
    {
        public delegate void ExceptionCallback(Exception exception);

        private static readonly List<string> attachedFiles = new List<string>();

        private static ExceptionCallback callback;

        public static void Initialize(string appId, string appName, string version)
        {
            Trace.WriteLine(string.Format("[ErrorReporter] {0} {1} {2}", appId, appName, version));
        }

        public static void SetQuietMode(bool quiet)
        {
        }

        public static void SetAutoSubmit(bool autoSubmit)
        {
        }

        public static void SetExceptionCallback(ExceptionCallback exceptionCallback)
        {
            callback = exceptionCallback;
        }

        public static List<string> GetAttachedFiles()
        {
            return attachedFiles;
        }

        public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ReportException(e.Exception);
        }

        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ReportException(e.ExceptionObject as Exception);
        }

        public static void ReportException(Exception exception)
        {
            Trace.WriteLine("[ErrorReporter] " + exception + " attachments: " + string.Join(", ", attachedFiles));
            callback?.Invoke(exception);
        }
    }
}
