/*
 * Hosts one media player window that plays either a single file or an item from a playlist through
 * a MediaPlayerController, with play/pause, previous/next, seeking, volume and mute, repeat modes
 * and full screen. Callers reach it through the Instance singleton or the blocking ShowModal, then
 * OpenFile or SetSource lead to PlayItemAt and OpenMediaFile. Until the form has been shown,
 * playback is deferred: the path or playlist is stored and timer1 starts it about a second after
 * Shown. Player state, progress and completion events are handed through SafeBeginInvoke to the
 * Handle methods, which update the buttons, progress slider and time label. curIndex, playlist,
 * the drag flags and seekTime are shared by these handlers and the IDownloadTask members.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using GarbeMex;
using WUL.Ctrls;
using WUL.Localization;
using WUL.Forms;
using System.Diagnostics;

namespace ZALRELIN.UI.MediaPlay
{
    public partial class AVPlayForm : BaseForm, IDownloadTask
    {
        /// <summary>
        /// Backing field for Instance; ShowModal also assigns it, so Instance returns the modal
        /// form until that form is disposed and then builds a new one.
        /// </summary>
        static AVPlayForm avplayForm;
        MediaPlayerController player = null;
        /// <summary>
        /// Local mute flag; SetMuted writes it and IsMuted falls back to it when no player exists.
        /// </summary>
        bool isMute = false;
        /// <summary>
        /// Single-file path stored by OpenMediaFile before the first Shown; timer1_Tick plays it
        /// when isShowDialog is false, and PlayOrPause reopens it or checks it for audio.
        /// </summary>
        string filePath;

        IMediaSource playlist;
        int curIndex;
        /// <summary>
        /// Last position in seconds read in HandleProgressChanged; PlayMedia shows it in the time
        /// label.
        /// </summary>
        double curTime = 0;
        /// <summary>
        /// True while the left button is held on the progress slider; it suppresses progress
        /// updates and play-button glyph changes.
        /// </summary>
        bool isDraging = false;
        /// <summary>
        /// Records that a drag paused playback, so MouseUp resumes it only in that case.
        /// </summary>
        bool isPausePlaying = false;
        /// <summary>
        /// Environment.TickCount at the last seek; progress updates within SEEK_SPAN milliseconds
        /// of it are ignored so the slider doesn't jump back to the pre-seek position.
        /// </summary>
        long seekTime = 0;

        /// <summary>
        /// The five ProcessState values serve as repeat modes; the RepeatMode setter shows which
        /// value means which mode.
        /// </summary>
        ProcessState repeatMode;

        /// <summary>
        /// Milliseconds after a seek during which progress updates are skipped.
        /// </summary>
        const long SEEK_SPAN = 1000;

        bool fullScreen = false;

        /// <summary>
        /// Windowed bounds saved on entering full screen and restored on leaving it.
        /// </summary>
        Rectangle saveBounds;

        bool saveFloatPlayerWindow;

        /// <summary>
        /// True only for the playlist constructor used by ShowModal; timer1_Tick uses it to pick
        /// SetSource over PlayMedia.
        /// </summary>
        bool isShowDialog;

        /// <summary>
        /// The repeat mode starts as Starting, shown as "Play all".
        /// </summary>
        AVPlayForm()
        {
            InitializeComponent();

            AllowTransparency = false;

            this.FormBorderStyle = FormBorderStyle.Sizable;

            RepeatMode = ProcessState.Starting;

            // Detaches the player's handlers and disposes it when the form is disposed.
            this.Disposed += new EventHandler(AVPlayForm_Disposed);
        }

        /// <summary>
        /// Creates the player at once, but playback waits until timer1 fires after Shown and calls
        /// SetSource with these values.
        /// </summary>
        AVPlayForm(IMediaSource playlist, int index) : this()
        {
            InitPlayer();
            this.playlist = playlist;
            this.curIndex = index;
            isShowDialog = true;
            UpdatePreNextButtonState();
        }

        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);
            // Reassigning the mode reruns its setter, so the repeat tooltip is fetched again in
            // the new language.
            RepeatMode =  repeatMode;
        }

        /// <summary>
        /// Creates a fresh form when none exists or the previous one has been disposed.
        /// </summary>
        public static AVPlayForm Instance
        {
            get
            {
                if (avplayForm == null || avplayForm.IsDisposed)
                {
                    avplayForm = new AVPlayForm();
                }
                return avplayForm;
            }
        }

        public static void ShowModal(IMediaSource playList, int playIndex, IWin32Window owner)
        {
            // ShowDialog blocks until the dialog closes; the using block then disposes the form,
            // which releases the player through AVPlayForm_Disposed.
            using (avplayForm = new AVPlayForm(playList, playIndex))
            {
                avplayForm.ShowDialog(owner);
            }
        }

        protected override void OnLoad(EventArgs eventArgs)
        {
            base.OnLoad(eventArgs);
        }

        /// <summary>
        /// While playing, btnPlay takes its localized resources from the "btnStop" entry.
        /// </summary>
        protected override void OnCustomComponentLanguage(CustomComponentLanguageEventArgs args)
        {
            base.OnCustomComponentLanguage(args);
            if (args.Component == btnPlay && IsPlaying)
            {
                args.ComponentName = "btnStop";
            }
        }

        /// <summary>
        /// Toggles playback. When playing it pauses; in the Render state it restarts by reopening
        /// the current playlist item or filePath; in any other state it plays the media already
        /// open.
        /// </summary>
        void PlayOrPause()
        {
            if (player != null)
            {
                PlayState state = player.State();
                if (state != PlayState.Playing)
                {
                    if (state == PlayState.Render)
                    {
                        if (playlist != null && playlist.GetItems().Count() > 0)
                        {
                            PlayItemAt(curIndex);
                        }
                        else if (File.Exists(filePath))
                        {
                            OpenFile(filePath);
                        }
                    }
                    else
                    {
                        // The video area shows when the current playlist item has video; without
                        // such an item, it shows only when filePath is an audio file. The info
                        // panel shows exactly when the video area is hidden.
                        playControl.Visible = playlist == null || playlist.GetItems().Count() <= 0 || !playlist.GetItems().GetItemByIndex(curIndex).HasVideo() ? AppHelpers.IsAudioFile(filePath) : true;
                        inforPanel.Visible = !playControl.Visible;
                        lblTotalTime.Visible = true;
                        btnPlay.BackgroundSkin = "btnStop";
                        // A known item duration bounds playback with PlaySegment from 0; otherwise
                        // a plain Play is used.
                        if (playlist != null && playlist.GetItems().Count() > 0 && playlist.GetItems().GetItemByIndex(curIndex).GetDuration() > 0)
                        {
                            player.PlaySegment(0, playlist.GetItems().GetItemByIndex(curIndex).GetDuration());
                        }
                        else
                        {
                            player.Play();
                        }
                    }
                }
                else
                {
                    btnPlay.BackgroundSkin = "btnPlay";
                    player.Pause();
                }
            }
            // Reloads btnPlay's localized resources so OnCustomComponentLanguage can switch its
            // key by the current state.
            GML.LoadComponentLangRes(btnPlay);
        }

        void Player_OnProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Progress events are dropped once the application is exiting or shutdown is
            // requested.
            if (!AppStartup.isExiting && !AppStartup.GetShutdownRequested())
            {
                SafeBeginInvoke(new System.ComponentModel.ProgressChangedEventHandler(HandleProgressChanged), new object[] { sender, e });
            }
        }

        void Player_MediaPlayFinish(object sender, EventArgs e)
        {
            SafeBeginInvoke(new EventHandler(HandleMediaPlayFinish), new object[] { sender, e });
        }

        /// <summary>
        /// Chooses what follows a finished item according to RepeatMode. For example, in play-all
        /// mode with 3 items and curIndex 2, iNextIndex is 3, which is not below 3, so the panel is
        /// reset and playback stops.
        /// </summary>
        void HandleMediaPlayFinish(object sender, EventArgs e)
        {
            if (playlist == null)
            {
                return;
            }
            if (player == null)
            {
                return;
            }
            if (playlist.GetItems() == null)
            {
                return;
            }
            switch (RepeatMode)
            {
                // Play once: stop after the current item.
                case ProcessState.Idle:
                    {
                        ResetPlaybackPanel(false);
                        break;
                    }
                case ProcessState.Starting:
                    {
                        int iNextIndex = curIndex + 1;
                        if (iNextIndex < playlist.GetItems().Count())
                        {
                            curIndex = iNextIndex;
                            PlayItemAt(curIndex);
                        }
                        else
                        {
                            ResetPlaybackPanel(false);
                        }
                        break;
                    }
                // Repeat one: replay the same index.
                case ProcessState.Running:
                    {
                        PlayItemAt(curIndex);
                        break;
                    }
                // Repeat all: PlayNext wraps from the last item back to index 0.
                case ProcessState.Pausing:
                    {
                        PlayNext();
                        break;
                    }
                case ProcessState.Stopped:
                    {
                        // Shuffle: a random index in [0, Count), which may be the item that just
                        // finished.
                        curIndex = new Random().Next(playlist.GetItems().Count());
                        PlayItemAt(curIndex);
                        break;
                    }
            }
        }

        /// <summary>
        /// Shows or hides the video area and time label and zeroes the progress slider; hiding also
        /// leaves full screen.
        /// </summary>
        void ResetPlaybackPanel(bool visible)
        {
            playControl.Visible = visible;
            lblTotalTime.Visible = visible;
            ProgressSlider.Value = 0;
            if (!visible && fullScreen)
            {
                FullScreen = false;
            }
        }

        void Player_OnPlayStateChanged(object sender, PlayerStateEventArgs e)
        {
            SafeBeginInvoke(new PlayerStateHandler(HandlePlayStateChanged), new object[] { sender, e });
        }

        /// <summary>
        /// Swaps the play button glyph and tooltip between pause and play. This is skipped while
        /// dragging, because a drag pauses the player only for the duration of the drag.
        /// </summary>
        void HandlePlayStateChanged(object sender, PlayerStateEventArgs e)
        {
            if (!IsDisposed && !Disposing)
            {
                if (e.NewState == PlayState.Playing)
                {
                    if (!isDraging)
                    {
                        btnPlay.GlyphSkin = "PlayPauseButton(1)";
                        btnPlay.ToolTip = ML.GetText("INF_Pause", "Pause");
                    }
                }
                else
                {
                    if (!isDraging)
                    {
                        btnPlay.GlyphSkin = "PlayPauseButton(0)";
                        btnPlay.ToolTip = ML.GetText("INF_Play", "Play");
                    }
                }
                // Close and Error reset the progress slider to the start.
                if (e.NewState == PlayState.Close || e.NewState == PlayState.Error)
                {
                    ProgressSlider.Value = 0;
                }
                // Full screen is offered only while media is playing or paused.
                btnFullScreen.Enabled = e.NewState == PlayState.Playing || e.NewState == PlayState.Pause;

                return;
            }
        }

        /// <summary>
        /// Maps the player position onto the slider in whole seconds. Example: a duration of 125.4
        /// gives Maximum 126, and a position of 30.2 gives Value 31, capped at Maximum. A duration
        /// of 0 or less falls back to 7200 seconds (two hours).
        /// </summary>
        void HandleProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (!this.IsDisposed)
            {
                if (!isDraging)
                {
                    if (Environment.TickCount - seekTime < SEEK_SPAN)
                    {
                        return;
                    }
                    double totalSecond = player.Duration();
                    if (totalSecond <= 0)
                    {
                        totalSecond = 60 * 60 * 2;
                    }
                    ProgressSlider.Maximum = (int)Math.Ceiling(totalSecond);
                    ProgressSlider.Value = Math.Min((int)Math.Ceiling(player.CurrentPosition()), ProgressSlider.Maximum);

                    curTime = player.CurrentPosition();

                    lblTotalTime.Text = string.Format("{0}/{1}", AppHelpers.FormatDuration(curTime), AppHelpers.FormatDuration(totalSecond));
                }
            }
        }

        void btnPlay_Click(object sender, EventArgs e)
        {
            PlayOrPause();
        }

        void btnPre_Click(object sender, EventArgs e)
        {
            PlayPrevious();
        }

        void btnNext_Click(object sender, EventArgs e)
        {
            PlayNext();
        }

        /// <summary>
        /// Cycles the mode by adding one, from Idle through Starting, Running and Pausing to
        /// Stopped, then wraps back to Idle. The button starts hidden in the designer.
        /// </summary>
        void btnRepeatMode_Click(object sender, EventArgs e)
        {
            if (RepeatMode < ProcessState.Stopped)
            {
                RepeatMode = RepeatMode + 1;
            }
            else
            {
                RepeatMode = ProcessState.Idle;
            }
        }

        void btnFullScreen_Click(object sender, EventArgs e)
        {
            FullScreen = !FullScreen;
        }

        /// <summary>
        /// Fires once, 3000 ms after being started, and hides the bottom panel.
        /// </summary>
        void timerAutoHide_Tick(object sender, EventArgs e)
        {
            timerAutoHide.Stop();
            ShowControlPanel(false);
        }

        void ProgressSlider_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            // Only a press on the thumb or the track background starts a drag; if media is
            // playing, it pauses and notes that it must resume.
            var ht = ProgressSlider.HitTestElement(e.Location);
            if (ht == GTrackBar.ElementType.Thumb || ht == GTrackBar.ElementType.Background)
            {
                isDraging = true;
                if (player != null && player.State() == PlayState.Playing)
                {
                    isPausePlaying = true;
                    player.Pause();
                }
            }
        }

        void ProgressSlider_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            isDraging = false;
            if (isPausePlaying)
            {
                isPausePlaying = false;
                if (player != null)
                {
                    player.Resume();
                }
            }
        }

        void ProgressSlider_Scroll(object sender, EventArgs e)
        {
            if (player != null)
            {
                // Converts the slider value to seconds in proportion to the duration. Example:
                // duration 200, Maximum 200 and Value 50 seek to 50 seconds. Recording seekTime
                // holds back the next progress updates.
                double pos = player.Duration() * ProgressSlider.Value / ProgressSlider.Maximum;
                player.SeekTo(pos, true);
                seekTime = Environment.TickCount;
            }
            else
            {
                ProgressSlider.Value = 0;
            }
        }

        void ProgressSlider_MouseWheel(object sender, MouseEventArgs e)
        {
            // Marking the wheel event handled keeps the wheel from moving the progress slider.
            HandledMouseEventArgs he = e as HandledMouseEventArgs;
            if (he != null)
            {
                he.Handled = true;
            }
        }

        /// <summary>
        /// Marks the arrow keys as input keys so they reach the key handlers instead of moving
        /// focus. This handler is attached when entering full screen.
        /// </summary>
        void AVPlayForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    e.IsInputKey = true;
                    break;
            }
        }

        /// <summary>
        /// The double-click toggles full screen only while media is paused or playing.
        /// </summary>
        void inforPanel_DoubleClick(object sender, EventArgs e)
        {
            if (player.State() == PlayState.Pause || player.State() == PlayState.Playing)
            {
                FullScreen = !FullScreen;
            }
        }

        /// <summary>
        /// Point.Empty means no reference point yet; the first move in full screen only records
        /// one.
        /// </summary>
        Point lastMouseLocation = Point.Empty;
        void AVPlayForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (!fullScreen)
            {
                return;
            }
            if (lastMouseLocation == Point.Empty)
            {
                lastMouseLocation = e.Location;
                return;
            }
            int x = e.X - lastMouseLocation.X;
            int y = e.Y - lastMouseLocation.Y;
            // The panel reappears only after the mouse moves more than 240 pixels from the
            // reference point. Example: from (100,100) to (250,300), dx 150 and dy 200 give a
            // distance of 250, so the panel shows, the timer restarts for another 3 seconds, and
            // the reference moves.
            double distance = Math.Sqrt(x * x + y * y);
            if (distance > 240)
            {
                timerAutoHide.Stop();
                ShowControlPanel(true);
                timerAutoHide.Start();
                lastMouseLocation = e.Location;
            }
        }

        /// <summary>
        /// An empty override, so the base form's preview key handling doesn't run for this form.
        /// </summary>
        protected override void BaseForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }

        /// <summary>
        /// Marks Escape as an input key.
        /// </summary>
        void BaseForm_KeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    e.IsInputKey = true;
                    break;
            }
        }

        /// <summary>
        /// Unhooks the progress and state handlers before disposing the player, and clears the
        /// field so later calls see no player.
        /// </summary>
        void AVPlayForm_Disposed(object sender, EventArgs e)
        {
            if (player != null)
            {
                player.RemoveProgressChangedHandler(new System.ComponentModel.ProgressChangedEventHandler(Player_OnProgressChanged));
                player.RemoveStateChangedHandler(new PlayerStateHandler(Player_OnPlayStateChanged));
                player.Dispose();
                player = null;
            }
        }

        /// <summary>
        /// Stops and resets the player and leaves full screen so the saved bounds are restored. The
        /// player object itself is kept; only Disposed releases it.
        /// </summary>
        void AVPlayForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            playingIndex = -1;
            if (player != null)
            {
                player.Stop();
                player.RemoveProgressChangedHandler(new System.ComponentModel.ProgressChangedEventHandler(Player_OnProgressChanged));
                player.Reset();
            }           
            if (FullScreen)
            {
                FullScreen = false;
            }
        }

        /// <summary>
        /// In full screen, hovering over the bottom panel stops auto-hide, and leaving it restarts
        /// the 3-second timer.
        /// </summary>
        void pnlBottom_MouseHover(object sender, EventArgs e)
        {
            if (fullScreen)
            {
                timerAutoHide.Stop();
            }
        }

        void pnlBottom_MouseLeave(object sender, EventArgs e)
        {
            if (fullScreen)
            {
                timerAutoHide.Start();
            }
        }

        void ShowControlPanel(bool visible)
        {
            if (pnlBottom.Visible != visible)
            {
                pnlBottom.Visible = visible;
            }
        }

        /// <summary>
        /// Chooses the volume icon frame: frame 0 when muted or at volume 0, otherwise (frames − 3)
        /// × volume / Maximum + 2 in integer arithmetic. For example, with 6 frames and Maximum
        /// 200, volume 100 gives 3 × 100 / 200 + 2 = 3, and volume 200 gives 5. It then syncs the
        /// slider.
        /// </summary>
        void SetVolumeState(int volume)
        {
            if (isMute)
            {
                imgVolume.AnimateFrame = 0;
            }
            else
            {
                if (volume == 0)
                {
                    imgVolume.AnimateFrame = 0;
                }
                else
                {
                    int oldFrame = imgVolume.AnimateFrame;
                    int frame = (imgVolume.AnimateFrameCount - 3) * volume / VolumeSlider.Maximum + 2;
                    if (frame != oldFrame)
                    {
                        imgVolume.AnimateFrame = frame;
                    }
                }
            }
            VolumeSlider.Value = volume;
        }

        /// <summary>
        /// Clearing isFirstLoad makes later OpenMediaFile calls play directly; timer1 starts the
        /// first playback 1000 ms after the form appears.
        /// </summary>
        void AVPlayForm_Shown(object sender, EventArgs e)
        {
            isFirstLoad = false;
            timer1.Enabled = true;
        }

        void timer1_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer disables itself before starting playback.
            timer1.Enabled = false;
            if (isShowDialog)
            {
                SetSource(playlist, curIndex);
            }
            else
            {
                PlayMedia(filePath, 0);
            }
        }

        /// <summary>
        /// Index last handed to playback, or −1 after the form closes; PlayItemAt restores curIndex
        /// from it on an out-of-range request.
        /// </summary>
        int playingIndex = -1;
        /// <summary>
        /// True until Shown; while true, OpenMediaFile defers playback to timer1.
        /// </summary>
        bool isFirstLoad = true;
        /// <summary>
        /// Replaces the playlist and current index, then starts the item at that index.
        /// </summary>
        public void SetSource(IMediaSource playlist, int curIndex)
        {
            this.playlist = playlist;
            this.curIndex = curIndex;
            UpdatePreNextButtonState();
            PlayItemAt(curIndex);
        }

        /// <summary>
        /// Example: with 3 items, curIndex 0 disables Previous and enables Next, and curIndex 2
        /// disables Next. PlayNext and PlayPrevious still wrap when called by other means.
        /// </summary>
        void UpdatePreNextButtonState()
        {
            if (playlist != null && playlist.GetItems().Count() > 0)
            {
                if (playlist.GetItems().Count() == 1)
                {
                    btnPre.Enabled = false;
                    btnNext.Enabled = false;
                }
                else
                {
                    btnPre.Enabled = curIndex > 0;
                    btnNext.Enabled = curIndex < playlist.GetItems().Count() - 1;
                }
            }
            else
            {
                btnPre.Enabled = false;
                btnNext.Enabled = false;
            }
        }

        /// <summary>
        /// For a valid index, updates curIndex and playingIndex, the title and panel visibility,
        /// then opens the item with its duration. Otherwise, when curIndex is at or past the last
        /// item, it falls back to playingIndex. Exceptions are written to Trace.
        /// </summary>
        public void PlayItemAt(int index)
        {
            try
            {
                UpdatePreNextButtonState();
                if (playlist != null && index >= 0 && index < playlist.GetItems().Count())
                {
                    curIndex = playingIndex = index;
                    // Called again because the button state depends on the curIndex that was just
                    // set.
                    UpdatePreNextButtonState();
                    ITrackInfo mediaItem = playlist.GetItems().GetItemByIndex(index);
                    Text = Path.GetFileName(mediaItem.GetFilePath());
                    playControl.Visible = mediaItem.HasVideo() || AppHelpers.IsAudioFile(mediaItem.GetFilePath());
                    inforPanel.Visible = !playControl.Visible;
                    lblTotalTime.Visible = true;
                    OpenMediaFile(mediaItem.GetFilePath(), mediaItem.GetDuration());
                }
                else
                {
                    if (curIndex >= playlist.GetItems().Count() - 1)
                    {
                        curIndex = playingIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Write(ex.Message);
            }
        }

        /// <summary>
        /// Opens a single file with no known duration (0).
        /// </summary>
        public void OpenFile(string filePath)
        {
            OpenMediaFile(filePath, 0);
        }

        /// <summary>
        /// Creates the player on demand. Before the first Shown, it shows the form, stores the path
        /// and lets timer1_Tick play it later with duration 0.
        /// </summary>
        void OpenMediaFile(string filePath, double duration)
        {
            if (player == null)
            {
                InitPlayer();
            }
            if (isFirstLoad)
            {
                this.Show();
                this.filePath = filePath;
                timer1.Enabled = true;
                return;
            }
            else
            {
                PlayMedia(filePath, duration);
            }
        }

        /// <summary>
        /// On a successful open, plays from 0 for the given duration and updates the title and time
        /// label. When opening fails but the file exists, it shows the info panel instead of the
        /// video area. Exceptions go to Logger.
        /// </summary>
        void PlayMedia(string filePath, double duration)
        {
            try
            {
                if (player.OpenFileWithOptions(filePath, InputFlags.Playback, null, null))
                {
                    player.PlaySegment(0, duration);
                    Text = Path.GetFileName(filePath);
                    lblTotalTime.Text = string.Format("{0}/{1}", AppHelpers.FormatDuration(curTime), AppHelpers.FormatDuration(duration));
                }
                else if (File.Exists(filePath))
                {
                    playControl.Hide();
                    inforPanel.Show();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Play", ex);
            }
        }

        /// <summary>
        /// The IDownloadTask transport members forward to the player and do nothing when none
        /// exists.
        /// </summary>
        void IDownloadTask.Play()
        {
            if (player != null)
            {
                player.Play();
            }
        }

        void IDownloadTask.Pause()
        {
            if (player != null)
            {
                player.Pause();
            }
        }

        void IDownloadTask.Resume()
        {
            if (player != null)
            {
                player.Resume();
            }
        }

        public void Stop()
        {
            if (player != null)
            {
                player.Stop();
            }
        }

        void IDownloadTask.PlayFirst()
        {
            if (player == null)
            {
                return;
            }
            if (playlist != null && playlist.GetItems().Count() > 0)
            {
                PlayItemAt(0);
            }
        }

        /// <summary>
        /// Steps back and wraps to the end. For example, curIndex 0 of 4 becomes −1 and then 3.
        /// Shuffle mode replaces the result with a random index.
        /// </summary>
        void IDownloadTask.PlayPrevious()
        {
            if (player == null)
            {
                return;
            }
            if (playlist == null)
            {
                return;
            }
            curIndex--;
            if (curIndex < 0)
            {
                curIndex = playlist.GetItems().Count() - 1;
            }
            if (RepeatMode == ProcessState.Stopped)
            {
                curIndex = new Random().Next(playlist.GetItems().Count());
            }
            PlayItemAt(curIndex);
        }

        /// <summary>
        /// Steps forward and wraps to the start. For example, curIndex 3 of 4 becomes 4, which
        /// exceeds 3, so it becomes 0. Shuffle mode replaces the result with a random index.
        /// </summary>
        void IDownloadTask.PlayNext()
        {
            if (playlist == null)
            {
                return;
            }
            if (player == null)
            {
                return;
            }
            if (playlist.GetItems() == null)
            {
                return;
            }
            try
            {
                curIndex++;
                if (curIndex > playlist.GetItems().Count() - 1)
                {
                    curIndex = 0;
                }
                if (RepeatMode == ProcessState.Stopped)
                {
                    curIndex = new Random().Next(playlist.GetItems().Count());
                }
                PlayItemAt(curIndex);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        void IDownloadTask.Refresh()
        {
        }

        void IDownloadTask.Validate()
        {
        }

        /// <summary>
        /// Reports curIndex only when a playlist is set, otherwise 0.
        /// </summary>
        int IDownloadTask.Index()
        {
            if (playlist != null)
            {
                return curIndex;
            }
            return 0;
        }

        /// <summary>
        /// Starts playback only when the requested index differs from the current one.
        /// </summary>
        void IDownloadTask.SetIndex(int value)
        {
            if (value != curIndex)
            {
                PlayItemAt(value);
            }
        }

        public bool IsPlaying
        {
            get { return player != null && player.State() == PlayState.Playing; }
        }

        /// <summary>
        /// Playback is paused during the switch and resumed after it. Entering full screen saves
        /// the bounds and float state, removes the border and skin, sizes the form to its screen
        /// and fills it with the player window. Leaving restores the skin, border and bounds.
        /// Auto-hide runs only in full screen.
        /// </summary>
        public bool FullScreen
        {
            get { return fullScreen; }
            set
            {
                if (value != fullScreen)
                {
                    fullScreen = value;
                    FocusedControl = null;
                    bool isPlaying = false;
                    if (player != null && player.State() == PlayState.Playing)
                    {
                        isPlaying = true;
                        player.Pause();
                    }
                    Form f = FindForm();
                    // Releases mouse capture before the form's bounds and controls are rearranged.
                    f.Capture = false;
                    if (value)
                    {
                        saveBounds = Bounds;
                        saveFloatPlayerWindow = FloatPlayerWindow;
                        // DockingLock stays true while the player window is moved and resized, and
                        // is released once the layout is done.
                        playControl.DockingLock = true;
                        f.ActiveControl = null;
                        ClearAllTransitions();
                        FormBorderStyle = FormBorderStyle.None;
                        SkinEnabled = false;
                        Rectangle screenRect = Screen.FromControl(f).Bounds;
                        KeyPreview = true;
                        PreviewKeyDown += new PreviewKeyDownEventHandler(AVPlayForm_PreviewKeyDown);
                        Controls.Add(playControl.PlayerWindow);
                        Bounds = screenRect;
                        playControl.FloatWindow = false;
                        playControl.PlayerWindow.Bounds = ClientRectangle;
                        Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        btnFullScreen.BackgroundSkin = "FullRestoreButton(1)";
                        playControl.DockingLock = false;
                        playControl.Invalidate();
                        Invalidate();
                        btnFullScreen.ToolTip = ML.GetText("INF_UnFullScreen", "Exit FullSreen");
                    }
                    else
                    {
                        playControl.DockingLock = true;
                        SkinEnabled = true;
                        FormBorderStyle = FormBorderStyle.Sizable;
                        Bounds = saveBounds;
                        Controls.Add(playControl.PlayerWindow);
                        playControl.DockingLock = false;
                        btnFullScreen.BackgroundSkin = "FullRestoreButton(0)";
                        btnFullScreen.ToolTip = ML.GetText("INF_FullScreen", "FullSreen");
                    }
                    if (isPlaying && player != null)
                    {
                        player.Resume();
                    }
                    Invalidate();
                    if (fullScreen)
                    {
                        timerAutoHide.Start();
                    }
                    else
                    {
                        timerAutoHide.Stop();
                        ShowControlPanel(true);
                    }
                }
            }
        }

        /// <summary>
        /// Passes through to playControl.FloatWindow; Browsable(false) hides it from the designer
        /// property grid.
        /// </summary>
        [Browsable(false)]
        public bool FloatPlayerWindow
        {
            get { return playControl.FloatWindow; }
            set { playControl.FloatWindow = value; }
        }

        /// <summary>
        /// Takes the player's mute state, or the local flag when there is no player.
        /// </summary>
        bool IDownloadTask.IsMuted()
        {
            if (player != null)
            {
                return player.Muted();
            }
            return isMute;
        }

        /// <summary>
        /// Reports 100 when no player exists, matching the slider's starting value.
        /// </summary>
        int IDownloadTask.Volume()
        {
            if (player != null)
            {
                return player.Volume();
            }
            return 100;
        }

        void IDownloadTask.SetVolume(int value)
        {
            if (player != null)
            {
                player.SetVolume(value);
            }
            SetVolumeState(value);
        }

        /// <summary>
        /// Stores the flag even without a player, then redraws the icon for the current slider
        /// value.
        /// </summary>
        void IDownloadTask.SetMuted(bool value)
        {
            isMute = value;
            if (player != null)
            {
                player.SetMuted(value);
            }
            SetVolumeState(VolumeSlider.Value);
        }

        /// <summary>
        /// Must run before any playback; it wires the state, progress and completion events to this
        /// form and hands the player to playControl for rendering.
        /// </summary>
        void InitPlayer()
        {
            player = new MediaPlayerController();
            player.AddStateChangedHandler(new PlayerStateHandler(Player_OnPlayStateChanged));
            player.AddProgressChangedHandler(new System.ComponentModel.ProgressChangedEventHandler(Player_OnProgressChanged));
            player.AddCompletedHandler(new EventHandler(Player_MediaPlayFinish));
            playControl.Player = player;
        }

        void PlayPrevious()
        {
            ((IDownloadTask)this).PlayPrevious();
        }

        void PlayNext()
        {
            ((IDownloadTask)this).PlayNext();
        }

        /// <summary>
        /// Slider changes go through IDownloadTask.SetVolume, so the player and the icon stay in
        /// step.
        /// </summary>
        void VolumeSlider_ValueChanged(object sender, EventArgs e)
        {
            ((IDownloadTask)this).SetVolume(VolumeSlider.Value);
        }

        void imgVolume_Click(object sender, EventArgs e)
        {
            ((IDownloadTask)this).SetMuted(!isMute);
        }

        /// <summary>
        /// Escape leaves full screen; KeyPreview lets the form see the key before its controls do.
        /// </summary>
        void AVPlayForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                FullScreen = false;
            }
        }

        /// <summary>
        /// The setter maps each mode to its glyph and localized tooltip: Idle plays once, Starting
        /// plays all, Running repeats one, Pausing repeats all, and Stopped shuffles.
        /// </summary>
        public ProcessState RepeatMode
        {
            get { return repeatMode; }
            protected set
            {
                repeatMode = value;
                switch (repeatMode)
                {
                    case ProcessState.Idle:
                        btnRepeatMode.GlyphSkin = "btnPlayOnce";
                        btnRepeatMode.ToolTip = ML.GetText("INF_RepeatMode_Off", "Play Once");
                        break;
                    case ProcessState.Starting:
                        btnRepeatMode.GlyphSkin = "btnPlayAll";
                        btnRepeatMode.ToolTip = ML.GetText("INF_RepeatMode_PlayAll", "Play all");
                        break;
                    case ProcessState.Running:
                        btnRepeatMode.GlyphSkin = "btnRepeatOne";
                        btnRepeatMode.ToolTip = ML.GetText("INF_RepeatMode_One", "Repeat One");
                        break;
                    case ProcessState.Pausing:
                        btnRepeatMode.GlyphSkin = "btnRepeatAll";
                        btnRepeatMode.ToolTip = ML.GetText("INF_RepeatMode_All", "Repeat All");
                        break;
                    case ProcessState.Stopped:
                        btnRepeatMode.GlyphSkin = "btnRepeatRandom";
                        btnRepeatMode.ToolTip = ML.GetText("INF_RepeatMode_Random", "Shuffle");
                        break;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns both timers.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private GPanel pnlBottom;

        private GButton btnNext;
        private GButton btnPlay;
        private GButton btnPre;
        private GLabel lblTotalTime;
        /// <summary>
        /// Holds whole seconds once progress arrives; it starts with Maximum 100.
        /// </summary>
        private GTrackBar ProgressSlider;
        /// <summary>
        /// Ranges from 0 to 200 and starts at 100.
        /// </summary>
        private GTrackBar VolumeSlider;

        private GButton btnFullScreen;
        /// <summary>
        /// Renders the video and owns PlayerWindow, which full screen moves onto this form;
        /// InitPlayer assigns its Player.
        /// </summary>
        private MediaPlayerViewGControl playControl;
        private Timer timerAutoHide;
        private GImage imgVolume;
        private GPanel controlPanel;
        private GPanel inforPanel;

        /// <summary>
        /// Sets up the layout. timerAutoHide runs for 3000 ms and timer1 for 1000 ms. The
        /// full-screen button starts disabled until media plays or pauses, and the repeat-mode
        /// button starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerAutoHide = new System.Windows.Forms.Timer(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.inforPanel = new WUL.Ctrls.GPanel();
            this.pnlBottom = new WUL.Ctrls.GPanel();
            this.controlPanel = new WUL.Ctrls.GPanel();
            this.btnNext = new WUL.Ctrls.GButton();
            this.btnPre = new WUL.Ctrls.GButton();
            this.btnPlay = new WUL.Ctrls.GButton();
            this.lblTotalTime = new WUL.Ctrls.GLabel();
            this.VolumeSlider = new WUL.Ctrls.GTrackBar();
            this.btnFullScreen = new WUL.Ctrls.GButton();
            this.imgVolume = new WUL.Ctrls.GImage();
            this.ProgressSlider = new WUL.Ctrls.GTrackBar();
            this.btnRepeatMode = new WUL.Ctrls.GButton();
            this.playControl = new MediaPlayerViewGControl();
            this.pnlBottom.SuspendLayout();
            this.controlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgVolume)).BeginInit();
            this.SuspendLayout();
            // 
            // timerAutoHide
            // 
            this.timerAutoHide.Interval = 3000;
            this.timerAutoHide.Tick += new System.EventHandler(this.timerAutoHide_Tick);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // inforPanel
            // 
            this.inforPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.inforPanel.Location = new System.Drawing.Point(12, 12);
            this.inforPanel.Name = "inforPanel";
            this.inforPanel.Size = new System.Drawing.Size(615, 356);
            this.inforPanel.Visible = false;
            this.inforPanel.DoubleClick += new System.EventHandler(this.inforPanel_DoubleClick);
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackgroundSkin = "PlayBottom";
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.GControls.Add(this.controlPanel);
            this.pnlBottom.GControls.Add(this.lblTotalTime);
            this.pnlBottom.GControls.Add(this.VolumeSlider);
            this.pnlBottom.GControls.Add(this.btnFullScreen);
            this.pnlBottom.GControls.Add(this.imgVolume);
            this.pnlBottom.GControls.Add(this.ProgressSlider);
            this.pnlBottom.GControls.Add(this.btnRepeatMode);
            this.pnlBottom.Location = new System.Drawing.Point(0, 374);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(639, 59);
            this.pnlBottom.TabStop = true;
            // 
            // controlPanel
            // 
            this.controlPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.controlPanel.GControls.Add(this.btnNext);
            this.controlPanel.GControls.Add(this.btnPre);
            this.controlPanel.GControls.Add(this.btnPlay);
            this.controlPanel.Location = new System.Drawing.Point(235, 11);
            this.controlPanel.Name = "controlPanel";
            this.controlPanel.Size = new System.Drawing.Size(165, 49);
            this.controlPanel.TabIndex = 14;
            // 
            // btnNext
            // 
            this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnNext.BackgroundSkin = "";
            this.btnNext.GlyphSkin = "btnNext";
            this.btnNext.Location = new System.Drawing.Point(128, 9);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(37, 37);
            this.btnNext.TabIndex = 5;
            this.btnNext.ToolTip = "Next";
            this.btnNext.UseSysBackground = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPre
            // 
            this.btnPre.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnPre.BackgroundSkin = "";
            this.btnPre.GlyphSkin = "btnPre";
            this.btnPre.Location = new System.Drawing.Point(4, 9);
            this.btnPre.Name = "btnPre";
            this.btnPre.Size = new System.Drawing.Size(37, 37);
            this.btnPre.TabIndex = 3;
            this.btnPre.ToolTip = "Previous";
            this.btnPre.UseSysBackground = false;
            this.btnPre.Click += new System.EventHandler(this.btnPre_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnPlay.BackgroundSkin = "";
            this.btnPlay.GlyphSkin = "PlayPauseButton";
            this.btnPlay.Location = new System.Drawing.Point(61, 3);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(43, 43);
            this.btnPlay.TabIndex = 4;
            this.btnPlay.UseSysBackground = false;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // lblTotalTime
            // 
            this.lblTotalTime.AutoHeight = true;
            this.lblTotalTime.AutoSize = true;
            this.lblTotalTime.DockWithMargin = true;
            this.lblTotalTime.ForeColor = System.Drawing.Color.White;
            this.lblTotalTime.Location = new System.Drawing.Point(28, 28);
            this.lblTotalTime.Name = "lblTotalTime";
            this.lblTotalTime.Size = new System.Drawing.Size(148, 16);
            this.lblTotalTime.TabIndex = 8;
            this.lblTotalTime.TabStop = true;
            // 
            // VolumeSlider
            // 
            this.VolumeSlider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.VolumeSlider.AutoSize = false;
            this.VolumeSlider.DirectLocate = true;
            this.VolumeSlider.Location = new System.Drawing.Point(534, 30);
            this.VolumeSlider.Maximum = 200;
            this.VolumeSlider.Name = "VolumeSlider";
            this.VolumeSlider.Size = new System.Drawing.Size(59, 22);
            this.VolumeSlider.SkinName = "VolumeTrackBar";
            this.VolumeSlider.TabIndex = 10;
            this.VolumeSlider.TabStop = true;
            this.VolumeSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.VolumeSlider.Value = 100;
            this.VolumeSlider.ValueChanged += new System.EventHandler(this.VolumeSlider_ValueChanged);
            // 
            // btnFullScreen
            // 
            this.btnFullScreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFullScreen.BackgroundSkin = "FullRestoreButton";
            this.btnFullScreen.Enabled = false;
            this.btnFullScreen.Location = new System.Drawing.Point(599, 26);
            this.btnFullScreen.Name = "btnFullScreen";
            this.btnFullScreen.Size = new System.Drawing.Size(23, 23);
            this.btnFullScreen.TabIndex = 12;
            this.btnFullScreen.ToolTip = "FullScreen";
            this.btnFullScreen.UseSysBackground = false;
            this.btnFullScreen.Click += new System.EventHandler(this.btnFullScreen_Click);
            // 
            // imgVolume
            // 
            this.imgVolume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.imgVolume.Animated = false;
            this.imgVolume.Location = new System.Drawing.Point(507, 26);
            this.imgVolume.Name = "imgVolume";
            this.imgVolume.Size = new System.Drawing.Size(23, 23);
            this.imgVolume.SkinName = "VolumeImage";
            this.imgVolume.TabIndex = 9;
            this.imgVolume.TabStop = true;
            this.imgVolume.ToolTip = "Mute";
            this.imgVolume.Click += new System.EventHandler(this.imgVolume_Click);
            // 
            // ProgressSlider
            // 
            this.ProgressSlider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressSlider.AutoSize = false;
            this.ProgressSlider.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ProgressSlider.DirectLocate = true;
            this.ProgressSlider.Dock = System.Windows.Forms.DockStyle.Top;
            this.ProgressSlider.DockWithMargin = true;
            this.ProgressSlider.Location = new System.Drawing.Point(-5, -7);
            this.ProgressSlider.Margin = new System.Windows.Forms.Padding(-5, -7, -5, 3);
            this.ProgressSlider.Maximum = 100;
            this.ProgressSlider.Name = "ProgressSlider";
            this.ProgressSlider.Size = new System.Drawing.Size(649, 23);
            this.ProgressSlider.SkinName = "PlayProgressBar";
            this.ProgressSlider.TabIndex = 7;
            this.ProgressSlider.TabStop = true;
            this.ProgressSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            this.ProgressSlider.Scroll += new System.EventHandler(this.ProgressSlider_Scroll);
            this.ProgressSlider.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ProgressSlider_MouseDown);
            this.ProgressSlider.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ProgressSlider_MouseUp);
            this.ProgressSlider.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ProgressSlider_MouseWheel);
            // 
            // btnRepeatMode
            // 
            this.btnRepeatMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRepeatMode.BackgroundSkin = "";
            this.btnRepeatMode.GlyphSkin = "btnPlayAll";
            this.btnRepeatMode.Location = new System.Drawing.Point(600, 62);
            this.btnRepeatMode.Name = "btnRepeatMode";
            this.btnRepeatMode.Size = new System.Drawing.Size(23, 23);
            this.btnRepeatMode.TabIndex = 15;
            this.btnRepeatMode.UseSysBackground = false;
            this.btnRepeatMode.Visible = false;
            this.btnRepeatMode.Click += new System.EventHandler(this.btnRepeatMode_Click);
            //
            // playControl
            // 
            this.playControl.BackColor = System.Drawing.Color.Black;
            this.playControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.playControl.FloatWindow = false;
            this.playControl.Location = new System.Drawing.Point(0, 0);
            this.playControl.Name = "playControl";
            this.playControl.Size = new System.Drawing.Size(639, 374);
            this.playControl.TabStop = false;
            // 
            // AVPlayForm
            // 
            this.AllowDragResize = false;
            this.AppearTransition.AnimateType = WUL.Forms.WindowAnimateType.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(639, 433);
            this.ExitTransition.AnimateType = WUL.Forms.WindowAnimateType.None;
            this.GControls.Add(this.playControl);
            this.GControls.Add(this.inforPanel);
            this.GControls.Add(this.pnlBottom);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(639, 433);
            this.Name = "AVPlayForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.SkinName = "AVPlayFormEx";
            this.Text = "Player";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AVPlayForm_FormClosing);
            this.Shown += new System.EventHandler(this.AVPlayForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AVPlayForm_KeyDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AVPlayForm_MouseMove);
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.controlPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgVolume)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Function Interface

        /// <summary>
        /// Imports the user32 GetDoubleClickTime function, which returns the system double-click
        /// interval in milliseconds.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetDoubleClickTime();

        #endregion

        
        /// <summary>
        /// One-shot timer that starts the first playback after Shown or after a deferred
        /// OpenMediaFile.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private GButton btnRepeatMode;
    }
}
