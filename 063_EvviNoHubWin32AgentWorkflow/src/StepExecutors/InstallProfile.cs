/*
 * Runs one workflow step that installs a configuration profile and turns the outcome into a
 * feedback entity, which a profile feedback handler then processes. ExecuteAsync first resolves
 * the active user's SID and moves on to the next step when the status provider reports that
 * profile, version and target as already installed. Otherwise InstallProfileAsync passes the
 * profile through CheckIfProfileIsBlockedOrFailedAsync, which can return a ready-made failure
 * result, and then either activates a native-client profile or fetches its payload and installs it
 * for the user. PrepareWorkflowFeedbackEntity maps the result to an action status through
 * GetActionStatus, and HandleFeedbackAsync forwards it. Every step reads the Parameter property,
 * so it must be set before ExecuteAsync runs.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public class InstallProfile : IStepExecutor, IFeedbackResultHandler
    {
        /// <summary>
        /// Fetches profile payloads, activates native-client profiles and installs the other
        /// profiles for a user SID.
        /// </summary>
        private readonly ProfileProvider.IProfileInstaller _profileInstaller;

        private readonly ILogger<InstallProfile> _logger;

        /// <summary>
        /// Supplies the logon and session checks used when a profile must run in user context.
        /// </summary>
        private readonly IHelper _helper;

        private readonly IProfileFeedbackResultHandler _profileFeedbackResultHandler;

        private readonly IUserMapBusiness _userMapBusiness;

        /// <summary>
        /// Answers whether a profile at a given version and target is already installed, which lets
        /// ExecuteAsync skip all further work.
        /// </summary>
        private readonly ProfileProvider.IProfileStatusProvider _profileStatusProvider;

        /// <summary>
        /// Reports the agent behaviour type; a native-agent answer makes native-targeted profiles
        /// fail early in the gate check.
        /// </summary>
        private readonly IUnifiedHandler _unifiedHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallProfile"/> class.
        /// </summary>
        /// <param name="profileInstaller">Instance profile installer.</param>
        /// <param name="logger">Logger Instance.</param>
        /// <param name="profileFeedbackResultHandler">Instance profile Dsm feedback handler.</param>
        /// <param name="userMapBusiness">Instance userMap Business.</param>
        /// <param name="helper">Instance helper.</param>
        /// <param name="unifiedHandler">Instance IUnifiedHandler.</param>
        /// <param name="profileStatusProvider">Profile Status Provider.</param>
        public InstallProfile(ProfileProvider.IProfileInstaller profileInstaller, ILogger<InstallProfile> logger, ProfileProvider.IProfileStatusProvider profileStatusProvider,
            IHelper helper, IProfileFeedbackResultHandler profileFeedbackResultHandler, IUserMapBusiness userMapBusiness, IUnifiedHandler unifiedHandler)
        {
            _profileInstaller = profileInstaller;
            _logger = logger;
            _profileStatusProvider = profileStatusProvider;
            _helper = helper;
            _profileFeedbackResultHandler = profileFeedbackResultHandler;
            _userMapBusiness = userMapBusiness;
            _unifiedHandler = unifiedHandler;
        }

        /// <summary>
        /// Gets or sets the Parameter.
        /// </summary>
        /// <value>The Parameters for install profile step.</value>
        public Win32Agent.Workflow.Entities.InstallProfileParameters Parameter { get; set; }

        /// <inheritdoc />
        public async Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
        {
            // Only UnauthorizedAccessException is caught here and turned into a failed step
            // result; any other exception leaves this method to the caller.
            try
            {
                // The same SID feeds the installed check and, on the non-native path, the
                // installation itself.
                var userSid = await _userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                if (await _profileStatusProvider.IsProfileInstalledAsync(Parameter.ProfileUuid.ToString(), Parameter.ProfileVersion, Parameter.TargetType, userSid).ConfigureAwait(false))
                {
                    _logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step. Message : {Reason}", context?.StepName, context?.WorkflowUuid, "Profile already installed");
                    // Already installed: no feedback entity is built and no feedback handler runs,
                    // the step just advances.
                    return WorkflowStepExecutionResult.Next(null);
                }

                var profileResult = await InstallProfileAsync(Parameter.ProfileUuid, userSid).ConfigureAwait(false);
                var workflowFeedbackEntity = PrepareWorkflowFeedbackEntity(context, profileResult);
                // publishEvent is false on this path, while callers of the feedback-handler
                // interface pass their own flag to the same method.
                return await HandleFeedbackAsync(workflowFeedbackEntity, false).ConfigureAwait(false);
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogError(ex, "Installation of profile {ProfileUuid} in step {StepName} of workflow {WorkflowUuid} is failed due to the UnauthorizedAccessException reason : {Reason}", Parameter.ProfileUuid, context.StepName, context.WorkflowUuid, ex.Message);
                return WorkflowStepExecutionResult.Failed(WorkflowStepStatusCode.UnauthorizedAccessException, ExecutionErrorCode.TaskFailed, ex.Message);
            }
        }

        /// <inheritdoc />
        public Task<WorkflowStepExecutionResult> HandleFeedbackAsync(Entities.WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent)
        {
            _logger.LogInformation("DSM Feedback from executing step received for Profiles in step {StepName} of workflow {WorkflowUuid}", workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);
            // The step result is whatever the profile feedback handler derives from the entity;
            // this method only logs and delegates.
            return _profileFeedbackResultHandler.HandleProfileFeedbackAsync(workflowFeedbackEntity, publishEvent);
        }

        /// <summary>
        /// A null context yields empty GUIDs, an empty step name and a zero timeout instead of an
        /// exception, but Parameter must be non-null.
        /// </summary>
        private Entities.WorkflowFeedbackEntity PrepareWorkflowFeedbackEntity(StepExecutionContext context, Entities.ProfileResult profileResult)
        {
            var workflowUuid = context?.WorkflowUuid ?? Guid.Empty;
            var contextIdentifier = context?.ContextIdentifier ?? Guid.Empty;
            var correlationId = context?.CorrelationId ?? Guid.Empty;
            var stepName = context?.StepName ?? string.Empty;

            // Metadata holds target, version and context identifier as strings, so the target enum
            // appears by its name, for example NativeClient.
            var dict = new Dictionary<string, string>
            {
                { "target", Parameter.TargetType.ToString() },
                { "version", Parameter.ProfileVersion },
                { "context_identifier", contextIdentifier.ToString() },
            };

            // A null result from the installer is reported as PENDING rather than mapped.
            return new Entities.WorkflowFeedbackEntity
            {
                ResourceUuid = Parameter.ProfileUuid,
                ActionStatus = profileResult == null ? ActionStatus.PENDING : GetActionStatus(profileResult.Status),
                ContextIdentifier = contextIdentifier,
                CorrelationId = correlationId,
                Description = profileResult?.Description,
                WorkflowUuid = workflowUuid,
                Metadata = dict,
                StepName = stepName,
                TimeOutSeconds = context == null ? 0 : context.TimeoutInSeconds,
            };
        }

        /// <summary>
        /// Maps Success to SUCCESS, FailedInstall to InstallationFailed, FailedNotEnforced to
        /// BLOCKED, FailedPrerequisites to PrerequisiteFailed. For example, a blocked profile
        /// returned by the gate check carries FailedPrerequisites and so reports
        /// PrerequisiteFailed.
        /// </summary>
        private ActionStatus GetActionStatus(DeviceManagementResources.Entities.ProfileValidationStatusCode statusCode)
        {
            Common.Util.Enforce.NotNull(statusCode, nameof(statusCode));
            ActionStatus status;

            switch (statusCode)
            {
                case DeviceManagementResources.Entities.ProfileValidationStatusCode.Success:
                    status = ActionStatus.SUCCESS;
                    break;

                case DeviceManagementResources.Entities.ProfileValidationStatusCode.FailedInstall:
                    status = ActionStatus.InstallationFailed;
                    break;

                case DeviceManagementResources.Entities.ProfileValidationStatusCode.FailedNotEnforced:
                    status = ActionStatus.BLOCKED;
                    break;

                case DeviceManagementResources.Entities.ProfileValidationStatusCode.FailedPrerequisites:
                    status = ActionStatus.PrerequisiteFailed;
                    break;

                // Any unlisted code is treated as still in progress rather than failed.
                default:
                    status = ActionStatus.PENDING;
                    break;
            }

            return status;
        }

        /// <summary>
        /// This API identifies the target type and processes the installation of the profile.
        /// </summary>
        /// <param name="profileUuid">Profile uuid.</param>
        /// <param name="userSid">User sid.</param>
        /// <returns>It returns Installation result.</returns>
        private async Task<Entities.ProfileResult> InstallProfileAsync(Guid profileUuid, string userSid)
        {
            // The first gate uses the step's own InstallContext and passes false as the block
            // flag, so it can only reject for a native agent or an unusable user session.
            Entities.ProfileResult profileResult = await CheckIfProfileIsBlockedOrFailedAsync(false, Parameter.InstallContext, profileUuid, Parameter.TargetType).ConfigureAwait(false);
            if (profileResult != null)
            {
                return profileResult;
            }

            // Native-client target: activation replaces installation and the user SID is not
            // passed on.
            if (Parameter.TargetType == Entities.ProfileTargetType.NativeClient)
            {
                DeviceManagementResources.Profiles.Entities.ProfilePayload profilePayload = null;

                // The payload is fetched only when the step gives no install context, so its own
                // block flag and context can be checked; with a context set, the profile is
                // activated without that second check.
                if (string.IsNullOrEmpty(Parameter.InstallContext))
                {
                    // First throws InvalidOperationException if the returned payloads hold no
                    // entry with this UUID.
                    profilePayload = (await _profileInstaller.GetProfilePayload(new List<Guid> { Parameter.ProfileUuid }, "com.lanvaren.winrtdm").ConfigureAwait(false)).First(x => x.Uuid.Equals(profileUuid));
                    profileResult = await CheckIfProfileIsBlockedOrFailedAsync(profilePayload.IsBlocked, profilePayload.Context, profilePayload.Uuid, Parameter.TargetType).ConfigureAwait(false);
                    if (profileResult != null)
                    {
                        return profileResult;
                    }
                }

                _logger.LogDebug("Activating the profile {profileUuid}.", profileUuid);
                return await _profileInstaller.ActivateProfile(new List<Guid> { profileUuid }).ConfigureAwait(false);
            }

            // Every other target, Both included, fetches the payload under a different fixed
            // identifier and is checked again with the payload's block flag and context before it
            // is installed for the user.
            var payload = await _profileInstaller.GetProfilePayload(new List<Guid> { Parameter.ProfileUuid }, "com.lanvaren.windowsprotectionagent").ConfigureAwait(false);
            var profile = payload.First(x => x.Uuid.Equals(Parameter.ProfileUuid));
            profileResult = await CheckIfProfileIsBlockedOrFailedAsync(profile.IsBlocked, profile.Context, profile.Uuid, Parameter.TargetType).ConfigureAwait(false);
            if (profileResult != null)
            {
                return profileResult;
            }

            return await _profileInstaller.InstallProfileAsync(profile, userSid).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when installation may proceed, otherwise a failure result for profileUuid.
        /// Checks run in a fixed order and the first match wins: a NativeClient or Both target on a
        /// native agent, then the block flag, then a User context without a usable session.
        /// </summary>
        private async Task<Entities.ProfileResult> CheckIfProfileIsBlockedOrFailedAsync(bool isProfileBlocked, string profileContext, Guid profileUuid, Entities.ProfileTargetType profileTargetType)
        {
            // Default failure shape is FailedPrerequisites with NonCompliant; the branches below
            // only replace the status or the step code.
            var profileResult = new Entities.ProfileResult
            {
                ProfileUuid = profileUuid,
                Status = DeviceManagementResources.Entities.ProfileValidationStatusCode.FailedPrerequisites,
                StepExecutionInfo = new LanvaRen.UEM.WorkflowEngine.Entity.StepExecutionInfo
                {
                    StatusInfo = new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo
                    {
                        Code = WorkflowStepStatusCode.NonCompliant.GetValue()
                    }
                }
            };

            // The agent behaviour is queried only for NativeClient or Both targets.
            var isNativeProfile = profileTargetType == Entities.ProfileTargetType.NativeClient || profileTargetType == Entities.ProfileTargetType.Both;
            if (isNativeProfile)
            {
                isNativeProfile = await _unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) == VELVEREN.Win32.Agent.Entity.AgentBehaviourType.NativeAgent;
            }

            if (isNativeProfile)
            {
                // Set status as FailedInstallation to differentiate it from
                // FailedPrerequisites(cloud agent) as there is no way currently to differentiate it from other validators.
                profileResult.Status = DeviceManagementResources.Entities.ProfileValidationStatusCode.FailedInstall;
                profileResult.StepExecutionInfo = new LanvaRen.UEM.WorkflowEngine.Entity.StepExecutionInfo
                {
                    StatusInfo = new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo
                    {
                        Code = WorkflowStepStatusCode.NonCompliantOnBackupAgent.GetValue()
                    }
                };

                return profileResult;
            }

            // A blocked profile keeps FailedPrerequisites, which GetActionStatus reports as
            // PrerequisiteFailed, with BlockedProfileUuid as the step code.
            if (isProfileBlocked)
            {
                profileResult.StepExecutionInfo = new LanvaRen.UEM.WorkflowEngine.Entity.StepExecutionInfo
                {
                    StatusInfo = new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo
                    {
                        Code = WorkflowStepStatusCode.BlockedProfileUuid.GetValue()
                    }
                };

                return profileResult;
            }

            // The flag first means the profile context equals User in any letter case, for example
            // "user"; below it is reassigned to mean the user session cannot be used.
            var isUserLoggedIn = !string.IsNullOrEmpty(profileContext) && string.Equals(profileContext, "User", StringComparison.OrdinalIgnoreCase);

            // if context is user and no user logged on or user logged on but not valid user to install.
            if (isUserLoggedIn)
            {
                // IsValidUserSessionAsync is awaited only when someone is logged on, because the
                // OR short-circuits.
                isUserLoggedIn = !_helper.IsLoggedOn() || !await _helper.IsValidUserSessionAsync().ConfigureAwait(false);
            }

            if (isUserLoggedIn)
            {
                profileResult.StepExecutionInfo = new LanvaRen.UEM.WorkflowEngine.Entity.StepExecutionInfo
                {
                    StatusInfo = new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo
                    {
                        Code = WorkflowStepStatusCode.PROFILE_USER_CONTEXT_ABSENT.GetValue()
                    }
                };

                return profileResult;
            }

            // No gate matched, so the caller goes on to activation or installation.
            return null;
        }
    }
}
