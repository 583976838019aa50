// Stand-in for the media engine's video views (INativeTrackList/INativeTrack, TrackBounds, TrackFlag).
// A replacement: a view is a record of the window it was given, its bounds and its enabled flag; the
// stand-in draws nothing into it.
using System;
using System.Collections.Generic;
using System.Drawing;

public enum TrackFlag
{
    Enabled,
    Disabled
}

public struct TrackBounds
{
    public int Left;
    public int Top;
    public int Width;
    public int Height;

    public TrackBounds(Rectangle rect)
    {
        Left = rect.Left;
        Top = rect.Top;
        Width = rect.Width;
        Height = rect.Height;
    }

    public static TrackBounds Create(int left, int top, int width, int height)
    {
        return new TrackBounds(new Rectangle(left, top, width, height));
    }
}

public interface INativeTrack
{
    IntPtr Handle();
    IntPtr Identifier();
    TrackBounds Bounds();
    void SetFlag(TrackFlag flag);
}

public interface INativeTrackList
{
    int Count();
    INativeTrack GetTrack(int index);
    INativeTrack Add(IntPtr hwnd, ref TrackBounds bounds);
    void Remove(int index);
}

internal class NativeTrack : INativeTrack
{
    private readonly IntPtr handle;
    private readonly IntPtr id;
    private readonly TrackBounds bounds;
    internal TrackFlag Flag;

    internal NativeTrack(IntPtr handle, IntPtr id, TrackBounds bounds)
    {
        this.handle = handle;
        this.id = id;
        this.bounds = bounds;
    }

    public IntPtr Handle()
    {
        return handle;
    }

    public IntPtr Identifier()
    {
        return id;
    }

    public TrackBounds Bounds()
    {
        return bounds;
    }

    public void SetFlag(TrackFlag flag)
    {
        Flag = flag;
    }
}

internal class NativeTrackList : INativeTrackList
{
    private readonly List<NativeTrack> tracks = new List<NativeTrack>();
    private int lastId;

    public int Count()
    {
        return tracks.Count;
    }

    public INativeTrack GetTrack(int index)
    {
        return tracks[index];
    }

    public INativeTrack Add(IntPtr hwnd, ref TrackBounds bounds)
    {
        NativeTrack track = new NativeTrack(hwnd, (IntPtr)(++lastId), bounds);
        tracks.Add(track);
        return track;
    }

    public void Remove(int index)
    {
        tracks.RemoveAt(index);
    }
}
