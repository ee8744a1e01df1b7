using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.AppXInstaller;
using Windows.Management.Deployment;
using Xunit;

namespace Agent.Tests.AppXInstaller
{
    /// <summary>
    /// The program as the agent starts it. Its package operations go to the stand-in package manager
    /// (stubs/Windows), which keeps the installed packages in this process; the program cancels its
    /// operations when it ends, so it runs once per test process.
    /// </summary>
    public class AppXInstallerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hubui-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public async Task Install_InstallsTheHubUiBundleOfTheFolder()
        {
            Directory.CreateDirectory(folder);
            using (var bundle = ZipFile.Open(Path.Combine(folder, "Hub.msixbundle"), ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(bundle.CreateEntry("AppxMetadata/AppxBundleManifest.xml").Open()))
                {
                    writer.Write("<Bundle xmlns=\"http://schemas.microsoft.com/appx/2013/bundle\"><Identity Name=\"LanvaRenLLC.EvviNoIntelligentHubWinUI\" Publisher=\"CN=Contoso\" Version=\"24.1.0.0\" /></Bundle>");
                }

                bundle.CreateEntry("EvviNo.IntelligentHub.App.WinUI%20(Package)_24.1.0.0_x64.msix");
            }

            await Program.Main(new[] { "Install", "/quiet", folder });

            var hub = new PackageManager().FindPackages().Single(p => p.Id.Name == "LanvaRenLLC.EvviNoIntelligentHubWinUI");
            Assert.Equal((24, 1), (hub.Id.Version.Major, hub.Id.Version.Minor));
        }
    }
}
