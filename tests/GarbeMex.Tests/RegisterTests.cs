/*
 * Exercises the registration window, the trial-limit window that gates features, the Buy action
 * and loading of a customization file through the real forms on an STA thread. A static
 * constructor puts an executable script named xdg-open first on PATH, and the tests read back the
 * URLs it appended. Child controls are found by name anywhere under a form, and each handler is
 * registered with OnForm before the click or call that shows that form. RunWithMainForm points the
 * private static main-form field of AppStartup at a live window while an action runs, then clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarbeMex.Register;
using Syromex.CBS;
using Xunit;

namespace GarbeMex.Tests
{
    /// <summary>Register, the trial-limit window, Buy and Customization.xml. The system browser is a script on PATH
    /// that writes the URLs it is given to a file.</summary>
    public class RegisterTests
    {
        /// <summary>
        /// The file does not exist until the script first appends to it; OpenedUrls treats that as
        /// no URLs.
        /// </summary>
        private static readonly string Opened = Path.Combine(TestHost.NewFolder(), "opened.txt");

        static RegisterTests()
        {
            string bin = TestHost.NewFolder();
            string script = Path.Combine(bin, "xdg-open");
            // Each launch appends its arguments as one line, so a single URL becomes one line of
            // the file.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" >> '" + Opened + "'\n");
            // Waits for chmod so the script is executable before any test launches it.
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            // Prepended, so this script is found before any other xdg-open on PATH.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        [Fact]
        public void RegisterFromTheHelpMenuShowsTheTipAndRefusesEveryKey()
        {
            TestHost.NewSettings();
            ConfirmationDialog.Initialize();
            bool tipShown = false;
            List<string> messages = new List<string>();
            TestHost.RunSta(() =>
            {
                using (MainForm main = new MainForm())
                {
                    TestHost.OnForm<RegisterForm>(form =>
                    {
                        // An address without @ should only show the e-mail tip, with no message
                        // box.
                        Find<TextBox>(form, "txtEmail").Text = "user.example.com";
                        Find<TextBox>(form, "txtCode").Text = "ABCD-1234";
                        Find<Button>(form, "btnRegister").PerformClick();
                        tipShown = Find<Label>(form, "lblEmailTip").Visible;
                        Find<TextBox>(form, "txtEmail").Text = "user@example.com";
                        // Blank spaces give the empty-key message and a well-formed but wrong code
                        // gives the invalid message, so two boxes are expected; a new handler is
                        // registered before each click.
                        foreach (string code in new[] { "   ", "ABCD-1234" })
                        {
                            Find<TextBox>(form, "txtCode").Text = code;
                            TestHost.OnForm<MessageForm>(box =>
                            {
                                messages.Add(Find<Label>(box, "lblMessage").Text);
                                box.Close();
                            });
                            Find<Button>(form, "btnRegister").PerformClick();
                        }
                        form.Close();
                    });
                    // Register is looked up by text in the first top menu.
                    HelpItem(main, "Register").PerformClick();
                }
            });
            Assert.True(tipShown);
            Assert.Equal(2, messages.Count);
            Assert.Equal("Keycode can not be empty", messages[0]);
            Assert.StartsWith("Invalid licensed e-mail or registration code!", messages[1]);
            Assert.False(EmailDefaults.smethod_3());
            Assert.False(ConfirmationDialog.smethod_1());
            // After both refusals no user e-mail is stored.
            Assert.Equal(string.Empty, EmailDefaults.GetCurrentUserEmail());
        }

        [Fact]
        public void DownloadGateShowsTheRemainingCountAndGoesOnOnlyThroughContinue()
        {
            TestHost.NewSettings();
            // Three uses here; the title expected below reports 7 remaining.
            for (int i = 0; i < 3; i++)
            {
                UsageCounter.Increment("Download");
            }
            string title = null;
            int rows = 0;
            bool goesOn = false;
            bool registerOpened = false;
            bool afterRegister = true;
            RunWithMainForm(() =>
            {
                TestHost.OnForm<TrialLimitForm>(form =>
                {
                    title = Find<Label>(form, "lblTrialTitle").Text;
                    rows = Find<WUL.Ctrls.GCustomListView>(form, "trialView").Items.Count;
                    // Continue lets the gated call go on, so the first CheckURL returns true.
                    Find<Button>(form, "btnContinue").PerformClick();
                });
                goesOn = ConfirmationDialog.CheckURL(null);
                TestHost.OnForm<TrialLimitForm>(form =>
                {
                    TestHost.OnForm<RegisterForm>(register =>
                    {
                        registerOpened = true;
                        register.Close();
                    });
                    // Register opens the registration form instead; closing it unregistered makes
                    // the second CheckURL return false.
                    Find<Button>(form, "btnRegister").PerformClick();
                });
                afterRegister = ConfirmationDialog.CheckURL(null);
            });
            Assert.Equal("You have 7 opportunities to download videos or MP3. Upgrade to the full version to remove the limitations.", title);
            Assert.Equal(5, rows);
            Assert.True(goesOn);
            Assert.True(registerOpened);
            Assert.False(afterRegister);
        }

        [Fact]
        public void ContinueIsOfferedOnlyWhereTheLevelAllowsIt()
        {
            TestHost.NewSettings();
            // Two uses past the allowance; the Transfer count is expected at 0, not negative,
            // while the unused Download count stays 10, so counts are kept per name.
            for (int i = 0; i < UsageCounter.Allowance + 2; i++)
            {
                UsageCounter.Increment("Transfer");
            }
            Assert.Equal(0, UsageCounter.smethod_4("Transfer"));
            Assert.Equal(10, UsageCounter.smethod_4("Download"));
            Dictionary<Level, bool> offered = new Dictionary<Level, bool>();
            RunWithMainForm(() =>
            {
                // Each level shows the trial window; closing it without a choice makes Confirm
                // return false, and Continue is expected only for Level0 and Level3 of these four.
                foreach (Level level in new[] { Level.Level0, Level.Level3, Level.Level5, Level.Level6 })
                {
                    TestHost.OnForm<TrialLimitForm>(form =>
                    {
                        offered[level] = Find<Button>(form, "btnContinue").Visible;
                        form.Close();
                    });
                    Assert.False(ConfirmationDialog.Confirm(null, level));
                }
            });
            Assert.True(offered[Level.Level0]);
            Assert.True(offered[Level.Level3]);
            Assert.False(offered[Level.Level5]);
            Assert.False(offered[Level.Level6]);
        }

        [Fact]
        public void BuyOpensTheBuyPageAndIsReported()
        {
            TestHost.NewSettings();
            // Loaded from a path that does not exist, with the default language code.
            ActivationStore.Load(Path.Combine(TestHost.NewFolder(), "none.xml"), LanguageCode.KVDEFAULT);
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            // Captures Trace output to find the analytics line; removed in finally so later tests
            // do not write into it.
            Trace.Listeners.Add(listener);
            try
            {
                RunWithMainForm(() =>
                {
                    TestHost.OnForm<TrialLimitForm>(form => Find<Button>(form, "btnBuy").PerformClick());
                    Assert.False(ConfirmationDialog.CheckNetworkAnyNotify(null, Level.Level6));
                });
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("[Analytics] Limitation_BuyNow module=Playlist", trace.ToString());
            // Polls because the script runs as a separate process and appends on its own schedule.
            Assert.True(TestHost.WaitUntil(() => OpenedUrls().Contains("http://cbs.GarbeMex.com/go.php?pid=2578&m=db")));
        }

        [Fact]
        public void CustomizationBesideTheExeGivesProductIdLanguageAndUrls()
        {
            AppSettings settings = TestHost.NewSettings();
            // Placed beside the executable and deleted in finally once the private static
            // InitProductClient has read it.
            string file = Path.Combine(AppHelpers.GetAppFolder(), "Customization.xml");
            File.WriteAllText(file, "<Customization><ProductId>4321</ProductId><Language>JPN</Language><BuyPage>http://127.0.0.1:9/buy</BuyPage></Customization>");
            try
            {
                typeof(AppStartup).GetMethod("InitProductClient", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                File.Delete(file);
            }
            Assert.Equal(4321, settings.GetGeneralSettings().GetProductId());
            // The JPN language code ends up as the display language "ja".
            Assert.Equal("ja", settings.GetDownloadSettings().GetDisplayLanguage());
            TestHost.RunSta(() =>
            {
                TestHost.OnForm<RegisterForm>(form =>
                {
                    Find<Button>(form, "btnBuy").PerformClick();
                    // The help link handler is invoked directly with null sender and args; its URL
                    // carries the customized product id 4321.
                    typeof(RegisterForm).GetMethod("lblHelp_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
                    form.Close();
                });
                RegisterForm.ShowRegisterDialog(null);
            });
            Assert.True(TestHost.WaitUntil(() => OpenedUrls().Contains("http://127.0.0.1:9/buy") && OpenedUrls().Contains("http://cbs.GarbeMex.com/go.php?pid=4321&m=c1")));
            // The file is gone now, so the product id is empty and the language falls back to the
            // ENG passed in.
            ActivationStore.Load(file, LanguageCode.ENG);
            Assert.Equal(string.Empty, ActivationStore.GetProductId());
            Assert.Equal(LanguageCode.ENG, ActivationStore.GetLanguage());
        }

        private static void RunWithMainForm(Action action)
        {
            FieldInfo field = typeof(AppStartup).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static);
            TestHost.RunSta(() =>
            {
                using (MainForm main = new MainForm())
                {
                    field.SetValue(null, main);
                    try
                    {
                        action();
                    }
                    finally
                    {
                        // Cleared in finally so later code does not reach a disposed window.
                        field.SetValue(null, null);
                    }
                }
            });
        }

        private static ToolStripItem HelpItem(MainForm main, string text)
        {
            // Assumes the first top menu item is Help; First throws if no item has the text.
            ToolStripMenuItem help = (ToolStripMenuItem)main.MainMenuStrip.Items[0];
            return help.DropDownItems.Cast<ToolStripItem>().First(item => item.Text == text);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; no match makes [0] throw, and a control of another type
            // makes the cast throw.
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static string[] OpenedUrls()
        {
            return File.Exists(Opened) ? File.ReadAllLines(Opened) : new string[0];
        }
    }
}
