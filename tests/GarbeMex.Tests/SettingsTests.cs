using System.IO;
using Xunit;

namespace GarbeMex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValueSetThroughAppSettingsIsReadBackAfterRestart()
        {
            string path = Path.Combine(TestHost.NewFolder(), "GarbeMexPro.ini");
            new AppSettings(path).GetDownloadSettings().SetResolution(480);
            new AppSettings(path).GetGeneralSettings().SetRecentUseFormat("1025;10031");
            AppSettings restarted = new AppSettings(path);
            Assert.Equal(480, restarted.GetDownloadSettings().GetResolution());
            Assert.Equal("1025;10031", restarted.GetGeneralSettings().GetRecentUseFormat());
        }

        [Fact]
        public void MissingOrDamagedFileGivesTheDefaults()
        {
            string folder = TestHost.NewFolder();
            string damaged = Path.Combine(folder, "damaged.ini");
            File.WriteAllBytes(damaged, new byte[] { 0xFF, 0xFE, 0x00, 0x5B, 0x13, 0x3D, 0x0A, 0x3D });
            foreach (AppSettings settings in new[] { new AppSettings(Path.Combine(folder, "absent.ini")), new AppSettings(damaged) })
            {
                Assert.Equal(720, settings.GetDownloadSettings().GetResolution());
                Assert.Equal("ENG", settings.GetGeneralSettings().GetLanguage());
                Assert.Equal(AppSettings.ProductId, settings.GetGeneralSettings().GetProductId());
                Assert.True(settings.GetUpdateSettings().GetAutoCheck());
                Assert.Equal(MediaKind2.Video, settings.GetDownloadSettings().GetMediaType());
            }
        }
    }
}
