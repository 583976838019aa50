using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarbeMex.Tests
{
    /// <summary>Points the program's user folders at a temporary folder and runs window code on an STA thread.</summary>
    internal static class TestHost
    {
        /// <summary>
        /// A new root for each run, so runs never share files.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "garbemex-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Must be set before the program first asks for its user folders, so that those folders
        /// land under Root.
        /// </summary>
        static TestHost()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        public static string UserDataFolder
        {
            get { return AppHelpers.GetUserDataFolder(); }
        }

        /// <summary>A fresh AppSettings singleton in a new settings file, as AppStartup makes it.</summary>
        public static AppSettings NewSettings()
        {
            string folder = NewFolder();
            // Replaces the singleton; the save folders are created so that later saves have
            // somewhere to go.
            AppSettings.Instance = new AppSettings(Path.Combine(folder, "GarbeMexPro.ini"));
            AppSettings.Instance.GetPathSettings().SetDownloadedSavePath(Directory.CreateDirectory(Path.Combine(folder, "Downloaded")).FullName);
            AppSettings.Instance.GetPathSettings().SetConvertedSavePath(Directory.CreateDirectory(Path.Combine(folder, "Converted")).FullName);
            return AppSettings.Instance;
        }

        /// <summary>The main window as AppStartup makes it (fresh settings), shown; the caller runs on an STA thread.</summary>
        public static MainForm ShowMainForm()
        {
            NewSettings();
            // No quit hint and no update check, so no extra dialog blocks a test.
            AppSettings.Instance.GetGeneralSettings().SetShowQuitHint(false);
            AppSettings.Instance.GetUpdateSettings().SetAutoCheck(false);
            MainForm form = new MainForm();
            SetMainForm(form);
            form.Show();
            return form;
        }

        /// <summary>The window AppStartup hands out as the main one (null: none, as before the start).</summary>
        public static void SetMainForm(MainForm form)
        {
            typeof(AppStartup).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
        }

        /// <summary>A private field of a form or control, for the parts of a dialog a user would click.</summary>
        public static T Field<T>(object owner, string name)
        {
            // A wrong name gives a null field and throws here.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>A short media file made with ffmpeg: a test picture with a tone, or the tone alone for .mp3.</summary>
        public static string MakeMedia(string name, int seconds = 1)
        {
            string path = Path.Combine(NewFolder(), name);
            // For .mp3 there is no video input, only the tone. -shortest ends the file with the
            // shorter stream.
            string video = name.EndsWith(".mp3") ? "" : "-f lavfi -i testsrc=duration=" + seconds + ":size=320x240:rate=25 ";
            System.Diagnostics.Process ffmpeg = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                "-v error -y " + video + "-f lavfi -i sine=duration=" + seconds + " -shortest \"" + path + "\"") { UseShellExecute = false });
            ffmpeg.WaitForExit();
            // ffmpeg's exit code is not checked; the file's existence is the check.
            Assert.True(File.Exists(path), "ffmpeg made no " + name);
            return path;
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        }

        public static void RunSta(Action action, int timeoutMs = 60000)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    // a test that failed half-way must not leave its windows to the next one
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
                    {
                        form.Dispose();
                    }
                    // So that the next test does not get this test's disposed main window.
                    SetMainForm(null);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread, so a hung window thread does not keep the process alive after
            // the timeout.
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(timeoutMs), "the window code did not finish in time");
            if (error != null)
            {
                // Rethrown on the calling thread, with the original as inner exception, so that
                // the test fails with its cause.
                throw new Exception("window code failed", error);
            }
        }

        /// <summary>Once a form of type T is open on this thread, calls act with it (for modal dialogs).</summary>
        public static void OnForm<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks on this thread's message loop, so call this on the STA
            // thread before the call that shows the modal dialog.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // Forms made but not yet shown are skipped.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Stopped before act, so act runs only once even if it opens another modal
                    // loop.
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
        }

        /// <summary>Once a form of type T is open and ready (e.g. its analysis has ended), calls act with it.</summary>
        public static void When<T>(Func<T, bool> ready, Action<T> act) where T : Form
        {
            OnForm<T>(form => WaitUntilThen(() => ready(form), () => act(form)));
        }

        private static void WaitUntilThen(Func<bool> condition, Action act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                if (condition())
                {
                    timer.Stop();
                    act();
                }
            };
            timer.Start();
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                // Keeps timers and dialogs of this thread running while waiting.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
