// Stand-in for the maker's native media player engine (the COM renderer behind MediaPlayerController):
// IMediaPlayer and its creation call, the notify callback, play states and errors. It is a replacement,
// not the renderer: it shows no picture and plays no sound. It keeps state, range, position and loop,
// advances the position with a timer while running and calls the notify callback with PositionChanged
// (a pointer to a double, seconds) about every 250 ms and Completed once at the end of the range.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

public delegate int EventCallback(IntPtr instance, int param1, IntPtr param2, IntPtr paramdata);

public enum NativeEventType
{
    PositionChanged = 1,
    Completed = 2
}

// Render is what the player window tests for "nothing loaded", the initial and the closed state.
public enum PlayState
{
    Closed = 0,
    Opened,
    Playing,
    Paused,
    Stopped,
    Error,
    Close = Closed,
    Pause = Paused,
    Render = Closed
}

public class PlayerStateEventArgs : EventArgs
{
    public PlayerStateEventArgs(PlayState oldState, PlayState newState)
    {
        OldState = oldState;
        NewState = newState;
    }

    public PlayState OldState { get; }

    public PlayState NewState { get; }
}

public delegate void PlayerStateHandler(object sender, PlayerStateEventArgs e);

public class MediaPlayerException : Exception
{
    public MediaPlayerException(string message, int hresult)
        : base(message)
    {
        HResult = hresult;
    }
}

// Base of the engine wrappers. No finaliser: the wrappers release engine objects in Dispose(bool).
public abstract class ComObjectBase : IDisposable
{
    public void Dispose()
    {
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
}

public static class NativeGuids
{
    public static readonly Guid CLSID_MediaPlayer = typeof(MediaPlayer).GUID;
    public static readonly Guid IID_MediaPlayer = typeof(IMediaPlayer).GUID;
}

public static class NativeMediaApi
{
    private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

    // Creates the managed engine in-process and hands back its IUnknown (a COM-callable wrapper), so the
    // caller's Marshal.GetObjectForIUnknown gets the managed object back, on Mono as on .NET.
    public static int CoCreateInstance(Guid clsid, object outer, int clsctx, Guid iid, out IntPtr ppunk)
    {
        ppunk = IntPtr.Zero;
        // Here outer and clsctx are ignored, and a wrong iid also returns REGDB_E_CLASSNOTREG,
        // whereas the Windows CoCreateInstance gives E_NOINTERFACE for an interface the class does
        // not have.
        if (clsid != NativeGuids.CLSID_MediaPlayer || iid != NativeGuids.IID_MediaPlayer)
            return REGDB_E_CLASSNOTREG;
        MediaPlayer player = new MediaPlayer();
        ppunk = Marshal.GetIUnknownForObject(player);
        return 0;
    }
}

public interface IMediaPlayer
{
    void SetEventNotify(EventCallback callback, IntPtr context);
    void SetVideoTopology(Topology topology);
    void SetAudioTopology(Topology topology);
    void Run();
    void Stop();
    void Pause(bool flag);
    void Resume(bool flag);
    double GetDuration();
    void SetRange(double start, double length);
    void Seek(double seconds, bool flag);
    void StepFrame();
    void AddOverlay(OverlayItem item, string file);
    void SetLoop(bool loop);
    INativeTrackList GetTrackList();
}

public class MediaPlayer : IMediaPlayer
{
    private const int TickMs = 250;

    private readonly object sync = new object();
    private readonly Timer timer;
    private readonly Stopwatch clock = new Stopwatch();
    private readonly NativeTrackList tracks = new NativeTrackList();
    private EventCallback notify;
    private double audioDuration;
    private double videoDuration;
    private double rangeStart;
    private double rangeLength;
    private double position;
    private bool running;
    private bool paused;
    private bool loop;

    public MediaPlayer()
    {
        timer = new Timer(Tick);
    }

    public void SetEventNotify(EventCallback callback, IntPtr context)
    {
        notify = callback;
    }

    public void SetVideoTopology(Topology topology)
    {
        lock (sync)
        {
            videoDuration = topology?.FirstNode()?.Duration() ?? 0d;
            if (topology == null)
                Clear();
        }
    }

    public void SetAudioTopology(Topology topology)
    {
        lock (sync)
        {
            audioDuration = topology?.FirstNode()?.Duration() ?? 0d;
            if (topology == null)
                Clear();
        }
    }

    private void Clear()
    {
        running = false;
        rangeStart = rangeLength = position = 0d;
    }

    public double GetDuration()
    {
        return Math.Max(audioDuration, videoDuration);
    }

    public void SetRange(double start, double length)
    {
        lock (sync)
        {
            rangeStart = start;
            rangeLength = length;
        }
    }

    private double End()
    {
        return rangeLength > 0d ? rangeStart + rangeLength : GetDuration();
    }

    public void Run()
    {
        lock (sync)
        {
            position = rangeStart;
            running = true;
            paused = false;
            clock.Restart();
            timer.Change(TickMs, Timeout.Infinite);
        }
    }

    public void Stop()
    {
        lock (sync)
        {
            running = false;
            position = rangeStart;
        }
    }

    public void Pause(bool flag)
    {
        lock (sync)
        {
            Advance();
            paused = true;
        }
    }

    public void Resume(bool flag)
    {
        lock (sync)
        {
            paused = false;
            clock.Restart();
            if (running)
                timer.Change(TickMs, Timeout.Infinite);
        }
    }

    public void Seek(double seconds, bool flag)
    {
        lock (sync)
        {
            double end = End();
            position = Math.Max(0d, end > 0d ? Math.Min(seconds, end) : seconds);
            clock.Restart();
        }
    }

    // No frames are decoded, so there is no frame to step to.
    public void StepFrame()
    {
    }

    // No picture is drawn, so there is nothing to overlay.
    public void AddOverlay(OverlayItem item, string file)
    {
    }

    public void SetLoop(bool loop)
    {
        this.loop = loop;
    }

    public INativeTrackList GetTrackList()
    {
        return tracks;
    }

    private void Advance()
    {
        if (running && !paused)
        {
            position += clock.Elapsed.TotalSeconds;
            clock.Restart();
        }
    }

    private void Tick(object state)
    {
        double pos;
        bool completed = false;
        EventCallback callback;
        lock (sync)
        {
            if (!running || paused)
                return;
            Advance();
            double end = End();
            pos = position;
            if (end > 0d && position >= end)
            {
                pos = end;
                position = loop ? rangeStart : end;
                running = loop;
                completed = !loop;
            }
            if (running)
                timer.Change(TickMs, Timeout.Infinite);
            callback = notify;
        }
        if (callback == null)
            return;
        IntPtr data = Marshal.AllocHGlobal(sizeof(double));
        try
        {
            Marshal.WriteInt64(data, BitConverter.DoubleToInt64Bits(pos));
            callback(IntPtr.Zero, 0, (IntPtr)(int)NativeEventType.PositionChanged, data);
            if (completed)
                callback(IntPtr.Zero, 0, (IntPtr)(int)NativeEventType.Completed, IntPtr.Zero);
        }
        finally
        {
            Marshal.FreeHGlobal(data);
        }
    }
}
