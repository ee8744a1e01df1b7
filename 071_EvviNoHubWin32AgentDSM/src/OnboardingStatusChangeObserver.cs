/*
 * Turns onboarding status changes into local DSM sync requests. Subscription waits until the base
 * class delivers AgentInitialized. After that, each OnboardingStatusChangeMessage stores the
 * onboarding detail and reports a sample. When the status is COMPLETED or NOT_APPLICABLE, it also
 * publishes a SyncRequestMessage carrying the message's correlation, device, user and tenant ids.
 * Disposing releases the subscriber.
 */
namespace EvviNo.Hub.Win32Agent.DSM;

using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
using LanvaRen.UEM.Messaging;
using VELVEREN.Win32.Utilities;
using Core.Provider.Onboarding;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceState;

public class OnboardingStatusChangeObserver : Win32AgentEventSubscriberBase, IOnboardingStatusChangeObserver, IAsyncObserver<OnboardingStatusChangeMessage>
{
    private readonly ISubscriber<OnboardingStatusChangeMessage> subscriber;
    private readonly ILogger<OnboardingStatusChangeObserver> logger;
    private readonly IOnboardingDetailProvider onboardingProvider;
    private readonly IPublisher<SyncRequestMessage> syncRequestPublisher;
    private readonly IOnboardingSampleReporter onboardingSampleReporter;

    public OnboardingStatusChangeObserver(
        IWin32TaskScheduler taskScheduler,
        ILogger<OnboardingStatusChangeObserver> logger,
        ISubscriber<OnboardingStatusChangeMessage> subscriber,
        IOnboardingDetailProvider onboardingProvider,
        IPublisher<SyncRequestMessage> syncRequestPublisher,
        IOnboardingSampleReporter onboardingSampleReporter)
        : base(taskScheduler)
    {
        this.logger = logger;
        this.subscriber = subscriber;
        this.onboardingProvider = onboardingProvider;
        this.syncRequestPublisher = syncRequestPublisher;
        this.onboardingSampleReporter = onboardingSampleReporter;
    }

    public Task OnCompletedAsync(CancellationToken token = default)
    {
        this.logger.LogDebug("OnboardingStatusChangeObserver completed");
        return Task.CompletedTask;
    }

    public Task OnErrorAsync(Exception error, CancellationToken token = default)
    {
        this.logger.LogError(error, message: "Error occurred while persisting onboarding detail.");
        return Task.CompletedTask;
    }

    public async Task OnNextAsync(OnboardingStatusChangeMessage value, CancellationToken token = default)
    {
        // The detail is stored before the sample is reported, so the provider holds the latest
        // detail even when reporting throws.
        this.onboardingProvider.SetOnboardingDetail(value.OnboardingDetail);

        // report sample onboarding event
        await this.onboardingSampleReporter.ReportOnboardingDetailSampleAsync(value.DeviceUuid, value.OnboardingDetail).ConfigureAwait(false);

        // Any other status only updates the detail and reports it; no sync is requested.
        if (value.OnboardingDetail.Status is OnboardingStatus.COMPLETED or OnboardingStatus.NOT_APPLICABLE)
        {
            // Identity fields are copied so the sync shares the onboarding change's correlation
            // id, while Id and Timestamp are new for this message.
            SyncRequestMessage syncRequestMessage = new()
            {
                CorrelationId = value.CorrelationId,
                DeviceUuid = value.DeviceUuid,
                UserUuid = value.UserUuid,
                TenantUuid = value.TenantUuid,
                Timestamp = DateTimeOffset.UtcNow,
                Id = Guid.NewGuid(),
            };

            this.syncRequestPublisher.Publish(syncRequestMessage);

            this.logger.LogDebug("Onboarding completed. Local DSM sync request queued.");
        }
    }

    public string ObservablePipelineIdTag { get; }

    public void Subscribe()
    {
        this.subscriber.Subscribe(this);
    }

    /// <summary>
    /// The base is disposed first, and the subscriber is disposed only on the explicit dispose
    /// path.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            this.subscriber.Dispose();
        }
    }

    /// <summary>
    /// Every event other than AgentInitialized is ignored, so messages are not observed before the
    /// agent has initialized.
    /// </summary>
    protected override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
    {
        if (agentContext.Event != Win32AgentEvent.AgentInitialized)
        {
            return Task.CompletedTask;
        }

        this.Subscribe();
        return Task.CompletedTask;
    }
}
