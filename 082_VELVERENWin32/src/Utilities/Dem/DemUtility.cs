using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Shared;

namespace VELVEREN.Win32.Utilities.Dem
{
    /// <summary>
    /// The Hub-managed DEM client: its bundled installer, its configuration and its removal.
    /// </summary>
    public class DemUtility : IDemUtility
    {
        private const string DemUpgradeCode = "{205A19F0-B194-43A2-A3DE-B635379738EB}";
        private const string DemAgentConfigurationRegistryPath = @"SOFTWARE\Renvivan\DEM\Agent\Configuration";
        private const string DemConfigFilePathRegistryValueName = "ConfigFilePath";

        private readonly IHelper helper;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<DemUtility> logger;

        public DemUtility(IHelper helper, IRegistryManager registryManager, ILogger<DemUtility> logger)
        {
            this.helper = helper;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        private static string DemConfigRootPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LanvaRen", "EnvMgmt");

        public string GetBundledDemInstallerFilePath()
        {
            var demFolder = Path.Combine(helper.InstallPath, "Dem");
            return Directory.Exists(demFolder) ? Directory.GetFiles(demFolder, "*.msi").FirstOrDefault() : null;
        }

        public async Task UninstallDemAsync()
        {
            var productCode = helper.GetProductCode(DemUpgradeCode);
            if (string.IsNullOrEmpty(productCode))
            {
                logger.LogError("Failed to find installed DEM.");
                return;
            }

            var startInfo = new ProcessStartInfo(Path.Combine(helper.GetSystemDirectoryPath(), "msiexec.exe"), DemCleanup.GetUninstallArguments(productCode, CommonConstantsBase.DefaultLogsPath))
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                await Task.Run(() => process.WaitForExit()).ConfigureAwait(false);
                logger.LogInformation("DEM uninstall exited with {ExitCode}", process.ExitCode);
            }

            DemCleanup.PerformCleanup((message, level) => logger.Log(level == DemCleanup.LogLevel.Error ? LogLevel.Error : level == DemCleanup.LogLevel.Warning ? LogLevel.Warning : LogLevel.Information, message));
        }

        public bool IsStandaloneDemDetected() => DemCleanup.IsStandaloneDemDetected();

        public Task EnsureDemConfigFilesAsync()
        {
            // The Hub-managed client reads its configuration from the EnvMgmt root, where the privilege
            // elevation writer keeps its FlexRepository; a configuration path elsewhere marks a standalone client.
            Directory.CreateDirectory(Path.Combine(DemConfigRootPath, "FlexRepository", "PrivilegeElevation"));
            using (var hklm = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var configurationKey = registryManager.CreateSubKey(hklm, DemAgentConfigurationRegistryPath))
            {
                registryManager.SetValue(configurationKey, DemConfigFilePathRegistryValueName, DemConfigRootPath, RegistryValueKind.String);
            }

            return Task.CompletedTask;
        }
    }
}
