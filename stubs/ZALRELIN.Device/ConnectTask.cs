// Stand-in for the phone library's background task (connect, check, analyse, copy): runs its work on a thread and
// raises progress and completion on the UI thread. Replacement written from the callers, not the maker's code.
using System;
using System.ComponentModel;
using System.Threading;

namespace ZALRELIN.Device
{
    public interface INativeSubscription
    {
        event ProgressChangedEventHandler ProgressChanged;

        event AnalyseCallback AnalyseCompleted;

        void AddCompletedHandler(AnalyseCallback handler);
    }

    public class ConnectTask : INativeSubscription
    {
        private readonly Func<ConnectTask, bool> work;
        private readonly object userState;
        private AnalyseCallback completed;
        private AnalyseEventArgs result;
        private volatile bool canceled;

        public ConnectTask(Func<ConnectTask, bool> work, AnalyseCallback completed, object userState)
        {
            DeviceSupport.Capture();
            this.work = work;
            this.completed = completed;
            this.userState = userState;
        }

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>Completion; a handler added after the task ended is called at once with the result.</summary>
        public event AnalyseCallback AnalyseCompleted
        {
            add { AddCompletedHandler(value); }
            remove
            {
                lock (this)
                {
                    completed -= value;
                }
            }
        }

        public bool IsCanceled => canceled;

        /// <summary>Starts a task on a background thread and returns it.</summary>
        public static ConnectTask Run(Func<ConnectTask, bool> work, AnalyseCallback completed, object userState)
        {
            ConnectTask task = new ConnectTask(work, completed, userState);
            task.CallAsync();
            return task;
        }

        public void CallAsync()
        {
            new Thread(Execute) { IsBackground = true }.Start();
        }

        public void Cancel()
        {
            canceled = true;
        }

        public void AddCompletedHandler(AnalyseCallback handler)
        {
            AnalyseEventArgs done;
            lock (this)
            {
                done = result;
                if (done == null)
                {
                    completed += handler;
                    return;
                }
            }
            DeviceSupport.Post(() => handler(this, done));
        }

        /// <summary>Raises ProgressChanged with the percentage.</summary>
        public void Report(int percent)
        {
            ProgressChangedEventArgs e = new ProgressChangedEventArgs(percent, userState);
            DeviceSupport.Post(() => ProgressChanged?.Invoke(this, e));
        }

        private void Execute()
        {
            bool ok = false;
            string error = null;
            try
            {
                ok = work(this);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                System.Diagnostics.Trace.WriteLine("[Device] " + ex.Message);
            }
            AnalyseEventArgs args = new AnalyseEventArgs(IsCanceled ? PlatformState.Canceled : ok ? PlatformState.Succeeded : PlatformState.Failed, error, userState);
            AnalyseCallback handlers;
            lock (this)
            {
                result = args;
                handlers = completed;
            }
            DeviceSupport.Post(() => handlers?.Invoke(this, args));
        }
    }
}
