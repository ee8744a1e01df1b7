namespace VELVEREN.Win32.Utilities.AdvancedRemoteManagement
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Core.Business;
    using EvviNo.Hub.Common;
    using EvviNo.Hub.Common.Enums;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Enums;
    using VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
    using VELVEREN.Win32.Utilities.FeaturePipes.Interfaces;

    /// <summary>
    /// Talks to the remote-support service over its pipe: registers it with the host and
    /// environment from the agent settings, unregisters it, starts a remote connection and reports
    /// the outcome to the console.
    /// </summary>
    public class ThirdPartyRemoteManagementHelper : IThirdPartyRemoteManagementHelper
    {
        private const int ConnectTimeout = 5000;
        private const int MaxRegistrationAttempts = 3;
        private const int DefaultDeviceOwnership = 4;

        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IFeaturePipeClient featurePipeClient;
        private readonly IDeviceEventsPublisherToConsole deviceEventsPublisherToConsole;
        private readonly ITokenHelper tokenHelper;
        private readonly ILogger<ThirdPartyRemoteManagementHelper> logger;

        public ThirdPartyRemoteManagementHelper(
            IProcessCancellationProvider processCancellationProvider,
            IAgentSettingBusiness agentSettingBusiness,
            IFeaturePipeClient featurePipeClient,
            IDeviceEventsPublisherToConsole deviceEventsPublisherToConsole,
            ITokenHelper tokenHelper,
            ILogger<ThirdPartyRemoteManagementHelper> logger)
        {
            this.processCancellationProvider = processCancellationProvider;
            this.agentSettingBusiness = agentSettingBusiness;
            this.featurePipeClient = featurePipeClient;
            this.deviceEventsPublisherToConsole = deviceEventsPublisherToConsole;
            this.tokenHelper = tokenHelper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> RegisterThirdPartyRemoteManagementAsync(CancellationToken cancellation)
        {
            try
            {
                var message = new JsonMessage { Action = Actions.Register };
                message.SetData(await GetRegistrationInfoAsync().ConfigureAwait(false));
                if (IsSuccess(await SendAsync(message, cancellation).ConfigureAwait(false)))
                {
                    await PublishAsync(RemoteManagementConstants.RM_FRESH_ENROLLMENET_DEVICE_LOG).ConfigureAwait(false);
                    return Result(ExecutionStatus.Completed);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to send registration to Advanced Remote Management service.");
            }

            return Result(ExecutionStatus.Failed);
        }

        public async Task<IpcResponse> GetAssistRegistrationInfoAsync()
        {
            try
            {
                return new IpcResponse(false, await GetRegistrationInfoAsync().ConfigureAwait(false));
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get Advanced Remote Management registration info.");
                return new IpcResponse(true);
            }
        }

        public async Task<JsonMessage> ConnectToThirdPartyRemoteManagementAsync(string traceCorrelationId = null)
        {
            var message = new JsonMessage { Action = Actions.Connect };
            message.SetData(new ConnectArguments
            {
                DeviceOwnership = await GetDeviceOwnershipAsync().ConfigureAwait(false),
                TraceCorrelationId = traceCorrelationId,
                TraceSource = AppConstants.WindowsAgentNameInHubReport,
            });

            JsonMessage response = null;
            try
            {
                response = await SendAsync(message, processCancellationProvider.Cancellation).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to connect to Advanced Remote Management service.");
            }

            await PublishAsync(IsSuccess(response)
                ? RemoteManagementConstants.RM_CONNECT_SUCCESSFUL_DEVICE_LOG
                : RemoteManagementConstants.RM_CONNECT_FAILURE_DEVICE_LOG).ConfigureAwait(false);
            return response;
        }

        public async Task<ExecutionResult> UnRegisterThirdPartyRemoteManagementAsync(CancellationToken cancellation)
        {
            try
            {
                if (IsSuccess(await SendAsync(new JsonMessage { Action = Actions.Unregister }, cancellation).ConfigureAwait(false)))
                {
                    logger.LogInformation(RemoteManagementConstants.RM_UNENROLLMENT_SUCCESSFUL);
                    await PublishAsync(RemoteManagementConstants.RM_ENROLLMENT_UNREGISTERED_DEVICE_LOG).ConfigureAwait(false);
                    return Result(ExecutionStatus.Completed);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to send unregistration to Advanced Remote Management service.");
            }

            logger.LogError(RemoteManagementConstants.RM_UNENROLLMENT_FAILURE);
            return Result(ExecutionStatus.Failed);
        }

        public async Task<bool> IsThirdPartyRemoteManagementServiceAvailableAsync(bool isConsoleReportingNeeded, CancellationToken cancellation)
        {
            bool isAvailable;
            try
            {
                isAvailable = await SendAsync(new JsonMessage { Action = Actions.Status }, cancellation).ConfigureAwait(false) != null;
            }
            catch (Exception e)
            {
                logger.LogWarning(e, "Advanced Remote Management service is not reachable.");
                isAvailable = false;
            }

            if (isConsoleReportingNeeded)
            {
                await PublishAsync(isAvailable
                    ? RemoteManagementConstants.RM_IPC_SUCCESSFUL_DEVICE_LOG
                    : RemoteManagementConstants.RM_IPC_FAILURE_DEVICE_LOG).ConfigureAwait(false);
            }

            return isAvailable;
        }

        public Task<bool> IsThirdPartyRemoteManagementInstalledAsync()
            => IsThirdPartyRemoteManagementServiceAvailableAsync(false, processCancellationProvider.Cancellation);

        public async Task<ExecutionResult> ProcessRegistrationAsync(CancellationToken cancellation)
        {
            var thirdPartyRemoteManagementHostName = await GetSettingAsync(AgentSettingKeys.ThirdPartyRemoteManagementHostName).ConfigureAwait(false);
            var thirdPartyRemoteManagementEnvironmentName = await GetSettingAsync(AgentSettingKeys.ThirdPartyRemoteManagementEnvironmentName).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(thirdPartyRemoteManagementHostName))
            {
                await PublishAsync(RemoteManagementConstants.RM_HOST_EMPTY_DEVICE_LOG).ConfigureAwait(false);
                return Result(ExecutionStatus.Failed);
            }

            var details = await GetRegistrationDetailsAsync(cancellation).ConfigureAwait(false);
            if (details?.IsEnrolled == true)
            {
                if (string.Equals(details.DeviceUrl, thirdPartyRemoteManagementHostName, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(details.TenantId, thirdPartyRemoteManagementEnvironmentName, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogInformation(RemoteManagementConstants.RM_ALREADY_ENROLLED, thirdPartyRemoteManagementHostName, thirdPartyRemoteManagementEnvironmentName);
                    await PublishAsync(string.Format(RemoteManagementConstants.RM_Already_ENROLLMENT_DEVICE_LOG, thirdPartyRemoteManagementHostName)).ConfigureAwait(false);
                    return Result(ExecutionStatus.Completed);
                }

                logger.LogInformation(RemoteManagementConstants.RM_RE_ENROLLMENT_MESSAGE, thirdPartyRemoteManagementHostName, thirdPartyRemoteManagementEnvironmentName);
                await UnRegisterThirdPartyRemoteManagementAsync(cancellation).ConfigureAwait(false);
            }

            for (var attempt = 1; attempt <= MaxRegistrationAttempts; attempt++)
            {
                cancellation.ThrowIfCancellationRequested();
                var result = await RegisterThirdPartyRemoteManagementAsync(cancellation).ConfigureAwait(false);
                if (result.ExecutionStatus == ExecutionStatus.Completed)
                {
                    logger.LogInformation(RemoteManagementConstants.RM_ENROLLMENT_SUCCESSFUL, thirdPartyRemoteManagementHostName, thirdPartyRemoteManagementEnvironmentName);
                    await PublishAsync(string.Format(RemoteManagementConstants.RM_ENROLLMENT_SUCCESSFUL_DEVICE_LOG, thirdPartyRemoteManagementHostName)).ConfigureAwait(false);
                    return result;
                }

                logger.LogWarning(RemoteManagementConstants.RM_ENROLLMENT_FAILURE, attempt);
            }

            logger.LogError(RemoteManagementConstants.RM_ENROLLMENT_FAILED, MaxRegistrationAttempts);
            await PublishAsync(string.Format(RemoteManagementConstants.RM_ENROLLMENT_FAILED_DEVICE_LOG, thirdPartyRemoteManagementHostName)).ConfigureAwait(false);
            return Result(ExecutionStatus.Failed);
        }

        private async Task<RegistrationDetails> GetRegistrationDetailsAsync(CancellationToken cancellation)
        {
            try
            {
                var response = await SendAsync(new JsonMessage { Action = Actions.RegistrationDetails }, cancellation).ConfigureAwait(false);
                return response?.HasData == true ? response.GetData<RegistrationDetails>() : null;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get Advanced Remote Management registration details.");
                return null;
            }
        }

        private async Task<RegistrationInfo> GetRegistrationInfoAsync()
        {
            return new RegistrationInfo
            {
                Server = await GetSettingAsync(AgentSettingKeys.ThirdPartyRemoteManagementHostName).ConfigureAwait(false),
                TenantId = await GetSettingAsync(AgentSettingKeys.ThirdPartyRemoteManagementEnvironmentName).ConfigureAwait(false),
                EmmId = await GetSettingAsync(AgentSettingKeys.Udid).ConfigureAwait(false),
                DeviceOwnership = await GetDeviceOwnershipAsync().ConfigureAwait(false),
                IdentityToken = await tokenHelper.GetRefreshTokenAsync(null).ConfigureAwait(false),
            };
        }

        private async Task<int> GetDeviceOwnershipAsync()
            => int.TryParse(await GetSettingAsync(AgentSettingKeys.DeviceOwnershipId).ConfigureAwait(false), out var ownership)
                ? ownership
                : DefaultDeviceOwnership;

        private async Task<string> GetSettingAsync(string key)
            => (await agentSettingBusiness.GetSettingsAsync(key).ConfigureAwait(false))?.Value;

        private Task<JsonMessage> SendAsync(JsonMessage message, CancellationToken cancellation)
            => featurePipeClient.ConnectAndGetResponseAsync(AppConstants.AdvancedRemoteManagementIpcServerName, message, ConnectTimeout, cancellation);

        private static bool IsSuccess(JsonMessage response)
            => response?.HasData == true && response.GetData<ActionStatus>()?.Status == (int)RemoteManagementResponse.Success;

        private static ExecutionResult Result(ExecutionStatus status) => new ExecutionResult { ExecutionStatus = status };

        private async Task PublishAsync(string description)
        {
            try
            {
                await deviceEventsPublisherToConsole.PublishEventAsync(DeviceEventTypes.RemoteManagement, description).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to publish Remote Management event.");
            }
        }
    }
}
