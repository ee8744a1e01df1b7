/*
 * Persists DEEM policy IDs as string values in agent settings under the key the caller supplies,
 * and reads the device UUID from the same settings. Saving and clearing the pending policy share
 * one semaphore, so the two cannot interleave, while reads take no lock. An empty GUID is refused
 * on save and treated as absent on read, so Guid.Empty never counts as a stored policy.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Business;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.DSM.Deem
{
    /// <summary>
    /// Stores pending and last-applied DEEM policy IDs through the agent settings.
    /// </summary>
    public class DeemPolicyStore : IDeemPolicyStore
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<DeemPolicyStore> logger;
        /// <summary>
        /// A capacity of one makes this a non-reentrant mutex. GetStoredPolicyIdAsync takes no
        /// lock, which lets ClearPendingAsync call it while holding this one.
        /// </summary>
        private readonly SemaphoreSlim pendingPolicyLock = new SemaphoreSlim(1, 1);

        public DeemPolicyStore(
            IAgentSettingBusiness agentSettingBusiness,
            ILogger<DeemPolicyStore> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Returns false without writing for an empty ID, otherwise the result of the settings
        /// save. The lock is taken for every key, not only the pending one.
        /// </summary>
        public async Task<bool> SaveStoredPolicyIdAsync(Guid policyId, string settingKey)
        {
            if (policyId == Guid.Empty)
            {
                this.logger.LogError(
                    "Cannot persist DEEM policy {PolicyId} to Agent Settings key {SettingKey}.",
                    policyId,
                    settingKey);
                return false;
            }

            // Serializes writes with ClearPendingAsync so a newly persisted
            // pending policy is not deleted by a stale apply.
            await this.pendingPolicyLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var saveSucceeded = await this.agentSettingBusiness.SaveAgentSettingAsync(
                    new Core.Model.AgentSettingModel
                    {
                        Key = settingKey,
                        Value = policyId.ToString()
                    }).ConfigureAwait(false);

                if (saveSucceeded)
                {
                    this.logger.LogInformation(
                        "Persisted DEEM policy {PolicyId} to Agent Settings key {SettingKey}.",
                        policyId,
                        settingKey);
                }
                else
                {
                    this.logger.LogError(
                        "Failed to persist DEEM policy {PolicyId} to Agent Settings key {SettingKey}.",
                        policyId,
                        settingKey);
                }

                return saveSucceeded;
            }
            finally
            {
                this.pendingPolicyLock.Release();
            }
        }

        /// <summary>
        /// Returns null when the setting is missing, is not a GUID, or is the empty GUID.
        /// </summary>
        public async Task<Guid?> GetStoredPolicyIdAsync(string settingKey)
        {
            var setting = await this.agentSettingBusiness.GetSettingsAsync(settingKey).ConfigureAwait(false);
            if (setting != null
                && Guid.TryParse(setting.Value, out var policyId)
                && policyId != Guid.Empty)
            {
                return policyId;
            }

            return null;
        }

        /// <summary>
        /// Unlike the policy reads, a missing or invalid device UUID is logged as an error before
        /// null is returned.
        /// </summary>
        public async Task<Guid?> GetDeviceUuidAsync()
        {
            var setting = await this.agentSettingBusiness.GetSettingsAsync("DeviceUuid").ConfigureAwait(false);
            if (setting == null
                || !Guid.TryParse(setting.Value, out var deviceUuid)
                || deviceUuid == Guid.Empty)
            {
                this.logger.LogError("DeviceUuid is missing from Agent Settings.");
                return null;
            }

            return deviceUuid;
        }

        /// <summary>
        /// Deletes the pending entry only if it still equals expectedPolicyId. If policy A was
        /// applied while B was saved as pending, this call sees B, keeps it and returns false. It
        /// also returns false when nothing is pending, since null never equals a GUID.
        /// </summary>
        public async Task<bool> ClearPendingAsync(Guid expectedPolicyId)
        {
            await this.pendingPolicyLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var currentPendingPolicyId = await GetStoredPolicyIdAsync("DeemPendingPolicyId").ConfigureAwait(false);
                if (currentPendingPolicyId != expectedPolicyId)
                {
                    this.logger.LogInformation(
                        "Pending DEEM policy is now {CurrentPolicyId}, not the applied {ExpectedPolicyId}. Leaving it intact for the next apply.",
                        currentPendingPolicyId,
                        expectedPolicyId);
                    return false;
                }

                return await this.agentSettingBusiness.DeleteAgentSettingAsync("DeemPendingPolicyId").ConfigureAwait(false);
            }
            finally
            {
                this.pendingPolicyLock.Release();
            }
        }
    }
}
