/*
 * Records in the registry whether the service is starting for the first time since the operating
 * system last booted. It reads the previous startup timestamp from the installer subkey and
 * compares it with the OS last boot-up time. It writes "True" or "False" to
 * IsServiceStartingAfterOsRestarted, then overwrites the timestamp with the current UTC time, so
 * the next start compares against this one.
 */
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.RegistryManager;
using System;
using System.Globalization;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Providers;

namespace VELVEREN.Win32.Utilities.Helper
{
    public class InstallHelper : IInstallHelper
    {
        private readonly IRegistryManager registryManager;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly ILogger<InstallHelper> logger;

        public InstallHelper(IRegistryManager registryManager,
                             IDeviceManagementProvider deviceManagementProvider,
                             ILogger<InstallHelper> logger)
        {
            this.registryManager = registryManager;
            this.deviceManagementProvider = deviceManagementProvider;
            this.logger = logger;
        }   

        public void CreateRegistryKeyForOSRebootedCheck()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                // The subkey is opened writable, or created when absent, because both values are
                // written below.
                var subKey = registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\Installer", true) ?? registryManager.CreateSubKey(baseKey, "SOFTWARE\\LANVAREN\\Installer");

                var lastServiceStartupTimeStr = registryManager.GetValue<string>(subKey, "LastServiceStartupTime", null);
                // The time is formatted in invariant culture with a trailing Z, so the parse below
                // reads it back as a fixed instant that ToUniversalTime turns into UTC whatever
                // the machine locale.
                var currentDateTimeStr = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                var isServiceStartingAfterOsRestarted = "False";

                if (!lastServiceStartupTimeStr.IsNullOrEmpty())
                {
                    if (DateTime.TryParse(lastServiceStartupTimeStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastServiceStartupTime))
                    {
                        lastServiceStartupTime = lastServiceStartupTime.ToUniversalTime();
                        // A missing OS record gives DateTime.MinValue, so the comparison cannot be
                        // negative and the flag stays "False".
                        var lastOSBootUpTime = deviceManagementProvider.GetOperatingSystem()?.LastBootUpTime.ToUniversalTime() ?? DateTime.MinValue;
                        var comparisonResult = lastServiceStartupTime.CompareTo(lastOSBootUpTime);
                        logger.LogInformation("LastServiceStartupTime is {lastServiceStartupTime} and lastOSBootUpTime is {lastOSBootUpTime}. The comparison result is {comparisonResult}.", lastServiceStartupTime, lastOSBootUpTime, comparisonResult);
                        // A negative result means the last start came before the boot: a last
                        // start at 08:00 UTC and a boot at 09:00 UTC give -1 and "True", while a
                        // start after the boot leaves "False".
                        if (comparisonResult < 0)
                        {
                            isServiceStartingAfterOsRestarted = "True";
                        }
                    }
                    else
                    {
                        logger.LogWarning("Failed to parse LastServiceStartupTime {LastServiceStartupTimeStr}. Skipping reboot check and resetting registry value.", lastServiceStartupTimeStr);
                    }

                }

                // This is also reached when the timestamp is missing or can't be parsed, which
                // resets the flag to "False" and replaces the stored value.
                registryManager.SetValue(subKey, "IsServiceStartingAfterOsRestarted", isServiceStartingAfterOsRestarted);
                registryManager.SetValue(subKey, "LastServiceStartupTime", currentDateTimeStr);
                logger.LogInformation("Set OS reboot info as LastServiceStartupTime {currentDateTimeStr} and IsServiceStartingAfterOsRestarted {isServiceStartingAfterOsRestarted}", currentDateTimeStr, isServiceStartingAfterOsRestarted);
            }
            catch (Exception ex)
            {
                // Errors are swallowed, and a failure before the writes leaves both registry
                // values as they were.
                logger.LogError(ex, "Exception while creating registry key for OS reboot info.");
            }
        }
    }
}
