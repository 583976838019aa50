/*
 * Exercises the live-update flow of the main window against a TestServer. StartMain makes fresh
 * settings, writes the update URL template and empties the remembered check, ignore and download
 * values before showing the window. Answer serves the update XML at the path the program requests,
 * and for a newer version also a 200,000-byte installer. ClickCheck clicks Check for updates and
 * polls the new update window for a page or button state, StartAndWait covers the check made when
 * the window is created, and Finish disposes the windows and clears the URL override.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Syromex.LiveUpdate;
using WUL.Ctrls;
using Xunit;

namespace GarbeMex.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// 200,000 bytes take 13 of the server's 16384-byte writes, so a slowed download can be
        /// caught part-way.
        /// </summary>
        private static readonly byte[] Setup = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();

        /// <summary>The update XML's path once LiveUpdate.ini's template u/{0}/{1}/{2}.xml is filled (no e-mail registered).</summary>
        private static readonly string XmlPath = "u/" + AppSettings.ProductId + "/" + typeof(MainForm).Assembly.GetName().Version + "/.xml";

        /// <summary>Serves a newer version whose installer is at exe, or (exe null) the answer for the current version.</summary>
        private static void Answer(TestServer server, string exe)
        {
            // The installer is always at setup.exe, so an ExeUrl of missing/setup.exe gets a 404.
            server.Files["setup.exe"] = Setup;
            // With exe null, the news holds no version items and the program reports the current
            // version as latest. Otherwise it offers 9.10.0 with an ExeUrl on this server and
            // regkey code RK1, which the download test expects to see recorded.
            server.Add(XmlPath, exe == null ? "<LiveUpdate><WhatNews /></LiveUpdate>" : "<LiveUpdate><ExeUrl>" + server.Url + exe + "</ExeUrl><RegkeyCode>RK1</RegkeyCode>"
                + "<WhatNews><Item><Version>9.10.0</Version><Text>Faster downloads\nNew formats</Text></Item></WhatNews></LiveUpdate>");
        }

        [Fact]
        public void HelpMenuCheckShowsWhatsNewTheLatestVersionOrTheFailure()
        {
            using (TestServer server = new TestServer())
            {
                // Texts are copied out here because the windows are disposed before the assertions
                // run.
                string[] seen = new string[4];
                TestHost.RunSta(() =>
                {
                    MainForm main = StartMain(server.Url, false);
                    Answer(server, "setup.exe");
                    UpdateMainForm form = ClickCheck(main, f => Page(f) == "whatsNewPage");
                    // The news text sits in a TextBox inside the browser control of the news
                    // panel.
                    seen[0] = Find<GPanel>(form, "whatsNewPanel").Controls.OfType<GWebBrowser>().Single().Controls.OfType<TextBox>().Single().Text;
                    Answer(server, null);
                    seen[1] = Find<GLabel>(ClickCheck(main, f => Page(f) == "InforPage"), "lblInformation").Text;
                    // A cut-off XML body makes the check fail, which shows as the close button
                    // reading OK.
                    server.Add(XmlPath, "<LiveUpdate><ExeUrl>");
                    seen[2] = Find<GLabel>(ClickCheck(main, f => Find<GButton>(f, "btnClose1").Text == "OK"), "lblProgressMsg").Text;
                    // Creating and disposing a server at once leaves a URL on a port with no
                    // listener, so the request itself fails.
                    TestServer down = new TestServer();
                    down.Dispose();
                    AppConfig.IniConfig.WriteValue(ConfigKeys.OverrideSection, ConfigKeys.UpdateUrl, down.Url + "u/{0}/{1}/{2}.xml");
                    seen[3] = Find<GLabel>(ClickCheck(main, f => Find<GButton>(f, "btnClose1").Text == "OK"), "lblProgressMsg").Text;
                    Finish(main);
                });
                // The \n in the served Text must come back as \r\n, after a "Version 9.10.0:"
                // heading.
                Assert.Contains("Version 9.10.0:\r\nFaster downloads\r\nNew formats", seen[0]);
                Assert.StartsWith("You have the latest version now.", seen[1]);
                Assert.StartsWith("Update failed.", seen[2]);
                Assert.StartsWith("Update failed.", seen[3]);
            }
        }

        [Fact]
        public void AutomaticCheckAtStartShowsOnlyNewsAndIgnoreUpdateSilencesIt()
        {
            using (TestServer server = new TestServer())
            {
                bool ignored = false;
                TestHost.RunSta(() =>
                {
                    Answer(server, null);
                    // With no newer version, the check made at start opens no visible update
                    // window.
                    Assert.Null(StartAndWait(server, false));
                    Answer(server, "setup.exe");
                    UpdateMainForm form = StartAndWait(server, false);
                    GCheckBox ignore = Find<GCheckBox>(form, "btnVersion");
                    Assert.True(ignore.Visible);
                    // Ticking the box and closing the window stores IgnoreUpdate in the main
                    // section, which is read back and passed to the third start.
                    ignore.Checked = true;
                    form.Close();
                    ignored = AppConfig.IniConfig.ReadBool(ConfigKeys.MainSection, ConfigKeys.IgnoreUpdate, false);
                    // With IgnoreUpdate set, a request is still sent, since StartAndWait waits for
                    // one, yet no window may show.
                    Assert.Null(StartAndWait(server, ignored));
                });
                Assert.True(ignored);
                // After the checks at start, the settings must not report another check as due.
                Assert.False(AppConfig.IsUpdateCheckDue(AppSettings.Instance.GetUpdateSettings()));
            }
        }

        [Fact]
        public void UpdateNowDownloadsTheFileRecordsItAndRemovesItOnErrorOrCancel()
        {
            using (TestServer server = new TestServer())
            {
                // The installer is saved in the system temp folder under its served name, and that
                // path is what DownloadedFile must record.
                string target = Path.Combine(Path.GetTempPath(), "setup.exe");
                byte[] downloaded = null;
                string[] recorded = null;
                string error = null;
                bool[] removed = new bool[2];
                TestHost.RunSta(() =>
                {
                    MainForm main = StartMain(server.Url, false);
                    Answer(server, "setup.exe");
                    UpdateMainForm form = ClickCheck(main, f => Page(f) == "whatsNewPage");
                    // Armed before the click; the message box shown after the download is
                    // cancelled, and the downloaded file stays on disk to be read.
                    TestHost.OnForm<MessageForm>(box => box.CancelButton.PerformClick());
                    Find<GButton>(form, "btnSetUp").PerformClick();
                    // Polls until the ini holds a DownloadedFile value, then reads the file and
                    // the three recorded values.
                    Assert.True(TestHost.WaitUntil(() => AppConfig.IniConfig.ReadValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedFile, "") != ""));
                    downloaded = File.ReadAllBytes(target);
                    recorded = new[] { ConfigKeys.DownloadedFile, ConfigKeys.DownloadedVersion, ConfigKeys.RegkeyCode }.Select(k => AppConfig.IniConfig.ReadValue(ConfigKeys.UpdateSection, k, "")).ToArray();

                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedVersion, string.Empty);
                    Answer(server, "missing/setup.exe");
                    form = ClickCheck(main, f => Page(f) == "whatsNewPage");
                    // The failed download brings up a message box, whose text is kept before it is
                    // accepted; the window must then close and the file must be gone.
                    TestHost.OnForm<MessageForm>(box => { error = Find<GLabel>(box, "lblMessage").Text; box.AcceptButton.PerformClick(); });
                    Find<GButton>(form, "btnSetUp").PerformClick();
                    removed[0] = TestHost.WaitUntil(() => form.IsDisposed && !File.Exists(target));

                    Answer(server, "setup.exe");
                    // A 500 ms pause after each 16 KB keeps the 13-chunk download running for
                    // several seconds.
                    server.ChunkDelay = 500;
                    form = ClickCheck(main, f => Page(f) == "whatsNewPage");
                    Find<GButton>(form, "btnSetUp").PerformClick();
                    // Waits until the file exists and progress is above zero, so the close lands
                    // mid-download.
                    Assert.True(TestHost.WaitUntil(() => File.Exists(target) && Find<GProgressBar>(form, "progressBar").Value > 0));
                    // Closing during the download asks for confirmation; accepting it must dispose
                    // the window and remove the partial file.
                    TestHost.OnForm<MessageForm>(box => box.AcceptButton.PerformClick());
                    Find<GButton>(form, "btnClose1").PerformClick();
                    removed[1] = TestHost.WaitUntil(() => form.IsDisposed && !File.Exists(target));
                    Finish(main);
                });
                Assert.Equal(Setup, downloaded);
                Assert.StartsWith("Failed to download file.", error);
                Assert.Equal(new[] { true, true }, removed);
                // The first download must have recorded the target path, the served version and
                // the regkey code from the XML.
                Assert.Equal(new[] { target, "9.10.0", "RK1" }, recorded);
            }
        }

        [Fact]
        public void XmlGivesTheUrlsAndTheVersionsNewestFirst()
        {
            XmlDocument xml = new XmlDocument();
            // Unknown elements such as Other are skipped, the version items keep the XML order,
            // and with no ExeUrl element GetExeUrl returns null.
            xml.LoadXml("<R><BuyUrl>http://buy</BuyUrl><Other /><WhatNews><A><Version>2.0</Version><Text>b</Text></A><B><Version>1.5</Version><Text>a</Text></B></WhatNews></R>");
            UpdateInfo info = new UpdateInfo();
            info.LoadFromXml(xml.DocumentElement);
            Assert.Equal("2.0", info.GetLatestVersion());
            Assert.Equal(new[] { "2.0", "1.5" }, info.GetVersionItems().Select(i => i.Version));
            Assert.Equal("http://buy", info.GetBuyUrl());
            Assert.Null(info.GetExeUrl());
        }

        [Fact]
        public void VersionsCompareByNumberAndNoVersionIsOldest()
        {
            // Parts compare as numbers, so 7.10 is newer than 7.9, and an empty version is older
            // than any other.
            Assert.True(UpdateMainForm.CompareVersions("7.10", "7.9") > 0);
            Assert.True(UpdateMainForm.CompareVersions("", "1.0.0.0") < 0);
            Assert.Equal(0, UpdateMainForm.CompareVersions("1.2.3", "1.2.3"));
        }

        /// <summary>A main window as AppStartup makes it, with LiveUpdate.ini pointed at the test server.</summary>
        private static MainForm StartMain(string url, bool autoCheck, bool ignore = false)
        {
            AppSettings settings = TestHost.NewSettings();
            settings.GetGeneralSettings().SetShowQuitHint(false);
            settings.GetUpdateSettings().SetAutoCheck(autoCheck);
            AppConfig.IniConfig.WriteValue(ConfigKeys.OverrideSection, ConfigKeys.UpdateUrl, url + "u/{0}/{1}/{2}.xml");
            AppConfig.IniConfig.WriteBool(ConfigKeys.MainSection, ConfigKeys.IgnoreUpdate, ignore);
            // LastCheck and both download entries are emptied, so values written by an earlier
            // test do not carry over.
            AppConfig.IniConfig.WriteValue(ConfigKeys.MainSection, ConfigKeys.LastCheck, string.Empty);
            AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedVersion, string.Empty);
            AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedFile, string.Empty);
            MainForm main = new MainForm();
            TestHost.SetMainForm(main);
            main.Show();
            // Mono's WindowsFormsSynchronizationContext posts through one control made on the first window thread of the
            // process (another test's, gone by now); the program has one window thread, so point it at this one.
            typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, main);
            return main;
        }

        /// <summary>Starts the main window with the automatic check on; returns the update window that came up, if any.</summary>
        private static UpdateMainForm StartAndWait(TestServer server, bool ignore)
        {
            // The count taken before the start lets the wait below see the request this start
            // sends, not an earlier one.
            int before = server.Requests.Count;
            MainForm main = StartMain(server.Url, true, ignore);
            Assert.True(TestHost.WaitUntil(() => server.Requests.Count > before));
            // A condition that never holds turns WaitUntil into a 1.5 s pump of the message loop,
            // giving an update window time to open.
            TestHost.WaitUntil(() => false, 1500);
            // Any update window that opened stays open after the main window is disposed, and is
            // returned.
            main.Dispose();
            return Application.OpenForms.OfType<UpdateMainForm>().SingleOrDefault(f => f.Visible);
        }

        private static void Finish(MainForm main)
        {
            foreach (UpdateMainForm form in Application.OpenForms.OfType<UpdateMainForm>().ToArray())
            {
                form.Dispose();
            }
            main.Dispose();
            AppConfig.IniConfig.WriteValue(ConfigKeys.OverrideSection, ConfigKeys.UpdateUrl, string.Empty);
        }

        private static UpdateMainForm ClickCheck(MainForm main, Func<UpdateMainForm, bool> until)
        {
            // Earlier update windows are closed first, so Last below picks the one this click
            // opens.
            foreach (UpdateMainForm old in Application.OpenForms.OfType<UpdateMainForm>().ToArray())
            {
                old.Close();
            }
            ToolStripMenuItem help = (ToolStripMenuItem)main.MainMenuStrip.Items[0];
            help.DropDownItems.OfType<ToolStripItem>().Single(i => i.Text == "Check for updates").PerformClick();
            // The window is already listed right after the click; until is then polled on it.
            UpdateMainForm form = Application.OpenForms.OfType<UpdateMainForm>().Last();
            Assert.True(TestHost.WaitUntil(() => until(form)));
            return form;
        }

        private static string Page(UpdateMainForm form)
        {
            return Find<GWizardControl>(form, "pageControl").ActivePage.Name;
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            // Controls.Find searches nested controls too, and Single fails unless exactly one
            // control has the name.
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
