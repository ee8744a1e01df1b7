/*
 * Works out whether the firmware admin password has been used, stores that password, and asks the
 * management server to reset it. HasBiosPasswordBeenUsedAsync first asks the vendor WMI provider.
 * Only when that answer is unavailable does it compare a fresh TPM PCR1 reading with the value
 * UpdateSavedValueAsync last saved under the agent setting "TPMPCR1Value". The password itself
 * lives in the agent setting "BiosPassword", read and written through the same settings store.
 */
namespace VELVEREN.Win32.Unified.Helper
{
    using System;
    using System.Linq;
    using System.Management;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Unified.API;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.WMI;
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;

    public class BiosPasswordHelper : IBiosPasswordHelper
    {
        /// <summary>
        /// WMI namespace, class and instance selector passed together to GetManagementObjectList to
        /// reach the admin password instance.
        /// </summary>
        private const string DcimSysManPath = @"\\localhost\ROOT\dcim\sysman";
        private const string DcimBiosPassword = "DCIM_BIOSPassword";
        private const string AdminPwd = "AdminPwd";

        private readonly IApiWrapper apiWrapper;
        private readonly IHelper helper;
        private readonly IUnifiedHandler handler;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ITpmHelper tpmHelper;
        private readonly IWmiHelper wmiHelper;
        private readonly ILogger<BiosPasswordHelper> logger;

        public BiosPasswordHelper(
            IApiWrapper apiWrapper,
            IHelper helper,
            IUnifiedHandler handler,
            IAgentSettingBusiness agentSettingBusiness,
            ITpmHelper tpmHelpter,
            IWmiHelper wmiHelper,
            ILogger<BiosPasswordHelper> logger)
        {
            this.apiWrapper = apiWrapper;
            this.helper = helper;
            this.handler = handler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.tpmHelper = tpmHelpter;
            this.wmiHelper = wmiHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Builds the reset URL from the server name and device UDID and sends an HMAC-signed POST
        /// with an empty body. It returns true only when the reply string is null or empty, so any
        /// non-empty reply is reported as false.
        /// </summary>
        public async Task<bool> ForceBiosPasswordResetAsync()
        {
            var deviceDetails = await this.handler
                .FetchDeviceUdidAsync()
                .ConfigureAwait(false);

            var endpoint =
                $"/DeviceServices/Devices/{deviceDetails}/ResetBiosPassword";
            var forceResetBiosPasswordEndpoint =
                $"https://{this.helper.GetServerName()}{endpoint}";

            this.logger.LogDebug(
                "Invoking Reset BIOS password endpoint: {forceResetBiosPasswordUrl}.",
                forceResetBiosPasswordEndpoint);

            // The HMAC key is fetched and awaited inline, before the POST itself is issued.
            var result = await this.apiWrapper.HmacPostAsync(
                    forceResetBiosPasswordEndpoint,
                    deviceDetails,
                    string.Empty,
                    await this.handler.FetchHMacKeyAsync().ConfigureAwait(false),
                    this.handler.GetBundleId(),
                    string.Empty,
                    true)
                .ConfigureAwait(false);

            this.logger.LogDebug("Reset BIOS password endpoint returned: {result}", result);

            return string.IsNullOrEmpty(result);
        }

        /// <summary>
        /// A definite WMI answer, true or false, is returned as is. Only a null answer (unsupported
        /// or failed) falls back to the PCR1 comparison.
        /// </summary>
        public async Task<bool> HasBiosPasswordBeenUsedAsync()
        {
            var isUsedOnDevice = this.IsBiosPasswordUsedOnDevice();

            if (isUsedOnDevice == null)
            {
                // Get TPM PCR1 latest value
                var newValue = await Task.Run(() => this.tpmHelper.GetPCR1ValueFromTPM()).ConfigureAwait(false);

                var oldAgentSetting = await this.agentSettingBusiness.GetSettingsAsync("TPMPCR1Value").ConfigureAwait(false);

                // A failed TPM read gives false. If no baseline was ever saved, the right side is
                // null, so any successful read counts as used. The comparison ignores case, so
                // "0A-1B" matches "0a-1b".
                return newValue != null &&
                       !string.Equals(newValue, oldAgentSetting?.Value, StringComparison.InvariantCultureIgnoreCase);
            }

            return isUsedOnDevice.GetValueOrDefault();
        }

        /// <summary>
        /// Returns true or false when the provider reports usage, and null when it cannot tell.
        /// </summary>
        private bool? IsBiosPasswordUsedOnDevice()
        {
            try
            {
                var instances = this.wmiHelper.GetManagementObjectList(
                    DcimSysManPath,
                    DcimBiosPassword,
                    AdminPwd);

                // A missing property yields null, which falls through to false below. An empty
                // instance list ends in the catch block, which also returns null.
                var isUsed = instances.FirstOrDefault().GetPropertyValue("IsUsed")?.ToString();

                // "2" is treated as unsupported and sends the caller to the TPM fallback. Every
                // value other than "1" counts as not used.
                if (isUsed == "2")
                {
                    this.logger.LogInformation("IsUsed is not supported on current BIOS version");

                    return null;
                }

                return isUsed == "1";
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Unable to get whether BIOS password is used or not");

                return null;
            }
        }

        /// <summary>
        /// Reads PCR1 now and saves it as the baseline that HasBiosPasswordBeenUsedAsync compares
        /// against. A failed read stores null, which makes the next successful comparison report
        /// usage.
        /// </summary>
        public async Task UpdateSavedValueAsync()
        {
            var pcrValue = await Task.Run(() => this.tpmHelper.GetPCR1ValueFromTPM()).ConfigureAwait(false);

            await this.agentSettingBusiness.SaveAgentSettingAsync(
                    new AgentSettingModel
                    {
                        Key = "TPMPCR1Value",
                        Value = pcrValue,
                    })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// True only when the TPM is both present and initialized.
        /// </summary>
        public bool TPMAvailable()
        {
            return TPMUtility.IsTPMPresent() && TPMUtility.IsTPMInitialized();
        }

        /// <summary>
        /// A missing setting or a null value becomes an empty string, so callers never receive
        /// null.
        /// </summary>
        public async Task<string> GetPasswordAsync()
        {
            var attribute = await this.agentSettingBusiness.GetSettingsAsync("BiosPassword").ConfigureAwait(false);

            if (attribute?.Value == null)
            {
                this.logger.LogDebug("AgentSettings for BIOSPassword is NULL, return empty.");

                return string.Empty;
            }

            return attribute.Value;
        }

        /// <summary>
        /// Returns the save task directly, so the bool is whatever SaveAgentSettingAsync reports.
        /// </summary>
        public Task<bool> SetPasswordAsync(string attributeValue)
        {
            var model = new AgentSettingModel { Key = "BiosPassword", Value = attributeValue };

            return this.agentSettingBusiness.SaveAgentSettingAsync(model);
        }
    }
}
