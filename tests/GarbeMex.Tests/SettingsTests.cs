using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GarbeMex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValueSetThroughAppSettingsIsReadBackAfterRestart()
        {
            string path = Path.Combine(TestHost.NewFolder(), "GarbeMexPro.ini");
            // Each value is set through its own instance, so each must reach the file at once. The
            // second write must not drop the first.
            new AppSettings(path).GetDownloadSettings().SetResolution(480);
            new AppSettings(path).GetGeneralSettings().SetRecentUseFormat("1025;10031");
            AppSettings restarted = new AppSettings(path);
            Assert.Equal(480, restarted.GetDownloadSettings().GetResolution());
            Assert.Equal("1025;10031", restarted.GetGeneralSettings().GetRecentUseFormat());
        }

        [Fact]
        public void SettingsAreNeitherLostWhenMovedFromTheOldFolderNorOverwrittenWhenUnreadable()
        {
            // the first start after an upgrade reads the file from the old application-data folder
            string name = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini";
            string old = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppSettings.DataSubfolder, name);
            string moved = Path.Combine(TestHost.UserDataFolder, name);
            // Removes a file left by another test, which would otherwise be read instead of the
            // moved one.
            File.Delete(moved);
            Directory.CreateDirectory(Path.GetDirectoryName(old));
            File.WriteAllText(old, "[Download]\nResolution=480\n");
            // Private static; after it runs the value comes from the old file and the old file is
            // gone.
            typeof(AppStartup).GetMethod("InitSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.Equal(480, AppSettings.Instance.GetDownloadSettings().GetResolution());
            Assert.False(File.Exists(old));

            // a file locked while it is read keeps its settings when a value is set later
            AppSettings locked;
            // FileShare.None makes the read fail, so this instance starts from defaults; the set
            // below must still not write those defaults over the file.
            using (new FileStream(moved, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                locked = new AppSettings(moved);
            }
            locked.GetGeneralSettings().SetRecentUseFormat("1025");
            Assert.Equal(480, new AppSettings(moved).GetDownloadSettings().GetResolution());
        }

        [Fact]
        public void MissingOrDamagedFileGivesTheDefaults()
        {
            string folder = TestHost.NewFolder();
            string damaged = Path.Combine(folder, "damaged.ini");
            // Content that is not a readable settings file.
            File.WriteAllBytes(damaged, new byte[] { 0xFF, 0xFE, 0x00, 0x5B, 0x13, 0x3D, 0x0A, 0x3D });
            // A missing file and a damaged one must give the same defaults.
            foreach (AppSettings settings in new[] { new AppSettings(Path.Combine(folder, "absent.ini")), new AppSettings(damaged) })
            {
                Assert.Equal(720, settings.GetDownloadSettings().GetResolution());
                Assert.Equal("ENG", settings.GetGeneralSettings().GetLanguage());
                Assert.Equal(AppSettings.ProductId, settings.GetGeneralSettings().GetProductId());
                Assert.True(settings.GetUpdateSettings().GetAutoCheck());
                Assert.Equal(DownloadMediaKind.Video, settings.GetDownloadSettings().GetMediaType());
            }
        }
    }
}
