/*
 * Stores a reboot request as a UTC timestamp in the DEM agent state registry key and later decides
 * whether that request still stands. SetPendingReboot creates the key and writes the time.
 * IsPendingReboot returns true only while neither the last boot nor the last logon is later than
 * that time, and it deletes stale or unparseable values along the way. ClearPendingReboot removes
 * the value outright. All registry access goes through IRegistryManager.
 */
using System;
using System.Globalization;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.Dem
{
    public static class DemInstallStateStore
    {
        private const string RegistryPath = @"SOFTWARE\Renvivan\DEM\Agent\State";
        private const string RebootRequestTime = "RebootRequestTime"; 

        public static void SetPendingReboot(IRegistryManager registryManager)
        {
            using (var hklm = registryManager.OpenBaseKey())
            using (var subKey = registryManager.CreateSubKey(hklm, RegistryPath))
            {
                // The "o" round-trip format keeps the UTC marker and full precision, which the
                // RoundtripKind parse in IsPendingReboot needs in order to recover a UTC time.
                string utcTime = DateTime.UtcNow.ToString("o");
                // Overwrites any earlier request, so only the latest request time is kept.
                registryManager.SetValue(subKey, RebootRequestTime, utcTime, RegistryValueKind.String);
            }
        }

        public static bool IsPendingReboot(IRegistryManager registryManager, IHelper helper, ILogger logger)
        {
            using (var hklm = registryManager.OpenBaseKey())
            {
                // A null base key, a missing key or value, or a blank string means no request is
                // recorded, so false is returned without changing the registry.
                if (hklm == null)
                {
                    logger?.LogWarning("Base registry key is null. Treating as not pending reboot.");
                    return false;
                }

                using (var subKey = registryManager.OpenSubKey(hklm, RegistryPath))
                {
                    if (subKey == null)
                        return false;

                    //Read the registry key
                    object value = registryManager.GetValue(subKey, RebootRequestTime);
                    if (value == null)
                        return false;

                    // Value type and format check
                    string stringValue = value as string ?? value.ToString();
                    if (string.IsNullOrWhiteSpace(stringValue))
                        return false;

                    if (DateTime.TryParse(stringValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var flagUtc))
                    {
                        // Values without an offset parse as Unspecified and are treated as local
                        // time here; values written by SetPendingReboot already carry UTC.
                        flagUtc = flagUtc.ToUniversalTime();

                        // Checked only after a successful parse; a null helper returns false but
                        // leaves the stored value in place.
                        if (helper == null)
                        {
                            logger?.LogWarning("Helper is null. Treating as not pending reboot.");
                            return false;
                        }

                        var bootTimeUtc = helper.GetBootTime();
                        var logonTimeUtc = helper.GetLogonTime();
                        // Stale check
                        if (bootTimeUtc > flagUtc || logonTimeUtc > flagUtc)
                        {
                            logger?.LogInformation(
                           "Stale PendingReboot flag detected (Flag: {Flag}, Boot: {Boot}). Clearing.",
                            flagUtc, bootTimeUtc);

                            try
                            {
                                // A failed delete is logged and swallowed; the result is false
                                // either way.
                                registryManager.DeleteValue(subKey, RebootRequestTime, throwOnMissingSubKey: true);
                            }
                            catch (Exception ex)
                            {
                                logger?.LogWarning(ex,
                                    "Failed to delete PendingReboot registry value. Key={Key}, Value={ValueName}",
                                    RegistryPath, RebootRequestTime);
                            }
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        // Deleting the unparseable value means later calls find no value and
                        // return false without repeating this warning.
                        logger?.LogWarning(
                        "Invalid RebootRequestTime format in registry: {Value}. Clearing.",
                        stringValue);

                        try
                        {
                            registryManager.DeleteValue(subKey, RebootRequestTime, throwOnMissingSubKey: true);
                        }
                        catch (Exception ex)
                        {
                            logger?.LogWarning(ex,
                                "Failed to delete invalid RebootRequestTime registry value. Key={Key}, Value={ValueName}, RawValue={RawValue}",
                                RegistryPath, RebootRequestTime, stringValue);
                        }

                        return false;
                    }
                }
            }
        }

        public static void ClearPendingReboot(IRegistryManager registryManager)
        {
            using (var hklm = registryManager.OpenBaseKey())
            using (var subKey = registryManager.OpenSubKey(hklm, RegistryPath, writable: true))
            {
                if (subKey != null)
                {
                    registryManager.DeleteValue(subKey, RebootRequestTime, throwOnMissingSubKey: true);
                }
            }
        }
    }
}
