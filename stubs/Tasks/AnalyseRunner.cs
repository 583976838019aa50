// Replacement for the maker's asynchronous task runner (the Tasks library): the callback, event
// arguments and the background-thread runner that the download, convert and device code share.
// Written from its callers; it runs OnExecute on a worker thread and raises progress and completion.
using System;
using System.ComponentModel;
using System.Threading;
using Tasks;

namespace Tasks
{
    public enum TaskStage
    {
        Normal
    }
}

public delegate void AnalyseCallback(object sender, AnalyseEventArgs e);

public enum PlatformState
{
    Succeeded,
    Failed,
    Canceled,
    Recovery
}

public enum SyncResult
{
    Success,
    Failed,
    Canceled
}

public class AnalyseEventArgs : EventArgs
{
    public AnalyseEventArgs(PlatformState state, string error, object userState)
    {
        State = state;
        Error = error;
        userStateObject = userState;
    }

    private readonly object userStateObject;

    public PlatformState State { get; }

    public string Error { get; }

    public bool Succeeded => State == PlatformState.Succeeded;

    public bool Canceled => State == PlatformState.Canceled;

    public bool IsSuccessful() => Succeeded;

    public bool IsCanceled() => Canceled;

    public string GetErrorMessage() => Error;

    public SyncResult GetResult() => Succeeded ? SyncResult.Success : Canceled ? SyncResult.Canceled : SyncResult.Failed;

    public object UserState() => userStateObject;

    public PlatformState GetState() => State;
}

public interface AnalyseTaskEvents
{
    void Pause();

    void AddProgressChangedHandler(ProgressChangedEventHandler handler);

    void WaitForCompletion();
}

/// <summary>Runs OnExecute on a worker thread; Start, Cancel, progress and completion handlers.</summary>
public abstract class AnalyseRunner : AnalyseTaskEvents
{
    private readonly ManualResetEvent done = new ManualResetEvent(true);
    private bool failureFlagged;

    public event ProgressChangedEventHandler ProgressChanged;

    public event AnalyseCallback Completed;

    public bool UseWaitHandle { get; set; }

    public int Percent { get; private set; }

    public bool StopFlag { get; private set; }

    public bool CheckSucess => !failureFlagged;

    public bool IsCancellationPending { get; private set; }

    public object UserStateObject { get; set; }

    public void SetStopFlag(bool success)
    {
        StopFlag = true;
        failureFlagged = !success;
    }

    public void ReportProgress(string message, TaskStage stage)
    {
        System.Diagnostics.Trace.WriteLine("[Task] " + message);
    }

    public void Sleep(int milliseconds)
    {
        Thread.Sleep(milliseconds);
    }

    protected abstract bool OnExecute(object argument);

    protected virtual void OnFinishing(bool disposeManaged)
    {
    }

    protected virtual void OnTaskEvent(AnalyseEventArgs e)
    {
        Completed?.Invoke(this, e);
    }

    protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
    {
        Percent = e.ProgressPercentage;
        ProgressChanged?.Invoke(this, e);
    }

    public virtual void Cancel()
    {
        IsCancellationPending = true;
        SetStopFlag(false);
    }

    /// <summary>Starts OnExecute(null) on a background thread.</summary>
    public void Start()
    {
        StopFlag = false;
        failureFlagged = false;
        IsCancellationPending = false;
        done.Reset();
        new Thread(Run) { IsBackground = true }.Start();
    }

    public void AddProgressChangedHandler(ProgressChangedEventHandler handler)
    {
        ProgressChanged += handler;
    }

    public void AddCompletedHandler(AnalyseCallback handler)
    {
        Completed += handler;
    }

    public void WaitForCompletion()
    {
        done.WaitOne();
    }

    void AnalyseTaskEvents.Pause()
    {
        Cancel();
    }

    private void Run()
    {
        string error = null;
        bool ok = false;
        try
        {
            ok = OnExecute(null);
        }
        catch (Exception ex)
        {
            error = ex.Message;
            System.Diagnostics.Trace.WriteLine("[Task] " + ex);
        }
        StopFlag = true; // the work has ended: loops still watching StopFlag (e.g. ConverterTaskItem's monitor) end too
        PlatformState state = IsCancellationPending ? PlatformState.Canceled : ok ? PlatformState.Succeeded : PlatformState.Failed;
        try
        {
            OnTaskEvent(new AnalyseEventArgs(state, error, UserStateObject));
        }
        finally
        {
            OnFinishing(true);
            done.Set();
        }
    }
}
