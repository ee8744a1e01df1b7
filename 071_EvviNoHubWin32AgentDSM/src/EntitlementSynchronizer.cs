/*
 * Serializes entitlement syncs for the agent and keeps their shared state. SyncEntitlementAsync
 * sends every request through one process-wide lock. A request that arrived before the last sync
 * began is skipped unless it is forced. Otherwise the method refreshes JWKS config, rehydrates
 * native profile status and runs ExecuteSync, which fetches device settings and entitlements and
 * passes them to the sync executor. EntitlementSynchronizationState carries the force-sync signal,
 * the cached-entitlement flag, the last sync time and the last results between callers.
 * RefreshAccessTokenIfRequiredAsync reuses the same path when the stored token is missing or
 * stale.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.DeviceManagementResources.Profiles;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Business.RootOfTrust;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using EvviNo.Hub.Win32Agent.DSM.Entities;
    using EvviNo.Hub.Win32Agent.DSM.Migration.Workflow;

    public class EntitlementSynchronizer : IEntitlementSynchronizer
    {
        /// <summary>
        /// The lock is static, so all instances in the process share it, and its count of 1 lets
        /// only one sync body run at a time.
        /// </summary>
        private static readonly SemaphoreSlim SyncLock = new(1, 1);

        private readonly ILogger<EntitlementSynchronizer> logger;
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly IEntitlementApiService entitlementApiService;
        private readonly ISyncExecutor syncExecutor;
        /// <summary>
        /// State shared by every caller: the force-sync signal, the cached-entitlement flag,
        /// LastSyncTime and the Results handed back to skipped requests.
        /// </summary>
        private readonly EntitlementSynchronizationState state;
        private readonly IWorkflowMigrator wfMigrator;
        private readonly IProfileStatusMigration profileStatusMigration;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IJwksConfigHandler jwksConfigHandler;

        public EntitlementSynchronizer(
            ILogger<EntitlementSynchronizer> logger,
            IAccessTokenProvider accessTokenProvider,
            IEntitlementApiService entitlementApiService,
            ISyncExecutor syncExecutor,
            EntitlementSynchronizationState state,
            IWorkflowMigrator wfMigrator,
            IProfileStatusMigration profileStatusMigration,
            IDeviceSettingsProvider deviceSettingsProvider,
            IJwksConfigHandler jwksConfigHandler)
        {
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
            this.entitlementApiService = entitlementApiService;
            this.syncExecutor = syncExecutor;
            this.state = state;
            this.wfMigrator = wfMigrator;
            this.profileStatusMigration = profileStatusMigration;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.jwksConfigHandler = jwksConfigHandler;
        }

        public async Task<Result<LanvaRen.UEM.DesiredStateManagement.Entity.ResourcesResponse>> SyncEntitlementAsync(SyncOptions syncOptions)
        {
            using var logScope = this.logger.BeginCorrelationIdScope();

            // Only the SyncNow and DranerioSyncRequest sources count as forced, and forced
            // requests bypass both the skip check and the 10-second wait.
            var forceSync = syncOptions.SyncSource == VELVEREN.Win32.Agent.Entity.Ipc.SyncSource.SyncNow ||
                syncOptions.SyncSource == VELVEREN.Win32.Agent.Entity.Ipc.SyncSource.DranerioSyncRequest;

            if (forceSync)
            {
                // Set force sync flag to true so that any waiting threads can be unblocked.
                // It waits for 10 seconds before executing next sync.
                await this.state.SetForceSyncReceivedAsync().ConfigureAwait(false);
            }

            // The flag goes into shared state rather than being passed along, so a sync uses
            // whatever value the state holds when it is read and reset.
            await this.state.SetCachedEntitlementsAsync(syncOptions.UseCachedEntitlement).ConfigureAwait(false);

            this.logger.LogDebug("Sync Request received with Sync Option: {SyncSource} with {UseCachedEntitlement}", syncOptions.SyncSource, syncOptions.UseCachedEntitlement);

            // Captured before waiting on the lock. For example, a request entering at t=5 that
            // waits while another sync stamps LastSyncTime at t=6 returns that sync's results
            // instead of running again.
            var threadEnterTime = DateTime.UtcNow;
            await SyncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (threadEnterTime <= this.state.LastSyncTime && !forceSync)
                {
                    this.logger.LogDebug(
                        "Skipping sync since a sync already started at {lastSyncTime} which is before {threadEnterTime} and {syncSource} is not SyncNow or DRANERIO",
                        this.state.LastSyncTime,
                        threadEnterTime,
                        syncOptions.SyncSource);
                    return this.state.Results;
                }

                // If DSM sync was triggered by native T1 or T2 event, check for explicit event from native to confirm availability of latest DSM cache
                if (!forceSync)
                {
                    // Proceeds when either the 10-second delay ends or the force-sync signal
                    // arrives, and the outcome is not inspected, so the sync runs in both cases.
                    await Task
                        .WhenAny(
                            Task.Delay(TimeSpan.FromSeconds(10)),
                            this.state.WaitForceSyncReceivedAsync())
                        .ConfigureAwait(false);
                }

                await this.jwksConfigHandler.FetchAndSaveJwksConfigAsync().ConfigureAwait(false);

                await this.profileStatusMigration.RehydrateNativeProfileStatusAsync().ConfigureAwait(false);

                // Reads the flag and resets it, so a later sync does not keep using the cache
                // unless a caller sets the flag again.
                var useCachedEntitlement = await state.GetAndResetCachedEntitlementsAsync().ConfigureAwait(false);

                // Stamped before ExecuteSync starts, so every request that entered while this sync
                // was executing finds its entry time earlier and is skipped.
                state.LastSyncTime = DateTime.UtcNow;
                this.state.Results = await this.ExecuteSync(useCachedEntitlement, syncOptions).ConfigureAwait(false);

                return this.state.Results;
            }
            finally
            {
                // Releasing in finally keeps the lock usable when any step throws; otherwise every
                // later sync would wait forever.
                SyncLock.Release();
            }
        }

        public async Task RefreshAccessTokenIfRequiredAsync()
        {
            var accessToken = await this.accessTokenProvider.GetTokenAsync().ConfigureAwait(false);
            // Age is measured from LastModifiedOn in UTC; a token modified at 10:00 UTC counts as
            // expired after 13:50 UTC, 230 minutes later.
            if (accessToken is null || accessToken.LastModifiedOn.ToUniversalTime().AddMinutes(230) < DateTime.UtcNow)
            {
                this.logger.LogInformation("Access Token has expired, syncing DSM before executing.");
                // ShellStart is not a forced source, so this call still goes through the skip
                // check and the 10-second wait.
                await this.SyncEntitlementAsync(new SyncOptions { SyncSource = VELVEREN.Win32.Agent.Entity.Ipc.SyncSource.ShellStart }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns Ok only when entitlements were fetched and the executor returned a non-null
        /// result. Every other path, exceptions included, returns Fail with an empty
        /// ResourcesResponse, and the caller stores that as state.Results.
        /// </summary>
        private async Task<Result<LanvaRen.UEM.DesiredStateManagement.Entity.ResourcesResponse>> ExecuteSync(bool useCachedEntitlements, SyncOptions syncOptions)
        {
            try
            {
                // check if the resources to be queried are dependent upon workflow service migration status
                var resourceTypesToQuery = wfMigrator.GetResourcesRequiredForWorkflowMigration();

                // Fetch DeviceSettings
                DeviceSettings deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                logger.LogDebug("Executing Sync with user:{UserUuid}", deviceSettings.UserUuid);

                var entitlementResult = await this.entitlementApiService.GetEntitlementsFromApiOrCacheAsync(deviceSettings, useCachedEntitlements, resourceTypesToQuery).ConfigureAwait(false);
                if (entitlementResult.IsSuccess)
                {
                    // Execute-entitlements downloads and installs software.
                    var syncResult = await this.syncExecutor.ExecuteAsync(entitlementResult.Value!, deviceSettings, syncOptions.TriggeredByReassignment)
                        .ConfigureAwait(false);

                    return syncResult is null
                        ? Result.Fail(new LanvaRen.UEM.DesiredStateManagement.Entity.ResourcesResponse())
                        : Result.Ok(syncResult);
                }

                // An empty resource set is logged as information rather than as an error, but both
                // branches fall through to the same Fail result below.
                if (entitlementResult.ErrorInfo.ErrorCode == ResultErrorCode.EmptyResource)
                {
                    this.logger.LogInformation("No entitlements found for the device.");
                }
                else
                {
                    this.logger.LogError("Sync entitlements failed due to error while fetching entitlementsResponse with error '{@Error}'.", entitlementResult.Error);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Sync entitlements failed.");
            }

            return Result.Fail(new LanvaRen.UEM.DesiredStateManagement.Entity.ResourcesResponse());
        }
    }
}
