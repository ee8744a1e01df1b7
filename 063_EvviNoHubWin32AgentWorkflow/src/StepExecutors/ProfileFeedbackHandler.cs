/*
 * Turns a feedback message about a profile install or uninstall into a result for the current
 * workflow step. The feedback's optional JSON description is parsed into step details (error code
 * and logs). Then the action status picks the outcome: move to the next step, wait for a delayed
 * recheck, block, or fail. Along the way the profile's status is reported, and a certificate-list
 * sample may be sent. A step message is published only when the caller asks for it and the chosen
 * branch created one.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Models;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.NortaRia.Profiles;
using Core.Business;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;
using EvviNo.Hub.Win32Agent.Workflow.StatusCode;
using WorkflowStepInfo = LanvaRen.UEM.WorkflowEngine.Entity.StepExecutionInfo;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public class ProfileFeedbackHandler : IProfileFeedbackResultHandler
    {
        /// <summary>
        /// Dependencies are stored as given by the constructor; none is checked for null.
        /// </summary>
        private readonly ILogger<ProfileFeedbackHandler> logger;

        /// <summary>
        /// Answers whether a profile version's payload is present for a given user SID; used to
        /// confirm removals and activations.
        /// </summary>
        private readonly IProfileStatusProvider profileStatusProvider;
        /// <summary>
        /// Schedules a delayed recheck of a profile when its state is not yet final.
        /// </summary>
        private readonly IProfileStatusMonitor profileStatusMonitor;
        private readonly IProfileStatusReporter profileStatusReporter;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IWorkflowMessagePublisher workflowMessagePublisher;
        private readonly ISampleSender sampleSender;

        public ProfileFeedbackHandler(
            ILogger<ProfileFeedbackHandler> logger,
            IProfileStatusProvider profileStatusProvider,
            IProfileStatusMonitor profileStatusMonitor,
            IProfileStatusReporter profileStatusReporter,
            IUserMapBusiness userMapBusiness,
            IWorkflowMessagePublisher workflowMessagePublisher,
            ISampleSender sampleSender)
        {
            this.logger = logger;
            this.profileStatusProvider = profileStatusProvider;
            this.profileStatusMonitor = profileStatusMonitor;
            this.profileStatusReporter = profileStatusReporter;
            this.userMapBusiness = userMapBusiness;
            this.workflowMessagePublisher = workflowMessagePublisher;
            this.sampleSender = sampleSender;
        }

        /// <summary>
        /// Runs in this order: active user SID, then optional parsing of the description, then the
        /// status handling. A missing, blank or unparseable description leaves the step info null,
        /// and processing still goes on. publishEvent only decides whether the step message is
        /// sent; the returned result is the same either way.
        /// </summary>
        public async Task<WorkflowStepExecutionResult> HandleProfileFeedbackAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent)
        {
            WorkflowStepInfo stepExecutionInfo = null;
            // Fetched before any branch is chosen, because the uninstall and Activated paths pass
            // it to the payload-installed check.
            var userSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(workflowFeedbackEntity.Description))
            {
                try
                {
                    var profileResult = JsonConvert.DeserializeObject<ProfileResultDescription>(workflowFeedbackEntity.Description);
                    logger.LogDebug("Received the profile result {@ProfileResult}", profileResult);
                    stepExecutionInfo = MapProfileResultToWorkflowStepResult(profileResult);
                }
                catch (Exception)
                {
                    logger.LogError("The status description from feedback cannot be deserialized {Description}", workflowFeedbackEntity.Description);
                }
            }

            return await HandleActionStatusAsync(workflowFeedbackEntity, publishEvent, stepExecutionInfo, userSid).ConfigureAwait(false);
        }

        /// <summary>
        /// Gives the status name for the direction that was requested, not for the outcome:
        /// "UnInstalled" when IsUninstallAction is set, else "Installed". Failures are reported
        /// separately with their own status.
        /// </summary>
        private string GetStatus(WorkflowFeedbackEntity
            workflowFeedbackEntity)
        {
            return workflowFeedbackEntity.IsUninstallAction ? ProfileInstallationStatus.UnInstalled.ToString() : ProfileInstallationStatus.Installed.ToString();
        }

        private WorkflowStepInfo MapProfileResultToWorkflowStepResult(ProfileResultDescription profileResultDescription)
        {
            WorkflowStepInfo stepExecutionInfo = null;

            // Input of the literal JSON "null" deserializes to null and reaches here, so the
            // method returns null just as for bad input.
            if (profileResultDescription != null)
            {
                stepExecutionInfo = new WorkflowStepInfo()
                {
                    StatusInfo = new StatusInfo(),
                    ExecutionLogs = profileResultDescription.Errors
                };
                // The profile error code is converted to the workflow's status code, so blocked or
                // failed results carry a code the workflow engine understands.
                stepExecutionInfo.StatusInfo.Code = WorkflowStatusMapperUtils.MapResourceCodeToWorkflow(profileResultDescription.ProfileErrorCode).GetValue();
            }

            return stepExecutionInfo;
        }

        /// <summary>
        /// Chooses the step result from ActionStatus. Each branch sets both the return value and,
        /// where a message should follow, stepEvent. The two recheck paths leave stepEvent null.
        /// </summary>
        private async Task<WorkflowStepExecutionResult> HandleActionStatusAsync(WorkflowFeedbackEntity
            workflowFeedbackEntity, bool publishEvent, WorkflowStepInfo stepExecutionInfo, string userSid)
        {
            WorkflowStepExecutionResult workflowStepExecutionResult;
            dynamic stepEvent = null;
            var stepName = workflowFeedbackEntity.StepName;
            var workflowUuid = workflowFeedbackEntity.WorkflowUuid;
            var contextIdentifier = workflowFeedbackEntity.ContextIdentifier;
            var correlationId = workflowFeedbackEntity.CorrelationId;

            var actionStatus = workflowFeedbackEntity.ActionStatus;
            var profileUuid = workflowFeedbackEntity.ResourceUuid;
            var isUninstallAction = workflowFeedbackEntity.IsUninstallAction;
            var status = GetStatus(workflowFeedbackEntity);
            // Missing metadata keys leave these strings null; later calls get null version, target
            // or payload types.
            workflowFeedbackEntity.Metadata.TryGetValue("version", out string profileVersion);
            workflowFeedbackEntity.Metadata.TryGetValue("target", out string target);
            workflowFeedbackEntity.Metadata.TryGetValue("payload_types", out string payloadTypes);
            // The bool result is ignored. A missing or unrecognised target leaves
            // profileTargetType at the enum's default value, and the target checks below then
            // treat it as that value.
            Enum.TryParse<ProfileTargetType>(target, out var profileTargetType);

            switch (workflowFeedbackEntity.ActionStatus)
            {
                case ActionStatus.COMPLETED:
                // Processing is handled the same as COMPLETED: both count as the agent finishing
                // its part.
                case ActionStatus.Processing:
                    if (isUninstallAction)
                    {
                        logger.LogDebug("Received feedback for uninstall of profile {profileUuid} in step {StepName} of workflow {WorkflowUuid}.", profileUuid, stepName, workflowUuid);
                        // NativeClient targets skip the uninstalled status report and the
                        // certificate sample on removal.
                        if (profileTargetType != ProfileTargetType.NativeClient)
                        {
                            await SendProfileStatusAsync(profileUuid, profileVersion, status, payloadTypes).ConfigureAwait(false);
                        }

                        // Short-circuits: Agent targets count as removed at once without asking
                        // the provider. Other targets count as removed only when the payload is no
                        // longer installed for the active user.
                        if (profileTargetType == ProfileTargetType.Agent || !await profileStatusProvider.IsDMPayloadInstalledAsync(profileUuid.ToString(), profileVersion, userSid).ConfigureAwait(false))
                        {
                            logger.LogInformation("Removal of Profile:{ProfileUuid} Completed Step:{StepName} Workflow:{WorkflowUuid}", profileUuid, stepName, workflowUuid);
                            stepEvent = new WorkflowStepSuccessEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, workflowFeedbackEntity.CorrelationId);
                            workflowStepExecutionResult = WorkflowStepExecutionResult.Next();
                        }
                        else
                        {
                            // The payload is still present, so a recheck is scheduled one minute
                            // out. The schedule carries isUninstallAction, so the recheck knows it
                            // is confirming a removal.
                            await profileStatusMonitor
                                .Schedule(
                                    new ProfileSchedule(
                                        workflowUuid,
                                        contextIdentifier,
                                        stepName,
                                        profileUuid.ToString(),
                                        profileVersion,
                                        correlationId,
                                        isUninstallAction),
                                    TimeSpan.FromMinutes(1))
                                .ConfigureAwait(false);
                            logger.LogInformation("Removal of Profile:{ProfileUuid} In-Progress Step:{StepName} Workflow:{WorkflowUuid}", profileUuid, stepName, workflowUuid);
                            // Keeps the step open; no step message is created on this path.
                            workflowStepExecutionResult = WorkflowStepExecutionResult.WaitForEvent("UnInstalling profile");
                        }
                    }
                    else
                    {
                        // An install that reaches COMPLETED or Processing is treated as done
                        // without checking the payload. It reports "Installed" and moves on.
                        logger.LogInformation("Installation of profile {ProfileUuid} in step {StepName} of workflow {WorkflowUuid} completed moving on to next step. Message : {Reason}", profileUuid, stepName, workflowUuid, actionStatus);
                        await SendProfileStatusAsync(profileUuid, profileVersion, status, payloadTypes).ConfigureAwait(false);
                        stepEvent = new WorkflowStepSuccessEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, workflowFeedbackEntity.CorrelationId);
                        workflowStepExecutionResult = WorkflowStepExecutionResult.Next();
                    }

                    break;

                // Activated means the agent accepted the profile but may not have applied it yet.
                // Success needs the payload-installed check to pass. Otherwise a one-minute
                // recheck is scheduled and the step waits, as in the removal path.
                case ActionStatus.Activated:
                    if (profileTargetType != ProfileTargetType.NativeClient)
                    {
                        // Uses GetStatus, so Activated feedback flagged as an uninstall reports
                        // "UnInstalled" here.
                        await SendProfileStatusAsync(profileUuid, profileVersion, status, payloadTypes).ConfigureAwait(false);
                    }

                    if (await profileStatusProvider.IsDMPayloadInstalledAsync(profileUuid.ToString(), profileVersion, userSid).ConfigureAwait(false))
                    {
                        logger.LogInformation("Installation of Activated profile {ProfileUuid} in step {StepName} of workflow {WorkflowUuid} completed moving on to next step. Message : {Reason}", profileUuid, stepName, workflowUuid, actionStatus);
                        stepEvent = new WorkflowStepSuccessEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, workflowFeedbackEntity.CorrelationId);
                        workflowStepExecutionResult = WorkflowStepExecutionResult.Next();
                    }
                    else
                    {
                        await profileStatusMonitor
                        .Schedule(
                            new ProfileSchedule(
                                workflowUuid,
                                contextIdentifier,
                                stepName,
                                profileUuid.ToString(),
                                profileVersion,
                                correlationId,
                                isUninstallAction),
                            TimeSpan.FromMinutes(1))
                        .ConfigureAwait(false);
                        logger.LogInformation("Profile {ProfileUuid} in step {StepName} of workflow {WorkflowUuid} is in activated state. Waiting for activation to complete. Message : {Reason}", profileUuid, stepName, workflowUuid, actionStatus);
                        workflowStepExecutionResult = WorkflowStepExecutionResult.WaitForEvent("Installing profile");
                    }

                    break;

                case ActionStatus.BLOCKED:
                    logger.LogError("Installation of profile {ProfileUuid} in step {StepName} of workflow {WorkflowUuid} is blocked due to the reason : {Reason}", profileUuid, stepName, workflowUuid, actionStatus);
                    // stepExecutionInfo may be null here when the description was absent or
                    // unparseable; it is passed as is to both the event and the result.
                    stepEvent = new WorkflowStepBlockedEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, stepExecutionInfo, correlationId);
                    workflowStepExecutionResult = WorkflowStepExecutionResult.Block(stepExecutionInfo);
                    break;

                // Any other status, including ones not listed, counts as a failure. The status is
                // reported straight to the reporter as "Failed", so no certificate sample is sent
                // on this path. The step result uses TaskFailed.
                default:
                    logger.LogError("Installation of profile {ProfileUuid} in step {StepName} of workflow {WorkflowUuid} failed due to the reason : {Reason}", profileUuid, stepName, workflowUuid, actionStatus);
                    await profileStatusReporter
                        .SendProfileStatusAsync(
                            new List<ProfileStatusModel>
                            {
                                new ProfileStatusModel
                                {
                                    ProfileUuid = profileUuid,
                                    Version = profileVersion,
                                    Status = ProfileInstallationStatus.Failed.ToString()
                                }
                            })
                        .ConfigureAwait(false);
                    stepEvent = new WorkflowStepFailureEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, stepExecutionInfo, correlationId, ExecutionErrorCode.TaskFailed);
                    workflowStepExecutionResult = WorkflowStepExecutionResult.Failed(stepExecutionInfo, ExecutionErrorCode.TaskFailed);
                    break;
            }

            // Both conditions are needed: the caller may turn off publishing, and the waiting
            // branches have no event to send.
            if (publishEvent && stepEvent != null)
            {
                await workflowMessagePublisher.PublishWorkflowStepMessageAsync(stepEvent).ConfigureAwait(false);
            }

            return workflowStepExecutionResult;
        }

        /// <summary>
        /// Always sends one status entry for the profile first, then the certificate check. A
        /// failure in the status report propagates to the caller; the sample step handles its own
        /// errors.
        /// </summary>
        private async Task SendProfileStatusAsync(Guid profileUuid, string profileVersion, string status, string payloadTypes)
        {
            await profileStatusReporter
                .SendProfileStatusAsync(
                    new List<ProfileStatusModel>
                    {
                        new ProfileStatusModel
                        {
                            ProfileUuid = profileUuid,
                            Version = profileVersion,
                            Status = status
                        }
                    })
                .ConfigureAwait(false);

            await SendCertificateListSampleAsync(payloadTypes).ConfigureAwait(false);
        }

        /// <summary>
        /// Errors from the sample send are logged and swallowed, so the step result still comes
        /// back after a profile change even when the sample cannot be sent.
        /// </summary>
        private async Task SendCertificateListSampleAsync(string payloadTypes)
        {
            try
            {
                // payloadTypes is a comma-separated list. Each item is trimmed and compared
                // ignoring case. For example, "com.x.wifi, COM.LANVAREN.WINRT.CERTIFICATE" matches
                // on its second item and triggers one sample.
                if (!string.IsNullOrWhiteSpace(payloadTypes) &&
                    Array.Exists(payloadTypes.Split(','), p => p.Trim().Equals("com.lanvaren.winrt.certificate", StringComparison.OrdinalIgnoreCase)))
                {
                    logger.LogDebug("Sending certificate list sample since profile installed/uninstalled has certificate payload {PayloadTypes}.", payloadTypes);
                    await sampleSender.SendSampleAsync(SampleType.Certificate).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send certificate list sample after profile operation.");
            }
        }
    }
}
