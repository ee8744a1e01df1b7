using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.AppXBusiness.Appx;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.DI;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.SeededResourcesCacheManager;
using Xunit;

namespace Agent.Tests.AppXBusiness
{
    /// <summary>
    /// The AppX business as the AppX installer program registers it. Packages go to the stand-in package
    /// manager (stubs/Windows), which reads each package's AppxManifest.xml.
    /// </summary>
    public class AppXBusinessTests : IDisposable
    {
        private const string DesktopAppsPath = @"SOFTWARE\Microsoft\EnterpriseDesktopAppManagement";
        private const string SeededPath = @"SOFTWARE\LANVAREN\DSM\SeededResources";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "appx-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceProvider provider;

        public AppXBusinessTests()
        {
            Directory.CreateDirectory(folder);
            var services = new ServiceCollection();
            services.AddLogging();
            services.TryAddSingleton<IProcessCancellationProvider>(new CancellationWrapper());
            services.AddDeviceManagement();
            services.AddWin32UtilitiesMinimum();
            services.TryAddSingleton<IRegistryManager, RegistryManager>();
            services.TryAddSingleton<IFeatureHelperInternal, FeatureHelperInternal>();
            services.TryAddSingleton<IManageSeededResourcesCache, SeededResourcesCacheManager>();
            services.AddWin32AgentAppx();
            provider = services.BuildServiceProvider();
        }

        public void Dispose()
        {
            provider.Dispose();
            Directory.Delete(folder, true);
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                hklm.DeleteSubKeyTree(DesktopAppsPath, false);
                hklm.DeleteSubKeyTree(SeededPath, false);
            }
        }

        [Fact]
        public async Task AppXManager_InstallsUpgradesAndRemovesAPackage()
        {
            var appx = provider.GetService<IManageAppX>();
            var name = "Contoso.Notes" + Guid.NewGuid().ToString("N").Substring(0, 6);

            Assert.True(await appx.InstallAppxAsync(Package(name, "1.2.3.0")));
            Assert.True(appx.IsAppXInstalled(name + "_", out var version));
            Assert.Equal(new Version(1, 2, 3, 0), version);

            Assert.True(await appx.UpgradeAppxAsync(Package(name, "1.4.0.0")));
            Assert.True(appx.IsAppXInstalled(name + "_", out version));
            Assert.Equal(new Version(1, 4, 0, 0), version);

            var familyName = appx.GetPackages("S-1-5-18").Single(p => p.Name == name).FamilyName;
            Assert.True(await appx.RemoveAppxAsync(familyName, allUsers: true));
            Assert.False(appx.IsAppXInstalled(name + "_", out _));
        }

        [Fact]
        public async Task AppXManager_FailsForAPackageThatCannotBeRead()
        {
            var appx = provider.GetService<IManageAppX>();

            Assert.False(await appx.InstallAppxAsync(new Uri(Path.Combine(folder, "missing.appx"))));
            Assert.True(await appx.RemoveAppxAsync("Contoso.NotInstalled_abc", allUsers: false));
        }

        [Fact]
        public async Task AppxPackageProvider_ReportsTheInstalledPackagesOnlyForAUser()
        {
            var appx = provider.GetService<IManageAppX>();
            var packages = provider.GetService<IAppxPackageProvider>();
            var name = "Contoso.Paint" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.True(await appx.InstallAppxAsync(Package(name, "2.0.1.0")));

            var result = packages.GetAppxPackagesExtended("S-1-5-21-1");
            var app = result.Value.Single(a => a.Name == name);
            Assert.True(result.IsSuccess);
            Assert.Equal(("2.0.1.0", "Contoso"), (app.Version, app.ReportedPublisher));
            Assert.True(packages.GetAppxPackages(" ").IsFailure);
        }

        [Fact]
        public void DmEnterpriseAppsProvider_ReportsInstalledDesktopAppsThatAreNotSeeded()
        {
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                DesktopApp(hklm, "{A1}", 70, "1.0");
                DesktopApp(hklm, "{B2}", 70, "2.0");
                DesktopApp(hklm, "{C3}", 10, "3.0");
            }

            provider.GetService<IManageSeededResourcesCache>().Update(new Dictionary<ResourceType, List<SeededResource>>
            {
                [ResourceType.APPS] = new List<SeededResource> { new SeededResource { Identifier = "{B2}" } },
            });

            var result = provider.GetService<IDmEnterpriseAppsProvider>().GetDmEnterpriseDesktopApps();

            Assert.True(result.IsSuccess);
            Assert.Equal(new[] { "{A1}" }, result.Value.Select(a => a.Identifier));
        }

        [Fact]
        public void DmEnterpriseAppsProvider_SkipsADesktopAppKeyWithoutAStatus()
        {
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                DesktopApp(hklm, "{A1}", 70, "1.0");
                using (var key = hklm.CreateSubKey($@"{DesktopAppsPath}\S-1-5-18\MSI\{{D4}}"))
                {
                    key.SetValue("ProductCode", "{D4}");
                }
            }

            var result = provider.GetService<IDmEnterpriseAppsProvider>().GetDmEnterpriseDesktopApps();

            Assert.True(result.IsSuccess);
            Assert.Equal(new[] { "{A1}" }, result.Value.Select(a => a.Identifier));
        }

        [Fact]
        public void UwpUtils_WritesTheHubSettingsIntoItsAppDataContainer()
        {
            const string Hub = "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4";
            var uwpUtils = provider.GetService<IUwpUtils>();

            uwpUtils.InitializeUiSettings();

            Assert.True(uwpUtils.GetContainerValue<bool>(Hub, "client.settings.usenamedpipes"));
            Assert.True(uwpUtils.GetContainerValue<bool>(Hub, "client.settings.disableagentrunningverification"));
            Assert.Null(uwpUtils.GetContainerValue<string>("Contoso.NoSettings_abc", "client.settings.usenamedpipes"));
        }

        private static void DesktopApp(RegistryKey hklm, string productCode, int status, string version)
        {
            using (var key = hklm.CreateSubKey($@"{DesktopAppsPath}\S-1-5-18\MSI\{productCode}"))
            {
                key.SetValue("Status", status, RegistryValueKind.DWord);
                key.SetValue("ProductCode", productCode);
                key.SetValue("ProductVersion", version);
            }
        }

        private Uri Package(string name, string version)
        {
            var path = Path.Combine(folder, $"{name}_{version}.appx");
            File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("AppxManifest.xml").Open()))
            {
                writer.Write($"<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\"><Identity Name=\"{name}\" Publisher=\"CN=Contoso, O=Contoso\" Version=\"{version}\" /><Properties><DisplayName>{name}</DisplayName></Properties></Package>");
            }

            return new Uri(path);
        }
    }
}
