using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GarbeMex.Tests
{
    public class StartupTests
    {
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
            Assert.Equal(13, output.ToString().Split('\n').Count(line => line.StartsWith(".Net Framework 2.0 ") && line.TrimEnd().EndsWith("is well.")));
        }

        [Fact]
        public void StartOpensTheMainWindowHandsTheUrlOverAndExitCleansOnlyItsOwnFolders()
        {
            string userData = TestHost.UserDataFolder;
            string downloads = TestHost.NewFolder();
            string userTemp = Directory.CreateDirectory(Path.Combine(downloads, "temp")).FullName;
            Directory.CreateDirectory(userData);
            File.WriteAllText(Path.Combine(userData, SettingsFileName), "[General]\nShowQuitHint=0\n[Update]\nAutoCheck=0\n[Path]\nDownloadedSavePath=" + downloads + "\n");
            string programTemp = Directory.CreateDirectory(Path.Combine(userData, "temp")).FullName;
            MethodInfo main = typeof(AppStartup).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            string[] downloadedUrls = null;
            TestHost.RunSta(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (sender, e) =>
                {
                    MainForm form = AppStartup.GetActiveMainForm();
                    Form analysis = Application.OpenForms.OfType<GarbeMex.Download.SelectMediaForm>().FirstOrDefault(f => f.Visible);
                    if (analysis != null)
                    {
                        downloadedUrls = File.ReadAllLines(LogPath(userData)).Where(l => l.Contains("MainForm.DownloadFast")).ToArray();
                        analysis.Close();
                    }
                    else if (downloadedUrls != null)
                    {
                        timer.Stop();
                        form.Close();
                    }
                };
                timer.Start();
                main.Invoke(null, new object[] { new[] { "http://127.0.0.1:9/video.mp4" } });
            });
            Assert.Contains(File.ReadAllLines(LogPath(userData)), l => l.Contains("Program.Start Product="));
            Assert.Single(downloadedUrls);
            Assert.EndsWith("http://127.0.0.1:9/video.mp4", downloadedUrls[0]);
            Assert.Contains(File.ReadAllLines(LogPath(userData)), l => l.EndsWith("Program.Exit."));
            Assert.False(Directory.Exists(programTemp));
            Assert.True(Directory.Exists(userTemp));
        }

        private static string LogPath(string userData)
        {
            return Path.Combine(userData, "logs", Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".log");
        }
    }
}
