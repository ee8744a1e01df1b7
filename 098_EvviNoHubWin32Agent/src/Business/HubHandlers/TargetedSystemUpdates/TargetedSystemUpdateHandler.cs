/*
 * Reacts to HubCache changes for targeted system updates. A removal, seen as null data, resends
 * the full targeted-update sample. An add or update is stored by Uuid in a pending dictionary that
 * ProcessTargetedSystemUpdateDataAsync drains into one selective sample. The drain runs about a
 * minute later through a one-shot timer, or right away when the
 * "SendTargetedUpdateAlertWithoutBatching" override is true. Each stored change is then handed to
 * the reboot handler and, if deferred, to the deferral handler. A semaphore serializes adding and
 * draining, and the subscription flag keeps at most one batch timer scheduled per window.
 */
using AgentHandler.TargetedSystemUpdateSample;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.OverrideConfig;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppReboot;
using EvviNo.Hub.Win32Agent.Business.Events.ResourceExecDeferral;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates
{
    /// <summary>
    /// Handler class to process Targeted System Update operations from HubCache.
    /// </summary>
    public class TargetedSystemUpdateHandler : IHubDataHandler<TargetedSystemUpdateData>
    {
        private readonly ILogger<TargetedSystemUpdateHandler> logger;
        private readonly IOverrideConfig configOverride;
        private readonly ITimerTask timerTask;
        private readonly ISelectiveTargetedSystemUpdateSampleSender selectiveSampleSender;
        private readonly ISampleSenderV2 sampleSenderV2;
        private readonly IResourceRebootHandler resourceRebootHandler;
        private readonly IResourceExecDeferralHandler resourceExecDeferralHandler;
        /// <summary>
        /// This single-slot lock is shared by AddorUpdateSystemUpdateData and
        /// ProcessTargetedSystemUpdateDataAsync, so no entry can be added between a drain's
        /// snapshot and its Clear and be lost.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new(1, 1);

        /// <summary>
        /// Holds pending updates keyed by update Uuid. A later change for the same Uuid overwrites
        /// the earlier one, so each batch carries only the newest data per update.
        /// </summary>
        private readonly ConcurrentDictionary<string, TargetedSystemUpdateData> updateAlertDictionary;
        /// <summary>
        /// Is true while a one-shot batch timer is pending. It is set when the timer is scheduled
        /// and cleared at the start of each drain, so changes in the meantime join the existing
        /// batch.
        /// </summary>
        public bool IsSubscribedToAlertEvent { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetedSystemUpdateHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger for this class.</param>
        /// <param name="configOverride">The Config override to read config value</param>
        public TargetedSystemUpdateHandler(
            ILogger<TargetedSystemUpdateHandler> logger,
            IOverrideConfig configOverride,
            ITimerTask timerTask,
            ISelectiveTargetedSystemUpdateSampleSender selectiveSampleSender,
            ISampleSenderV2 sampleSenderV2,
            IResourceRebootHandler resourceRebootHandler,
            IResourceExecDeferralHandler resourceExecDeferralHandler)
        {
            updateAlertDictionary = new ConcurrentDictionary<string, TargetedSystemUpdateData>();
            this.logger = logger;
            this.configOverride = configOverride;
            this.timerTask = timerTask;
            this.selectiveSampleSender = selectiveSampleSender;
            this.sampleSenderV2 = sampleSenderV2;
            this.resourceRebootHandler = resourceRebootHandler;
            this.resourceExecDeferralHandler = resourceExecDeferralHandler;
        }

        /// <summary>
        /// Handle Targeted System Update data change operations from HubCache.
        /// </summary>
        /// <param name="messageId">The message id.</param>
        /// <param name="cacheName">The cache name for the operation.</param>
        /// <param name="dataName">The data name for the operation.</param>
        /// <param name="dataHash">The hash of the new data or null in case of a removal.</param>
        /// <param name="data">The Targeted System Update data or null in case of a removal.</param>
        /// <returns>Task to await async operation.</returns>
        public async Task HandleDataChangeAsync(string messageId, string cacheName, string dataName, string dataHash, TargetedSystemUpdateData data)
        {
            try
            {
                this.logger.LogInformation(
                    "Handling targeted system update operation. Message: {Messageid}, CacheName: {CacheName}, Action: {Action}",
                    messageId,
                    cacheName,
                    data?.Action);

                // Non-null data without a Uuid cannot be keyed and is ignored silently, which also
                // skips reboot and deferral handling.
                if (data != null && string.IsNullOrEmpty(data.Uuid))
                {
                    return;
                }

                // Null data means the entry was removed and there is no per-item payload, so the
                // whole targeted-update sample is resent instead of a selective one.
                if (data == null)
                {
                    this.logger.LogDebug("Removed targeted system update data for {DataName} from cacheDB. Triggering a full sample sync to the server.", dataName);
                    await this.sampleSenderV2.SendSampleAsync(SampleType.TargetedSystemUpdate).ConfigureAwait(false);
                }
                else
                {
                    // The update factory ignores the old value and returns the new data, so both
                    // add and update store the latest payload.
                    await AddorUpdateSystemUpdateData(data.Uuid, data, (string key, TargetedSystemUpdateData oldValue) => data).ConfigureAwait(false);
                    // The override defaults to false, which selects batched mode where changes
                    // collect for one minute and are sent together.
                    if (!this.configOverride.GetValue<bool>("SendTargetedUpdateAlertWithoutBatching", false))
                    {
                        if (!IsSubscribedToAlertEvent)
                        {
                            // The drain is scheduled once, one minute from now. For example,
                            // changes at 10:00:00 and 10:00:40 are both sent by the drain at about
                            // 10:01:00, because the second change finds the flag already set.
                            this.timerTask.SubscribeAsyncFromTime(EventKey.AlertTargetedUpdateSample, DateTimeOffset.Now.AddMinutes(1), 0, Recurrence.Once, () => ProcessTargetedSystemUpdateDataAsync());
                            IsSubscribedToAlertEvent = true;
                        }
                    }
                    else
                    {
                        // Unbatched mode drains at once, so this send carries this change plus any
                        // entries still waiting in the dictionary.
                        await ProcessTargetedSystemUpdateDataAsync().ConfigureAwait(false);
                    }

                    // Handle system update reboot.
                    await HandleUpdateRebootAsync(data).ConfigureAwait(false);

                    // Handle system update deferral.
                    await HandleUpdateDeferralAsync(data).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Error handling targeted update operation. Message: {Messageid}, CacheName: {CacheName}, DataName: {DataName}",
                    messageId,
                    cacheName,
                    dataName);
            }
        }

        /// <summary>
        /// method to process the update data dictionary by sending samples to api and deleting the items that were successfully send from the member dictionary.
        /// </summary>
        public async Task ProcessTargetedSystemUpdateDataAsync()
        {
            try
            {
                // The wait sits inside the outer try, so a failure there is also only logged.
                await semaphore.WaitAsync().ConfigureAwait(false);
                try
                {
                    // The flag is cleared first so the next change after this drain schedules a
                    // fresh timer.
                    IsSubscribedToAlertEvent = false;
                    // Takes a snapshot of the pending entries and clears the shared dictionary
                    // while still holding the lock. The send then works on a fixed set, and later
                    // changes start a new batch.
                    var updates = new Dictionary<string, TargetedSystemUpdateData>(updateAlertDictionary);
                    updateAlertDictionary.Clear();
                    await selectiveSampleSender.SendSelectiveTargetedUpdateSampleAsync(updates.Values).ConfigureAwait(false);
                }
                finally
                {
                    semaphore.Release();
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Managed targeted update alert processing failed");
            }
        }

        private Task HandleUpdateRebootAsync(TargetedSystemUpdateData data)
        {
            return this.resourceRebootHandler.HandleRebootsAsync(data);
        }

        private async Task HandleUpdateDeferralAsync(TargetedSystemUpdateData data)
        {
            // Only updates in the Deferred stage reach the deferral handler; for any other status
            // this method returns without action.
            if (data.Status == DeploymentStage.Deferred)
            {
                await this.resourceExecDeferralHandler.HandleUpdateExecDeferralAsync(data).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Stores the data under the shared lock so it cannot interleave with a drain's snapshot
        /// and Clear.
        /// </summary>
        private async Task AddorUpdateSystemUpdateData(string udid, TargetedSystemUpdateData updateData, Func<string, TargetedSystemUpdateData, TargetedSystemUpdateData> updateValueFactory)
        {
            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                updateAlertDictionary.AddOrUpdate(
                    udid,
                    updateData,
                    updateValueFactory);
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
