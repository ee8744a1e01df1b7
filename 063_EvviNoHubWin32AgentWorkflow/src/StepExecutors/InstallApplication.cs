/*
 * Runs the install-application workflow step and handles its later scheduled checks. ExecuteAsync
 * may register the step for status tracking. It returns early to wait for an event when apps are
 * delivered through desired state management. Otherwise it installs the package for the active
 * user under a retry policy and turns the first validation result into an ActionStatus for the
 * inherited HandleFeedbackAsync. The override HandleDefaultActionStatusAsync either processes an
 * ApplicationSchedule at once or schedules it. HandleAsync passes such messages to the same base
 * helper.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Business;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Polly;
using Polly.Retry;
using System;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application;
using ActionStatus = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ActionStatus;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    /// <summary>
    /// Workflow step executor class.
    /// </summary>
    public class InstallApplication : ApplicationStepExecutorHelper, IStepExecutor, IWorkflowStepScheduleHandler<ApplicationSchedule>, IFeedbackResultHandler
    {
        private readonly IApplicationInstaller applicationInstaller = null;
        private readonly IScheduler scheduler = null;
        private readonly IFeatureHelper featureHelper;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IApplicationTrackingManager applicationTrackingManager;
        private readonly IHubCacheFFCheck hubCacheFFCheck;
        private readonly ILogger<InstallApplication> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallApplication"/> class.
        /// </summary>
        /// <param name="applicationInstaller">Application install object</param>
        /// <param name="schedulerhelper">Scheduler helper object</param>
        /// <param name="getApplicationStatus">Get Application status object</param>
        /// <param name="featureHelper">Feature FF Object</param>
        /// <param name="logger">Logger object</param>
        /// <param name="handleConflictResolutionStatus">Conflict resolution status object</param>
        /// <param name="workflowMessagePublisher">WorkflowMessagePublisherObject</param>
        /// <param name="userMapBusiness">UserMapBusiness Object</param>
        /// <param name="applicationTrackingManager">applicationTrackingManager object </param>
        /// <param name="hubCacheFFCheck">hubCacheFFCheck object </param>
        public InstallApplication(
            IApplicationInstaller applicationInstaller,
            IScheduler schedulerhelper,
            EvviNo.Hub.DeviceManagementResources.Apps.IManagedApplicationProvider getApplicationStatus,
            IFeatureHelper featureHelper,
            ILogger<InstallApplication> logger,
            IHandleConflictResolutionStatus handleConflictResolutionStatus,
            IWorkflowMessagePublisher workflowMessagePublisher,
            IUserMapBusiness userMapBusiness,
            IApplicationTrackingManager applicationTrackingManager,
            IHubCacheFFCheck hubCacheFFCheck)
            : base(logger, handleConflictResolutionStatus, workflowMessagePublisher, schedulerhelper, getApplicationStatus, null, applicationInstaller, applicationTrackingManager, hubCacheFFCheck)
        {
            // The constructor keeps its own references to the same dependency instances it hands
            // to the base helper, so both layers use identical objects.
            this.applicationInstaller = applicationInstaller;
            this.featureHelper = featureHelper;
            this.scheduler = schedulerhelper;
            this.userMapBusiness = userMapBusiness;
            this.applicationTrackingManager = applicationTrackingManager;
            this.hubCacheFFCheck = hubCacheFFCheck;
            this.logger = logger;
        }

        /// <summary>
        /// Executes the InstallApplicationProvider workflow step unit of work
        /// </summary>
        /// <param name="context">Workflow step execution context</param>
        /// <returns>Returns Next/Failed/Blocked/WaitCondition based on the execution operation response</returns>
        public async Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
        {
            // Built first because both the tracking entry and the final feedback are derived from
            // it.
            var workflowFeedbackEntity = this.GetWorkflowFeedbackEntity(context, this.Parameter);

            // With the status events flag on, the step is registered with the tracking manager
            // before any install attempt and is marked as not conflict resolved.
            if (await this.hubCacheFFCheck.IsExAppStatusEventsEnabledAsync().ConfigureAwait(false))
            {
                var applicationSchedule = new ApplicationSchedule(context.WorkflowUuid, context.ContextIdentifier, context.StepName, this.Parameter.ProductCode, context.CorrelationId, this.Parameter.Version, this.Parameter.PackageIdentifier, false, await this.GetStepExecutionInfoAsync(workflowFeedbackEntity, false, this.Parameter.Version).ConfigureAwait(false));
                this.applicationTrackingManager.AddForTracking(applicationSchedule);
            }

            // When app delivery at scale is enabled and apps are supported on DSM, the step
            // returns WaitForEvent without calling the installer.
            if (await this.featureHelper.IsFeatureEnabledAsync("AppDeliveryAtScale").ConfigureAwait(false) && this.featureHelper.IsSupportedTypeOnDsm(LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.APPS))
            {
                return WorkflowStepExecutionResult.WaitForEvent("Install Request queued for DSM.");
            }

            // The parse result is ignored. A missing or non-GUID user id leaves userUuid as
            // Guid.Empty, and that value is passed to the installer.
            Guid.TryParse(await userMapBusiness.GetActiveUserUuidAsync().ConfigureAwait(false), out Guid userUuid);

            // The install runs inside the retry policy from ApplicationInstallRetryPolicy, and
            // OnRetryAsync is only its logging hook. The request is rebuilt on every attempt
            // because CreateApplicationRequest is called inside the lambda.
            var results = await ApplicationInstallRetryPolicy.GetSfdInstallRetryPolicy(this.OnRetryAsync).ExecuteAsync(
                async () =>
                {
                    return await this.applicationInstaller.InstallApplicationAsync(
                        this.CreateApplicationRequest(this.Parameter, workflowFeedbackEntity.WorkflowUuid),
                        AssignmentType.WorkFlowAssigned,
                        userUuid);
                }).ConfigureAwait(false);

            // Only the first result counts, and a null or empty list yields the enum's default
            // ActionStatus. For example, results of InsufficientDiskSpace then OverAppCountLimit
            // give WaitForIdleThenInstall.
            workflowFeedbackEntity.ActionStatus = results == null || !results.Any() ? default(ActionStatus) : this.GetActionStatusForInstallApplication(results.First().Status);
            workflowFeedbackEntity.Description = results?.FirstOrDefault()?.Description;

            // The base helper decides the step outcome from the ActionStatus, with publishEvent
            // passed as false.
            return await this.HandleFeedbackAsync(workflowFeedbackEntity, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles the ApplicationSchedule message for the InstallApplicationProvider workflow step
        /// </summary>
        /// <param name="message">InstallApplicationProvider workflow schedule message</param>
        /// <returns>Returns Next/Failed/Blocked/WaitCondition based on the execution operation</returns>
        public async Task<WorkflowStepExecutionResult> HandleAsync(ApplicationSchedule message)
        {
            // Scheduled messages go through the same base logic that
            // HandleDefaultActionStatusAsync calls directly when the events flag is on.
            return await base.HandleHelperAsync(message).ConfigureAwait(false);
        }

        /// <summary>
        /// Handle Default action status
        /// </summary>
        /// <param name="workflowFeedbackEntity">Workflow feedback entity contract</param>
        /// <param name="publishEvent">Flag used to check whether to publish status events or not</param>
        /// <param name="isConflictResolved">Flag identify if conflict resolved or not.</param>
        /// <param name="stepExecutionInfo">Step Execution Info</param>
        /// <param name="productCode">Product Code</param>
        /// <param name="version">Version</param>
        /// <param name="packageIdentifier">Package Identifier</param>
        /// <returns>Returns Next/Failed/Blocked/WaitCondition based on the execution operation</returns>
        public override async Task<WorkflowStepExecutionResult> HandleDefaultActionStatusAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent, bool isConflictResolved, StepExecutionInfo stepExecutionInfo, string productCode, string version, string packageIdentifier)
        {
            // The schedule carries the conflict flag and step info given by the caller, so a later
            // HandleAsync sees the same state.
            var applicationSchedule = new ApplicationSchedule(workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, workflowFeedbackEntity.StepName, productCode, workflowFeedbackEntity.CorrelationId, version, packageIdentifier, isConflictResolved, stepExecutionInfo);
            if (await this.hubCacheFFCheck.IsExAppStatusEventsEnabledAsync().ConfigureAwait(false))
            {
                // With the events flag on, the status is checked immediately. A null result is
                // followed by scheduling the message with no delay, and any non-null result is
                // returned as the step outcome.
                var workflowStepExecution = await this.HandleHelperAsync(applicationSchedule).ConfigureAwait(false);
                if (workflowStepExecution == null)
                {
                    await this.scheduler.ScheduleAsync(applicationSchedule, TimeSpan.Zero).ConfigureAwait(false);
                }
                else
                {
                    return workflowStepExecution;
                }
            }
            else
            {
                // Without the flag, the first check is always deferred by one minute.
                await this.scheduler.ScheduleAsync(applicationSchedule, TimeSpan.FromMinutes(1)).ConfigureAwait(false);
            }

            // Reached whenever a message was scheduled, leaving the workflow waiting for the
            // scheduled handling.
            return WorkflowStepExecutionResult.WaitForEvent("Installing application");
        }

        /// <summary>
        /// Maps the installer's validation status to a feedback action. Codes not listed here,
        /// including any unrecognised value, count as SUCCESS.
        /// </summary>
        private ActionStatus GetActionStatusForInstallApplication(ValidationStatusCode statusCode)
        {
            Enforce.NotNull(statusCode, nameof(statusCode));

            switch (statusCode)
            {
                // Low disk space does not fail the step. It asks for the install to happen once
                // the device is idle.
                case ValidationStatusCode.InsufficientDiskSpace:
                    return ActionStatus.WaitForIdleThenInstall;
                case ValidationStatusCode.IncompatibleDevice:
                case ValidationStatusCode.OverAppCountLimit:
                    return ActionStatus.FAILED;
                // Quarantine asks for a retry, unlike the two failing codes above.
                case ValidationStatusCode.DeviceIsQuarantined:
                    return ActionStatus.Retry;
                default:
                    return ActionStatus.SUCCESS;
            }
        }

        /// <summary>
        /// OnRetry method
        /// </summary>
        /// <param name="applicationResult">Application result</param>
        /// <param name="timespan">timespan</param>
        /// <param name="retryCount">retryCount</param>
        /// <param name="context">context</param>
        /// <returns><see cref="Task"/> Task</returns>
        private Task OnRetryAsync(DelegateResult<System.Collections.Generic.IEnumerable<ApplicationResult>> applicationResult, TimeSpan timespan, int retryCount, Context context)
        {
            // Only logs the attempt number and wait interval supplied by the policy. Returning a
            // completed task lets the policy continue with its own delay.
            this.logger.LogWarning("Retrying to check if SFD is installed, retry attempt: {RetryCount}, waiting for {TimeSpan} seconds.", retryCount, timespan);
            return Task.CompletedTask;
        }
    }
}
