/*
 * Removes an application as a workflow step, built on the shared application step helper.
 * ExecuteAsync first registers a RemoveApplicationSchedule with the tracking manager when the
 * ExAppStatus hub flag is on. It then either hands the removal to DSM and waits for an event, or
 * uninstalls locally for the active user and feeds the resulting status into HandleFeedbackAsync.
 * Statuses that need a later check come back through HandleDefaultActionStatusAsync, which
 * schedules a RemoveApplicationSchedule message. HandleAsync receives that message and reruns the
 * helper's evaluation.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.DmApplications;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    /// <summary>
    ///     Represents the uninstall application step executor.
    /// </summary>
    public class UnInstallApplication : ApplicationStepExecutorHelper, IStepExecutor, IWorkflowStepScheduleHandler<RemoveApplicationSchedule>, IFeedbackResultHandler
    {
        /// <summary>
        /// The scheduler, applicationTrackingManager and hubCacheFFCheck are also passed to the
        /// base helper; this class keeps its own references for the uninstall paths below.
        /// </summary>
        private readonly IFeatureHelper featureHelper;
        private readonly IScheduler scheduler;
        private readonly IApplicationUninstaller applicationUninstaller;
        private readonly ILogger logger;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IApplicationTrackingManager applicationTrackingManager;
        private readonly IHubCacheFFCheck hubCacheFFCheck;

        public UnInstallApplication(
            IFeatureHelper featureHelper,
            ILogger<UnInstallApplication> logger,
            IScheduler schedulerhelper,
            IHandleConflictResolutionStatus handleConflictResolutionStatus,
            IWorkflowMessagePublisher workflowMessagePublisher,
            IDmApplicationUninstaller dmApplicationUninstaller,
            IManagedApplicationProvider managedApplicationProvider,
            IApplicationUninstaller applicationUninstaller,
            IUserMapBusiness userMapBusiness,
            IApplicationTrackingManager applicationTrackingManager,
            IHubCacheFFCheck hubCacheFFCheck) // NOSONAR
            : base(logger, handleConflictResolutionStatus, workflowMessagePublisher, schedulerhelper, managedApplicationProvider, dmApplicationUninstaller, null, applicationTrackingManager, hubCacheFFCheck)
        {
            scheduler = schedulerhelper;
            this.featureHelper = featureHelper;
            this.applicationUninstaller = applicationUninstaller;
            this.logger = logger;
            this.userMapBusiness = userMapBusiness;
            this.applicationTrackingManager = applicationTrackingManager;
            this.hubCacheFFCheck = hubCacheFFCheck;
        }

        public async Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
        {
            // Parameter comes from the base helper. The feedback entity built from it and the
            // context carries the workflow identity through every branch below.
            var workflowFeedbackEntity = GetWorkflowFeedbackEntity(context, Parameter);

            // Tracking is registered before the DSM check, so it happens on both the DSM path and
            // the local path. The message carries isConflictResolved as false and step info
            // computed for the parameter's version.
            if (await hubCacheFFCheck.IsExAppStatusEventsEnabledAsync().ConfigureAwait(false))
            {
                var removeApplicationScheduleMessage = new RemoveApplicationSchedule(
                    context.WorkflowUuid,
                    context.ContextIdentifier,
                    context.StepName,
                    Parameter.ProductCode,
                    context.CorrelationId,
                    Parameter.Version,
                    Parameter.PackageIdentifier,
                    false,
                    await GetStepExecutionInfoAsync(workflowFeedbackEntity, false, Parameter.Version).ConfigureAwait(false));
                applicationTrackingManager.AddForTracking(removeApplicationScheduleMessage);
            }

            // This is the same gate the app tags use in ResourceDetailsProvider: when
            // AppDeliveryAtScale is on and APPS is supported on DSM, nothing is uninstalled here
            // and the step waits for an external event.
            if (await featureHelper.IsFeatureEnabledAsync("AppDeliveryAtScale").ConfigureAwait(false) && featureHelper.IsSupportedTypeOnDsm(LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.APPS))
            {
                logger.LogDebug("UnInstall application request queued for DSM");
                return WorkflowStepExecutionResult.WaitForEvent("UnInstall Application Request queued for DSM.");
            }

            // A parse failure is not treated as an error; userGuid keeps its default value and the
            // uninstall still runs.
            Guid.TryParse(await userMapBusiness.GetActiveUserUuidAsync(), out var userGuid);

            // Only the first returned application is used. A null result and an empty list both
            // give null through ?. and FirstOrDefault.
            var app = (await applicationUninstaller.UnInstallApplicationAsync(CreateApplicationRequest(Parameter, workflowFeedbackEntity.WorkflowUuid), userGuid).ConfigureAwait(false))
                ?.FirstOrDefault();

            // When no application is reported, the status is PENDING; otherwise the validation
            // status is translated, so that ValidationFailed, for example, becomes FAILED.
            workflowFeedbackEntity.ActionStatus = app == null ? ActionStatus.PENDING : GetActionStatus(app.Status);
            workflowFeedbackEntity.Description = app?.Description;
            workflowFeedbackEntity.IsUninstallAction = true;
            return await HandleFeedbackAsync(workflowFeedbackEntity, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Entry point for a scheduled RemoveApplicationSchedule message; it reruns the base
        /// helper's evaluation for that message.
        /// </summary>
        public async Task<WorkflowStepExecutionResult> HandleAsync(RemoveApplicationSchedule message) => await HandleHelperAsync(message).ConfigureAwait(false);

        /// <summary>
        /// Overrides the base helper's default-status handling and rebuilds the schedule message
        /// from the feedback entity and the given app identifiers.
        /// </summary>
        public override async Task<WorkflowStepExecutionResult> HandleDefaultActionStatusAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent, bool isConflictResolved, StepExecutionInfo stepExecutionInfo, string productCode, string version, string packageIdentifier)
        {
            var message = new RemoveApplicationSchedule(
                   workflowFeedbackEntity.WorkflowUuid,
                   workflowFeedbackEntity.ContextIdentifier,
                   workflowFeedbackEntity.StepName,
                   productCode,
                   workflowFeedbackEntity.CorrelationId,
                   version,
                   packageIdentifier,
                   isConflictResolved,
                   stepExecutionInfo);

            /* Evaluate ExAppStatus only when we have hubFF enabled
             * Process the app without collecting details if its not installed
             */
            if (await hubCacheFFCheck.IsExAppStatusEventsEnabledAsync().ConfigureAwait(false))
            {
                var response = await HandleHelperAsync(message).ConfigureAwait(false);
                // A null response means the helper reached no result yet. The message is then
                // scheduled at once with zero delay, and the step keeps waiting.
                if (response == null)
                {
                    await scheduler.ScheduleAsync(message, TimeSpan.Zero).ConfigureAwait(false);
                    return WorkflowStepExecutionResult.WaitForEvent("UnInstall application");
                }

                return response;
            }

            // Without the flag, the check is retried through the scheduler after a fixed
            // one-minute delay.
            await scheduler.ScheduleAsync(message, TimeSpan.FromMinutes(1)).ConfigureAwait(false);

            return WorkflowStepExecutionResult.WaitForEvent("UnInstall application");
        }

        /// <summary>
        /// Maps the uninstaller's validation outcome onto workflow action status: passed becomes
        /// COMPLETED, failed becomes FAILED, and still computing becomes UNKNOWN.
        /// </summary>
        private ActionStatus GetActionStatus(ValidationStatusCode statusCode)
        {
            Enforce.NotNull(statusCode, nameof(statusCode));

            switch (statusCode)
            {
                case ValidationStatusCode.ValidationPassed:
                    return ActionStatus.COMPLETED;
                case ValidationStatusCode.ValidationFailed:
                    return ActionStatus.FAILED;
                case ValidationStatusCode.ComputingValidationStatus:
                    return ActionStatus.UNKNOWN;
                default:
                    // NOTE : rebooting, ValidationNotApplicableWithCurrentState and validation not applicable should translate to IN_PROGRESS type.
                    return ActionStatus.IN_PROGRESS;
            }
        }
    }
}
