using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarbeMex.Controls;
using GarbeMex.Dialogs;
using GarbeMex.Download;
using GarbeMex.Register;
using MediaDownloader;
using WUL.Ctrls;
using Xunit;

namespace GarbeMex.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// Lazy builds the sample media once and shares the same bytes across every test, so each
        /// server serves identical content and comparisons against Clip.Value hold.
        /// </summary>
        private static readonly Lazy<byte[]> Clip = new Lazy<byte[]>(() => File.ReadAllBytes(TestHost.MakeMedia("clip.mp4")));

        private static List<ITaskItem> Tasks()
        {
            // Tasks are read back from the page's own list rows in row order; every row must be an
            // IBrowserPage, or the cast throws.
            return TestHost.Field<GCustomListBox>(DownloadingPage.Instance, "lbTasks").Items.Cast<BaseItem>().Select(row => ((IBrowserPage)row).GetTaskItem()).ToList();
        }

        private static BaseItem Row(ITaskItem task)
        {
            // Single throws when the task has no row or more than one, so a lookup also asserts
            // that exactly one row holds the task.
            return TestHost.Field<GCustomListBox>(DownloadingPage.Instance, "lbTasks").Items.Cast<BaseItem>().Single(row => ((IBrowserPage)row).GetTaskItem() == task);
        }

        [Fact]
        public void MediaUrlIsAnalysedChosenPassesTheTrialAndLandsUnderAUniqueName()
        {
            using (TestServer server = new TestServer())
            {
                server.Files["clip.mp4"] = Clip.Value;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    string folder = AppSettings.Instance.GetPathSettings().GetDownloadedSavePath();
                    // A file of the same name already sits in the save folder, so the download
                    // must not overwrite it and is expected as "clip (1).mp4".
                    File.WriteAllText(Path.Combine(folder, "clip.mp4"), "an older file");
                    bool trialShown = false;
                    // The handler is registered before DownloadFast because the dialog may block
                    // that call; waiting for video rows means analysis has finished.
                    TestHost.When<SelectMediaForm>(f => TestHost.Field<GCustomListBox>(f, "lbVideo").Items.Count > 0, f =>
                    {
                        // The trial handler must be in place before the click, since clicking
                        // Download is what brings up the trial form.
                        TestHost.OnForm<TrialLimitForm>(t => { trialShown = true; t.DialogResult = DialogResult.Yes; });
                        TestHost.Field<GCustomListBox>(f, "lbVideo").SelectedIndex = 0;
                        TestHost.Field<GButton>(f, "btnDownload").PerformClick();
                    });
                    form.DownloadFast(server.Url + "clip.mp4", false);
                    Assert.True(TestHost.WaitUntil(() => Tasks().OfType<DownloadedTask>().Any(), 30000));
                    DownloadedTask done = Tasks().OfType<DownloadedTask>().Single();
                    Assert.True(trialShown);
                    Assert.Equal(Path.Combine(folder, "clip (1).mp4"), done.FileName);
                    // The byte comparison shows the new name holds the downloaded clip, not the
                    // older text file.
                    Assert.Equal(Clip.Value, File.ReadAllBytes(done.FileName));
                    Assert.Equal(ItemState.Success, ((ITaskItem)done).GetState());
                    // One completed download must lower the count read for "Download" by exactly
                    // one.
                    Assert.Equal(UsageCounter.Allowance - 1, UsageCounter.smethod_4("Download"));
                    form.Close();
                });
            }
        }

        [Fact]
        public void ClickOnAnAudioRowDownloadsTheSoundAtThatBitrate()
        {
            using (TestServer server = new TestServer())
            {
                server.Files["clip.mp4"] = Clip.Value;
                string probe = null;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    // A row is clicked once the dialog has taken the focus, as a user finds it: the focus it takes later would move the choice.
                    TestHost.When<SelectMediaForm>(f => f.ContainsFocus && TestHost.Field<GCustomListBox>(f, "lbVideo").SelectedItem != null, f =>
                    {
                        TestHost.OnForm<TrialLimitForm>(t => t.DialogResult = DialogResult.Yes);
                        // Exactly one audio row at 192 is expected; Single fails on none or
                        // several.
                        MediaListItem row = TestHost.Field<GCustomListBox>(f, "lbAudio").Items.Cast<MediaListItem>().Single(item => item.MediaInfo.Quality == 192);
                        // OnMouseDown is protected, so it is called by reflection to select the
                        // row as a left click at a point inside it.
                        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(row, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                        TestHost.Field<GButton>(f, "btnDownload").PerformClick();
                    });
                    form.DownloadFast(server.Url + "clip.mp4", false);
                    Assert.True(TestHost.WaitUntil(() => Tasks().OfType<DownloadedTask>().Any(), 30000));
                    string file = Tasks().OfType<DownloadedTask>().Single().FileName;
                    Assert.Equal(".mp3", Path.GetExtension(file));
                    probe = ConvertTests.Probe(file);
                    form.Close();
                });
                Assert.DoesNotContain("codec_type=video", probe);
                // The bitrate chosen as 192 is reported by the probe in bit/s: 192 × 1000 =
                // 192000.
                Assert.Contains("bit_rate=192000", probe);
            }
        }

        [Fact]
        public void SavedChoiceSkipsTheDialogButNotTheTrialAndAFailedAnalysisStillShowsIt()
        {
            using (TestServer server = new TestServer())
            {
                server.Files["clip.mp4"] = Clip.Value;
                bool dialogShown = false, trialShown = false;
                string probe = null, status = null;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    AppSettings.DownloadSettings settings = AppSettings.Instance.GetDownloadSettings();
                    // With the last choice kept as audio at 128, the dialog is skipped and the
                    // file must probe at 128000 bit/s.
                    settings.SetKeepLastSelectedInfo(true);
                    settings.SetMediaType(DownloadMediaKind.Audio);
                    settings.SetAudioBitrate(128);
                    TestHost.OnForm<SelectMediaForm>(f => dialogShown = true);
                    TestHost.OnForm<TrialLimitForm>(t => { trialShown = true; t.DialogResult = DialogResult.Yes; });
                    form.DownloadFast(server.Url + "clip.mp4", false);
                    Assert.True(TestHost.WaitUntil(() => Tasks().OfType<DownloadedTask>().Any(), 30000));
                    probe = ConvertTests.Probe(Tasks().OfType<DownloadedTask>().Single().FileName);
                    Assert.False(dialogShown);

                    // The saved choice does not cover a failed analysis: the dialog still opens,
                    // showing the 404 status.
                    TestHost.When<SelectMediaForm>(f => TestHost.Field<GLabel>(f, "lblStatus").Text.Contains("404"), f =>
                    {
                        status = TestHost.Field<GLabel>(f, "lblStatus").Text;
                        f.Close();
                    });
                    form.DownloadFast(server.Url + "gone.mp4", false);
                    Assert.True(TestHost.WaitUntil(() => status != null, 30000));
                    form.Close();
                });
                Assert.True(trialShown);
                Assert.DoesNotContain("codec_type=video", probe);
                Assert.Contains("bit_rate=128000", probe);
                Assert.StartsWith("Analyze failed", status);
            }
        }

        [Fact]
        public void WhileADownloadRunsATrialCopyShowsTheOneTaskLimitAndStartsNothing()
        {
            // ChunkDelay slows the server so the 2 MiB file (2 << 20 = 2,097,152 bytes) is still
            // downloading while the test acts on it.
            using (TestServer server = new TestServer { ChunkDelay = 15 })
            {
                server.Files["big.mp4"] = new byte[2 << 20];
                server.Files["clip.mp4"] = Clip.Value;
                Level? level = null;
                bool dialogShown = false;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    KVDownloadTask task = KVDownloadTask.CreateInstance(server.Url + "big.mp4", null, 360, "mp4");
                    DownloadingPage.Instance.AddTask(task);
                    // Progress above 10 means the task is running and has written part of the
                    // file.
                    Assert.True(TestHost.WaitUntil(() => task.Progress > 10));
                    TestHost.OnForm<TrialLimitForm>(t => { level = TestHost.Field<Level>(t, "trailType"); t.DialogResult = DialogResult.Cancel; });
                    form.DownloadFast(server.Url + "clip.mp4", false);
                    // No wait here: the limit check has already run by the time DownloadFast
                    // returns.
                    Assert.Equal(Level.Level1, level);
                    // The cancelled trial started nothing, so only the running task exists.
                    Assert.Single(Tasks());

                    ((IBrowserPage)Row(task)).CancelTask();
                    // Once the running task is back to None, the limit no longer applies and the
                    // next request reaches the selection dialog.
                    Assert.True(TestHost.WaitUntil(() => ((ITaskItem)task).GetState() == ItemState.None));
                    TestHost.OnForm<SelectMediaForm>(f => { dialogShown = true; f.Close(); });
                    form.DownloadFast(server.Url + "clip.mp4", false);
                    Assert.True(TestHost.WaitUntil(() => dialogShown, 30000));
                    form.Close();
                });
            }
        }

        [Fact]
        public void RunningDownloadPausesResumesWithARangeRequestCancelsAndIsRemoved()
        {
            // Random bytes with a fixed seed make a resume at the wrong offset show up in the byte
            // comparison, where all-zero content would hide it.
            byte[] big = new byte[2 << 20];
            new Random(7).NextBytes(big);
            using (TestServer server = new TestServer { ChunkDelay = 15 })
            {
                server.Files["big.mp4"] = big;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    KVDownloadTask task = KVDownloadTask.CreateInstance(server.Url + "big.mp4", null, 360, "mp4");
                    DownloadingPage.Instance.AddTask(task);
                    Assert.True(TestHost.WaitUntil(() => task.Progress > 10));
                    ((IBrowserPage)Row(task)).PauseTask();
                    Assert.True(TestHost.WaitUntil(() => ((ITaskItem)task).GetState() == ItemState.Paused));
                    // The partial file length at pause is the offset the resume must ask for.
                    long kept = new FileInfo(task.DestFileName).Length;
                    Assert.True(kept > 0 && kept < big.Length);
                    ((IBrowserPage)Row(task)).ResumeTask();
                    Assert.True(TestHost.WaitUntil(() => Tasks().OfType<DownloadedTask>().Any(), 30000));
                    Assert.Equal(big, File.ReadAllBytes(Tasks().OfType<DownloadedTask>().Single().FileName));
                    // The resume must send a range starting at the kept length, e.g. kept 524288
                    // gives "bytes=524288-".
                    Assert.Contains(server.Requests, r => r.EndsWith("bytes=" + kept + "-"));

                    KVDownloadTask second = KVDownloadTask.CreateInstance(server.Url + "big.mp4", null, 360, "mp4");
                    DownloadingPage.Instance.AddTask(second);
                    Assert.True(TestHost.WaitUntil(() => second.Progress > 10));
                    ((IBrowserPage)Row(second)).CancelTask();
                    Assert.True(TestHost.WaitUntil(() => ((ITaskItem)second).GetState() == ItemState.None));
                    // Cancelling deletes the partial file, not only the transfer.
                    Assert.False(File.Exists(second.DestFileName));
                    Row(second).Remove();
                    // After removal, only the finished first download remains listed.
                    Assert.Single(Tasks());

                    // the row's own button reads Cancel while the download runs, and cancels it
                    KVDownloadTask third = KVDownloadTask.CreateInstance(server.Url + "big.mp4", null, 360, "mp4");
                    DownloadingPage.Instance.AddTask(third);
                    Assert.True(TestHost.WaitUntil(() => third.Progress > 10));
                    GButton work = TestHost.Field<GButton>(Row(third), "btnWork");
                    Assert.Equal("Cancel", work.Text);
                    work.PerformClick();
                    Assert.True(TestHost.WaitUntil(() => ((ITaskItem)third).GetState() == ItemState.None));
                    form.Close();
                });
            }
        }

        [Fact]
        public void PlaylistPageOpensThePlaylistDialogAndTheTrialStopsItWithoutContinue()
        {
            using (TestServer server = new TestServer())
            {
                // The page links two media files, so the playlist dialog should list 2 items.
                server.Files["a.mp4"] = server.Files["b.mp4"] = Clip.Value;
                server.Add("list.html", "<html><title>My list</title><a href=\"a.mp4\">a</a> <a href=\"b.mp4\">b</a></html>");
                int listed = 0;
                // Starts true so the assert fails if the trial form never appears.
                bool continueShown = true;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    TestHost.When<SelectPlaylistForm>(f => TestHost.Field<GCustomListView>(f, "lvMedia").Items.Count > 0, f =>
                    {
                        listed = TestHost.Field<GCustomListView>(f, "lvMedia").Items.Count;
                        // The Continue button must be hidden on this trial form; Ignore closes it
                        // without going on.
                        TestHost.OnForm<TrialLimitForm>(t => { continueShown = TestHost.Field<GButton>(t, "btnContinue").Visible; t.DialogResult = DialogResult.Ignore; });
                        TestHost.Field<GButton>(f, "btnDownload").PerformClick();
                        f.Close();
                    });
                    form.DownloadFast(server.Url + "list.html", false);
                    // Waits for the dialog to be gone as well, so the empty task check runs after
                    // the trial has stopped the batch.
                    Assert.True(TestHost.WaitUntil(() => listed > 0 && Application.OpenForms.OfType<SelectPlaylistForm>().Count() == 0, 30000));
                    Assert.Empty(Tasks());
                    form.Close();
                });
                Assert.Equal(2, listed);
                Assert.False(continueShown);
            }
        }

        [Fact]
        public void FailedAnalysisShowsTheReasonMakesNoTaskAndKeepsTheUrlForFeedback()
        {
            using (TestServer server = new TestServer())
            {
                string status = null;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    TestHost.When<SelectMediaForm>(f => TestHost.Field<GLabel>(f, "lblStatus").Text.Contains("404"), f =>
                    {
                        status = TestHost.Field<GLabel>(f, "lblStatus").Text;
                        f.Close();
                    });
                    form.DownloadFast(server.Url + "gone.mp4", false);
                    Assert.True(TestHost.WaitUntil(() => status != null, 30000));
                    Assert.Empty(Tasks());
                    // The failed URL is kept so it can be sent as feedback.
                    Assert.Contains(server.Url + "gone.mp4", DownloadingPage.Instance.GetFailedUrlInfo());
                    form.Close();
                });
                Assert.StartsWith("Analyze failed", status);
            }
        }

        [Fact]
        public void NotEnoughDiskSpaceShowsTheWarningAndDisablesDownload()
        {
            using (TestServer server = new TestServer())
            {
                server.Files["clip.mp4"] = Clip.Value;
                // downloadEnabled starts true, so the wait below ends only once the dialog has
                // actually disabled the button.
                bool warned = false, downloadEnabled = true;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    TestHost.When<SelectMediaForm>(f => TestHost.Field<GCustomListBox>(f, "lbVideo").Items.Count > 0, f =>
                    {
                        GCustomListBox videos = TestHost.Field<GCustomListBox>(f, "lbVideo");
                        // A size of long.MaxValue / 4 exceeds any disk's free space, so selecting
                        // it must raise the warning.
                        videos.Items.Add(new MediaListItem(new YTBMediaInfo { Quality = 1080, Format = "mp4", Size = long.MaxValue / 4 }, 60, false));
                        videos.SelectedIndex = videos.Items.Count - 1;
                        warned = TestHost.Field<GLinkLabel>(f, "lblNoEnoughSpace").Visible;
                        downloadEnabled = TestHost.Field<GButton>(f, "btnDownload").Enabled;
                        f.Close();
                    });
                    form.DownloadFast(server.Url + "clip.mp4", false);
                    Assert.True(TestHost.WaitUntil(() => !downloadEnabled, 30000));
                    form.Close();
                });
                Assert.True(warned);
            }
        }

        [Fact]
        public void AfterTheLastDownloadTheChosenActionRunsOnceTheCountdownEnds()
        {
            using (TestServer server = new TestServer())
            {
                server.Files["clip.mp4"] = Clip.Value;
                StringWriter log = new StringWriter();
                // Trace.Listeners is process-wide, so the listener is removed once the run ends.
                TextWriterTraceListener listener = new TextWriterTraceListener(log);
                Trace.Listeners.Add(listener);
                bool countdown = false;
                TestHost.RunSta(() =>
                {
                    MainForm form = TestHost.ShowMainForm();
                    TaskControl taskControl = TestHost.Field<TaskControl>(DownloadingPage.Instance, "taskControl");
                    // chosen with the keyboard: Down to "Shutdown", then Enter
                    GCustomListBox tasks = TestHost.Field<GCustomListBox>(taskControl, "lbTask");
                    MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                    keyDown.Invoke(tasks, new object[] { new KeyEventArgs(Keys.Down) });
                    keyDown.Invoke(tasks, new object[] { new KeyEventArgs(Keys.Enter) });
                    // Answering OK ends the countdown at once instead of waiting it out.
                    TestHost.OnForm<TaskExecuteForm>(f => { countdown = true; f.DialogResult = DialogResult.OK; });
                    DownloadingPage.Instance.AddTask(KVDownloadTask.CreateInstance(server.Url + "clip.mp4", null, 240, "mp4"));
                    // The shutdown request is observed only through its trace line.
                    Assert.True(TestHost.WaitUntil(() => log.ToString().Contains("[PowerManager] Shutdown requested"), 30000));
                    form.Close();
                });
                Trace.Listeners.Remove(listener);
                Assert.True(countdown);
            }
        }
    }
}
