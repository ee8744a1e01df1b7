/*
 * Clears the conflict-resolution state held by the state manager for the logged-on user and
 * device, at most about once every 24 hours. ScheduleCRClearStateTaskAsync registers
 * ClearCRStateTaskAsync with the timer task and keeps the returned subscription id.
 * UnscheduleCRClearStateTaskAsync uses that id to cancel the subscription. On each tick the
 * callback checks logon state and a UTC timestamp kept under a writable registry subkey, clears
 * the state for the cached entitlements' supported types, then rewrites the timestamp. The
 * subscription id and the semaphore are the state that guards scheduling.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.Entitlement;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;

namespace EvviNo.Hub.Win32Agent.DSM.Scheduler.ConflictResolution
{
    public class CRClearStateScheduler : ICRClearStateScheduler
    {
        private readonly ITimerTask timerTask;
        private readonly ICRStateManager conflictResolutionStateManager;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IRegistryManager registryManager;
        private readonly IHelper helper;
        private readonly IManageEntitlementCache entitlementCacheManager;
        private readonly ILogger<CRClearStateScheduler> logger;
        /// <summary>
        /// Serializes schedule and unschedule calls. Together with the unlocked checks on
        /// subscriptionId it forms a double-checked lock, so concurrent callers cannot subscribe
        /// twice.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(initialCount: 1);
        /// <summary>
        /// Zero means not scheduled. A positive value is the id returned by Subscribe, and
        /// Unsubscribe needs it.
        /// </summary>
        private int subscriptionId = 0;

        /// <summary>
        /// Passed to Subscribe together with Recurrence.Weekly; the timer task decides how the two
        /// combine.
        /// </summary>
        private const int RecurrenceInterval = 2;

        public CRClearStateScheduler(ITimerTask timerTask,
            ICRStateManager conflictResolutionStateManager,
            IDeviceSettingsProvider deviceSettingsProvider,
            IRegistryManager registryManager,
            IHelper helper,
            IManageEntitlementCache entitlementCacheManager,
            ILogger<CRClearStateScheduler> logger)
        {
            this.timerTask = timerTask;
            this.conflictResolutionStateManager = conflictResolutionStateManager;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.registryManager = registryManager;
            this.helper = helper;
            this.entitlementCacheManager = entitlementCacheManager;
            this.logger = logger;
        }

        public async Task ScheduleCRClearStateTaskAsync()
        {
            // This fast path skips the lock. The check is repeated after the semaphore is
            // acquired, because another caller may have subscribed while this one waited.
            if (this.subscriptionId > 0)
            {
                logger.LogWarning("Clear CR State task is already scheduled and will not be re-scheduled");
                return;
            }

            await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                if (this.subscriptionId > 0)
                {
                    logger.LogWarning("Clear CR State task is already scheduled and will not be re-scheduled");
                    return;
                }

                this.subscriptionId = this.timerTask.Subscribe(
                    EventKey.DsmClearCRState,
                    RecurrenceInterval,
                    Recurrence.Weekly,
                    ClearCRStateTaskAsync);

                logger.LogInformation("Clear CR State task is scheduled");
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        public async Task UnscheduleCRClearStateTaskAsync()
        {
            // There is nothing to cancel, so the method returns without taking the semaphore.
            if (this.subscriptionId <= 0)
            {
                return;
            }

            try
            {
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);

                if (this.subscriptionId > 0)
                {
                    this.timerTask.Unsubscribe(this.subscriptionId);
                    // Reset to zero so a later ScheduleCRClearStateTaskAsync call can subscribe
                    // again.
                    this.subscriptionId = 0;
                }
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        private async Task ClearCRStateTaskAsync()
        {
            try
            {
                // user has logged in
                if (this.helper.IsLoggedOn() && this.ShouldPerformClearState())
                {
                    // Reached only when a user is logged on and the 24-hour check passed. Because
                    // && short-circuits, ShouldPerformClearState, which may write the registry
                    // timestamp, runs only while a user is logged on.
                    var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

                    if (this.entitlementCacheManager.TryGetCachedEntitlements(out var cachedResourceResponse))
                    {
                        // Guid.Parse throws FormatException when either setting is not a GUID. The
                        // outer catch logs it and the timestamp stays as it was, so the next tick
                        // tries again.
                        await this.conflictResolutionStateManager.ClearCRStateAsync(Guid.Parse(deviceSettings.UserUuid),
                            Guid.Parse(deviceSettings.DeviceId),
                            Constants.TenantUuid,
                            cachedResourceResponse.SupportedTypes, CancellationToken.None).ConfigureAwait(false);

                        // The timestamp is written only after a successful clear, so a failed or
                        // skipped run is retried on the next tick rather than 24 hours later.
                        SetCRClearDate();
                    }
                    else
                    {
                        // No timestamp is written on this path, so the clear is attempted again on
                        // the next tick.
                        logger.LogWarning("Clearing CR state skipped as entitlements could not be fetched from cache");
                    }
                }
                else
                {
                    logger.LogDebug("Either user is not logged on or too early to clear cr state");
                }
            }
            catch (Exception ex)
            {
                // Every exception is caught and logged here, so a failed clear does not propagate
                // into the timer task.
                logger.LogError(ex,"Exception occurred while clearing CR state, failed resources may not be re-triggered.");
            }
        }

        private bool ShouldPerformClearState()
        {
            // The key returned here is owned by this method and is disposed right after the read.
            var dsmRegistryKey = GetDSMRootKey();

            var lastClearTime = registryManager.GetValue(dsmRegistryKey, "ConflictResolutionLastClearTime");
            dsmRegistryKey?.Dispose();

            // first time cr state is being cleared
            if (lastClearTime == null)
            {
                // A missing value means no clear has been recorded. The timestamp is set to now
                // and true is returned, so the clear runs on this same tick.
                logger.LogDebug("First time CR State scheduler is called, setting the lastSyncValue to now so that CR State will be cleared after 24 hours.");
                SetCRClearDate();
                return true;
            }

            // Expects the round-trip "o" text written by SetCRClearDate. RoundtripKind keeps the
            // UTC kind, so the subtraction from UtcNow compares UTC with UTC. Example: a stamp
            // 23.5 hours old returns false; one 24 or more hours old returns true.
            if (!DateTime.TryParseExact(lastClearTime.ToString(), "o",
                   System.Globalization.CultureInfo.InvariantCulture,
                   System.Globalization.DateTimeStyles.RoundtripKind,
                   out var dateTime))
            {
                // An unreadable value is overwritten with the current time and handled like a
                // first run.
                logger.LogDebug("Non parseable {lastSyncValue} found for the last CR clear time, setting the value to UtcNow so that CR State will be cleared after 24 hours.", lastClearTime);
                SetCRClearDate();
                return true;
            }

            // clearing cr state every 24 hours
            return (DateTime.UtcNow - dateTime).TotalHours >= 24;
        }

        /// <summary>
        /// Stores DateTime.UtcNow as invariant round-trip text ending in Z, which is the exact
        /// format ShouldPerformClearState parses back.
        /// </summary>
        private void SetCRClearDate()
        {
            using (var dsmKey = this.GetDSMRootKey())
            {
                this.registryManager.SetValue(
                    dsmKey,
                    "ConflictResolutionLastClearTime",
                    DateTime.UtcNow.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Opens the subkey as writable and creates it when OpenSubKey returns null. The base key
        /// is disposed here, but the returned subkey must be disposed by the caller.
        /// </summary>
        private Microsoft.Win32.RegistryKey GetDSMRootKey()
        {
            using (var baseKey = this.registryManager.OpenBaseKey())
            {
                return this.registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\DSM", writable: true) ??
                       this.registryManager.CreateSubKey(baseKey, "SOFTWARE\\LANVAREN\\DSM");
            }
        }
    }
}
