/*
 * Wraps a native media player created through COM, turning its callbacks into state, progress and
 * completion events and feeding it audio and video pipelines. Every open resets the player, builds
 * a request, and LoadSources wires an audio renderer and a subtitle-capable video chain into
 * topologies handed to the player, reading duration and stream formats from their first nodes.
 * Playback methods move m_Status between Opened, Playing, Paused, Stopped and Closed, and each
 * change passes through SetState, which raises StateChanged only on a real transition. The nested
 * TrackCollection mirrors the native track list as MediaTrack wrappers kept in the same order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

public class MediaPlayerController : ComObjectBase
{
    /// <summary>
    /// Held in a field so the delegate handed to native code is not collected while the player can
    /// still call it.
    /// </summary>
    private EventCallback m_Notify;
    private PlayState m_Status;
    private string m_FilePath;

    /// <summary>
    /// Start of the current play range; m_Duration is the length of that range or the media length,
    /// and m_CurrentPosition is the last position the player reported.
    /// </summary>
    private double m_Position;
    private double m_Duration;
    private double m_CurrentPosition;
    private bool m_Mute;

    private IMediaPlayer m_MediaPlayer;
    private MediaSource m_MediaSource;
    private AudioSource m_AudioSource;
    private AudioRenderer m_Renderer;
    private TopologyBuilder m_TopologyBuilder;
    private SubtitleBuilder m_SubtitleBuilder;
    private SubtitleTrack m_SubtitleTrack;
    private string m_SubtitlePath;
    private VideoInfo m_VideoInfo;
    private AudioInfo m_AudioInfo;
    private TrackCollection m_Tracks;

    /// <summary>
    /// Remembered while muted so unmuting restores it.
    /// </summary>
    private int m_Volumelevel = 100;

    /// <summary>
    /// Handlers are stored per event under the static keys below.
    /// </summary>
    private EventHandlerList Events = new EventHandlerList();

    private static readonly object StateChangedKey = new object();
    private static readonly object ProgressChangedKey = new object();
    private static readonly object CompletedKey = new object();

    public MediaPlayerController()
    {
        Guid clsid = NativeGuids.CLSID_MediaPlayer;
        IntPtr ppunk;
        // Context value 1 requests an in-process server; any non-zero HRESULT aborts construction
        // with an exception carrying that code.
        int result = NativeMediaApi.CoCreateInstance(clsid, null, 1, NativeGuids.IID_MediaPlayer, out ppunk);
        if (result != 0)
            throw new MediaPlayerException("Error on create MediaPlayer interface.", result);

        // The runtime wrapper holds its own reference, so the raw pointer returned by
        // CoCreateInstance is released right away.
        m_MediaPlayer = (IMediaPlayer)Marshal.GetObjectForIUnknown(ppunk);
        Marshal.Release(ppunk);

        m_Notify = new EventCallback(OnNativeEvent);
        m_MediaPlayer.SetEventNotify(m_Notify, IntPtr.Zero);

        // Created last because its constructor reads the track list from m_MediaPlayer.
        m_Tracks = new TrackCollection(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Reset runs while the callback is still attached; the callback is then detached so no
            // native event reaches a disposed object.
            Reset();
            m_MediaPlayer.SetEventNotify(null, IntPtr.Zero);

            if (m_Tracks != null)
            {
                m_Tracks.Dispose();
                m_Tracks = null;
            }

            if (m_TopologyBuilder != null)
            {
                m_TopologyBuilder.Dispose();
                m_TopologyBuilder = null;
            }

            if (m_Renderer != null)
            {
                m_Renderer.Dispose();
                m_Renderer = null;
            }

            if (m_SubtitleBuilder != null)
            {
                m_SubtitleBuilder.Dispose();
                m_SubtitleBuilder = null;
            }

            if (m_MediaPlayer != null)
            {
                ComReleaser.Release(m_MediaPlayer);
                m_MediaPlayer = null;
            }
        }

        base.Dispose(disposing);
    }

    private int OnNativeEvent(IntPtr instance, int param1, IntPtr eventCode, IntPtr eventData)
    {
        // The event code arrives in a pointer-sized value and is narrowed to an int.
        NativeEventType eventType = (NativeEventType)eventCode.ToInt32();
        switch (eventType)
        {
            case NativeEventType.PositionChanged:
                double position = (double)Marshal.PtrToStructure(eventData, typeof(double));
                // A reported position past the known duration raises the duration to match, so
                // progress readers see a consistent pair.
                if (position > m_Duration)
                {
                    m_Duration = position;
                }
                m_CurrentPosition = position;
                // The percentage is left at 0; listeners read CurrentPosition for the actual
                // position.
                OnProgressChanged(new ProgressChangedEventArgs(0, null));
                break;
            case NativeEventType.Completed:
                // Progress 100 and the Stopped state are set before Completed fires, so completion
                // handlers already see a stopped player.
                OnProgressChanged(new ProgressChangedEventArgs(100, null));
                SetState(PlayState.Stopped);
                OnCompleted(EventArgs.Empty);
                break;
        }
        return 0; //NO HRESULT
    }

    public void Reset()
    {
        Stop();
        if (m_MediaPlayer != null)
        {
            if (m_Renderer != null)
            {
                m_Renderer.SetSource(null);
            }
            m_MediaPlayer.SetVideoTopology(null);
            m_MediaPlayer.SetAudioTopology(null);
        }
        // OpenMedia passes one request as both sources, so when they are the same object it is
        // released once; distinct objects are each released separately.
        if (ReferenceEquals(m_MediaSource, m_AudioSource) && m_MediaSource != null)
        {
            ComReleaser.Release(m_MediaSource);
        }
        else if (m_MediaSource != null)
        {
            ComReleaser.Release(m_MediaSource);
        }
        if (m_AudioSource != null && !ReferenceEquals(m_MediaSource, m_AudioSource))
        {
            ComReleaser.Release(m_AudioSource);
        }
        m_MediaSource = null;
        m_AudioSource = null;
        m_FilePath = string.Empty;
        m_Duration = 0d;
        // Closed is raised even when nothing was open, unless the state was already Closed.
        SetState(PlayState.Closed);
    }

    public bool OpenFile(string mediaUrl)
    {
        return OpenFileWithOptions(mediaUrl, InputFlags.Default, null, null);
    }

    public bool OpenFileWithOptions(string mediaUrl, InputFlags flags, MediaFilter videoFilter, MediaFilter audioFilter)
    {
        // Opening always discards the previous media first; a request constructor that throws
        // MediaPlayerException leaves the player in Error and returns false.
        Reset();
        MediaOpenRequest request;
        try
        {
            request = new MediaOpenRequest(mediaUrl, OpenMode.Default, videoFilter, audioFilter, flags);
        }
        catch (MediaPlayerException)
        {
            SetState(PlayState.Error);
            return false;
        }
        if (request != null)
        {
            m_FilePath = mediaUrl;
            return OpenMedia(request);
        }
        return false;
    }

    public bool OpenFileWithFormat(string mediaUrl, IInputProvider provider, InputFlags flags, MediaFilter videoFilter, MediaFilter audioFilter)
    {
        Reset();
        // No exception is caught here, so a failing request constructor propagates to the caller.
        MediaOpenRequest request = new MediaOpenRequest(mediaUrl, provider, OpenMode.Default, videoFilter, audioFilter, flags);
        if (request != null)
        {
            m_FilePath = mediaUrl;
            return OpenMedia(request);
        }
        return false;
    }

    public bool OpenMedia(IMediaRequest request)
    {
        // The request serves as both the video source and the audio source.
        return LoadSources(request, request);
    }

    public virtual bool LoadSources(MediaSource source, AudioSource audioSource)
    {
        if (m_MediaPlayer == null)
            return false;

        Topology videoTopology;
        TopologyNode videoNode;
        double videoDuration;
        // Captured before the stop below, so a reload during playback starts playing again at the
        // end.
        bool wasPlaying = State() == PlayState.Playing;
        m_Position = 0d;
        m_Duration = 0d;

        // The native player is stopped directly without changing m_Status, so no Stopped event
        // fires during a reload.
        if (m_Status == PlayState.Playing || m_Status == PlayState.Paused)
        {
            m_MediaPlayer.Stop();
        }

        Topology audioTopology;
        IntPtr videoFormat;
        if (audioSource != null)
        {
            m_AudioSource = audioSource;
            // The renderer and topology builder are created once and reused across loads, with
            // only their source replaced.
            if (m_Renderer == null)
            {
                m_Renderer = new AudioRenderer(audioSource);
            }
            else
            {
                m_Renderer.SetSource(audioSource);
            }
            if (m_TopologyBuilder == null)
            {
                m_TopologyBuilder = new TopologyBuilder(m_Renderer);
            }
            else
            {
                m_TopologyBuilder.SetSource(m_Renderer);
            }
            m_TopologyBuilder.SetMode(2);
            audioTopology = m_TopologyBuilder.Build();
            m_MediaPlayer.SetAudioTopology(audioTopology);
            TopologyNode audioNode = audioTopology.FirstNode();
            if (audioNode != null)
            {
                // Duration starts from the audio node; a longer video duration replaces it, so
                // audio 120.5 s and video 121 s gives 121 s.
                m_Duration = audioNode.Duration();
                IntPtr audioFormat = audioNode.AudioFormat();
                // The native format is copied into a managed structure before the node is
                // released.
                m_AudioInfo = (AudioInfo)Marshal.PtrToStructure(audioFormat, typeof(AudioInfo));
                ComReleaser.Release(audioNode);
            }
            ComReleaser.Release(audioTopology);
        }

        // The video chain is only built when the source has a video stream; for audio-only media
        // m_MediaSource stays null, so Reset releases just the audio source.
        if (source != null && source.VideoStream() != null)
        {
            m_MediaSource = source;
            if (m_SubtitleBuilder == null)
            {
                m_SubtitleBuilder = new SubtitleBuilder(source);
            }
            else
            {
                m_SubtitleBuilder.SetSource(source);
            }
            // A subtitle from the previous media is removed before a sidecar file is looked for.
            if (m_SubtitleTrack != null)
            {
                m_SubtitleBuilder.RemoveSubtitle(m_SubtitleTrack);
                m_SubtitleTrack = null;
                m_SubtitlePath = null;
            }
            // A sidecar subtitle is the media path with an .srt extension, so movie.mp4 loads
            // movie.srt when it exists.
            if (File.Exists(SubtitlePath()))
            {
                LoadSubtitleFile(SubtitlePath());
            }
            videoTopology = m_SubtitleBuilder.Build();
            m_MediaPlayer.SetVideoTopology(videoTopology);
            videoNode = videoTopology.FirstNode();
            if (videoNode != null)
            {
                videoDuration = videoNode.Duration();
                if (videoDuration > m_Duration)
                {
                    m_Duration = videoDuration;
                }
                videoFormat = videoNode.VideoFormat();
                m_VideoInfo = (VideoInfo)Marshal.PtrToStructure(videoFormat, typeof(VideoInfo));
                ComReleaser.Release(videoNode);
            }
            ComReleaser.Release(videoTopology);
        }

        // Succeeds if either an audio or a video chain was built.
        if (m_MediaSource == null && m_AudioSource == null)
            return false;

        SetState(PlayState.Opened);
        if (wasPlaying)
        {
            Play();
        }
        return true;
    }

    public void LoadSubtitles(string fileFullName)
    {
        // Loads only when a video chain exists, the file exists and differs from the current one;
        // the Pause and Resume around it mean a player that was already paused ends up playing.
        if (m_SubtitleBuilder != null && File.Exists(fileFullName) && m_SubtitlePath != fileFullName)
        {
            Pause();
            LoadSubtitleFile(fileFullName);
            Resume();
        }
    }

    private void LoadSubtitleFile(string fileFullName)
    {
        m_SubtitlePath = fileFullName;
        m_SubtitleTrack = m_SubtitleBuilder.AddSubtitle(m_SubtitlePath, new FileSource(m_SubtitlePath));
        m_SubtitleTrack.Select(0);
    }

    public void Play()
    {
        // A zero length means play from the start to the end of the media.
        PlaySegment(0d, 0d);
    }

    public void PlaySegment(double start, double length)
    {
        if (m_MediaPlayer == null)
            return;

        // A paused player resumes where it was and ignores start and length.
        if (m_Status == PlayState.Paused)
        {
            Resume();
            return;
        }
        // In Playing, Closed or Error state this call does nothing.
        if (m_Status == PlayState.Opened || m_Status == PlayState.Stopped)
        {
            // A non-positive length plays the rest of the media but at least 1 s: duration 90 with
            // start 30 gives 60, start 95 gives 1. If the player reports no duration the previous
            // m_Duration is used.
            if (length <= 0d)
            {
                double duration = m_MediaPlayer.GetDuration();
                if (duration > 0d)
                {
                    length = Math.Max(duration - start, 1d);
                }
                else
                {
                    length = m_Duration;
                }
            }
            m_MediaPlayer.SetRange(start, length);
            m_Position = start;
            // From here on Duration reports the segment length, not the media length.
            m_Duration = length;
            m_MediaPlayer.Run();
            SetState(PlayState.Playing);
        }
    }

    public void Pause()
    {
        // Only a playing player can pause and only a paused one can resume, so repeated calls are
        // harmless.
        if (m_MediaPlayer != null && m_Status == PlayState.Playing)
        {
            m_MediaPlayer.Pause(false);
            SetState(PlayState.Paused);
        }
    }

    public void Resume()
    {
        if (m_MediaPlayer != null && m_Status == PlayState.Paused)
        {
            m_MediaPlayer.Resume(false);
            SetState(PlayState.Playing);
        }
    }

    public void Stop()
    {
        if (m_MediaPlayer == null)
            return;

        // Only an active player is stopped, so Stop on an opened or closed player raises no event.
        if (m_Status == PlayState.Paused || m_Status == PlayState.Playing)
        {
            m_MediaPlayer.Stop();
            SetState(PlayState.Stopped);
        }
    }

    public void SeekTo(double position, bool resetmode)
    {
        if (m_MediaPlayer != null)
        {
            m_MediaPlayer.Seek(position, resetmode);
        }
    }

    public void SeekToKeyFrame(double position, bool resetmode)
    {
        if (m_MediaPlayer != null)
        {
            m_MediaPlayer.Seek(position, resetmode);
        }
    }

    public bool StepForward()
    {
        if (m_MediaPlayer != null)
        {
            m_MediaPlayer.StepFrame();
            return true;
        }
        return false;
    }

    public bool StepFrame()
    {
        if (m_MediaPlayer != null)
        {
            m_MediaPlayer.StepFrame();
            return true;
        }
        return false;
    }

    public void AddOverlay(OverlayItem item, string fileFullName)
    {
        if (m_MediaPlayer != null)
        {
            m_MediaPlayer.AddOverlay(item, fileFullName);
        }
    }

    public void SetLooping(bool loop)
    {
        if (m_MediaPlayer != null)
        {
            m_MediaPlayer.SetLoop(loop);
        }
    }

    protected virtual void OnStateChanged(PlayerStateEventArgs e)
    {
        // The handler is null when nothing is registered under this key.
        PlayerStateHandler handler = (PlayerStateHandler)Events[StateChangedKey];
        if (handler != null)
        {
            handler(this, e);
        }
    }

    protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
    {
        ProgressChangedEventHandler handler = (ProgressChangedEventHandler)Events[ProgressChangedKey];
        if (handler != null)
        {
            handler(this, e);
        }
    }

    protected virtual void OnCompleted(EventArgs e)
    {
        EventHandler handler = (EventHandler)Events[CompletedKey];
        if (handler != null)
        {
            handler(this, e);
        }
    }

    public string Source()
    {
        return m_FilePath;
    }

    public double Position()
    {
        return m_Position;
    }

    public double Duration()
    {
        return m_Duration;
    }

    public double CurrentPosition()
    {
        return m_CurrentPosition;
    }

    public bool IsActive()
    {
        return m_Status == PlayState.Playing || m_Status == PlayState.Paused;
    }

    public PlayState State()
    {
        return m_Status;
    }

    private void SetState(PlayState state)
    {
        PlayState oldState = m_Status;
        // Setting the same state again raises no event.
        if (m_Status != state)
        {
            m_Status = state;
            OnStateChanged(new PlayerStateEventArgs(oldState, state));
        }
    }

    public bool Muted()
    {
        return m_Mute;
    }

    public void SetMuted(bool mute)
    {
        if (mute != m_Mute)
        {
            m_Mute = mute;
            if (m_Renderer != null)
            {
                // Muting sets the renderer to 0 but keeps m_Volumelevel, so unmuting restores the
                // earlier level; without a renderer only the flag is stored.
                if (mute)
                {
                    m_Renderer.SetVolume(0);
                    return;
                }
                m_Renderer.SetVolume(m_Volumelevel);
            }
        }
    }

    public int Volume()
    {
        return m_Volumelevel;
    }

    public void SetVolume(int level)
    {
        if (level != m_Volumelevel)
        {
            // The level is stored even while muted and applied on unmute.
            m_Volumelevel = level;
            if (m_Renderer != null && !m_Mute)
            {
                m_Renderer.SetVolume(level);
            }
        }
    }

    public TrackCollection Tracks()
    {
        return m_Tracks;
    }

    public AudioInfo AudioInfo()
    {
        return m_AudioInfo;
    }

    public VideoInfo VideoInfo()
    {
        return m_VideoInfo;
    }

    public string SubtitlePath()
    {
        return Path.ChangeExtension(m_FilePath, ".srt");
    }

    public void AddStateChangedHandler(PlayerStateHandler handler)
    {
        Events.AddHandler(StateChangedKey, handler);
    }

    public void RemoveStateChangedHandler(PlayerStateHandler handler)
    {
        Events.RemoveHandler(StateChangedKey, handler);
    }

    public void AddProgressChangedHandler(ProgressChangedEventHandler handler)
    {
        Events.AddHandler(ProgressChangedKey, handler);
    }

    public void RemoveProgressChangedHandler(ProgressChangedEventHandler handler)
    {
        Events.RemoveHandler(ProgressChangedKey, handler);
    }

    public void AddCompletedHandler(EventHandler handler)
    {
        Events.AddHandler(CompletedKey, handler);
    }

    public void RemoveCompletedHandler(EventHandler handler)
    {
        Events.RemoveHandler(CompletedKey, handler);
    }

    /// <summary>
    /// Keeps m_Items index-aligned with the native track list: every add and remove touches both
    /// lists at the same position, and item-based IList insertion is unsupported because tracks
    /// only come from the native list.
    /// </summary>
    public class TrackCollection : ComObjectBase, IList
    {
        private MediaPlayerController m_Owner;
        private INativeTrackList m_TrackList;
        private ArrayList m_Items;

        internal TrackCollection(MediaPlayerController owner)
        {
            m_Owner = owner;
            // Reads the native list from the owner's player, so the owner must have created its
            // player first.
            m_TrackList = owner.m_MediaPlayer.GetTrackList();
            int count = m_TrackList.Count();
            m_Items = new ArrayList(count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    INativeTrack nativeTrack = m_TrackList.GetTrack(i);
                    MediaTrack track = new MediaTrack(owner, nativeTrack);
                    m_Items.Add(track);
                }
                // With any tracks present, the first one starts enabled.
                GetTrack(0).SetEnabled(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed tracks are cleared only when disposing, but the native list is released on
            // both paths.
            m_Owner = null;
            if (disposing)
            {
                ((IList)this).Clear();
            }
            if (m_TrackList != null)
            {
                ComReleaser.Release(m_TrackList);
                m_TrackList = null;
            }
            base.Dispose(disposing);
        }

        public MediaTrack AddTrack(IntPtr handle, TrackBounds bounds)
        {
            INativeTrack nativeTrack = m_TrackList.Add(handle, ref bounds);
            MediaTrack track = new MediaTrack(m_Owner, nativeTrack);
            // Only the first track added here is enabled automatically; AddTrackWithBounds never
            // enables it.
            if (Count == 0)
            {
                track.SetEnabled(true);
            }
            m_Items.Add(track);
            return track;
        }

        public MediaTrack AddTrackWithBounds(IntPtr handle, int left, int top, int width, int height)
        {
            TrackBounds bounds = TrackBounds.Create(left, top, width, height);
            INativeTrack nativeTrack = m_TrackList.Add(handle, ref bounds);
            MediaTrack track = new MediaTrack(m_Owner, nativeTrack);
            m_Items.Add(track);
            return track;
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            // Removing from the end keeps index i valid in both lists during the loop; each
            // wrapper is disposed after it leaves both lists.
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                MediaTrack track = (MediaTrack)m_Items[i];
                m_TrackList.Remove(i);
                m_Items.RemoveAt(i);
                track.Dispose();
            }
            m_Items.Clear();
        }

        bool IList.Contains(object value)
        {
            return m_Items.Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return m_Items.IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        void IList.Remove(object value)
        {
            RemoveTrack((MediaTrack)value);
        }

        public int IndexOfTrack(MediaTrack track)
        {
            return m_Items.IndexOf(track);
        }

        public bool ContainsTrack(MediaTrack track)
        {
            return m_Items.Contains(track);
        }

        public void RemoveTrack(MediaTrack track)
        {
            int index = m_Items.IndexOf(track);
            if (index >= 0)
            {
                ((IList)this).RemoveAt(index);
            }
        }

        void IList.RemoveAt(int index)
        {
            // The same index is removed from both lists so they stay parallel, then the wrapper
            // releases its native track.
            MediaTrack track = (MediaTrack)m_Items[index];
            m_Items.RemoveAt(index);
            m_TrackList.Remove(index);
            track.Dispose();
        }

        public MediaTrack GetTrack(int index)
        {
            return (MediaTrack)m_Items[index];
        }

        public void SetTrack(int index, MediaTrack track)
        {
            throw new NotSupportedException();
        }

        object IList.this[int index]
        {
            get { return m_Items[index]; }
            set { throw new NotSupportedException(); }
        }

        public void CopyTo(Array array, int index)
        {
            m_Items.CopyTo(array, index);
        }

        public int Count
        {
            get { return m_Items.Count; }
        }

        public bool IsSynchronized
        {
            get { return m_Items.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return m_Items.SyncRoot; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }
}
