using System;
using System.Diagnostics;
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
    /// The program as the agent starts it, in a process of its own. Its package operations go to the
    /// stand-in package manager (stubs/Windows), which keeps the installed packages beside the agent's data.
    /// </summary>
    public class AppXInstallerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hubui-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public async Task Install_InstallsTheHubUiBundleOfTheFolderForLaterRuns()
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

            using (var run = Process.Start(new ProcessStartInfo("mono", $"\"{new Uri(typeof(Program).Assembly.CodeBase).LocalPath}\" Install /quiet \"{folder}\"") { UseShellExecute = false }))
            {
                run.WaitForExit();
            }

            var packages = new PackageManager();
            var hub = packages.FindPackages().Single(p => p.Id.Name == "LanvaRenLLC.EvviNoIntelligentHubWinUI");
            Assert.Equal((24, 1), (hub.Id.Version.Major, hub.Id.Version.Minor));
            await packages.RemovePackageAsync(hub.Id.FullName, RemovalOptions.None);
        }
    }
}
