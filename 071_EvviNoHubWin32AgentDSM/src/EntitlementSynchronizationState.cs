namespace EvviNo.Hub.Win32Agent.DSM
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;

    /// <summary>
    /// ForceSync state object
    /// </summary>
    public class EntitlementSynchronizationState
    {
        /// <summary>
        /// Gets or sets time of last complete sync.
        /// Used to enforce a cool-off period, to protect against server spamming client
        /// </summary>
        public DateTime LastSyncTime { get; internal set; } = DateTime.UtcNow.AddMinutes(-10);

        public Result<ResourcesResponse> Results { get; internal set; } =
            Result.Fail(new ResourcesResponse());

        // Using less overhead semaphore slim to achieve mutex
        private readonly SemaphoreSlim lockCachedEntitlements = new SemaphoreSlim(1);

        private readonly SemaphoreSlim lockTriggerForceSyncSignal = new SemaphoreSlim(1);
        private bool useCachedEntitlements = true;

        private TaskCompletionSource<bool> triggerForceSyncSignal =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Signals that a force sync was received and resets the signal for the next one.
        /// </summary>
        /// <returns></returns>
        public async Task SetForceSyncReceivedAsync()
        {
            await this.lockTriggerForceSyncSignal.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // Ignore the response that an old TCS.
                // Wait for a new sync process
                this.triggerForceSyncSignal.TrySetResult(true);
                this.triggerForceSyncSignal =
                    new TaskCompletionSource<bool>(
                        TaskCreationOptions.RunContinuationsAsynchronously);
            }
            finally
            {
                this.lockTriggerForceSyncSignal.Release();
            }
        }

        public Task WaitForceSyncReceivedAsync() => triggerForceSyncSignal.Task;

        public async Task SetCachedEntitlementsAsync(bool useCachedEntitlements)
        {
            await this.lockCachedEntitlements.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                this.useCachedEntitlements &= useCachedEntitlements;
            }
            finally
            {
                this.lockCachedEntitlements.Release();
            }
        }

        public async Task<bool> GetAndResetCachedEntitlementsAsync()
        {
            var useCachedEntitlements = true;
            await this.lockCachedEntitlements.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // Mark Use Cached Entitlement as true as the result is already determined
                // Set Aside the actual value to return
                // subsequent requests are no longer driven based on this bit
                // subsequent requests will be driven based on force sync trigger or configured time window
                useCachedEntitlements = this.useCachedEntitlements;
                this.useCachedEntitlements = true;
            }
            finally
            {
                this.lockCachedEntitlements.Release();
            }

            return useCachedEntitlements;
        }
    }
}
