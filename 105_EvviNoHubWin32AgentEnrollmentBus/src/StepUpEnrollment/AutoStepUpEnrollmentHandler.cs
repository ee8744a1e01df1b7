using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using VELVEREN.Win32.Utilities.UserInfo;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using System.Xml.Linq;
using Core.Business;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment
{
    /// <summary>
    /// Device-triggered Step-Up enrollment. Evaluates local device state and, when every
    /// automatic-trigger precondition is met, drives the enrollment flow
    /// (OTA token · native OMADM) via <see cref="IStepUpEnrollmentHandler"/>.
    ///
    /// Eligibility = device is a non-server, not yet DM enrolled,
    /// not third-party MDM managed, not on a staging user, and the device
    /// has a valid user session. Additionally, the agent behaviour must be Windows 10 without OMADM
    /// and the Windows auto step-up agent setting must be enabled.
    /// </summary>
    public class AutoStepUpEnrollmentHandler : IAutoStepUpEnrollmentHandler
    {
        private readonly IHandleRegistrationStatus registrationStatus;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IStepUpEnrollmentHandler stepUpEnrollmentHandler;
        private readonly IHelper helper;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IUemSecureRestClient restClient;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IFetchUserInfo fetchUserInfo;
        private readonly ILogger<AutoStepUpEnrollmentHandler> logger;

        public AutoStepUpEnrollmentHandler(
            IHandleRegistrationStatus registrationStatus,
            IDmEnrollmentHandler dmEnrollmentHandler,
            IStepUpEnrollmentHandler stepUpEnrollmentHandler,
            IHelper helper,
            IUnifiedHelper unifiedHelper,
            IUemSecureRestClient restClient,
            IAgentSettingBusiness agentSettingBusiness,
            IFetchUserInfo fetchUserInfo,
            ILogger<AutoStepUpEnrollmentHandler> logger)
        {
            this.registrationStatus = registrationStatus;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.stepUpEnrollmentHandler = stepUpEnrollmentHandler;
            this.helper = helper;
            this.unifiedHelper = unifiedHelper;
            this.restClient = restClient;
            this.agentSettingBusiness = agentSettingBusiness;
            this.fetchUserInfo = fetchUserInfo;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<bool> TriggerAutoStepUpAsync(CancellationToken cancellationToken = default)
        {
            logger.LogDebug("AutoStepUp: evaluating eligibility.");

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                //Step 3
                //Scenario 2: Agent behaviour is not configured
                //Product Logic guard
                var isStepUpConfigured = await IsAutoStepUpConfiguredAsync().ConfigureAwait(false);

                if (isStepUpConfigured is false)
                    return false;

                //Step 4
                //Complete any pending user info request before evaluating the device state.
                await fetchUserInfo.CompletePendingUserInfoRequestAsync(cancellationToken).ConfigureAwait(false);

                //Step 5
                // The device must not be DM enrolled, not third-party managed, not on a staging user,
                // and must have a valid user session.
                if (!await IsDeviceEligibleAsync().ConfigureAwait(false))
                {
                    return false;
                }

                logger.LogInformation("AutoStepUp: eligibility passed; acquiring exclusive Step-Up scope and starting enrollment.");

                await using var gate = await stepUpEnrollmentHandler.AcquireExclusiveStepUpScopeAsync(cancellationToken).ConfigureAwait(false);

                // Step 6
                // Now fetch the OTA token.
                // Eligibility may have changed while we waited on the scope.
                if (!await IsDeviceEligibleAsync().ConfigureAwait(false))
                {
                    return false;
                }

                string otaToken = await FetchOtaTokenFromDeviceGatewayAsync(cancellationToken).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(otaToken))
                {
                    logger.LogError("AutoStepUp aborted: OTA token missing or empty after generate-ota.");
                    await stepUpEnrollmentHandler.ReportFailureAsync(StepUpEnrollmentFailureReason.OtaTokenFetchFailed).ConfigureAwait(false);
                    return false;
                }

                //Step 7
                //Now native enrollment
                bool success = await stepUpEnrollmentHandler.ExecuteStepUpWithOtaTokenAsync(otaToken, cancellationToken).ConfigureAwait(false);
                logger.LogInformation(
                    "AutoStepUp: enrollment finished with success={Success}.",
                    success);

                return success;
            }
            catch (OperationCanceledException ex)
            {
                logger.LogWarning(ex, "AutoStepUp cancelled.");
                return false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "AutoStepUp unhandled exception.");
                await stepUpEnrollmentHandler.ReportFailureAsync(StepUpEnrollmentFailureReason.UnhandledException).ConfigureAwait(false);
                return false;
            }
        }

        /// <summary>
        /// Product / feature gate: agent behaviour must be Windows 10 without OMADM and the admin
        /// Step-Up setting must be switch on. Third-party, staging and session preconditions are checked separately.
        /// </summary>
        private async Task<bool> IsAutoStepUpConfiguredAsync()
        {
            //Script guard
            if (helper.IsWindowsServer())
            {
                logger.LogDebug("AutoStepUp skipped: device is a Windows Server.");
                return false;
            }

            //Product Guard
            var agentBehaviourString = await agentSettingBusiness.GetSettingAsync("AgentBehaviour", null).ConfigureAwait(false);

            var agentBehaviour = agentBehaviourString.ToEnum<AgentBehaviourType>(true);

            if (agentBehaviour != AgentBehaviourType.Windows10WithoutOMADM)
            {
                logger.LogDebug(
                    "AutoStepUp skipped: AgentBehaviour is {AgentBehaviour}, not Windows10WithoutOMADM.",
                    agentBehaviour);
                return false;
            }

            if (!await agentSettingBusiness.GetSettingAsync("IsWindowsAutoStepUpEnabled", false).ConfigureAwait(false))
            {
                logger.LogDebug(
                    "AutoStepUp skipped: {Key} agent setting is not enabled.",
                    "IsWindowsAutoStepUpEnabled");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runtime device-state gate (evaluated both before and after waiting for the exclusive scope).
        /// A third-party MDM enrollment is reported as a Step-Up failure.
        /// </summary>
        private async Task<bool> IsDeviceEligibleAsync()
        {
            //Script & Product behaviour check
            //Scenario 4: Device is already DM enrolled
            if (dmEnrollmentHandler.CheckDmEnrollment())
            {
                logger.LogDebug("AutoStepUp skipped: device is already DM-enrolled.");
                return false;
            }

            //Scenario 5: Device is enrolled with third-party MDM
            //Script guard
            if (dmEnrollmentHandler.IsDeviceThirdPartyManaged(dmEnrollmentHandler.GetEnrollmentGuid()))
            {
                logger.LogDebug("AutoStepUp skipped: device is third-party MDM-managed.");
                await stepUpEnrollmentHandler.ReportFailureAsync(StepUpEnrollmentFailureReason.ThirdPartyMdmEnrolled).ConfigureAwait(false);
                return false;
            }

            //Scenario 6: Device is enrolled to a staging user
            //Product Logic guard
            if (await registrationStatus.IsStagingUserAsync().ConfigureAwait(false))
            {
                logger.LogDebug("AutoStepUp skipped: device is enrolled to a staging user.");
                return false;
            }

            //Scenario 7: No logged in user on the device or no valid user session
            //Script guard
            if (!await helper.IsValidUserSessionAsync().ConfigureAwait(false))
            {
                logger.LogDebug("AutoStepUp skipped: no valid interactive user session.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves {serverName}/devicesgateway/devices/{deviceUuid}/generate-ota and returns the OTA token
        /// text from the response envelope (XML root value).
        /// </summary>
        private async Task<string> FetchOtaTokenFromDeviceGatewayAsync(CancellationToken cancellationToken)
        {
            string deviceUuid = await unifiedHelper.GetDeviceUuidAsync().ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(deviceUuid))
            {
                logger.LogError("FetchOta: device UUID missing; cannot call generate-ota.");
                return null;
            }

            string serverName = helper.GetServerName();
            if (string.IsNullOrWhiteSpace(serverName))
            {
                logger.LogError("FetchOta: server name missing; cannot call generate-ota.");
                return null;
            }

            string otaUri = $"https://{serverName}/devicesgateway/devices/{deviceUuid}/generate-ota";
            logger.LogInformation("FetchOta: requesting OTA token from generate-ota endpoint.");

            cancellationToken.ThrowIfCancellationRequested();

            using HttpResponseMessage response = await restClient
                .GetAsync(otaUri, authenticationLevel: AuthenticationLevel.AdminApiToken)
                .ConfigureAwait(false);

            if (response == null)
            {
                logger.LogError("FetchOta: REST client returned null response for generate-ota.");
                return null;
            }

            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                logger.LogError(
                    "FetchOta: generate-ota HTTP {StatusCode}. Body length={BodyLength} {Response}.",
                    response.StatusCode,
                    body?.Length ?? 0,
                    body);
                return null;
            }

            if (string.IsNullOrWhiteSpace(body))
            {
                logger.LogError("FetchOta: success status but empty response body.");
                return null;
            }

            try
            {
                var json = XDocument.Parse(body);

                var otaToken = json.Root?.Value;

                logger.LogDebug(
                    "FetchOta: parsed XML token length={Length}.",
                    otaToken?.Length ?? 0);

                return otaToken;
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "FetchOta: XML parse failure for generate-ota body.");
            }

            return null;
        }
    }
}
