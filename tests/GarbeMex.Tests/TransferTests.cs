/*
 * Drives the Transfer page of the main window against a phone that is a temporary folder. The test
 * writes a word into the file named by GARBEMEX_PHONE_STATE to set the phone's connection state.
 * OnTransferPage shows the window on an STA thread, switches to the Transfer page and hands the
 * window and its private transferPage to the test body. The body changes the state word and polls
 * which connect, guide or error page is shown, what the waiting list holds, what lands in the
 * folder and how the Transfer count moves. The last tests call MediaHelper directly for storage
 * choice and conversion rules.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GarbeMex.Register;
using UI.Connection;
using WUL.Ctrls;
using Xunit;
using ZALRELIN.Device;

namespace GarbeMex.Tests
{
    /// <summary>Transfer to a phone: the stand-in phone is a temporary folder, its state a file the test writes.</summary>
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own phone folder; the
        /// folder's name appears in the connected text.
        /// </summary>
        private readonly string phone = TestHost.NewFolder();
        private readonly string state = Path.Combine(TestHost.NewFolder(), "state");

        public TransferTests()
        {
            // The variable is process-wide and Dispose clears it; TestHost turns off parallel test
            // runs, so no other test sees it meanwhile.
            Environment.SetEnvironmentVariable("GARBEMEX_PHONE_STATE", state);
            // Every test starts connected unless it writes another word before connecting.
            State("connected");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GARBEMEX_PHONE_STATE", null);
        }

        private void State(string word)
        {
            File.WriteAllText(state, word);
        }

        /// <summary>
        /// A phone folder named abc gives "abc is connected.", the text the connecting page's state
        /// label shows at the end.
        /// </summary>
        private string Connected => Path.GetFileName(phone) + " is connected.";

        /// <summary>The main window with its Transfer page, as the program shows it.</summary>
        private static void OnTransferPage(Action<MainForm, DeviceMainPage> act)
        {
            TestHost.RunSta(() =>
            {
                MainForm main = TestHost.ShowMainForm();
                main.ShowPage(PageType.Transfer);
                try
                {
                    act(main, TestHost.Field<DeviceMainPage>(main, "transferPage"));
                }
                finally
                {
                    // The window is closed even when act throws, so a failed assertion leaves
                    // nothing open for RunSta to clean.
                    main.Close();
                }
            });
        }

        /// <summary>The page the Transfer page shows now (inside the connect page while a phone is plugged).</summary>
        private static Control Shown(DeviceMainPage page)
        {
            ConnectPage connect = TestHost.Field<ConnectPage>(page, "connectPage");
            // While a phone is plugged, the connect page exists and owns devicePages; otherwise
            // the Transfer page's own devicePages is read.
            return TestHost.Field<GPageControl>((object)connect ?? page, "devicePages").ActivePage;
        }

        private static string StateText(DeviceMainPage page)
        {
            ConnectingPage connecting = Shown(page) as ConnectingPage;
            // Null while another page is shown, so waits on the connected text keep polling
            // through guide and error pages.
            return connecting == null ? null : TestHost.Field<GLabel>(connecting, "lblState").Text;
        }

        private static void WaitFor<T>(DeviceMainPage page)
        {
            // On timeout, the message names the page that was shown.
            Assert.True(TestHost.WaitUntil(() => Shown(page) is T), "shown: " + Shown(page));
        }

        [Fact]
        public void ARowSentToTransferWaitsOnTheWelcomePage()
        {
            string file = TestHost.MakeMedia("song.mp3");
            OnTransferPage((main, page) =>
            {
                BaseItem row = new BaseItem(new TaskItem(file));
                // Wiring the row's event to the main window lets RequestTransfer switch to the
                // Transfer page and add the file to its waiting list.
                row.OperaterNotifyEvent += main.OnItemOperation;
                ((IBrowserPage)row).RequestTransfer();
                WelcomePage welcome = TestHost.Field<WelcomePage>(page, "welcomePage");
                Assert.Equal(PageType.Transfer, main.GetCurrentPage());
                Assert.Equal("1 item(s) are waiting to be transferred to your device.", TestHost.Field<GLinkLabel>(welcome, "lkWaitInfo").Text);
                Assert.True(TestHost.Field<GPanel>(welcome, "pnlWaitInfo").Visible);
                PointEventArgs asked = null;
                page.ExtendedEvent += (sender, e) => asked = e;
                // The private link handler is called by reflection with a null sender; it must
                // raise ExtendedEvent and leave the file waiting.
                welcome.GetType().GetMethod("lkWaitInfo_LinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(welcome, new object[] { null, new GLinkLabelLinkClickedEventArgs() });
                Assert.NotNull(asked);
                Assert.Equal(new[] { file }, page.GetWaitingItems());
            });
        }

        [Fact]
        public void APluggedPhoneConnectsWithStepsAndProgress()
        {
            OnTransferPage((main, page) =>
            {
                page.ShowConnectingPage(new DeviceConnection(phone, MobilePlatformID.Android));
                bool stepShown = false;
                Assert.True(TestHost.WaitUntil(() =>
                {
                    // The driver step shows only briefly, so every poll records whether it
                    // appeared before the connected text.
                    stepShown |= StateText(page) == "Installing " + Path.GetFileName(phone) + " driver";
                    return StateText(page) == Connected;
                }));
                ConnectingPage connecting = (ConnectingPage)Shown(page);
                Assert.True(stepShown);
                Assert.Equal(100, TestHost.Field<GProgressBar>(connecting, "pbProgress").Value);
                Assert.True(TestHost.Field<GLinkLabel>(connecting, "lklabNotPhone").Visible);
            });
        }

        [Fact]
        public void AnAndroidPhoneWalksTheGuidePagesAndGoesBackToWelcomeWhenUnplugged()
        {
            OnTransferPage((main, page) =>
            {
                // The words debug, auth and fail each hold the Android connection on its own guide
                // or error page, and writing the next word moves it on.
                State("debug");
                page.ShowConnectingPage(new DeviceConnection(phone, MobilePlatformID.Android));
                WaitFor<USBDebugPage>(page);
                State("auth");
                WaitFor<SetupAuthPage>(page);
                State("fail");
                WaitFor<ConnectErrorPage>(page);
                State("connected");
                // After the error page, the retry button starts the connection again now that the
                // state reads connected.
                TestHost.Field<GButton>(Shown(page), "btnUSBTry").PerformClick();
                Assert.True(TestHost.WaitUntil(() => StateText(page) == Connected), StateText(page));
                page.ShowWelcomePage();
                WaitFor<WelcomePage>(page);
            });
        }

        [Fact]
        public void AnIPhoneShowsTrustPasscodeAndRecoveryPagesAndReconnects()
        {
            OnTransferPage((main, page) =>
            {
                DeviceConnection device = new DeviceConnection(phone, MobilePlatformID.iOS);
                State("auth");
                // The state is set before connecting, so the first page reached is the trust page;
                // later calls reuse the same device.
                page.ShowConnectingPage(device);
                WaitFor<iOSSetupAuthPage>(page);
                State("connected");
                Assert.True(TestHost.WaitUntil(() => StateText(page) == Connected), StateText(page));
                State("locked");
                page.ShowConnectingPage(device);
                WaitFor<iOSNeedPasswordPage>(page);
                State("connected");
                TestHost.Field<GButton>(Shown(page), "btnRetry").PerformClick();
                Assert.True(TestHost.WaitUntil(() => StateText(page) == Connected), StateText(page));
                State("recovery");
                page.ShowConnectingPage(device);
                WaitFor<iOSRecoveryPage>(page);
            });
        }

        [Fact]
        public void WaitingItemsAreConvertedWhereNeededAndCopiedToThePhone()
        {
            string video = TestHost.MakeMedia("clip.avi");
            string song = TestHost.MakeMedia("song.mp3");
            string card = Directory.CreateDirectory(Path.Combine(phone, "sdcard")).FullName;
            OnTransferPage((main, page) =>
            {
                page.AddWaitingItem(video);
                page.AddWaitingItem(song);
                // Armed before connecting, because the trial dialog opens modally during the
                // transfer; Continue lets it go on.
                TestHost.OnForm<TrialLimitForm>(form => TestHost.Field<GButton>(form, "btnContinue").PerformClick());
                page.ShowConnectingPage(new DeviceConnection(phone, MobilePlatformID.Android));
                // Allows 60 s because the avi is converted with ffmpeg before it is copied.
                Assert.True(TestHost.WaitUntil(() => page.GetWaitingItems().Length == 0 && StateText(page) == Connected, 60000), StateText(page));
            });
            // The avi arrives on the sdcard folder converted to mp3, while the mp3 needs no
            // conversion and must be copied byte for byte.
            Assert.True(File.Exists(Path.Combine(card, "clip.mp3")));
            Assert.Equal(File.ReadAllBytes(song), File.ReadAllBytes(Path.Combine(card, "song.mp3")));
            // With two items sent, the value read for Transfer must be the allowance less 2.
            Assert.Equal(UsageCounter.Allowance - 2, UsageCounter.smethod_4("Transfer"));
        }

        [Fact]
        public void PastTheTrialCountContinueIsGoneAndNothingIsCopied()
        {
            string song = TestHost.MakeMedia("song.mp3");
            bool continueOffered = true;
            OnTransferPage((main, page) =>
            {
                // Using up the whole allowance first makes the trial dialog open without its
                // Continue button.
                for (int i = 0; i < UsageCounter.Allowance; i++)
                {
                    UsageCounter.Increment("Transfer");
                }
                page.AddWaitingItem(song);
                TestHost.OnForm<TrialLimitForm>(form =>
                {
                    continueOffered = TestHost.Field<GButton>(form, "btnContinue").Visible;
                    form.Close();
                });
                page.ShowConnectingPage(new DeviceConnection(phone, MobilePlatformID.Android));
                // Waits for both the dialog's answer and the connected text, so the checks below
                // run only after the transfer was refused.
                Assert.True(TestHost.WaitUntil(() => !continueOffered && StateText(page) == Connected));
                Assert.Single(page.GetWaitingItems());
            });
            // Nothing may be written anywhere under the phone folder, and the song stays in the
            // waiting list.
            Assert.Empty(Directory.GetFiles(phone, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void TheSdCardIsChosenWhileFiftyMegabytesStayFreeOnIt()
        {
            string card = Directory.CreateDirectory(Path.Combine(phone, "sdcard")).FullName;
            DeviceConnection device = new DeviceConnection(phone, MobilePlatformID.Android);
            // The free-space figures are static fields, set directly so the helper sees known
            // values.
            MediaHelper.secondaryBytes = MediaHelper.MinFreeBytes + 10;
            Assert.Equal(card, MediaHelper.SelectTargetFolder(device, 5, true));
            // Choosing the card for 5 bytes takes those 5 and ReserveBytes off its free count:
            // MinFreeBytes + 10 becomes MinFreeBytes + 5 − ReserveBytes.
            Assert.Equal(MediaHelper.MinFreeBytes + 5 - MediaHelper.ReserveBytes, MediaHelper.secondaryBytes);
            // With the last argument false, the phone folder itself is returned even though a card
            // folder exists.
            Assert.Equal(phone, MediaHelper.SelectTargetFolder(device, 5, false));
            MediaHelper.primaryBytes = MediaHelper.MinFreeBytes + 10;
            // With MinFreeBytes + 10 free on primary storage, 5 bytes must fit and 10 must not.
            Assert.True(MediaHelper.FitsOnPrimaryStorage(5));
            Assert.False(MediaHelper.FitsOnPrimaryStorage(10));
        }

        [Theory]
        [InlineData(MobilePlatformID.Android, "a.mp3", false)]
        [InlineData(MobilePlatformID.Android, "a.avi", true)]
        [InlineData(MobilePlatformID.iOS, "a.WAV", false)]
        [InlineData(MobilePlatformID.iOS, "a.ogg", true)]
        [InlineData(MobilePlatformID.iOS, "a.mp4", false)]
        [InlineData(MobilePlatformID.iOS, "a.mkv", true)]
        public void FilesThePhoneCannotPlayNeedConversion(MobilePlatformID platform, string file, bool needed)
        {
            // Upper-case a.WAV must count as playable on iOS, and mp4 plays there while ogg and
            // mkv need conversion.
            Assert.Equal(needed, MediaHelper.NeedsConversion(new DeviceConnection(phone, platform), file));
        }
    }
}
