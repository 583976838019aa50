/*
 * Runs two start-up paths end to end. The framework checker's Main is loaded by assembly name and
 * called through reflection while its console output is captured. The full program is started in a
 * separate application domain on an STA thread, with one URL as its argument. Before the start,
 * the second test seeds a settings file and temp folders; afterwards it reads the program's log
 * and the folders on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GarbeMex.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// Settings and log files take the running executable's name, so the test finds them under
        /// whatever host runs it; an executable x.exe gives x.ini.
        /// </summary>
        private static string SettingsFileName
        {
            get { return Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini"; }
        }

        [Fact]
        public void FrameworkCheckPrintsEveryAssemblyAndReturnsZero()
        {
            MethodInfo main = Assembly.Load("NFWCHk").GetType("NFWCHk.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console.Out is restored in finally, so a Main that throws does not leave later tests
            // writing into this StringWriter.
            Console.SetOut(output);
            int result;
            try
            {
                result = (int)main.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(0, result);
            // Trailing whitespace, such as the \r of a Windows line end, is trimmed before the
            // suffix check, and the count must be exactly 13.
            Assert.Equal(13, output.ToString().Split('\n').Count(line => line.StartsWith(".Net Framework 2.0 ") && line.TrimEnd().EndsWith("is well.")));
        }

        [Fact]
        public void StartOpensTheMainWindowHandsTheUrlOverAndExitCleansOnlyItsOwnFolders()
        {
            string userData = TestHost.UserDataFolder;
            string downloads = TestHost.NewFolder();
            string userTemp = Directory.CreateDirectory(Path.Combine(downloads, "temp")).FullName;
            Directory.CreateDirectory(userData);
            // The settings file turns off the quit hint and the automatic update check, and sets
            // the download folder to the folder that holds userTemp, so the two temp folders can
            // be told apart at the end.
            File.WriteAllText(Path.Combine(userData, SettingsFileName), "[General]\nShowQuitHint=0\n[Update]\nAutoCheck=0\n[Path]\nDownloadedSavePath=" + downloads + "\n");
            string programTemp = Directory.CreateDirectory(Path.Combine(userData, "temp")).FullName;
            // the whole program runs, and ends, in its own application domain, as it would in its own process
            // (it is not unloaded: Mono may crash freeing a domain that ran Windows Forms)
            AppDomain domain = AppDomain.CreateDomain("GarbeMexPro", null, AppDomain.CurrentDomain.SetupInformation);
            // The domain has its own static state, so results come back only through its "error"
            // data slot and through files on disk.
            domain.DoCallBack(RunProgramUntilTheUrlIsAnalysed);
            Assert.Null(domain.GetData("error"));
            string[] downloadedUrls = File.ReadAllLines(LogPath(userData)).Where(l => l.Contains("MainForm.DownloadFast")).ToArray();
            Assert.Contains(File.ReadAllLines(LogPath(userData)), l => l.Contains("Program.Start Product="));
            // One DownloadFast line means the command-line URL reached the main window exactly
            // once.
            Assert.Single(downloadedUrls);
            Assert.EndsWith("http://127.0.0.1:9/video.mp4", downloadedUrls[0]);
            Assert.Contains(File.ReadAllLines(LogPath(userData)), l => l.EndsWith("Program.Exit."));
            // The temp folder in the user data folder must be gone after exit, while the folder
            // named temp inside the download folder must survive.
            Assert.False(Directory.Exists(programTemp));
            Assert.True(Directory.Exists(userTemp));
        }

        /// <summary>Starts AppStartup.Main with a URL; once its analysis dialog shows, closes it and then the main window.</summary>
        private static void RunProgramUntilTheUrlIsAnalysed()
        {
            // Main runs its own message loop, so it runs on an STA thread of its own while the
            // calling thread only waits.
            Thread thread = new Thread(() =>
            {
                bool analysed = false;
                // The timer is made on the new thread before Main, so its ticks run in the message
                // loop Main starts.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (sender, e) =>
                {
                    Form analysis = Application.OpenForms.OfType<GarbeMex.Download.SelectMediaForm>().FirstOrDefault(f => f.Visible);
                    // A tick that finds a visible SelectMediaForm closes it and marks the analysis
                    // done; a later tick that finds none stops the timer and closes the main
                    // window, which ends Main.
                    if (analysis != null)
                    {
                        analysed = true;
                        analysis.Close();
                    }
                    else if (analysed)
                    {
                        timer.Stop();
                        AppStartup.GetActiveMainForm().Close();
                    }
                };
                timer.Start();
                try
                {
                    typeof(AppStartup).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "http://127.0.0.1:9/video.mp4" } });
                }
                catch (Exception ex)
                {
                    AppDomain.CurrentDomain.SetData("error", ex.ToString());
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // After 60 s without Main returning, the error slot is set so the test fails rather
            // than hanging; the thread is left running.
            if (!thread.Join(60000))
            {
                AppDomain.CurrentDomain.SetData("error", "the program did not end in time");
            }
        }

        private static string LogPath(string userData)
        {
            return Path.Combine(userData, "logs", Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".log");
        }
    }
}
