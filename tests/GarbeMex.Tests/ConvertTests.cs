/*
 * Drives the Convert page end to end on small clips that TestHost makes with ffmpeg, then checks
 * the results with ffprobe. Five of the tests run on an STA thread through TestHost.RunSta. They
 * open the main window with ShowMain, add files to the ConvertingPage singleton and read its rows
 * from a private list box through TestHost.Field. Modal dialogs are answered by handlers
 * registered with TestHost.OnForm, so each handler must be set up before the call that shows its
 * form. The format catalogue is loaded once in the static constructor, while its data files are
 * briefly copied beside the exe, and every test shares it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using GarbeMex.Convert;
using GarbeMex.Dialogs;
using GarbeMex.Download;
using GarbeMex.Format;
using GarbeMex.Register;
using WUL.Ctrls;
using Xunit;

namespace GarbeMex.Tests
{
    /// <summary>The Convert page, the format dialog, the trial cut and the ffmpeg-backed converter, on clips made with ffmpeg.</summary>
    public class ConvertTests
    {
        static ConvertTests()
        {
            // The catalogue's data files exist beside the exe only for the length of this call, so
            // loading must happen inside it.
            BesideTheExe(() => FormatCatalog.Instance.EnsureLoaded());
        }

        /// <summary>Runs act while the catalogue files lie beside the running exe (the test host here), where the catalogue reads them.</summary>
        private static void BesideTheExe(Action act)
        {
            // Only these two files are copied and later deleted.
            string[] names = { "Profile.dat", "Format.dat" };
            foreach (string name in names)
            {
                // The source is the test output folder and the target is the folder AppHelpers
                // reports; overwrite is true so a copy left over from an earlier run does not make
                // File.Copy throw.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(AppHelpers.GetAppFolder(), name), true);
            }
            try
            {
                act();
            }
            finally
            {
                // Deletion sits in finally, so the copies are gone after act returns or throws.
                foreach (string name in names)
                {
                    File.Delete(Path.Combine(AppHelpers.GetAppFolder(), name));
                }
            }
        }

        [Fact]
        public void AddedFilesBecomeRowsShowingTheirMediaInfo()
        {
            // Both clips are 3 seconds long, which is what the duration label below is compared
            // with.
            string video = TestHost.MakeMedia("clip.mp4", 3), audio = TestHost.MakeMedia("tone.mp3", 3);
            string loading = null;
            ConvertItem[] rows = null;
            TestHost.RunSta(() =>
            {
                using (MainForm main = ShowMain())
                {
                    // Registered before AddFiles so the handler is waiting when the import form
                    // appears; its title is captured here and asserted after RunSta returns.
                    TestHost.OnForm<ImportDataForm>(form => loading = TestHost.Field<GLabel>(form, "lblTitle").Text);
                    ConvertingPage.Instance.AddFiles(new[] { video, audio });
                    rows = Rows();
                    // The video row shows the name without its extension, a 3-second duration, the
                    // container in upper case and the size as width * height.
                    Assert.Equal(new[] { "clip", "00:00:03", "MP4", "320 * 240" }, Labels(rows[0], "lblTitle", "lblDuration", "lblFormat", "lblResolution"));
                    // An audio file gets an empty resolution label and, below, no thumbnail image.
                    Assert.Equal(new[] { "tone", "MP3", "" }, Labels(rows[1], "lblTitle", "lblFormat", "lblResolution"));
                    Assert.NotNull(TestHost.Field<GImage>(rows[0], "imgThumb").Image);
                    Assert.Null(TestHost.Field<GImage>(rows[1], "imgThumb").Image);
                }
            });
            Assert.Equal("Loading data!", loading);
        }

        [Fact]
        public void StartChoosesTheFormatAndATrialCopyGetsTheFirstThird()
        {
            // A 6-second source: the trial copy keeps the first third, so AssertMedia below
            // expects about 2 seconds.
            string video = TestHost.MakeMedia("clip.mp4", 6);
            int preselected = 0;
            ConvertTaskItem task = null;
            TestHost.RunSta(() =>
            {
                using (MainForm main = ShowMain())
                {
                    ConvertingPage.Instance.AddFiles(new[] { video });
                    ConvertItem row = Rows()[0];
                    // The task is taken before the start so its state can still be polled after
                    // the dialogs have closed.
                    task = (ConvertTaskItem)((IBrowserPage)row).GetTaskItem();
                    // The handler records the format the dialog preselects and then presses OK;
                    // the value is compared after the window is gone.
                    AnswerFormatDialog(form => preselected = form.FormatID);
                    // The format dialog is modal, so the handler registered above runs inside this
                    // call.
                    row.OnStartClicked();
                    Assert.True(TestHost.WaitUntil(() => ((ITaskItem)task).GetState() == ItemState.Success, 60000));
                }
            });
            Assert.Equal(1025, preselected);
            // Choosing in the dialog also stores the format ID, as text, as the recent format in
            // the general settings.
            Assert.Equal("1025", AppSettings.Instance.GetGeneralSettings().GetRecentUseFormat());
            // The output keeps the source name and goes to the converted-files folder from the
            // path settings.
            string output = Path.Combine(AppSettings.Instance.GetPathSettings().GetConvertedSavePath(), "clip.mp4");
            Assert.Equal(output, ((ITaskItem)task).GetMediaInfo().GetName());
            // 2 seconds is a third of the 6-second source.
            AssertMedia(output, "mov,mp4", 2, "h264", "aac");
        }

        [Fact]
        public void ARowPausesResumesCancelsAndConvertsAgainUnderANewName()
        {
            // A 60-second source keeps the conversion running long enough to pause and resume it
            // midway; a third of it, about 20 seconds, is kept at the end.
            string video = TestHost.MakeMedia("long.mp4", 60);
            TestHost.RunSta(() =>
            {
                using (MainForm main = ShowMain())
                {
                    ConvertingPage.Instance.AddFiles(new[] { video });
                    ConvertItem row = Rows()[0];
                    // The format ID is set on the task itself, so StartTask runs with no format
                    // dialog to answer.
                    ITaskItem task = ((IBrowserPage)row).GetTaskItem();
                    ((ConvertTaskItem)task).FormatID = 1025;
                    string first = Path.Combine(AppSettings.Instance.GetPathSettings().GetConvertedSavePath(), "long.mp4");
                    ((IBrowserPage)row).StartTask();
                    // Waiting for the progress bar to move also means the output file exists
                    // before its length is read.
                    Assert.True(TestHost.WaitUntil(() => TestHost.Field<GProgressBar>(row, "progress").Value > 0));
                    ((IBrowserPage)row).PauseTask();
                    Assert.Equal(ItemState.Paused, task.GetState());
                    long size = new FileInfo(first).Length;
                    // WaitUntil with a condition that is never true serves as a timed wait, here 1
                    // second; an unchanged length shows nothing was written while paused.
                    TestHost.WaitUntil(() => false, 1000);
                    Assert.Equal(size, new FileInfo(first).Length);
                    // On a paused row the work button resumes the task, and the file grows again.
                    TestHost.Field<GButton>(row, "btnWork").PerformClick();
                    Assert.Equal(ItemState.Working, task.GetState());
                    Assert.True(TestHost.WaitUntil(() => new FileInfo(first).Length > size));
                    // On a working row the same button cancels, and the state returns to None
                    // rather than Paused.
                    TestHost.Field<GButton>(row, "btnWork").PerformClick();
                    Assert.Equal(ItemState.None, task.GetState());
                    // A 1.5-second wait lets the stopped conversion finish its last writes before
                    // the size is sampled for the no-growth check.
                    TestHost.WaitUntil(() => false, 1500);
                    size = new FileInfo(first).Length;
                    TestHost.WaitUntil(() => false, 1000);
                    Assert.Equal(size, new FileInfo(first).Length);
                    ((IBrowserPage)row).StartTask();
                    // Starting again after the cancel does not overwrite the first output: the new
                    // file takes the " (1)" suffix.
                    Assert.True(TestHost.WaitUntil(() => task.GetState() == ItemState.Success, 90000));
                    Assert.EndsWith("long (1).mp4", task.GetMediaInfo().GetName());
                    AssertMedia(task.GetMediaInfo().GetName(), "mov,mp4", 20, "h264", "aac");
                }
            });
        }

        [Fact]
        public void ConvertingADownloadUsesTheAutoConvertFormatAndWritesBesideIt()
        {
            // The clip is copied into the downloaded-files folder so the DownloadItem refers to a
            // file inside it.
            string song = TestHost.MakeMedia("song.mp4", 6), download = null;
            int preselected = 0;
            TestHost.RunSta(() =>
            {
                using (MainForm main = ShowMain())
                {
                    download = Path.Combine(AppSettings.Instance.GetPathSettings().GetDownloadedSavePath(), "song.mp4");
                    File.Copy(song, download);
                    DownloadItem downloaded = new DownloadItem(new DownloadedTask(new LocalMediaInfo(download)));
                    // Subscribing MainForm.OnItemOperation to the item's event is what lets
                    // RequestConvert reach the main window and switch pages.
                    downloaded.OperaterNotifyEvent += main.OnItemOperation;
                    main.ShowPage(PageType.Download);
                    AnswerFormatDialog(form => preselected = form.FormatID);
                    ((IBrowserPage)downloaded).RequestConvert();
                    // The request switches the window to the Convert page and adds the download as
                    // its first row.
                    Assert.Equal(PageType.Convert, main.GetCurrentPage());
                    ITaskItem task = ((IBrowserPage)Rows()[0]).GetTaskItem();
                    Assert.True(TestHost.WaitUntil(() => task.GetState() == ItemState.Success, 60000));
                }
            });
            // The preselected format here differs from the 1025 seen when a file is added on the
            // Convert page.
            Assert.Equal(10031, preselected);
            // The output lies beside the download, with the same name and an .mp3 extension; 2
            // seconds is a third of the 6-second source.
            AssertMedia(Path.ChangeExtension(download, ".mp3"), "mp3", 2, "mp3");
        }

        [Fact]
        public void AFileThatIsNotMediaFailsWithTheReasonLoggedAndCanBeRetried()
        {
            // A 16-byte text file with a media extension still becomes a row, with a zero duration
            // and a size of 16 B.
            string broken = Path.Combine(TestHost.NewFolder(), "broken.mp4");
            File.WriteAllText(broken, "not media at all");
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            // The listener collects everything written through Trace while the conversion runs,
            // including the converter's failure messages.
            Trace.Listeners.Add(listener);
            try
            {
                TestHost.RunSta(() =>
                {
                    using (MainForm main = ShowMain())
                    {
                        ConvertingPage.Instance.AddFiles(new[] { broken });
                        ConvertItem row = Rows()[0];
                        Assert.Equal(new[] { "broken", "00:00:00", "16 B", "MP4" }, Labels(row, "lblTitle", "lblDuration", "lblSize", "lblFormat"));
                        ITaskItem task = ((IBrowserPage)row).GetTaskItem();
                        ((ConvertTaskItem)task).FormatID = 1025;
                        task.Start();
                        Assert.True(TestHost.WaitUntil(() => task.GetState() == ItemState.Failed));
                        // On a failed row the work button runs the task again; the second run
                        // shows up as a second "Convert failed" entry in the trace.
                        TestHost.Field<GButton>(row, "btnWork").PerformClick();
                        Assert.True(TestHost.WaitUntil(() => task.GetState() == ItemState.Failed && CountOf(trace, "Convert failed") == 2));
                    }
                });
            }
            finally
            {
                // Removed in finally so the listener collects nothing from later tests.
                Trace.Listeners.Remove(listener);
            }
            // The reason logged is ffmpeg's own message for input it cannot parse.
            Assert.Contains("Invalid data found when processing input", trace.ToString());
        }

        [Fact]
        public void EveryCatalogueFormatConvertsWithItsOwnStreams()
        {
            // Uses fresh settings and no window; each conversion goes through a task directly.
            TestHost.NewSettings();
            string clip = TestHost.MakeMedia("clip.mp4", 3);
            FormatCatalog catalog = FormatCatalog.Instance;
            // Every category must have at least one format pointing at it through CateID.
            Assert.All(catalog.Categories, c => Assert.Contains(catalog.Formats, f => f.CateID == c.Id));
            Assert.NotNull(catalog.FindFormat(1025));
            Assert.NotNull(catalog.FindFormat(10031));
            // A second catalogue loaded from the same files holds as many formats as the shared
            // instance.
            BesideTheExe(() => Assert.Equal(catalog.Formats.Count, new FormatCatalog().Formats.Count));
            foreach (TFormatItem format in catalog.Formats)
            {
                // A new task for each format, so every conversion starts from the source clip's
                // media info.
                ConvertTaskItem task = new ConvertTaskItem(new LocalMediaInfo(clip));
                string output = Convert(task, format.ID);
                Assert.EndsWith(format.FormatExt, output);
                // HasVideo must match whether ffprobe reports a video stream in the output.
                Assert.Equal(format.HasVideo, Probe(output).Contains("codec_type=video"));
                if (format.ID == 1025)
                {
                    // the same task converted again to an audio format keeps no video settings
                    Assert.DoesNotContain("codec_type=video", Probe(Convert(task, 10031)));
                }
            }
        }

        [Fact]
        public void FormatDialogOpensWithFewCategoriesAndKeepsAChoiceMadeWithTheKeyboard()
        {
            TestHost.NewSettings();
            List<ProfileCategory> categories = FormatCatalog.Instance.Categories;
            List<ProfileCategory> all = categories.ToList();
            int formatId = 0;
            bool merge, chosen = true;
            TestHost.RunSta(() =>
            {
                // no recent format and only two categories
                categories.RemoveRange(2, categories.Count - 2);
                try
                {
                    // This first dialog is closed without a choice; it only has to open with just
                    // two categories and no recent format.
                    TestHost.OnForm<FormatPanelForm>(form => form.Close());
                    FormatPanelForm.SelectFormatDialog(out formatId, 0, out merge);
                }
                finally
                {
                    // Restored in finally because Categories is the shared catalogue's own list,
                    // which other tests read.
                    categories.Clear();
                    categories.AddRange(all);
                }
                TestHost.OnForm<FormatPanelForm>(form =>
                {
                    GPhotoView formats = TestHost.Field<GPhotoView>(form, "pvFormats");
                    // OnKeyDown is protected, so a Right arrow key is sent to the format view
                    // through reflection; the assertions below show it moves the selection from
                    // 1025 to 10031.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(formats, new object[] { new KeyEventArgs(Keys.Right) });
                    TestHost.Field<GButton>(form, "BtnOk").PerformClick();
                });
                // The handler above is already registered when this modal dialog opens with 1025
                // preselected.
                chosen = FormatPanelForm.SelectFormatDialog(out formatId, 1025, out merge);
            });
            Assert.True(chosen);
            Assert.Equal(10031, formatId);
            // A choice made with the keyboard is also stored as the recent format.
            Assert.Equal("10031", AppSettings.Instance.GetGeneralSettings().GetRecentUseFormat());
        }

        [Fact]
        public void AFormatKeepsResolutionAndBitrateToItsChosenCodec()
        {
            XmlDocument xml = new XmlDocument();
            // Two video entries for different codecs and sizes, and one audio entry whose codec is
            // AAC while the default is MP3.
            xml.LoadXml("<FormatInfo><VideoEnc defVideoFourCC='H264' defResolution='1280*720'>"
                + "<EncParam VideoFourCC='H264' Resolution='1280*720' defVideoBitrate='2000' defFrameRate='30'/>"
                + "<EncParam VideoFourCC='XVID' Resolution='1920*1080' defVideoBitrate='5000' defFrameRate='25'/></VideoEnc>"
                + "<AudioEnc defAudioFourCC='MP3' defChannel='2'><EncParam AudioFourCC='AAC' Channel='2' defSampleRate='48000' defAudioBitrate='192'/></AudioEnc></FormatInfo>");
            TFormatItem format = new TFormatItem();
            format.LoadVideoInfo(xml.DocumentElement.ChildNodes[0]);
            format.LoadAudioInfo(xml.DocumentElement.ChildNodes[1]);
            // a size nearer another codec's entry still takes the chosen codec's defaults
            format.ApplyVideoParams("H264", "1920*1080");
            // The entry's 2000 becomes 2000000, so the stored bitrate is the entry's value times
            // 1000.
            Assert.Equal(2000000, format.VideoBitRate);
            // a size only another codec offers is not chosen
            format.SelResolution = "1920*1080";
            Assert.Equal(new Size(1280, 720), format.VideoSize);
            // no audio entry of the default codec: no bitrate, and no error
            Assert.Equal(0, format.AudioBitRate);
        }

        /// <summary>The main window on its Convert page, with no update check at the start.</summary>
        private static MainForm ShowMain()
        {
            // NewSettings gives fresh settings; the automatic update check is turned off so no
            // update dialog opens during the test.
            TestHost.NewSettings().GetUpdateSettings().SetAutoCheck(false);
            // With the quit hint off, disposing the window at the end of a test opens no extra
            // box.
            AppSettings.Instance.GetGeneralSettings().SetShowQuitHint(false);
            MainForm main = new MainForm();
            TestHost.SetMainForm(main);
            main.Show();
            main.ShowPage(PageType.Convert);
            return main;
        }

        /// <summary>
        /// Sets the format, starts the task, waits up to 30 seconds and returns the output path; in
        /// this class the name hides System.Convert.
        /// </summary>
        private static string Convert(ConvertTaskItem task, int formatId)
        {
            task.FormatID = formatId;
            ((ITaskItem)task).Start();
            // The failure message names the format that did not finish.
            Assert.True(TestHost.WaitUntil(() => ((ITaskItem)task).GetState() == ItemState.Success, 30000), "format " + formatId);
            return ((ITaskItem)task).GetMediaInfo().GetName();
        }

        /// <summary>Picks the preselected format and goes on past the trial notice.</summary>
        private static void AnswerFormatDialog(Action<FormatPanelForm> seen)
        {
            TestHost.OnForm<FormatPanelForm>(form =>
            {
                seen(form);
                // The trial handler is registered inside the format dialog's handler, so it is
                // waiting when pressing OK brings up the trial notice.
                TestHost.OnForm<TrialLimitForm>(trial => TestHost.Field<GButton>(trial, "btnContinue").PerformClick());
                TestHost.Field<GButton>(form, "BtnOk").PerformClick();
            });
        }

        private static ConvertItem[] Rows()
        {
            // lbTasks is a private field of the page; its items are the row controls in list
            // order.
            return TestHost.Field<GCustomListBox>(ConvertingPage.Instance, "lbTasks").Items.Cast<ConvertItem>().ToArray();
        }

        private static string[] Labels(ConvertItem row, params string[] names)
        {
            return names.Select(name => TestHost.Field<GLabel>(row, name).Text).ToArray();
        }

        private static int CountOf(StringWriter trace, string text)
        {
            // Splitting on the text gives one more piece than there are matches: a trace
            // containing "Convert failed" twice splits into 3 pieces, so the count is 2.
            return trace.ToString().Split(new[] { text }, StringSplitOptions.None).Length - 1;
        }

        internal static string Probe(string file)
        {
            // nw=1 prints each entry as key=value on its own line with no section wrappers, which
            // the Contains checks and the duration parse depend on.
            Process ffprobe = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries format=format_name,duration:stream=codec_type,codec_name,bit_rate -of default=nw=1 \"" + file + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Standard output is read to the end before WaitForExit, so ffprobe cannot stall on a
            // full pipe.
            string output = ffprobe.StandardOutput.ReadToEnd();
            ffprobe.WaitForExit();
            return output;
        }

        /// <summary>Container, codecs, and a duration within a second above the expected one (the cut ends on a per-cent step).</summary>
        private static void AssertMedia(string file, string format, double seconds, params string[] codecs)
        {
            string probe = Probe(file);
            Assert.Contains("format_name=" + format, probe);
            Assert.All(codecs, codec => Assert.Contains("codec_name=" + codec, probe));
            // Only the format section's duration is requested, so the first duration= line is it;
            // the invariant culture reads the decimal point the same on every locale.
            double duration = double.Parse(probe.Split('\n').First(l => l.StartsWith("duration=")).Substring(9), System.Globalization.CultureInfo.InvariantCulture);
            // For 2 expected seconds, any value from 1.8 to 3.0 is accepted.
            Assert.InRange(duration, seconds - 0.2, seconds + 1);
        }
    }
}
