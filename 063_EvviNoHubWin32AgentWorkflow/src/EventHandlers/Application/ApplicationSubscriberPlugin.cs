/*
 * Subscribes to two hub cache data streams at startup and routes their change notifications.
 * Deferral status updates go straight to the deferred handler. For an ExAppStatus update, events
 * with no product code or for an untracked product are dropped. Non-final execution states go to
 * the in-progress handler, and a pending reboot causes a wait. Otherwise each tracked schedule for
 * that product is dispatched concurrently to the remove or install step handler, chosen by the
 * schedule's runtime type. Each public handler catches and logs its own exceptions, so a bad event
 * ends in a log entry instead of an exception thrown back to the client.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Enums;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Extension;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application
{
    public class ApplicationSubscriberPlugin : IWin32Agent, IClientPlugin
    {
        /// <summary>
        /// Supplies both the product-code existence check and the dictionary of schedules keyed by
        /// lowercase product code, then by a string key.
        /// </summary>
        private readonly IApplicationTrackingManager applicationTrackingManager;
        private readonly IWorkflowStepScheduleHandler<RemoveApplicationSchedule> removeApplicationScheduleHandler;
        private readonly IWorkflowStepScheduleHandler<ApplicationSchedule> installApplicationScheduleHandler;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<ApplicationSubscriberPlugin> logger;
        /// <summary>
        /// Receives the events whose execution state has not yet reached End.
        /// </summary>
        private readonly IApplicationInProgressEventHandler applicationInProgressEventHandler;
        private readonly IApplicationDeferredEventHandler applicationDeferredEventHandler;

        public ApplicationSubscriberPlugin(IApplicationTrackingManager applicationTrackingManager,
            IWorkflowStepScheduleHandler<RemoveApplicationSchedule> removeApplicationScheduleHandler,
            IWorkflowStepScheduleHandler<ApplicationSchedule> installApplicationScheduleHandler,
            IFeatureHelper featureHelper,
            ILogger<ApplicationSubscriberPlugin> logger,
            IApplicationInProgressEventHandler applicationInProgressEventHandler,
            IApplicationDeferredEventHandler applicationDeferredEventHandler)
        {
            Enforce.NotNull(applicationTrackingManager, nameof(applicationTrackingManager));
            Enforce.NotNull(removeApplicationScheduleHandler, nameof(removeApplicationScheduleHandler));
            Enforce.NotNull(installApplicationScheduleHandler, nameof(installApplicationScheduleHandler));
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(applicationInProgressEventHandler, nameof(applicationInProgressEventHandler));

            this.applicationTrackingManager = applicationTrackingManager;
            this.removeApplicationScheduleHandler = removeApplicationScheduleHandler;
            this.installApplicationScheduleHandler = installApplicationScheduleHandler;
            this.featureHelper = featureHelper;
            this.logger = logger;
            this.applicationInProgressEventHandler = applicationInProgressEventHandler;
            this.applicationDeferredEventHandler = applicationDeferredEventHandler;
        }

        [ExcludeFromCodeCoverage]
        public async Task OnStartup(IClient client)
        {
            // Client is stored before the registrations, so it is already set when the first
            // callback can arrive.
            Client = client;

            logger.LogInformation("Registering for application ExAppStatus hub cache events.");
            // Each registration binds one cache name to a method of this class that takes the
            // matching data type; the two registrations are awaited one after the other.
            await client.RegisterDataChangedHandlerAsync<ExAppStatus>(this, HandleExAppStatusAsync, "ExAppStatus", "*").ConfigureAwait(false);
            await client.RegisterDataChangedHandlerAsync<DeploymentQueryExecDeferralStatus>(this, HandleDeploymentQueryExecDeferralStatusAsync, "AppExecDeferralQueryStatus", "*").ConfigureAwait(false);
        }

        /// <summary>
        /// Only data is forwarded; the message id, data name and hash appear only in the error log.
        /// </summary>
        public async Task HandleDeploymentQueryExecDeferralStatusAsync(string messageId, string cacheName, string dataName, string dataHash, DeploymentQueryExecDeferralStatus data)
        {
            try
            {
                await applicationDeferredEventHandler.HandleDeploymentQueryExecDeferralStatusAsync(data).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The null-conditional ToString keeps this log call from throwing when the event
                // arrived with null data.
                logger.LogError(e, "Error while processing DeploymentQueryExecDeferralStatus event. Message:{MessageId}, DataName:{DataName}, DataHash:{DataHash}, EventData:{EventData} ", messageId, dataName, dataHash, data?.ToString());
            }
        }

        public async Task HandleExAppStatusAsync(string messageId, string cacheName, string dataName, string dataHash, ExAppStatus data)
        {
            try
            {
                // A missing payload or product code is logged as a warning and ignored, since no
                // tracking lookup is possible without the code.
                if (data == null || string.IsNullOrEmpty(data.ProductCode))
                {
                    logger.LogWarning("Received null event data or productcode for ExAppStatus event message, MessageId: {MessageId}, DataName: {DataName}", messageId, dataName);
                    return;
                }

                // The status is converted once up front, so it can be used both for the reboot
                // check and in the log messages.
                var appStatus = data.DeploymentStatus.ToAppStatus();
                var trackingListDictionary = await applicationTrackingManager.GetTrackingDetailsAsync().ConfigureAwait(false);

                // Both checks must pass; the dictionary lookup lowercases the code, so "ABC-1" is
                // found under the key "abc-1". An untracked product returns without any log entry.
                if (!applicationTrackingManager.CheckProductCodeExists(data.ProductCode) || !trackingListDictionary.TryGetValue(data.ProductCode.ToLowerInvariant(), out IReadOnlyDictionary<string, BaseApplicationSchedule> appSchedules))
                {
                    return;
                }

                // handling the intermediate states of application
                if (data.ExecutionState != ExExecutionState.End)
                {
                    logger.LogDebug("Handling the intermediate states for application installation from ExAppStatus event. Message: {MessageId}, DataName: {DataName}, AppStatus: {AppStatus}, ProductCode:{ProductCode}", messageId, dataName, appStatus, data.ProductCode);
                    // The reason code is passed with every schedule value tracked for this
                    // product, so all of them see the same intermediate state.
                    await applicationInProgressEventHandler.HandleAsync(data.ReasonCode, baseApplicationSchedules: appSchedules.Select(kvp => kvp.Value))
                        .ConfigureAwait(false);
                    return;
                }

                // Restarts
                if (appStatus == AppStatus.PENDING_REBOOT)
                {
                    // Returning here leaves the schedules untouched, so no install or remove step
                    // is published until a later event for this product arrives.
                    logger.LogDebug("Device needs restart to complete application installation. Waiting for pending reboot. Message: {MessageId}, DataName: {DataName}, AppStatus: {AppStatus}, ProductCode:{ProductCode}", messageId, dataName, appStatus, data.ProductCode);
                    return;
                }

                logger.LogDebug("Application product code:{ProductCode} found in tracking list. Message: {MessageId}, DataName: {DataName}", data.ProductCode, messageId, dataName);
                // This is reached only when execution has ended and no reboot is pending.
                await PublishWorkflowStepEventsAsync(appSchedules).ConfigureAwait(false);
                logger.LogInformation("Finished publishing IWorkflowStepScheduleMessage events for product code: {ProductCode}. Message: {MessageId}, DataName: {DataName}", data.ProductCode, messageId, dataName);

            }
            catch (Exception e)
            {
                logger.LogError(e, "Error while processing ExAppStatus event. Message:{MessageId}, DataName:{DataName}, DataHash:{DataHash}, EventData:{EventData} ", messageId, dataName, dataHash, data?.ToString());
            }
        }

        private async Task PublishWorkflowStepEventsAsync(IReadOnlyDictionary<string, BaseApplicationSchedule> applicationSchedulesDictionary)
        {
            // ToList starts every publish task before WhenAll awaits them, so the schedules run
            // concurrently. Each task catches its own exceptions, so one failing handler does not
            // cut short the others.
            await Task.WhenAll(applicationSchedulesDictionary
                .Select(p => p)
                .Select(kvp => PublishAppScheduleHandlerEventAsync(kvp.Value))
                .ToList()).ConfigureAwait(false);
        }

        private async Task PublishAppScheduleHandlerEventAsync(BaseApplicationSchedule schedule)
        {
            // A null entry is logged and skipped instead of failing the whole batch.
            if (schedule == null)
            {
                logger.LogError("Received null BaseApplicationSchedule.");
                return;
            }

            try
            {
                // RemoveApplicationSchedule is tested before ApplicationSchedule, so a schedule
                // matching both types goes to removal. A schedule of neither type falls through
                // with no handler call and no log entry.
                if (schedule is RemoveApplicationSchedule)
                {
                    // The "Published" message is written before the handler runs, so it also
                    // appears when the handler then throws.
                    logger.LogInformation("Published uninstall event for workflowUuid:{WorkflowUuid}, stepName:{StepName}", schedule.WorkflowUuid, schedule.StepName);
                    await removeApplicationScheduleHandler.HandleAsync(schedule as RemoveApplicationSchedule).ConfigureAwait(false);
                    return;
                }

                if (schedule is ApplicationSchedule)
                {
                    logger.LogInformation("Published install event for workflowUuid:{WorkflowUuid}, stepName:{StepName}", schedule.WorkflowUuid, schedule.StepName);
                    await installApplicationScheduleHandler.HandleAsync(schedule as ApplicationSchedule).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception e)
            {
                // Errors are logged together with the workflow and step, so the failing schedule
                // can be identified.
                logger.LogError(e, "Error while publishing ApplicationSchedule event, workflowUuid:{WorkflowUuid}, stepName:{StepName}", schedule.WorkflowUuid, schedule.StepName);
            }
        }

        public string Name => nameof(ApplicationSubscriberPlugin);

        /// <summary>
        /// Client is null until OnStartup assigns it.
        /// </summary>
        public IClient Client { get; private set; }
    }
}
