/*
 * Decides whether the DEM agent's configured file path lies under the ProgramData\LanvaRen\EnvMgmt
 * tree, builds silent msiexec uninstall arguments, and deletes DEM's registry subtree and data
 * directory. The three public methods share nothing but the constant paths. PerformCleanup reports
 * each outcome through the caller's LogAction rather than throwing, so a failed registry delete
 * still lets the directory delete run.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.Dem
{
    public static class DemCleanup
    {
        public enum LogLevel
        {
            Information,
            Warning,
            Error
        }

        /// <summary>
        /// Log sink supplied by the caller; the cleanup steps send both progress messages and
        /// caught exception messages through it instead of letting exceptions propagate.
        /// </summary>
        public delegate void LogAction(string message, LogLevel level);

        private const string RenvivanRegistryKey = @"SOFTWARE\Renvivan";
        /// <summary>
        /// Parent of both the Agent\Configuration key read during detection and the Agent\State key
        /// used by DemInstallStateStore; PerformRegistryCleanup deletes this whole subtree.
        /// </summary>
        private const string RegistryPath = RenvivanRegistryKey + @"\DEM";
        private const string DemAgentConfigurationRegistryPath = @"SOFTWARE\Renvivan\DEM\Agent\Configuration";
        private const string DemConfigFilePathRegistryValueName = "ConfigFilePath";
        /// <summary>
        /// Resolved once at type initialization; detection compares the configured file path
        /// against this prefix, ignoring case.
        /// </summary>
        private static readonly string DemConfigRootPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "LanvaRen", "EnvMgmt");

        /// <summary>
        /// Returns true when a standalone DEM install is detected.
        ///
        /// Step 25.11 moves DEM config under ProgramData\LanvaRen\EnvMgmt. If the legacy
        /// Renvivan\DEM registry key is missing, or the config path points anywhere outside
        /// ProgramData\LanvaRen\EnvMgmt, we treat that as “something else” and must not
        /// remove the shared Renvivan container key.
        /// </summary>
        public static bool IsStandaloneDemDetected()
        {
            try
            {
                // The 64-bit view is opened explicitly so a 32-bit process reads the same key
                // rather than its redirected copy.
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var demKey = hklm.OpenSubKey(DemAgentConfigurationRegistryPath))
                {
                    // A missing configuration key, a missing or non-string value, a blank path or
                    // any exception all count as standalone; only a path under DemConfigRootPath
                    // returns false.
                    if (demKey == null)
                    {
                        return true;
                    }

                    if (!(demKey.GetValue(DemConfigFilePathRegistryValueName) is string configPath) ||
                        string.IsNullOrWhiteSpace(configPath))
                    {
                        return true;
                    }

                    // With CommonApplicationData at C:\ProgramData, a path of
                    // C:\ProgramData\LanvaRen\EnvMgmt\agent.xml returns false, while
                    // D:\Dem\agent.xml returns true.
                    return !configPath.StartsWith(DemConfigRootPath, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch
            {
                return true;
            }
        }

        public static string GetUninstallArguments(string productCode, string logDirectory)
        {
            string logFileName = $"DemUninstall_{DateTime.Now:ddMMyyyy_HHmmss}.log";
            string logFilePath = Path.Combine(logDirectory, logFileName);
            // /qn runs with no UI, /l*v writes a verbose log to the quoted path, and /x uninstalls
            // the given product code. The log name uses local time, day first, so runs in
            // different seconds get separate files.
            return $"/qn /l*v \"{logFilePath}\" /x \"{productCode}\"";
        }

        public static void PerformCleanup(LogAction log)
        {
            string demPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "LanvaRen", "EnvMgmt");

            // The registry step runs first; each helper catches its own exceptions, so a failure
            // in one does not stop the other.
            PerformRegistryCleanup(RegistryPath, log);
            PerformDirectoryCleanup(demPath, log);
        }

        private static void PerformRegistryCleanup(string registryPath, LogAction log)
        {
            try
            {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var demKey = hklm.OpenSubKey(registryPath))
                {
                    if (demKey != null)
                    {
                        log($"Deleting DEM registry key: HKLM\\{registryPath}", LogLevel.Information);
                        // Deletes the key and all of its subkeys; the demKey handle opened above
                        // only confirms that the key exists.
                        hklm.DeleteSubKeyTree(registryPath, throwOnMissingSubKey: false);
                    }
                    else
                    {
                        log($"DEM Registry key not found: HKLM\\{registryPath}", LogLevel.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                log($"Failed to delete DEM Registry: {ex.Message}", LogLevel.Error);
            }
        }

        private static void PerformDirectoryCleanup(string demPath, LogAction log)
        {
            try
            {
                // A missing directory is skipped without a log entry, unlike a missing registry
                // key.
                if (Directory.Exists(demPath))
                {
                    log($"Deleting DEM directory: {demPath}", LogLevel.Information);
                    Directory.Delete(demPath, recursive: true);
                }
            }
            catch (Exception ex)
            {
                log($"Deleting DEM Directory failed: {ex.Message}", LogLevel.Error);
            }
        }
    }
}
