/*
 * Drives the media player window and its controller end to end on an STA thread. Each test builds
 * list rows over generated media files, opens the player modally on one row, and runs its checks
 * from a callback that fires once the form appears. The callback closes the form when it is done,
 * which lets the modal call return. Checks read private controls and the player field by name
 * through reflection and call protected Control event methods directly, so they depend on those
 * member names. The last test uses the controller alone, with no window.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WUL.Ctrls;
using Xunit;
using ZALRELIN.UI.MediaPlay;

namespace GarbeMex.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Created once for the class by the static initializer and shared by every test, including
        /// the broken and missing files below.
        /// </summary>
        private static readonly string Folder = TestHost.NewFolder();
        /// <summary>
        /// The later asserts expect these two files to last 3 and 2 seconds.
        /// </summary>
        private static readonly string Video = TestHost.MakeMedia("video.mp4", 3);
        private static readonly string Audio = TestHost.MakeMedia("audio.mp3", 2);

        public PlayerTests()
        {
            // An earlier test's closed main window or exit sets these, and the player then skips its progress updates.
            AppStartup.isExiting = false;
            AppStartup.SetShutdownRequested(false);
            // Fresh settings per test, so state written by one test does not carry into the next.
            TestHost.NewSettings();
        }

        /// <summary>
        /// Calls a protected On... method of Control by name to simulate input without a real mouse
        /// or keyboard; a misspelled name makes GetMethod return null and the Invoke call throw.
        /// </summary>
        private static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>A list of rows over the files, as the Download and Convert pages hold them.</summary>
        private static GCustomListBox Rows(MainForm main, params string[] files)
        {
            GCustomListBox list = new GCustomListBox();
            foreach (string file in files)
            {
                // When a main window is given, the row's operator event goes to its
                // OnItemOperation, which is how RequestPlay reaches the player; with null the rows
                // stay unwired because Play opens the form itself.
                BaseItem row = new BaseItem(new TaskItem(file));
                if (main != null)
                {
                    row.OperaterNotifyEvent += main.OnItemOperation;
                }
                list.Items.Add(row);
            }
            return list;
        }

        /// <summary>Opens the player on the list at index, runs check in it once it plays, then closes it.</summary>
        private static void Play(string[] files, int index, Action<AVPlayForm, MediaPlayerController> check)
        {
            TestHost.RunSta(() =>
            {
                GCustomListBox list = Rows(null, files);
                // Registered before ShowModal because ShowModal blocks until the form closes.
                TestHost.OnForm<AVPlayForm>(f =>
                {
                    try
                    {
                        check(f, TestHost.Field<MediaPlayerController>(f, "player"));
                    }
                    finally
                    {
                        // Closing in finally matters: if an assert throws and the form stays open,
                        // ShowModal never returns and the test hangs.
                        f.Close();
                    }
                });
                // Starts playback at index in the list; with index 1 on a two-item list the second
                // file plays first.
                AVPlayForm.ShowModal(new ItemTotals(list.Items), index, null);
            });
        }

        private static bool Playing(MediaPlayerController player)
        {
            // Returns false on timeout instead of throwing, so callers wrap it in Assert.True.
            return TestHost.WaitUntil(() => player.State() == PlayState.Playing);
        }

        [Fact]
        public void PlayButtonOfARowPlaysItsFileWithTitleTimeAndSlider()
        {
            // Captured outside the STA lambda and asserted after RunSta returns.
            string title = null, time = null;
            int maximum = 0, value = 0;
            bool video = false;
            TestHost.RunSta(() =>
            {
                MainForm main = new MainForm();
                GCustomListBox list = Rows(main, Audio, Video);
                TestHost.OnForm<AVPlayForm>(f =>
                {
                    GTrackBar slider = TestHost.Field<GTrackBar>(f, "ProgressSlider");
                    // Waits for two seconds of progress so the slider and time label have moved
                    // past their starting values.
                    TestHost.WaitUntil(() => slider.Value >= 2);
                    title = f.Text;
                    maximum = slider.Maximum;
                    value = slider.Value;
                    time = TestHost.Field<GLabel>(f, "lblTotalTime").Text;
                    video = TestHost.Field<MediaPlayerViewGControl>(f, "playControl").Visible;
                    f.Close();
                });
                ((BaseItem)list.Items[1]).RequestPlay();
                main.Dispose();
            });
            Assert.Equal("video.mp4", title);
            // The slider maximum is the length in whole seconds: 3 for the 3-second video, and the
            // value is 2 or 3 after the wait.
            Assert.Equal(3, maximum);
            Assert.InRange(value, 2, 3);
            // The label reads elapsed/total, for example 00:00:02/00:00:03.
            Assert.Matches(@"^00:00:0[1-3]/00:00:03$", time);
            Assert.True(video);
        }

        [Fact]
        public void PauseSeekVolumeMuteAndFullScreenWork()
        {
            Play(new[] { Video }, 0, (f, player) =>
            {
                Assert.True(Playing(player));
                Assert.Single(player.Tracks());
                GButton play = TestHost.Field<GButton>(f, "btnPlay");
                // The same button toggles: this click pauses, the later click resumes.
                play.PerformClick();
                Assert.Equal(PlayState.Paused, player.State());

                GTrackBar volume = TestHost.Field<GTrackBar>(f, "VolumeSlider");
                // Setting the slider value reaches the player at once, so Volume() reads 50 with
                // no wait.
                volume.Value = 50;
                Assert.Equal(50, player.Volume());
                // Each click on the volume image toggles mute, so two clicks return to unmuted.
                Raise(TestHost.Field<GImage>(f, "imgVolume"), "OnClick", EventArgs.Empty);
                Assert.True(player.Muted());
                Raise(TestHost.Field<GImage>(f, "imgVolume"), "OnClick", EventArgs.Empty);
                Assert.False(player.Muted());

                TestHost.Field<GButton>(f, "btnFullScreen").PerformClick();
                Assert.True(f.FullScreen);
                Assert.Equal(FormBorderStyle.None, f.FormBorderStyle);
                // Escape leaves full screen and restores the Sizable border; the paused state
                // survives the round trip.
                Raise(f, "OnKeyDown", new KeyEventArgs(Keys.Escape));
                Assert.False(f.FullScreen);
                Assert.Equal(FormBorderStyle.Sizable, f.FormBorderStyle);
                Assert.Equal(PlayState.Paused, player.State());

                play.PerformClick();
                Assert.Equal(PlayState.Playing, player.State());
                GTrackBar slider = TestHost.Field<GTrackBar>(f, "ProgressSlider");
                // Press and release at two thirds of the width; with a maximum of 3 that is about
                // second 2, so the position should reach 2 within 1000 ms and playback go on.
                Raise(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, slider.Width * 2 / 3, 5, 0));
                Raise(slider, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, slider.Width * 2 / 3, 5, 0));
                Assert.True(TestHost.WaitUntil(() => player.CurrentPosition() >= 2, 1000));
                Assert.Equal(PlayState.Playing, player.State());
            });
        }

        [Fact]
        public void PreviousNextAndPlayAllGoThroughTheList()
        {
            Play(new[] { Video, Audio }, 0, (f, player) =>
            {
                GButton previous = TestHost.Field<GButton>(f, "btnPre"), next = TestHost.Field<GButton>(f, "btnNext");
                Assert.True(Playing(player));
                // The list is video then audio from index 0, so previous starts disabled and next
                // becomes disabled on the last item.
                Assert.False(previous.Enabled);
                next.PerformClick();
                Assert.Equal("audio.mp3", f.Text);
                Assert.True(Playing(player));
                // The view control also stays visible for the audio file.
                Assert.True(TestHost.Field<MediaPlayerViewGControl>(f, "playControl").Visible);
                Assert.False(next.Enabled);
                previous.PerformClick();
                Assert.Equal("video.mp4", f.Text);
                // Back on the 3-second video, the test expects it to end and move on to the audio
                // by itself within 6 s, then the view to hide once the 2-second audio ends at the
                // list's end.
                Assert.True(TestHost.WaitUntil(() => f.Text == "audio.mp3", 6000));
                Assert.True(TestHost.WaitUntil(() => !TestHost.Field<MediaPlayerViewGControl>(f, "playControl").Visible, 5000));
            });
        }

        [Fact]
        public void AFileThatCannotBeOpenedShowsTheInformationPanel()
        {
            string broken = Path.Combine(Folder, "broken.mp3");
            // Text content with a media extension, so opening it fails; missing.mp4 is never
            // created.
            File.WriteAllText(broken, "not media");
            Play(new[] { Path.Combine(Folder, "missing.mp4"), broken }, 1, (f, player) =>
            {
                // Starting at index 1 opens the broken file, which ends in the Error state with
                // the information panel shown in place of the view.
                Assert.True(TestHost.WaitUntil(() => player.State() == PlayState.Error));
                Assert.True(TestHost.Field<GPanel>(f, "inforPanel").Visible);
                Assert.False(TestHost.Field<MediaPlayerViewGControl>(f, "playControl").Visible);
                TestHost.Field<GButton>(f, "btnPre").PerformClick();
                Assert.Equal("missing.mp4", f.Text);
                Assert.True(TestHost.Field<GPanel>(f, "inforPanel").Visible);
            });
        }

        [Fact]
        public void TheIndexIsRecordedAndTheRepeatModeChoosesWhatComesAtTheEnd()
        {
            Play(new[] { Video, Audio }, 0, (f, player) =>
            {
                // The form doubles as a download task; SetIndex(1) moves the recorded index off
                // the first item, which enables previous.
                IDownloadTask task = f;
                Assert.True(Playing(player));
                task.SetIndex(1);
                Assert.Equal(1, task.Index());
                Assert.True(TestHost.Field<GButton>(f, "btnPre").Enabled);
                // RepeatMode holds a ProcessState; HandleMediaPlayFinish is invoked directly to
                // simulate the end of a file without waiting for it.
                PropertyInfo mode = typeof(AVPlayForm).GetProperty("RepeatMode");
                MethodInfo finish = typeof(AVPlayForm).GetMethod("HandleMediaPlayFinish", BindingFlags.NonPublic | BindingFlags.Instance);
                Action<ProcessState> end = m =>
                {
                    mode.SetValue(f, m);
                    finish.Invoke(f, new object[] { player, EventArgs.Empty });
                };
                // The test expects Running to replay the current item, Pausing to move to index 0
                // (the video), and Idle to hide the view.
                end(ProcessState.Running);
                Assert.Equal(1, task.Index());
                Assert.True(Playing(player));
                end(ProcessState.Pausing);
                Assert.Equal(0, task.Index());
                Assert.Equal("video.mp4", f.Text);
                end(ProcessState.Idle);
                Assert.False(TestHost.Field<MediaPlayerViewGControl>(f, "playControl").Visible);
            });
        }

        [Fact]
        public void TheControllerWalksItsStatesAndStopsAtTheEnd()
        {
            // Disposed by the using block at the end, after all three completions.
            using (MediaPlayerController player = new MediaPlayerController())
            {
                int progress = 0, completed = 0;
                player.AddProgressChangedHandler((s, e) => progress++);
                player.AddCompletedHandler((s, e) => completed++);
                // A missing file returns false and leaves Error, and the next open still succeeds
                // from that state.
                Assert.False(player.OpenFileWithOptions(Path.Combine(Folder, "missing.mp4"), InputFlags.Playback, null, null));
                Assert.Equal(PlayState.Error, player.State());
                Assert.True(player.OpenFileWithOptions(Audio, InputFlags.Playback, null, null));
                Assert.Equal(PlayState.Opened, player.State());
                // Compared to one decimal place, as are the positions below.
                Assert.Equal(2, player.Duration(), 1);
                player.Play();
                Assert.Equal(PlayState.Playing, player.State());
                player.Pause();
                Assert.Equal(PlayState.Paused, player.State());
                player.Resume();
                // Resuming runs the 2-second file to its end: one completion, Stopped, more than
                // two progress events, position at 2.
                Assert.True(SpinWait.SpinUntil(() => completed == 1, 5000));
                Assert.Equal(PlayState.Stopped, player.State());
                Assert.True(progress > 2);
                Assert.Equal(2, player.CurrentPosition(), 1);

                // a part played on its own leaves no range behind
                player.PlaySegment(0, 0.5);
                Assert.True(SpinWait.SpinUntil(() => completed == 2, 5000));
                // The full file now plays: completion count 3 and position 2, not 0.5.
                player.Play();
                Assert.True(SpinWait.SpinUntil(() => completed == 3, 5000));
                Assert.Equal(2, player.CurrentPosition(), 1);

                // a level set while muted is heard only once unmuted
                FieldInfo level = typeof(AudioRenderer).GetField("Volume", BindingFlags.NonPublic | BindingFlags.Instance);
                // Taken from the private m_Renderer field; the volume is set after muting so the
                // renderer must hold it back until unmute.
                AudioRenderer renderer = TestHost.Field<AudioRenderer>(player, "m_Renderer");
                player.SetMuted(true);
                player.SetVolume(40);
                Assert.Equal(0, level.GetValue(renderer));
                player.SetMuted(false);
                Assert.Equal(40, level.GetValue(renderer));
            }
        }
    }
}
