/*
 * Turns the state of an application install or removal into a workflow step outcome, and publishes
 * the matching step event. Two paths lead there. On the feedback path, GetWorkflowFeedbackEntity
 * builds an entity whose metadata comes from CreateMetadata; HandleFeedbackAsync then derives a
 * StepExecutionInfo through GetStepExecutionInfoAsync and turns the ActionStatus into a result in
 * HandleActionStatusAsync, leaving any status other than blocked, success or failed to the
 * subclass. On the schedule path, HandleHelperAsync looks up the managed application, decides
 * success, failure or block, and returns null while the outcome is still open. The shared
 * Parameter property must be set before feedback is handled, because it is the original resource
 * that conflicts are judged against.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.DmApplications;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.StatusCode;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    /// <summary>
    /// Base for application step executors; subclasses supply only the handling of action statuses
    /// that are not terminal, and every other decision and event publication lives here.
    /// </summary>
    public abstract class ApplicationStepExecutorHelper
    {
        /// <summary>
        /// Version text that asks for whatever version is newest; it cannot be parsed as a Version,
        /// so CheckHigherVersionQueueStatusAsync matches it by product code alone.
        /// </summary>
        private const string LatestVersion = "latest";
        private readonly IScheduler schedulerhelper;
        private readonly IHandleConflictResolutionStatus handleConflictResolutionStatus;
        private readonly ILogger<ApplicationStepExecutorHelper> logger;
        private readonly IWorkflowMessagePublisher workflowMessagePublisher;
        private readonly IManagedApplicationProvider managedApplicationProvider;
        private readonly IDmApplicationUninstaller dmApplicationUninstaller;
        private readonly IApplicationInstaller applicationInstaller;
        private readonly IHubCacheFFCheck hubCacheFFCheck;
        private readonly IApplicationTrackingManager applicationTrackingManager;

        /// <summary>
        /// Lookup used only by FailWorkflowStepAsync to pick the step status code from an
        /// application status reason; any reason missing here, such as RemoveApplicationFailed,
        /// falls back to InstallerCmdDefinedFailure there.
        /// </summary>
        private readonly Dictionary<ApplicationStatusReason, WorkflowStepStatusCode> applicationStatusToWorkflowStatusCodeMap =
            new Dictionary<ApplicationStatusReason, WorkflowStepStatusCode>
            {
                { ApplicationStatusReason.DeviceEligibilityCheckFailed, WorkflowStepStatusCode.AppInstallOfflineForceShutdownFailed },
                { ApplicationStatusReason.DependentAppValidationFailed, WorkflowStepStatusCode.AppInstallOfflineProxyUpdateFailed },
                { ApplicationStatusReason.DownloadFailed, WorkflowStepStatusCode.AppInstallOfflinePowerCheckFailed },
                { ApplicationStatusReason.ExecutionFailed, WorkflowStepStatusCode.AppInstallOfflineFileCopyFailed },
                { ApplicationStatusReason.FinalDetectionFailed, WorkflowStepStatusCode.AppInstallOfflineIdleCheckFailed },
                { ApplicationStatusReason.Failed, WorkflowStepStatusCode.InstallerCmdDefinedFailure }
            };

        /// <summary>
        /// Stores the injected collaborators as they are; none is checked for null, so a missing
        /// dependency only surfaces when the path that uses it runs.
        /// </summary>
        protected ApplicationStepExecutorHelper(
            ILogger<ApplicationStepExecutorHelper> logger,
            IHandleConflictResolutionStatus handleConflictResolutionStatus,
            IWorkflowMessagePublisher workflowMessagePublisher,
            IScheduler schedulerhelper,
            IManagedApplicationProvider managedApplicationProvider,
            IDmApplicationUninstaller dmApplicationUninstaller,
            IApplicationInstaller applicationInstaller,
            IApplicationTrackingManager applicationTrackingManager,
            IHubCacheFFCheck hubCacheFFCheck)
        {
            this.handleConflictResolutionStatus = handleConflictResolutionStatus;
            this.logger = logger;
            this.workflowMessagePublisher = workflowMessagePublisher;
            this.schedulerhelper = schedulerhelper;
            this.managedApplicationProvider = managedApplicationProvider;
            this.dmApplicationUninstaller = dmApplicationUninstaller;
            this.applicationTrackingManager = applicationTrackingManager;
            this.applicationInstaller = applicationInstaller;
            this.hubCacheFFCheck = hubCacheFFCheck;
        }

        /// <summary>
        /// The install parameters of the step being executed; HandleFeedbackAsync compares feedback
        /// against its ApplicationUuid, so it must be assigned before feedback arrives.
        /// </summary>
        public InstallParameters Parameter { get; set; }
        /// <summary>
        /// Called by HandleActionStatusAsync for every ActionStatus other than BLOCKED, SUCCESS and
        /// FAILED (Postponed, for example), with product code, version and package identifier
        /// already read from the metadata; no step event is published for these statuses, so any
        /// event is the implementer's to send.
        /// </summary>
        public abstract Task<WorkflowStepExecutionResult> HandleDefaultActionStatusAsync(WorkflowFeedbackEntity workflowFeedbackEntity,
            bool publishEvent, bool isConflictResolved, StepExecutionInfo stepExecutionInfo, string productCode, string version,
            string packageIdentifier);

        /// <summary>
        /// A null context yields empty Guids, an empty step name and a zero timeout, but parameter
        /// is dereferenced unconditionally and must not be null.
        /// </summary>
        public WorkflowFeedbackEntity GetWorkflowFeedbackEntity(StepExecutionContext context, InstallParameters parameter)
        {
            var workflowUuid = (context != null ? context.WorkflowUuid : Guid.Empty);
            var contextIdentifier = (context != null ? context.ContextIdentifier : Guid.Empty);
            var correlationId = (context != null ? context.CorrelationId : Guid.Empty);
            var stepname = (context != null ? context.StepName : string.Empty);
            // The metadata keys written here are the ones HandleFeedbackAsync and
            // HandleActionStatusAsync read back; with a null context the context_identifier entry
            // holds the empty Guid's text.
            var metadata = CreateMetadata(parameter, contextIdentifier);
            var timeoutsec = (context == null ? 0 : context.TimeoutInSeconds);

            return new WorkflowFeedbackEntity
            {
                ResourceUuid = parameter.ApplicationUuid,
                ContextIdentifier = contextIdentifier,
                CorrelationId = correlationId,
                WorkflowUuid = workflowUuid,
                Metadata = metadata,
                StepName = stepname,
                TimeOutSeconds = timeoutsec
            };
        }

        /// <summary>
        /// Entry point for feedback; it requires non-null Metadata and a set Parameter. A missing
        /// "version" key leaves version null, and that null is passed on.
        /// </summary>
        public async Task<WorkflowStepExecutionResult> HandleFeedbackAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent)
        {
            var isConflictResolved = false;
            workflowFeedbackEntity.Metadata.TryGetValue("version", out var version);
            // Feedback about a different resource uuid than the one this step started with means
            // another version or application resolved the step, so it is handled as a conflict
            // resolution.
            if (workflowFeedbackEntity.ResourceUuid != this.Parameter.ApplicationUuid)
            {
                isConflictResolved = true;
                this.logger.LogDebug("Feedback for resource uuid {ResourceUuid} is different from the original resource {OriginalUuid} for the step.",
                    workflowFeedbackEntity.ResourceUuid, this.Parameter.ApplicationUuid);
            }

            // The info is computed before the status switch, so the same StepExecutionInfo
            // (possibly null) is attached to whichever event and result the switch chooses.
            var stepExecutionInfo = await GetStepExecutionInfoAsync(workflowFeedbackEntity, isConflictResolved, version).ConfigureAwait(false);

            this.logger.LogDebug("Workflow feedback entity, StepName:{StepName} ActionStatus:{ActionStatus}, Description:{Description}",
                workflowFeedbackEntity.StepName, workflowFeedbackEntity.ActionStatus, workflowFeedbackEntity.Description);

            return await HandleActionStatusAsync(workflowFeedbackEntity, publishEvent, isConflictResolved, stepExecutionInfo).ConfigureAwait(false);
        }

        /// <summary>
        /// Produces the status details for a step by first match: conflict-resolved Postponed or
        /// SUCCESS defers to the conflict resolution handler; a compliance block builds
        /// ResourceOverridden details; any other non-blank description is parsed as an
        /// AppResultDescription. Everything else, including a description that fails to parse,
        /// returns null.
        /// </summary>
        public async Task<StepExecutionInfo> GetStepExecutionInfoAsync(WorkflowFeedbackEntity workflowFeedbackEntity,
            bool isConflictResolved, string version)
        {
            // Only these two statuses get conflict-specific info; a conflict-resolved FAILED or
            // BLOCKED feedback goes through the ordinary checks below.
            if (isConflictResolved && (workflowFeedbackEntity.ActionStatus == ActionStatus.Postponed ||
                                       workflowFeedbackEntity.ActionStatus == ActionStatus.SUCCESS))
            {
                return await this.handleConflictResolutionStatus.GenerateStepExecutionInfoAsync(workflowFeedbackEntity, version).ConfigureAwait(false);
            }

            // The description must equal this text exactly, with == being case-sensitive; any
            // other BLOCKED description takes the generic description-parsing branch.
            if (workflowFeedbackEntity.ActionStatus == ActionStatus.BLOCKED && workflowFeedbackEntity.Description == "Blocked by Compliance")
            {
                var overrideInfo = new Dictionary<string, string>();
                var stepExecutionInfo = new StepExecutionInfo()
                {
                    StatusInfo = new StatusInfo()
                    {
                        Code = WorkflowStepStatusCode.ResourceOverridden.GetValue(),
                    }
                };
                // AdditionalInfo is expected to hold an OverrideModel as JSON; when it
                // deserializes to null the result still carries the ResourceOverridden code, just
                // with an empty Data dictionary.
                var overrideModel = JsonConvert.DeserializeObject<OverrideModel>(workflowFeedbackEntity.AdditionalInfo);
                if (overrideModel != null)
                {
                    overrideInfo.Add("resourceType", overrideModel.ResourceType.ToString());
                    // A missing ResourceIdentifier stores null values under both identifier keys
                    // rather than omitting the keys, so consumers see all three keys whenever a
                    // model was present.
                    overrideInfo.Add("resourceIdentifierType", overrideModel.ResourceIdentifier?.Type.ToString());
                    overrideInfo.Add("resourceIdentifier", overrideModel.ResourceIdentifier?.Value);
                }

                stepExecutionInfo.StatusInfo.Data = overrideInfo;

                return stepExecutionInfo;
            }
            else if (!string.IsNullOrWhiteSpace(workflowFeedbackEntity.Description))
            {
                // Parse failures are logged and swallowed, so control falls through to the final
                // return and the step proceeds with no status info instead of failing.
                try
                {
                    var desc = JsonConvert.DeserializeObject<AppResultDescription>(workflowFeedbackEntity.Description);

                    return MapAppResultToWorkflowStepResult(desc);
                }
                catch (Exception e)
                {
                    this.logger.LogError(e, "The status description from feedback cannot be deserialized {Description}", workflowFeedbackEntity.Description);
                }
            }

            // Reached for blank descriptions and for descriptions that could not be parsed;
            // callers pass the null straight into events and results.
            return null;
        }

        /// <summary>
        /// Maps the action status to a result and, for BLOCKED, SUCCESS and non-conflict FAILED, to
        /// a step event. The event goes out only when publishEvent is true, while the result is
        /// always returned.
        /// </summary>
        public async Task<WorkflowStepExecutionResult> HandleActionStatusAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent,
            bool isConflictResolved, StepExecutionInfo stepExecutionInfo)
        {
            // Declared dynamic so a single publish call at the end can send whichever event type
            // the switch created.
            dynamic stepEvent = null;
            WorkflowStepExecutionResult result;
            // The product code travels under "version_identifier" in the metadata written by
            // CreateMetadata; any missing key simply leaves its variable null.
            workflowFeedbackEntity.Metadata.TryGetValue("version_identifier", out var productCode);
            workflowFeedbackEntity.Metadata.TryGetValue("version", out var version);
            workflowFeedbackEntity.Metadata.TryGetValue("package_identifier", out var packageIdentifier);

            this.logger.LogInformation("Workflow feedback entity {@workflowFeedbackEntity}", workflowFeedbackEntity);

            switch (workflowFeedbackEntity.ActionStatus)
            {
                case ActionStatus.BLOCKED:
                    {
                        this.logger.LogError("Application {ProductCode} in step {StepName} of workflow {WorkflowUuid} is blocked due to '{Reason}'",
                            productCode, workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.Description);

                        stepEvent = new WorkflowStepBlockedEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid,
                            workflowFeedbackEntity.ContextIdentifier, stepExecutionInfo, workflowFeedbackEntity.CorrelationId);
                        result = WorkflowStepExecutionResult.Block(stepExecutionInfo, null);
                        break;
                    }
                case ActionStatus.SUCCESS:
                    {
                        // A successful install of a different resource completes the step with
                        // conflicts and carries the conflict info instead of a plain success
                        // event.
                        if (isConflictResolved)
                        {
                            this.logger.LogInformation(
                                "Step {StepName} of workflow {WorkflowUuid} completed with conflicts moving on to next step",
                                workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);

                            stepEvent = new WorkflowStepCompletedWithConflicts(workflowFeedbackEntity.StepName,
                                workflowFeedbackEntity.WorkflowUuid,
                                workflowFeedbackEntity.ContextIdentifier, stepExecutionInfo, workflowFeedbackEntity.CorrelationId);
                            result = WorkflowStepExecutionResult.CompletedWithConflicts(stepExecutionInfo, null);
                            break;
                        }

                        this.logger.LogInformation(
                            "Step {StepName} of workflow {WorkflowUuid} completed moving on to next step",
                            workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);
                        stepEvent = new WorkflowStepSuccessEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid,
                            workflowFeedbackEntity.ContextIdentifier, workflowFeedbackEntity.CorrelationId);
                        result = WorkflowStepExecutionResult.Next();
                        break;
                    }
                case ActionStatus.FAILED:
                    {
                        // A conflict-resolved failure sets no step event; it publishes a sync
                        // message for the correlation id instead, and does so even when
                        // publishEvent is false.
                        if (isConflictResolved)
                        {
                            this.logger.LogWarning(
                                "Higher {Version} of application {ProductCode} failed to install for {Step}",
                                version, productCode, workflowFeedbackEntity.StepName);

                            result =
                                WorkflowStepExecutionResult.Failed(stepExecutionInfo, ExecutionErrorCode.TaskFailed);
                            await this.workflowMessagePublisher.PublishSyncMessageForWorkflowStepAsync(workflowFeedbackEntity.CorrelationId).ConfigureAwait(false);
                            break;
                        }

                        this.logger.LogError(
                            "Queuing for application {ProductCode} in step {StepName} of workflow {WorkflowUuid} failed ",
                            productCode, workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);

                        stepEvent = new WorkflowStepFailureEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid,
                            workflowFeedbackEntity.ContextIdentifier, stepExecutionInfo, workflowFeedbackEntity.CorrelationId,
                            ExecutionErrorCode.TaskFailed);
                        // The plain failure path publishes its failure event only through the
                        // publishEvent check below.
                        result = WorkflowStepExecutionResult.Failed(stepExecutionInfo, ExecutionErrorCode.TaskFailed);
                        break;
                    }
                default:
                    {
                        this.logger.LogInformation("Application {ProductCode} for step {StepName} of workflow {WorkflowUuid} is queued",
                            productCode, workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);
                        // Non-terminal statuses are delegated with stepEvent left null, so the
                        // publish step below does nothing for them.
                        result = await HandleDefaultActionStatusAsync(workflowFeedbackEntity, publishEvent, isConflictResolved, stepExecutionInfo,
                            productCode, version, packageIdentifier).ConfigureAwait(false);
                        break;
                    }
            }

            // Both conditions are needed: default and conflict-failure branches leave stepEvent
            // null, and callers can suppress publishing with publishEvent.
            if (stepEvent != null && publishEvent)
            {
                await this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(stepEvent).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Always wraps exactly one request built from the parameters, with the workflow id as
        /// text.
        /// </summary>
        public List<ApplicationProcessingRequest> CreateApplicationRequest(InstallParameters parameter, Guid workflowId)
        {
            return new List<ApplicationProcessingRequest>
            {
                new ApplicationProcessingRequest()
                {
                    Uuid = parameter.ApplicationUuid,
                    ProductCode = parameter.ProductCode,
                    IsRequiredApp = parameter.IsRequiredApp,
                    Version = parameter.Version,
                    PackageIdentifier = parameter.PackageIdentifier,
                    WorkflowUuid = workflowId.ToString()
                }
            };
        }

        /// <summary>
        /// Builds five fixed keys; values come straight from the parameters and may be null, and
        /// the target value is a constant.
        /// </summary>
        public Dictionary<string, string> CreateMetadata(
            InstallParameters parameter,
            Guid contextIdentifier)
        {
            return new Dictionary<string, string>
            {
                { "package_identifier", parameter.PackageIdentifier },
                { "target", "com.lanvaren.appdeployment" },
                { "version", parameter.Version },
                { "version_identifier", parameter.ProductCode },
                { "context_identifier", contextIdentifier.ToString() }
            };
        }

        /// <summary>
        /// Decides a scheduled install or removal from the managed application's current status; a
        /// null return means no decision yet. In that case, if the status-events flag is on, the
        /// message is tracked so later status events can finish the step.
        /// </summary>
        public async Task<WorkflowStepExecutionResult> HandleHelperAsync(BaseApplicationSchedule message)
        {
            var applicationDetail = await this.managedApplicationProvider.GetAppStatusByProductCodeAsync(message.ProductCode).ConfigureAwait(false);

            if (applicationDetail == null)
            {
                // When no application matches the exact product code, a same-package application
                // whose version is equal or higher stands in for it; that may also yield null.
                applicationDetail = await CheckHigherVersionQueueStatusAsync(message);
            }

            // Any message that is not an ApplicationSchedule is treated as a removal.
            var applicationStatus = message is ApplicationSchedule
                ? await GetInstallApplicationStatusAsync(applicationDetail, message).ConfigureAwait(false)
                : await GetRemoveApplicationStatusAsync(applicationDetail, message).ConfigureAwait(false);

            // Thanks to the && short circuit the feature flag is only queried when no decision was
            // reached.
            if (applicationStatus == null && await this.hubCacheFFCheck.IsExAppStatusEventsEnabledAsync())
            {
                // Add the application to the tracking manager for further processing of the application status events
                this.applicationTrackingManager.AddForTracking(message);
            }

            return applicationStatus;
        }

        /// <summary>
        /// Scans applications sharing the package identifier and returns the first one that
        /// satisfies the requested version. Example: request "2.1" against apps "2.0" then "3.0"
        /// skips 2.0 (lower) and returns 3.0. Request "latest" fails to parse, leaving
        /// messageVersion null, so only an app whose Id equals the product code matches.
        /// </summary>
        private async Task<ApplicationDetail> CheckHigherVersionQueueStatusAsync(BaseApplicationSchedule message)
        {
            var applications = await this.managedApplicationProvider.GetAppStatusByUpgradeCodeAsync(message.PackageIdentifier)
                .ConfigureAwait(false);
            if (applications == null)
            {
                return null;
            }

            Version.TryParse(message.Version, out var messageVersion);
            foreach (var app in applications)
            {
                // An app version that cannot be parsed leaves appVersion null, so the ?.
                // comparison yields null and is not >= 0; such apps match only through the
                // "latest" clause.
                Version.TryParse(app.Version, out var appVersion);
                if ((message.Version == LatestVersion && message.ProductCode == app.Id) || (messageVersion != null && appVersion?.CompareTo(messageVersion) >= 0))
                {
                    return app;
                }
            }

            return null;
        }

        /// <summary>
        /// Removal is done when there is no application record, or when it is not installed and
        /// neither installing nor uninstalling; both cases publish a success event and move on. An
        /// installed app whose last uninstall ended in error fails the step, and everything else
        /// returns null for later tracking.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> GetRemoveApplicationStatusAsync(ApplicationDetail applicationDetail, BaseApplicationSchedule message)
        {
            this.logger.LogDebug("Removal step in progress Step:{StepName} Workflow:{WorkflowUuid} ApplicationDetail:{@ApplicationDetail}",
                message.StepName, message.WorkflowUuid, applicationDetail);
            if (applicationDetail == null)
            {
                this.logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step",
                    message.StepName,
                    message.WorkflowUuid);
                await this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(new WorkflowStepSuccessEvent(message.StepName,
                    message.WorkflowUuid, message.ContextIdentifier, message.CorrelationId)).ConfigureAwait(false);
                return WorkflowStepExecutionResult.Next();
            }

            // An app that is not installed but is still installing or uninstalling is not yet
            // settled, so it is excluded here and ends up with a null result.
            if (!applicationDetail.IsInstalled && !dmApplicationUninstaller.CheckIfApplicationInstalling(
                applicationDetail.StatusReason) && !dmApplicationUninstaller.CheckIfApplicationUnInstalling(
                applicationDetail.StatusReason))
            {
                this.logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step",
                    message.StepName, message.WorkflowUuid);
                await this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(new WorkflowStepSuccessEvent(message.StepName,
                    message.WorkflowUuid, message.ContextIdentifier, message.CorrelationId)).ConfigureAwait(false);
                return WorkflowStepExecutionResult.Next();
            }

            if (applicationDetail.IsInstalled)
            {
                // All three must hold: a recorded error, a last action of Uninstall (any letter
                // case), and one of the reasons accepted by RemoveAppStatusReason; an error from
                // some other action does not fail the removal step.
                if (applicationDetail.LastError.HasValue && string.Equals(applicationDetail.LastAction, "Uninstall", StringComparison.OrdinalIgnoreCase) && RemoveAppStatusReason(applicationDetail.StatusReason))
                {
                    return await FailWorkflowStepAsync(applicationDetail, message).ConfigureAwait(false);
                }
            }

            return null;
        }

        /// <summary>
        /// Status reasons that count as a failed removal; other reasons leave an installed app
        /// undecided.
        /// </summary>
        private bool RemoveAppStatusReason(ApplicationStatusReason reason) =>
            reason == ApplicationStatusReason.DownloadFailed ||
            reason == ApplicationStatusReason.RemoveApplicationFailed ||
            reason == ApplicationStatusReason.FinalDetectionFailed ||
            reason == ApplicationStatusReason.DeviceEligibilityCheckFailed ||
            reason == ApplicationStatusReason.ExecutionFailed;

        /// <summary>
        /// Install is decided in order: installed with a non-blank Id succeeds, or completes with
        /// conflicts when the message says the conflict was resolved; a failed install fails the
        /// step; a deferred install blocks it. A null detail or any other state returns null.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> GetInstallApplicationStatusAsync(
            ApplicationDetail applicationDetail,
            BaseApplicationSchedule message)
        {
            if (applicationDetail == null)
            {
                return null;
            }

            // An installed record with a blank Id is not taken as success and falls through to the
            // checks below.
            if (applicationDetail.IsInstalled && !string.IsNullOrWhiteSpace(applicationDetail.Id))
            {
                if (message.IsConflictResolved)
                {
                    this.logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed with conlflicts moving on to next step",
                        message.StepName,
                        message.WorkflowUuid);
                    await this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(new WorkflowStepCompletedWithConflicts(message.StepName,
                        message.WorkflowUuid, message.ContextIdentifier, message.StepExecutionInfo, message.CorrelationId)).ConfigureAwait(false);
                    return WorkflowStepExecutionResult.CompletedWithConflicts(message.StepExecutionInfo);
                }

                this.logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step", message.StepName,
                    message.WorkflowUuid);
                await this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(new WorkflowStepSuccessEvent(message.StepName,
                                                                                        message.WorkflowUuid, message.ContextIdentifier, message.CorrelationId)).ConfigureAwait(false);
                return WorkflowStepExecutionResult.Next();
            }

            if (!applicationDetail.IsInstalled && applicationInstaller.CheckIfApplicationInstallFailed(
                        applicationDetail.StatusReason))
            {
                // For a conflict-resolved failure no step failure event is published; a sync
                // message for the correlation id goes out and the result carries an empty
                // StepExecutionInfo.
                if (message.IsConflictResolved)
                {
                    this.logger.LogWarning("Higher {Version} of application {ProductCode} failed to install for {Step}",
                        message.Version, message.ProductCode, message.StepName);
                    var failedResult = WorkflowStepExecutionResult.Failed(new StepExecutionInfo(), ExecutionErrorCode.TaskFailed);
                    await this.workflowMessagePublisher.PublishSyncMessageForWorkflowStepAsync(message.CorrelationId).ConfigureAwait(false);
                    return failedResult;
                }

                return await FailWorkflowStepAsync(applicationDetail, message).ConfigureAwait(false);
            }

            // Deferred installs block the step with the DEFERRED_INSTALL code rather than failing
            // it, so the workflow can continue once the deferral ends.
            if (!applicationDetail.IsInstalled && applicationDetail.StatusReason == ApplicationStatusReason.AppInstallDeferred)
            {
                this.logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} blocked with {Reason}", message.StepName, message.WorkflowUuid,
                    ApplicationStatusReason.AppInstallDeferred.ToString());
                var stepExecutionInfo = new StepExecutionInfo
                {
                    StatusInfo = new StatusInfo
                    {
                        Code = WorkflowStepStatusCode.DEFERRED_INSTALL.GetValue(),
                        Message = "Application install deferred"
                    }
                };
                await this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(new WorkflowStepBlockedEvent(
                        message.StepName, message.WorkflowUuid, message.ContextIdentifier, stepExecutionInfo,
                        message.CorrelationId)
                ).ConfigureAwait(false);
                return WorkflowStepExecutionResult.Block(stepExecutionInfo);
            }

            return null;
        }

        /// <summary>
        /// Fails the step with a status code taken from the reason map. Example: ExecutionFailed
        /// maps to AppInstallOfflineFileCopyFailed, while RemoveApplicationFailed is not in the map
        /// and becomes InstallerCmdDefinedFailure. The reason name goes into both the message and
        /// the execution logs, and the failure event is always published.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> FailWorkflowStepAsync(ApplicationDetail applicationDetail, BaseApplicationSchedule message)
        {
            if (!applicationStatusToWorkflowStatusCodeMap.TryGetValue(applicationDetail.StatusReason,
                out var statusCode))
            {
                statusCode = WorkflowStepStatusCode.InstallerCmdDefinedFailure;
            }

            var stepExecutionInfo = new StepExecutionInfo()
            {
                StatusInfo = new StatusInfo
                {
                    Code = statusCode.GetValue(),
                    Message = $"Application status reason {applicationDetail.StatusReason}"
                },
                ExecutionLogs = applicationDetail.StatusReason.ToString()
            };

            this.logger.LogError("Installation for application of {ProductCode} in step {StepName} of workflow {WorkflowUuid} failed",
                                                message.ProductCode, message.StepName, message.WorkflowUuid);

            await this.workflowMessagePublisher.PublishWorkflowStepMessageAsync(
                new WorkflowStepFailureEvent(
                    message.StepName,
                    message.WorkflowUuid,
                    message.ContextIdentifier,
                    stepExecutionInfo,
                    message.CorrelationId,
                    ExecutionErrorCode.TaskFailed)).ConfigureAwait(false);
            return WorkflowStepExecutionResult.Failed(stepExecutionInfo, stepExecutionErrorCode: ExecutionErrorCode.TaskFailed);
        }

        /// <summary>
        /// A null description gives a null result. Otherwise the application error code is
        /// translated through WorkflowStatusMapperUtils and the description's Errors text becomes
        /// the execution logs.
        /// </summary>
        public StepExecutionInfo MapAppResultToWorkflowStepResult(AppResultDescription appResultDescription)
        {
            StepExecutionInfo stepExecutionInfo = null;
            if (appResultDescription != null)
            {
                stepExecutionInfo = new StepExecutionInfo()
                {
                    StatusInfo = new StatusInfo()
                };
                stepExecutionInfo.StatusInfo.Code = WorkflowStatusMapperUtils.MapResourceCodeToWorkflow(appResultDescription.AppErrorCode).GetValue();
                stepExecutionInfo.ExecutionLogs = appResultDescription.Errors;
            }

            return stepExecutionInfo;
        }
    }
}
