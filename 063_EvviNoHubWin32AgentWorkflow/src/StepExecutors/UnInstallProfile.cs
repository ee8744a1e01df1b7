/*
 * Uninstalls a profile as a workflow step and reports the outcome through a profile feedback
 * handler. ExecuteAsync first checks a feature flag and whether profiles are a supported DSM type.
 * If both hold, the step waits for an external event instead of acting locally. Otherwise it
 * removes the profile from the agent, the native client or both, according to Parameter's target
 * type. It then builds a feedback entity marked as an uninstall and passes it to
 * HandleFeedbackAsync without publishing. Parameter is a settable property, so a caller such as
 * WorkflowFeedbackFromDsmAsyncObserver can fill it by reflection before handling feedback.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using global::LanvaRen.UEM.WorkflowEngine;
    using global::LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using global::VELVEREN.Win32.Utilities.FeatureHelper;
    using global::EvviNo.Hub.Win32Agent.Workflow.Entities;
    using global::EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

    using Microsoft.Extensions.Logging;

    /// <inheritdoc cref="IStepExecutor" />
    /// <inheritdoc cref="IFeedbackResultHandler" />
    public class UnInstallProfile : IStepExecutor, IFeedbackResultHandler
    {
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<UnInstallProfile> logger;
        private readonly IProfileFeedbackResultHandler profileFeedbackResultHandler;
        private readonly IProfileUninstaller profileUninstaller;
        private readonly Core.Business.IUserMapBusiness userMapBusiness;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnInstallProfile"/> class.
        /// </summary>
        /// <param name="featureHelper">The feature helper.</param>
        /// <param name="logger">The logger instance.</param>
        /// <param name="profileFeedbackResultHandler">The profile feedback result handler.</param>
        /// <param name="profileUninstaller">The profile uninstaller.</param>
        /// <param name="userMapBusiness">The user map business.</param>
        public UnInstallProfile(
            IFeatureHelper featureHelper,
            ILogger<UnInstallProfile> logger,
            IProfileFeedbackResultHandler profileFeedbackResultHandler,
            IProfileUninstaller profileUninstaller,
            Core.Business.IUserMapBusiness userMapBusiness)
        {
            this.featureHelper = featureHelper;
            this.logger = logger;
            this.profileFeedbackResultHandler = profileFeedbackResultHandler;
            this.profileUninstaller = profileUninstaller;
            this.userMapBusiness = userMapBusiness;
        }

        /// <summary>
        /// Gets or sets the profile status provider.
        /// </summary>
        /// <value>
        /// The profile status provider.
        /// </value>
        public IProfileStatusProvider ProfileStatusProvider { get; set; }

        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        /// <value>
        /// The parameter.
        /// </value>
        public InstallProfileParameters Parameter { get; set; }

        /// <inheritdoc />
        public async Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
        {
            // Both conditions must hold. The && short-circuits, so the DSM type check runs only
            // once the awaited feature check returns true.
            if (await this.featureHelper.IsFeatureEnabledAsync("ProfileDeliveryAtScale").ConfigureAwait(false)
                && this.featureHelper.IsSupportedTypeOnDsm(global::LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.PROFILES))
            {
                // WaitForEvent leaves the step pending. Its outcome then arrives later as DSM
                // feedback rather than from the local uninstall below.
                return WorkflowStepExecutionResult.WaitForEvent("Uninstall a profile");
            }

            // Parameter must already be set. A null Parameter makes this line throw before any
            // uninstall is attempted.
            var result = await this.UnInstallProfileAsync(this.Parameter.ProfileUuid).ConfigureAwait(false);
            // The uninstall's boolean becomes Success or Failed. PrepareWorkflowFeedbackEntity
            // then turns that into an action status and a description.
            var workflowFeedbackEntity = this.PrepareWorkflowFeedbackEntity(context, result ? ExecutionStatus.Success : ExecutionStatus.Failed);
            // publishEvent is false on this local path. The DSM observer passes true for the same
            // handler call.
            return await this.HandleFeedbackAsync(workflowFeedbackEntity, publishEvent: false).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<WorkflowStepExecutionResult> HandleFeedbackAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent)
        {
            // The whole entity is logged as a structured object, and the step result is whatever
            // the profile feedback handler returns.
            this.logger.LogInformation("DSM Feedback for Profiles {@Feedback} Workflow: {WorkflowUuid}", workflowFeedbackEntity, workflowFeedbackEntity.WorkflowUuid);
            return await this.profileFeedbackResultHandler.HandleProfileFeedbackAsync(workflowFeedbackEntity, publishEvent).ConfigureAwait(false);
        }

        private WorkflowFeedbackEntity PrepareWorkflowFeedbackEntity(StepExecutionContext context, ExecutionStatus validationStatus)
        {
            // context may be null, so each context-derived field falls back to Guid.Empty, an
            // empty string or zero and an entity can still be built.
            var contextIdentifier = context?.ContextIdentifier ?? Guid.Empty;
            // Metadata carries the target type name, the profile version and the context
            // identifier, all as strings.
            var metadata = new Dictionary<string, string>
                               {
                                   { "target", this.Parameter.TargetType.ToString() },
                                   { "version", this.Parameter.ProfileVersion },
                                   { "context_identifier", contextIdentifier.ToString() }
                               };
            return new WorkflowFeedbackEntity
                       {
                           ResourceUuid = this.Parameter.ProfileUuid,
                           ActionStatus = this.Transform(validationStatus),
                           ContextIdentifier = contextIdentifier,
                           CorrelationId = context?.CorrelationId ?? Guid.Empty,
                           Description = this.GetDescription(validationStatus),
                           WorkflowUuid = context?.WorkflowUuid ?? Guid.Empty,
                           Metadata = metadata,
                           StepName = context?.StepName ?? string.Empty,
                           TimeOutSeconds = context == null ? 0 : context.TimeoutInSeconds,

                           IsUninstallAction = true
                       };
        }

        /// <summary>
        /// The active user SID is fetched once, even for NativeClient. Only the agent-side
        /// uninstall receives it; the client path queues by profile UUID alone.
        /// </summary>
        private async Task<bool> UnInstallProfileAsync(Guid profileUuid)
        {
            var userSid = await this.userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
            switch (this.Parameter.TargetType)
            {
                case Entities.ProfileTargetType.Agent:
                    return await this.profileUninstaller.UninstallAgentProfileAsync(profileUuid, userSid).ConfigureAwait(false);
                // Both calls run in sequence whatever the first returns. The step succeeds only if
                // both do: agent true and client false gives false.
                case Entities.ProfileTargetType.Both:
                    var uninstallAgent = await this.profileUninstaller.UninstallAgentProfileAsync(profileUuid, userSid).ConfigureAwait(false);
                    var uninstallClient = await this.profileUninstaller.QueueUninstallProfileAsync(new List<Guid>
                                                                                                      {
                                                                                                          profileUuid
                                                                                                      }).ConfigureAwait(false);
                    return uninstallAgent && uninstallClient;
                case Entities.ProfileTargetType.NativeClient:
                    return await this.profileUninstaller.QueueUninstallProfileAsync(new List<Guid> { profileUuid }).ConfigureAwait(false);
                // Any other target type performs no uninstall and counts as success.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Only Failed yields the failure text. Every other status, Success included, gets the
        /// success text.
        /// </summary>
        private string GetDescription(ExecutionStatus validationStatus)
        {
            if (validationStatus == ExecutionStatus.Failed)
            {
                return "Failed to remove profile.";
            }

            return "Profile is removed successfully";
        }

        /// <summary>
        /// This follows the same rule as GetDescription: Failed maps to FAILED and every other
        /// status maps to COMPLETED.
        /// </summary>
        private LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ActionStatus Transform(ExecutionStatus status)
        {
            return status == ExecutionStatus.Failed
                       ? LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ActionStatus.FAILED
                       : LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ActionStatus.COMPLETED;
        }
    }
}
