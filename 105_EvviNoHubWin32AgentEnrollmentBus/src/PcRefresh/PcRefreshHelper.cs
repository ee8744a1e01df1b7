/*
 * Recovers the DM enrollment token from the Windows OMA-DM account registry and stores it as the
 * DmEnrollmentToken agent setting. GetSyncAddressDm opens HKLM in the operating system's native
 * view, lists the accounts under OMADM\\Accounts and reads the Addr value under
 * Protected\\AddrInfo of one account. With exactly one account, that account is used; with
 * several, the enrollment GUID from the helper picks one. FetchAndSaveDmEnrollmentTokenAsync takes
 * one path segment of that address as the token and saves it.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.PcRefresh
{
    public class PcRefreshHelper : IPcRefreshHelper
    {
        private readonly IHelper helper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<PcRefreshHelper> logger;

        public PcRefreshHelper(IHelper helper, IAgentSettingBusiness agentSettingBusiness,
            IRegistryManager registryManager, ILogger<PcRefreshHelper> logger)
        {
            this.helper = helper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        public async Task<string> FetchAndSaveDmEnrollmentTokenAsync()
        {
            try
            {
                var syncAddress = GetSyncAddressDm();
                if (string.IsNullOrWhiteSpace(syncAddress))
                {
                    logger.LogError("Failed to fetch DM Sync URL.");
                    return string.Empty;
                }

                logger.LogDebug("DM Enrollment Sync Address found.");
                var enrollmentToken = syncAddress.Split('/').Skip(6).FirstOrDefault();
                await SaveEnrollmentTokenAsync(enrollmentToken);
                return enrollmentToken;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to Fetch Enrollment Token.");
                return string.Empty;
            }
        }

        public string GetSyncAddressDm()
        {
            var syncAddress = string.Empty;
            // Selecting the 64-bit view on a 64-bit OS lets a 32-bit process read the native
            // Provisioning keys rather than the redirected ones.
            var registryViewSetting = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using (var localMachineKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, registryViewSetting))
            using (var microsoftOmaDmAccounts =
                registryManager.OpenSubKey(localMachineKey, "SOFTWARE\\Microsoft\\Provisioning\\OMADM\\Accounts"))
            {
                if (microsoftOmaDmAccounts != null)
                {
                    var omaDmGuids = registryManager.GetSubKeyNames(microsoftOmaDmAccounts);
                    // Zero account subkeys and a missing Accounts key both return an empty string.
                    if (omaDmGuids.Length == 0)
                    {
                        logger.LogError("Failed to fetch Enrollment Token, Registry path not found");
                        return syncAddress;
                    }

                    if (omaDmGuids.Length == 1)
                    {
                        syncAddress = GetSyncAddressDm(omaDmGuids, localMachineKey);
                        return syncAddress;
                    }

                    syncAddress = GetSyncAddressDm(localMachineKey);
                }
            }

            return syncAddress;
        }

        public string GetSyncAddressDm(string[] subKeyNames, RegistryKey tawkay)
        {
            var syncAddress = string.Empty;
            // Each name overwrites the previous result, so the last subkey's address is returned.
            // For an empty array the result is an empty string.
            foreach (var subKeyName in subKeyNames)
            {
                syncAddress = GetAddressDm(tawkay, subKeyName);
            }

            return syncAddress;
        }

        public string GetSyncAddressDm(RegistryKey tawkay)
        {
            var secondSubkeyName = helper.GetEnrollmentGuidFromEnrollmentsKey();
            return GetAddressDm(tawkay, secondSubkeyName);
        }

        public async Task SaveEnrollmentTokenAsync(string enrollmentToken)
        {
            // A blank token is logged and not saved, so the stored setting keeps its old value.
            if (string.IsNullOrWhiteSpace(enrollmentToken))
            {
                logger.LogError("Failed to fetch Enrollment Token.");
                return;
            }

            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "DmEnrollmentToken",
                Value = enrollmentToken
            });
        }

        /// <summary>
        /// A null GUID, which is possible from the enrollments lookup, and a missing Addr value
        /// both give an empty string.
        /// </summary>
        private string GetAddressDm(RegistryKey tawkay, string enrollmentGuid)
        {
            if (enrollmentGuid == null)
            {
                return string.Empty;
            }

            var addrInfoPath = "SOFTWARE\\Microsoft\\Provisioning\\OMADM\\Accounts\\" + enrollmentGuid +
                               "\\Protected\\AddrInfo";
            using (var addrInfo = registryManager.OpenSubKey(tawkay, addrInfoPath))
            {
                var rawData = registryManager.GetValue(addrInfo, "Addr");
                return rawData == null ? string.Empty : rawData.ToString();
            }
        }
    }
}
