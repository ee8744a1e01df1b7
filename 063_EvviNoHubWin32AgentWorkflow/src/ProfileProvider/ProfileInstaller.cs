/*
 * Installs profiles on the device along two routes. Agent payloads are applied locally through the
 * profile handler, and native-client payloads are activated by recording an INSTALL device
 * resource action. Payloads are fetched from the device gateway over HTTPS with a retry policy,
 * and a 403 or any other unsuccessful response becomes an exception. InstallProfileAsync chains
 * both routes for one payload. Handler results are turned into a ProfileResult by
 * CreateProfileResult, which maps the execution status onto a validation status and a workflow
 * step code.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Models;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using EvviNo.Hub.DeviceManagementResources.DeviceResourceAction;
using EvviNo.Hub.DeviceManagementResources.DeviceResourceAction.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.Profiles;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

/// <summary>
/// Service for installing profiles.
/// </summary>
public class ProfileInstaller : IProfileInstaller
{
    private readonly IUemSecureRestClient restClient;
    private readonly IDeviceSettingsProvider deviceSettingsProvider;
    private readonly IProfileHandler profileHandler;
    private readonly ILogger<ProfileInstaller> logger;
    private readonly IAccessTokenProvider accessTokenProvider;
    private readonly IDeviceResourceActionHelper deviceResourceActionHelper;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileInstaller"/> class.
    /// </summary>
    /// <param name="restClient">Rest client.</param>
    /// <param name="deviceSettingsProvider">Deivce settings.</param>
    /// <param name="profileHandler">ProfileHandler.</param>
    /// <param name="logger">Logger.</param>
    /// <param name="accessTokenProvider">The Access token.</param>
    /// <param name="deviceResourceActionHelper">The deviceResourceActionHelper, which is used to update profile states in device and server.</param>
    public ProfileInstaller(
        IUemSecureRestClient restClient,
        IDeviceSettingsProvider deviceSettingsProvider,
        IProfileHandler profileHandler,
        ILogger<ProfileInstaller> logger,
        IAccessTokenProvider accessTokenProvider,
        IDeviceResourceActionHelper deviceResourceActionHelper)
    {
        this.restClient = restClient;
        this.deviceSettingsProvider = deviceSettingsProvider;
        this.profileHandler = profileHandler;
        this.logger = logger;
        this.accessTokenProvider = accessTokenProvider;
        this.deviceResourceActionHelper = deviceResourceActionHelper;
    }

    /// <inheritdoc />
    public async Task<ProfileResult> InstallProfileAsync(ProfilePayload payload, string userSid)
    {
        // Flow: the agent payloads are installed first. If they fail, or no native payload exists,
        // their result is returned. Otherwise activation runs and its result replaces the agent
        // result.
        var profileUuid = payload.Uuid;

        if (payload.PayloadList.Count > 0)
        {
            var profileResult = await this.InstallAgentPayloadAsync(payload, userSid);
            // An agent success is returned here only when there is no native part. With a native
            // part, control falls through to activation.
            if (profileResult.Status == ProfileValidationStatusCode.InstallationError
                || payload.NativeClientPayloadExists == false)
            {
                return profileResult;
            }
        }

        if (payload.NativeClientPayloadExists)
        {
            logger.LogDebug("Activating the profile {profileUuid}.", profileUuid);
            return await ActivateProfile(new List<Guid> { profileUuid }).ConfigureAwait(false);
        }

        // Reached only when the payload list is empty and there is no native payload, so there was
        // nothing to install.
        return new ProfileResult
        {
            Status = ProfileValidationStatusCode.InstallationError,
            StepExecutionInfo = new StepExecutionInfo
            {
                StatusInfo = new StatusInfo { Code = WorkflowStepStatusCode.PROFILE_FAILED_TO_GET_PAYLOAD.GetValue() }
            }
        };
    }

    /// <inheritdoc />
    public async Task<ProfileResult> InstallAgentPayloadAsync(ProfilePayload profilePayload, string userSid)
    {
        // Handler exceptions are turned into a failed result, so this method reports failure
        // through the status instead of throwing.
        try
        {
            var result = await profileHandler.InstallProfileAsync(profilePayload).ConfigureAwait(false);
            return CreateProfileResult(profilePayload.Uuid, result.ExecutionStatus);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error while installing agent profile: {ProfileUuid}", profilePayload.Uuid);
            return CreateProfileResult(profilePayload.Uuid, ExecutionStatus.Failure);
        }
    }

    /// <inheritdoc />
    public async Task<List<ProfileResult>> InstallAgentPayloadsAsync(IEnumerable<ProfilePayload> dduiProfilePayloads)
    {
        var profileResults = new List<ProfileResult>();
        try
        {
            // Only the profiles the handler returns appear in the results, keyed by the UUIDs it
            // reports.
            var results = await this.profileHandler.InstallProfilesAsync(dduiProfilePayloads).ConfigureAwait(false);
            foreach (var result in results)
            {
                profileResults.Add(CreateProfileResult(result.Key, result.Value.ExecutionStatus));
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error while installing ddui profiles.");
            // Partial results are dropped, and every input payload is reported as failed, so the
            // list again covers all requested profiles.
            profileResults.Clear();
            profileResults.AddRange(dduiProfilePayloads.Select(p => CreateProfileResult(p.Uuid, ExecutionStatus.Failure)));
        }

        return profileResults;
    }

    /// <inheritdoc />
    public async Task<List<ProfilePayload>> GetProfilePayload(List<Guid> profileUuids, string target = "com.lanvaren.windowsprotectionagent")
    {
        // Host name and device ID from these settings form the gateway URL below.
        var workflowDeviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsWithOnlyDeviceDetailsAsync()
                                         .ConfigureAwait(false);

        var profilePayloadRequest = new ProfilePayloadRequest
        {
            ProfileUuids = profileUuids,
            Target = target,
            AccessToken = (await this.accessTokenProvider.GetTokenAsync().ConfigureAwait(false))?.Token,
        };

        var profilePayloadUrl = $"https://{workflowDeviceSettings.HostName}/devicesgateway/devices/{workflowDeviceSettings.DeviceId}/profiles/query";
        // HubRetryPolicy supplies the retry wrap. The callback only logs the status code, the
        // delay and the attempt number. Each attempt calls PostAsJsonAsync again through the
        // lambda.
        var response = await HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap(
                (result, timespan, retryAttempt, context) =>
                {
                    this.logger.LogWarning(
                        "Getting profiles payloads failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result?.Result?.StatusCode,
                        profilePayloadUrl,
                        timespan.TotalMilliseconds,
                        retryAttempt);
                    return Task.CompletedTask;
                }).ExecuteAsync(() => this.restClient.PostAsJsonAsync(
                    profilePayloadUrl,
                    profilePayloadRequest)).ConfigureAwait(false);

        if (response.IsSuccessStatusCode)
        {
            return await response.ReadAsJsonAsync<List<ProfilePayload>>().ConfigureAwait(false);
        }
        else
        {
            // A 403 Forbidden response is raised as UnauthorizedAccessException, while other
            // failure codes fall through to InvalidOperationException. Both messages list the
            // requested UUIDs.
            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new UnauthorizedAccessException(
                    $"Profile uuids : {string.Join(",", profileUuids)}. One or more profile is blocked for the device with Status Code {response.StatusCode}");
            }

            throw new InvalidOperationException($"Failed to get profile payloads for profile uuids : {string.Join(",", profileUuids)} with Status Code {response.StatusCode}");
        }
    }

    /// <inheritdoc />
    public async Task<ProfileResult> ActivateProfile(List<Guid> profileUuids)
    {
        // Builds one INSTALL action of resource type PROFILE for each UUID.
        var deviceResourceActionModels = profileUuids
                                         .Select(x => new DeviceResourceActionModel
                                         {
                                             ResourceUuid = x,
                                             Action = "INSTALL",
                                             ResourceType = "PROFILE"
                                         })
                                         .ToList();

        var updateDeviceResourceActionResult =
            await this.deviceResourceActionHelper.AddDeviceResourceAction(deviceResourceActionModels);

        // If the helper call itself fails, the result is an installation error with the
        // step-validation-failed code.
        if (!updateDeviceResourceActionResult.IsSuccess)
        {
            return new ProfileResult
            {
                Status = ProfileValidationStatusCode.InstallationError,
                StepExecutionInfo = new StepExecutionInfo
                {
                    StatusInfo = new StatusInfo { Code = WorkflowStepStatusCode.PROFILE_STEP_VALIDATION_FAILED.GetValue() }
                }
            };
        }

        // An action counts as failed when its Status string equals the FAILED enum name, compared
        // case-sensitively. A single failure marks the whole batch as validation failed.
        var filteredDeviceResourceActions = updateDeviceResourceActionResult.Value.Where(x => x.Status == LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ActionStatus.FAILED.ToString()).ToList();
        if (filteredDeviceResourceActions.Count > 0)
        {
            return new ProfileResult
            {
                Status = ProfileValidationStatusCode.ValidationFailed,
                StepExecutionInfo = new StepExecutionInfo
                {
                    StatusInfo = new StatusInfo { Code = WorkflowStepStatusCode.PROFILE_NATIVE_ACTON_EXECUTION_FAILED.GetValue() }
                }
            };
        }

        // Native activation reports Installed, while the agent route reports Success on success.
        // Neither of these activation results sets ProfileUuid.
        return new ProfileResult
        {
            Status = ProfileValidationStatusCode.Installed,
            StepExecutionInfo = new StepExecutionInfo
            {
                StatusInfo = new StatusInfo { Code = WorkflowStepStatusCode.PROFILE_STEP_VALIDATION_SUCCEEDED.GetValue() }
            }
        };
    }

    /// <summary>
    /// Only ExecutionStatus.Success maps to success. Every other status, such as Skipped, becomes
    /// InstallationError with the validation-failed code.
    /// </summary>
    private ProfileResult CreateProfileResult(Guid profileUuid, ExecutionStatus status)
    {
        var success = status == ExecutionStatus.Success;
        this.logger.LogDebug(
            "Installation of profile {ProfileUuid} with payloads status {Status}.",
            profileUuid,
            status);
        return new ProfileResult
        {
            ProfileUuid = profileUuid,
            Status = success ? ProfileValidationStatusCode.Success : ProfileValidationStatusCode.InstallationError,
            StepExecutionInfo = new StepExecutionInfo
            {
                StatusInfo = new StatusInfo
                {
                    Code = success ?
                                     WorkflowStepStatusCode.PROFILE_STEP_VALIDATION_SUCCEEDED.GetValue() :
                                     WorkflowStepStatusCode.PROFILE_STEP_VALIDATION_FAILED.GetValue()
                }
            },
        };
    }
}
