/*
 * Returns a persistent device identifier stored as a scrambled value under a LocalMachine registry
 * key, and creates one when none is stored. Each GetUdidAsync call first copies a value found
 * under the same key path in the current-user hive into the machine hive, but only if the machine
 * hive has none. It then reads and unscrambles the machine value. When nothing is stored, a new
 * GUID-based identifier is generated and written, but only if enrollment is not deferred or the
 * call is an enrollment trigger. Registry failures are swallowed and surface as an empty or null
 * read.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.UDID
{
    public class AWDeviceID : IAWDeviceID
    {
        /// <summary>
        /// The same subkey path is used in the 64-bit and 32-bit LocalMachine views and in the
        /// current-user hive.
        /// </summary>
        private const string RegisrtyKeyPath = "SOFTWARE\\LanvaRen";
        private const string Registrykey = "awmdm";
        private readonly IRegistryManager registryManager;
        private readonly ILogger<AWDeviceID> logger;
        private readonly IDeferredEnrollmentHelper deferredEnrollmentHelper;

        public AWDeviceID(IRegistryManager registryManager,
            ILogger<AWDeviceID> logger, IDeferredEnrollmentHelper deferredEnrollmentHelper)
        {
            this.registryManager = registryManager;
            this.logger = logger;
            this.deferredEnrollmentHelper = deferredEnrollmentHelper;
        }

        /// <summary>
        /// Migration runs before the lookup on every call, so a value left only in the current-user
        /// hive is already visible to GetDecryptedIdFromRegistry in the same call.
        /// </summary>
        public async Task<string> GetUdidAsync(bool isEnrollmentTrigger = false)
        {
            MigrateFromUserRegistry();
            return await GetDeviceUdidAsync(isEnrollmentTrigger).ConfigureAwait(false);
        }

        private async Task<string> GetDeviceUdidAsync(bool isEnrollmentTrigger)
        {
            try
            {
                // An empty result covers both a missing value and a failed read; the unscrambled
                // text is returned without any format check.
                var deviceudid = GetDecryptedIdFromRegistry();
                if (!string.IsNullOrEmpty(deviceudid))
                {
                    return deviceudid;
                }

                var shouldDefer = await deferredEnrollmentHelper.ShouldDeferEnrollAsync(true).ConfigureAwait(false);
                logger.LogInformation(
                    "DeviceUdid check: shouldDefer={ShouldDefer}, isEnrollmentTrigger={IsEnrollmentTrigger}", shouldDefer,
                    isEnrollmentTrigger);

                // This is a non-short-circuit OR, but both operands are already computed, so it
                // gives the same result as ||. A new identifier is made unless enrollment is
                // deferred and the call is not a trigger: shouldDefer=true with
                // isEnrollmentTrigger=false skips generation, and any other combination generates.
                if (!shouldDefer | isEnrollmentTrigger)
                {
                    logger.LogDebug("DeviceUdid is null or empty, and enrollment is not deferred. Attempting to generate a new Udid.");
                    deviceudid = GenerateUdid();
                    var scrambledValue = GetScrambledValue(deviceudid);
                    // If the write fails, the fresh identifier is discarded and the caller gets an
                    // empty string, so the next call generates a different one.
                    if (!WriteToRegistry(scrambledValue))
                    {
                        return string.Empty;
                    }

                    logger.LogDebug("Successfully obtained Fresh Udid from new algorithm.");
                    return deviceudid;
                }

                logger.LogDebug("UDID algorithm executed.");
                // Reached only when enrollment is deferred and the call is not a trigger;
                // deviceudid still holds the empty value read above.
                return deviceudid;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the deferral check, is logged and turned into
                // an empty string instead of propagating.
                logger.LogError(ex, "Exception");
                return string.Empty;
            }
        }

        private string GenerateUdid()
        {
            // A GUID such as 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes the 32 hex characters
            // 3f2504e04f8911d39a0c0305e82c3301.
            return Guid.NewGuid().ToString().Replace("-", string.Empty);
        }

        private bool WriteToRegistry(string encryptedUdid)
        {
            return WriteRegistry(Registrykey, encryptedUdid);
        }

        private string GetDecryptedIdFromRegistry()
        {
            var encryptedUdid = ReadRegisrty(Registrykey);
            if (string.IsNullOrEmpty(encryptedUdid))
            {
                return string.Empty;
            }

            return GetOriginalValue(encryptedUdid);
        }

        /// <summary>
        /// Tries the 64-bit registry view first and returns its value when present, otherwise falls
        /// back to the 32-bit view. Returns null when neither view has the value or when any
        /// registry call throws.
        /// </summary>
        private string ReadRegisrty(string registyKey)
        {
            try
            {
                object value = null;
                var baseKey = registryManager
                    .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                baseKey = registryManager.OpenSubKey(baseKey, RegisrtyKeyPath);
                if (baseKey != null)
                {
                    value = registryManager.GetValue(baseKey, registyKey);
                    if (value != null)
                    {
                        return value.ToString();
                    }
                }

                // Reached when the 64-bit key or value is missing; value is still null here, so a
                // missing 32-bit key also yields null.
                baseKey = registryManager
                    .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                baseKey = registryManager.OpenSubKey(baseKey, RegisrtyKeyPath);
                if (baseKey != null)
                {
                    value = registryManager.GetValue(baseKey, registyKey);
                }

                return value?.ToString();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private string GetScrambledValue(string plainText)
        {
            try
            {
                return StringScrambler.GetScrambledString(plainText);
            }
            catch (Exception ex)
            {
                logger.LogError(ex,"Exception");
                // If scrambling throws, the plain identifier is returned, and that plain text is
                // what gets written to the registry.
                return plainText;
            }
        }

        private string GetOriginalValue(string cipherText)
        {
            try
            {
                return StringScrambler.GetOriginalString(cipherText);
            }
            catch (Exception ex)
            {
                logger.LogError(ex,"Exception");
                // If unscrambling throws, the stored text itself is used as the identifier.
                return cipherText;
            }
        }

        /// <summary>
        /// Writes only to the 64-bit LocalMachine view, while ReadRegisrty also consults the 32-bit
        /// view. Any exception yields false.
        /// </summary>
        private bool WriteRegistry(string keyName, object value)
        {
            try
            {
                var localKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var rkMdm = registryManager.CreateSubKey(localKey, RegisrtyKeyPath);
                registryManager.SetValue(rkMdm, keyName, value);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Copies the UDID from the user registry to the system registry if not already found there.
        /// </summary>
        private void MigrateFromUserRegistry()
        {
            try
            {
                // ReadRegisrty checks both LocalMachine views, so a value in either one stops the
                // migration.
                if (!string.IsNullOrEmpty(ReadRegisrty(Registrykey)))
                {
                    return;
                }

                logger.LogDebug("Not found udid in system registry. Checking in user registry");
                object value = null;
                var localKey =
                    registryManager.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
                localKey = registryManager.OpenSubKey(localKey, RegisrtyKeyPath);
                if (localKey != null)
                {
                    value = registryManager.GetValue(localKey, Registrykey);
                    if (value != null)
                    {
                        logger.LogDebug("Found udid in user registry. Writing it to system registry");
                        // Copies the raw stored object unchanged, without unscrambling or
                        // rescrambling it; the result of the write is not checked.
                        WriteRegistry(Registrykey, value);
                        return;
                    }
                }

                // Also the path taken on a device that has never stored an identifier, before
                // GetDeviceUdidAsync generates one.
                logger.LogError("Not found udid in user registry.");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }
        }
    }
}
