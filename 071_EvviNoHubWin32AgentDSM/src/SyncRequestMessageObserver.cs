/*
 * Starts an entitlement sync each time a sync request message arrives. It only begins listening
 * for those messages when a session logon event finds the AppDeliveryAtScale or
 * ProfileDeliveryAtScale feature enabled. The base class routes agent events to
 * OnWin32AgentEventAsync, which calls Subscribe to register this object with the message
 * subscriber. OnNextAsync then starts a Cloud-sourced sync that may use cached entitlements.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
    using LanvaRen.UEM.Messaging;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.DSM.Entities;

    public class SyncRequestMessageObserver : VELVEREN.Win32.Utilities.Win32AgentEventSubscriberBase, ISyncMessageRequestObserver, IAsyncObserver<SyncRequestMessage>
    {
        private readonly ISubscriber<SyncRequestMessage> subscriber;
        private readonly IEntitlementSynchronizer entitlementSynchronizer;
        private readonly VELVEREN.Win32.Utilities.FeatureHelper.IFeatureHelper featureHelper;
        private readonly ILogger<SyncRequestMessageObserver> logger;

        public SyncRequestMessageObserver(
            ISubscriber<SyncRequestMessage> subscriber,
            IEntitlementSynchronizer entitlementSynchronizer,
            IWin32TaskScheduler taskScheduler,
            VELVEREN.Win32.Utilities.FeatureHelper.IFeatureHelper featureHelper,
            ILogger<SyncRequestMessageObserver> logger) : base(taskScheduler)
        {
            this.subscriber = subscriber;
            this.entitlementSynchronizer = entitlementSynchronizer;
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        public string ObservablePipelineIdTag { get; }

        public Task OnCompletedAsync(CancellationToken token = default(CancellationToken))
        {
            this.logger.LogDebug("SyncRequestMessageObserver completed");
            return Task.CompletedTask;
        }

        public Task OnErrorAsync(Exception error, CancellationToken token = default(CancellationToken))
        {
            this.logger.LogError(error, "Error occurred while syncing entitlements");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns at once: the sync is started with Forget and is not awaited, so the returned
        /// task does not reflect the sync's outcome.
        /// </summary>
        public Task OnNextAsync(SyncRequestMessage value, CancellationToken token = default(CancellationToken))
        {
            // The correlation scope covers the log entry and the start of the sync.
            using (this.logger.BeginCorrelationIdScope(value.CorrelationId.ToString()))
            {
                var syncOption = new SyncOptions
                {
                    SyncSource = VELVEREN.Win32.Agent.Entity.Ipc.SyncSource.Cloud,
                    UseCachedEntitlement = true
                };

                this.logger.LogDebug("DSM sync due to sync event.");
                this.entitlementSynchronizer.SyncEntitlementAsync(syncOption).Forget();

                return Task.CompletedTask;
            }
        }

        public void Subscribe()
        {
            this.subscriber.Subscribe(this);
        }

        /// <summary>
        /// Base disposal runs first. The subscriber is disposed only when disposing is true,
        /// meaning an explicit Dispose call rather than finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.subscriber.Dispose();
            }
        }

        protected async override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // Only a logon event can turn on the subscription; every other event returns here.
            if (agentContext.Event != VELVEREN.Win32.Utilities.Win32AgentEvent.SessionChange_Logon)
            {
                return;
            }

            // Both flags are read on every logon, one after the other, and either one being
            // enabled is enough.
            bool appDeliveryAtScaleEnabled = await this.featureHelper.IsFeatureEnabledAsync(
                                            "AppDeliveryAtScale")
                                            .ConfigureAwait(false);
            bool profileDeliveryAtScaleEnabled = await this.featureHelper.IsFeatureEnabledAsync(
                                            "ProfileDeliveryAtScale")
                                            .ConfigureAwait(false);

            if (appDeliveryAtScaleEnabled || profileDeliveryAtScaleEnabled)
            {
                // Runs on each qualifying logon. How repeated Subscribe calls behave is decided by
                // the subscriber.
                this.Subscribe();
            }
        }
    }
}
