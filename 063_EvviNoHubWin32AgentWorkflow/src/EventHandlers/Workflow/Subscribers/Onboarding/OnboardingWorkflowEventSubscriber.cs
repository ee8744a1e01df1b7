/*
 * Reacts to Progress events whose status is Completed or Failed by publishing a
 * SyncRequestMessage. It does so only when the current onboarding detail is IN_PROGRESS and lists
 * the event's WorkflowUuid among its resources. The message carries the device and user
 * identifiers parsed from the device settings, plus the event's correlation id. Every exception is
 * logged and turned into a false result, so this subscriber does not make the publisher's fan-out
 * throw.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.WorkflowEngine;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Core.Provider.Onboarding;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using WorkflowStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStatus;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Onboarding
{
    public class OnboardingWorkflowEventSubscriber : IWorkflowEventSubscriber
    {
        private readonly IOnboardingDetailProvider onboardingDetailProvider;
        private readonly IPublisher<SyncRequestMessage> syncRequestPublisher;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<OnboardingWorkflowEventSubscriber> logger;

        public OnboardingWorkflowEventSubscriber(
            IOnboardingDetailProvider onboardingDetailProvider,
            IPublisher<SyncRequestMessage> syncRequestPublisher,
            IDeviceSettingsProvider deviceSettingsProvider,
            ILogger<OnboardingWorkflowEventSubscriber> logger)
        {
            this.logger = logger;
            this.onboardingDetailProvider = onboardingDetailProvider;
            this.syncRequestPublisher = syncRequestPublisher;
            this.deviceSettingsProvider = deviceSettingsProvider;
        }

        public async Task<bool> HandleWorkflowEventAsync(WorkflowEvent workflowEvent)
        {
            try
            {
                if (workflowEvent.EventType == WorkflowEventType.Progress)
                {
                    // Other statuses do not trigger a sync. These include InProgress and the Error
                    // status that the completed-with-exception handler sends.
                    if (workflowEvent.WorkflowStatus == WorkflowStatus.Completed || workflowEvent.WorkflowStatus == WorkflowStatus.Failed)
                    {
                        await TriggerLocalDsmSync(workflowEvent).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while processing onboarding workflow event");
                return false;
            }
            return true;
        }

        private async Task TriggerLocalDsmSync(WorkflowEvent message)
        {
            var onboardingDetail = onboardingDetailProvider.GetOnboardingDetail();

            // All four conditions must hold. A null detail, a null resource list, or a
            // WorkflowUuid missing from the resources skips the sync without any log.
            if (onboardingDetail != null &&
                onboardingDetail.Status == LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding.OnboardingStatus.IN_PROGRESS &&
                onboardingDetail.Resources != null &&
                onboardingDetail.Resources.Any(r => r.Uuid == message.WorkflowUuid))
            {
                var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

                // Guid.Parse throws if DeviceId or UserUuid is not a valid GUID string. That
                // exception reaches the catch in HandleWorkflowEventAsync, and nothing is
                // published. Id is a fresh Guid for each message, so two qualifying events produce
                // two distinct sync requests.
                var syncMessage = new SyncRequestMessage
                {
                    CorrelationId = message.CorrelationId,
                    DeviceUuid = Guid.Parse(deviceSettings.DeviceId),
                    UserUuid = Guid.Parse(deviceSettings.UserUuid),
                    TenantUuid = Guid.Empty,
                    Timestamp = DateTimeOffset.UtcNow,
                    Id = Guid.NewGuid()
                };

                logger.LogDebug("Triggering local DSM sync for onboarding workflow with WorkflowUuid: {WorkflowUuid} reaching status : {Status}", message.WorkflowUuid, message.WorkflowStatus.ToString());
                syncRequestPublisher.Publish(syncMessage);
            }
        }
    }
}
