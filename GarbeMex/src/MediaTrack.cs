/*
 * Wraps one native track for a MediaPlayerController, forwarding handle, identifier and bounds
 * queries to it and releasing it on dispose. The enabled flag is kept on the managed side, so
 * IsEnabled reports the last value set here rather than asking the native track.
 */
using System;
using System.Runtime.InteropServices;

public class MediaTrack : ComObjectBase
{
    private MediaPlayerController m_Owner;
    private INativeTrack m_Track;
    private bool m_Enabled;

    internal MediaTrack(MediaPlayerController owner, INativeTrack track)
    {
        m_Owner = owner;
        m_Track = track;
    }

    protected override void Dispose(bool disposing)
    {
        if (m_Track != null)
        {
            ComReleaser.Release(m_Track);
            m_Track = null;
        }
        base.Dispose(disposing);
    }

    public MediaPlayerController Owner()
    {
        return m_Owner;
    }

    public IntPtr Handle()
    {
        return m_Track.Handle();
    }

    public IntPtr Identifier()
    {
        return m_Track.Identifier();
    }

    public TrackBounds Bounds()
    {
        return m_Track.Bounds();
    }

    public bool IsEnabled()
    {
        return m_Enabled;
    }

    public void SetEnabled(bool enabled)
    {
        // The managed flag is stored before the native call, so it changes even if SetFlag throws.
        m_Enabled = enabled;
        if (enabled)
        {
            m_Track.SetFlag(TrackFlag.Enabled);
            return;
        }
        m_Track.SetFlag(TrackFlag.Disabled);
    }
}
