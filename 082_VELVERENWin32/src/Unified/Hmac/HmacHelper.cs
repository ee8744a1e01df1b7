/*
 * Gets a device HMAC key from the server's authentication endpoint and keeps it in the agent
 * settings store, the in-memory updater and the handler cache. GetHmacAsync checks the inputs for
 * the chosen retrieval method and posts a request built from the device UDID and capabilities. On
 * an OK response it hands the result to SaveHmacResponseAsync, which runs SaveHmacAsync before
 * storing the certificate, EULA flag and description. GetHmacFromRecoveryTokenInDbAsync reuses
 * GetHmacAsync with a token read from settings and then deletes that token. ClearRejectedHmacAsync
 * removes what SaveHmacAsync set up.
 */
namespace VELVEREN.Win32.Unified.Hmac
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.DeviceCapability;
    using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core;
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Common.Enums;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Error;
    using EvviNo.Hub.Win32Agent.Common.Rest;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
    using VELVEREN.Win32.Unified.Helper;

    public class HmacHelper : IFetchAndSaveHmac
    {
        private readonly ILogger<HmacHelper> logger;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;
        private readonly IRestClient restClient;
        private readonly IHmacUpdater hmacUpdater;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IHelper helper;
        private readonly IDeviceCapabilityHelper deviceCapabilityHelper;
        private readonly IHandleCommunication handleCommunication;
        /// <summary>
        /// Used only to start auto-recovery, with a fixed argument of 300.
        /// </summary>
        private readonly IUnifiedHelper unifiedHelper;

        public HmacHelper(
            IRestClient restClient,
            IAgentSettingBusiness agentSettingBusiness,
            IEnrollmentStatusManager enrollmentStatusManager,
            IHmacUpdater hmacUpdater,
            IUnifiedHandler unifiedHandler,
            IHelper helper,
            ILogger<HmacHelper> logger,
            IDeviceCapabilityHelper deviceCapabilityHelper,
            IHandleCommunication handleCommunication,
            IUnifiedHelper unifiedHelper)
        {
            this.restClient = restClient;
            this.agentSettingBusiness = agentSettingBusiness;
            this.enrollmentStatusManager = enrollmentStatusManager;
            this.hmacUpdater = hmacUpdater;
            this.unifiedHandler = unifiedHandler;
            this.helper = helper;
            this.logger = logger;
            this.deviceCapabilityHelper = deviceCapabilityHelper;
            this.handleCommunication = handleCommunication;
            this.unifiedHelper = unifiedHelper;
        }

        /// <summary>
        /// Returns true only when the server answers with a success status, a Status equal to "OK"
        /// under a case-sensitive ordinal comparison and a non-blank AWHMACKey, and the save then
        /// completes. Every other outcome, including an exception, reaches the shared failure block
        /// below and returns false.
        /// </summary>
        public async Task<bool> GetHmacAsync(
            string username,
            string password,
            string ota,
            HmacRetrievalMethod hmacRetrievalMethod,
            string location,
            string sid = default,
            bool enrolmentInProgress = false,
            AuthenticationLevel hmacLevel = AuthenticationLevel.OTA)
        {
            this.logger.LogInformation("Attempt to get Hmac With {Description}", hmacRetrievalMethod.GetDescription());

            // A validation failure returns at once, so it skips the enrollment-status update and
            // the failure logging below; IsValidInput has already logged the reason.
            if (!this.IsValidInput(username, password, ota, hmacRetrievalMethod))
            {
                return false;
            }

            // Each failure path inside the try, and the catch, assigns this, so it is always set
            // when the failure block reads it; success returns before that block.
            HubErrorResponse error;

            try
            {
                var headers = new Dictionary<string, string>
                {
                    { "Accept", "application/json" },
                };

                var deviceCapabilities = await this.deviceCapabilityHelper.GetCapabilitiesAsync().ConfigureAwait(false);

                // Username, password and OTA are all passed whichever method is used, so the
                // fields that were not validated may be empty.
                var hmacRequest = HmacRequest.PrepareRequest(
                    await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false),
                    username,
                    password,
                    ota,
                    deviceCapabilities,
                    "com.lanvaren.windowsprotectionagent",
                    "com.lanvaren.windowsprotectionagent");

                // An exception from the call or from JSON parsing falls to the catch and becomes
                // the wrapped error.
                var response = await this.restClient.PostAsJsonAsync(
                    "https://" + this.helper.GetServerName() + "/deviceservices/AuthenticationEndpoint.aws",
                    hmacRequest,
                    headers: headers).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var hmacResponse = await response.ReadAsJsonAsync<HmacResponse>().ConfigureAwait(false);

                    if (hmacResponse.Status.Equals("OK") && !string.IsNullOrWhiteSpace(hmacResponse.AWHMACKey))
                    {
                        this.logger.LogInformation("Saving Hmac details in DB for {hmacRetrievalMethod}", hmacRetrievalMethod);

                        // Saving runs inside the try, so a failure while storing also yields
                        // false, even though the key may already have been persisted and cached.
                        await this.SaveHmacResponseAsync(hmacResponse).ConfigureAwait(false);

                        this.logger.LogInformation("Saving Hmac details was successful");

                        return true;
                    }

                    // A success HTTP status with a non-OK status or a blank key is reported with
                    // the server's status, description and status code.
                    error = HubErrorResponse.Create(
                        ErrorCode.HmacAuthenticationFailed.GetVal(),
                        ErrorCode.HmacAuthenticationFailed.GetFriendlyErrMsg(),
                        location,
                        $"Authentication status : {hmacResponse.Status}, Description : {hmacResponse.Description}, Status-Code : {hmacResponse.StatusCode}");
                }
                else
                {
                    error = (await response.GetFriendlyError().SetLocation(location).ConfigureAwait(false))!;
                }
            }
            catch (Exception ex)
            {
                error = HubErrorResponse.Wrap(ex, location);
            }

            // Only when enrollment is in progress is the enrollment state set to failed, with the
            // method and error message recorded.
            if (enrolmentInProgress)
            {
                this.enrollmentStatusManager.UpdateEnrollmentStatus(
                    (int)EnrollmentSubState.Failed,
                    $"Hmac retrieval with {hmacRetrievalMethod.GetDescription()} failed : {error.ErrorMessage}",
                    EnrollmentState.failed);
            }

            this.logger.LogError("Hmac retrieval with {method} failed : {error}", hmacRetrievalMethod.GetDescription(), error);

            EventLogger.LogError($"Hmac retrieval with {hmacRetrievalMethod.GetDescription()} failed : {error}");

            return false;
        }

        /// <summary>
        /// The stored token is deleted after one attempt, whether or not the server accepted it, so
        /// it is tried at most once. An exception before the delete leaves the token stored and
        /// returns false.
        /// </summary>
        public async Task<bool> GetHmacFromRecoveryTokenInDbAsync(string location, bool enrolmentInProgress = false)
        {
            try
            {
                await this.unifiedHandler.ReconcileDeviceUdidAsync().ConfigureAwait(false);

                var recoveryToken = await this.agentSettingBusiness.GetSettingsAsync("silentenrollment.recoverytoken").ConfigureAwait(false);

                if (string.IsNullOrWhiteSpace(recoveryToken?.Value))
                {
                    this.logger.LogInformation("Database does not have OTA received from the argument.");

                    return false;
                }

                this.logger.LogInformation("Fetching HMAC from the server using OTA from argument.");

                EventLogger.LogInformation("Fetching HMAC from the server using OTA from argument.", string.Empty);

                // The token is sent as the OTA with empty credentials; this passes IsValidInput
                // because OtaFromInstallerArgument checks only the OTA.
                var hmacRetrieved = await this.GetHmacAsync(string.Empty, string.Empty, recoveryToken.Value, HmacRetrievalMethod.OtaFromInstallerArgument, location, enrolmentInProgress: enrolmentInProgress).ConfigureAwait(false);

                if (!hmacRetrieved)
                {
                    this.logger.LogInformation("Recovery OTA in database was rejected; deleting leftover token.");
                }

                await this.agentSettingBusiness.DeleteAgentSettingAsync("silentenrollment.recoverytoken").ConfigureAwait(false);

                return hmacRetrieved;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to Get Hmac using Recovery token");
            }

            return false;
        }

        /// <summary>
        /// Persists the token, then replaces the updater's bytes and bundle ID, then caches the
        /// string, and publishes the invalidation event last, once all three copies hold the new
        /// value. If an earlier step throws, the later ones do not run.
        /// </summary>
        public async Task SaveHmacAsync(string hmacToken)
        {
            this.logger.LogInformation("Saving Hmac Token to DB.");

            await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel()
            {
                Key = "ApaHMacAuthenticationToken",
                Value = hmacToken,
            }).ConfigureAwait(false);

            // The token is passed as UTF-8 bytes, the same conversion
            // HmacUpdater.GetDeviceHmacAsync applies to a key fetched through the handler.
            this.hmacUpdater.UpdateHmac(Encoding.UTF8.GetBytes(hmacToken), this.unifiedHandler.GetBundleId());

            this.unifiedHandler.CacheHmacToken(hmacToken);

            await this.handleCommunication.PublishEventAsync("LORDADEX.Hub.Invalidate.Hmac").ConfigureAwait(false);
        }

        public Task<bool> InitiateHmacAutoRecoveryAsync()
        {
            return this.unifiedHelper.InitiateHmacAutoRecoveryAsync(300);
        }

        /// <summary>
        /// Clears the cached token and the updater's bytes in both branches, and deletes the stored
        /// setting only when it holds a non-blank value. Calling it with nothing stored still
        /// resets the in-memory state.
        /// </summary>
        public async Task ClearRejectedHmacAsync()
        {
            var storedToken = await this.agentSettingBusiness
                .GetSettingsAsync("ApaHMacAuthenticationToken")
                .ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(storedToken?.Value))
            {
                this.unifiedHandler.CacheHmacToken(string.Empty);
                // InvalidateHmac sets the bytes to null, so the next GetDeviceHmacAsync call asks
                // the handler for a key again.
                this.hmacUpdater.InvalidateHmac();
                return;
            }

            this.logger.LogInformation("HMAC rejected by server (Forbidden); removing persisted ApaHMacAuthenticationToken.");

            // The setting is deleted before the in-memory copies are cleared; if the delete
            // throws, the cache and updater keep the old token.
            await this.agentSettingBusiness.DeleteAgentSettingAsync("ApaHMacAuthenticationToken").ConfigureAwait(false);
            this.unifiedHandler.CacheHmacToken(string.Empty);
            this.hmacUpdater.InvalidateHmac();
        }

        /// <summary>
        /// Save some of the Hmac retrieved from the server in DB.
        /// </summary>
        /// <param name="hmacResponse">Hmac response retrieved from the sever.</param>
        private async Task SaveHmacResponseAsync(HmacResponse hmacResponse)
        {
            // The key goes through SaveHmacAsync first, so it is persisted, cached and announced
            // even if the three settings below then fail to save.
            await this.SaveHmacAsync(hmacResponse.AWHMACKey).ConfigureAwait(false);

            var authCertificateAgentSetting = new AgentSettingModel()
            {
                Key = "AWAuthenticationCertificate",
                Value = hmacResponse.AWAuthenticationCertificate,
            };

            // A null IsEulaAcceptanceRequired is stored as an empty string, because a nullable
            // bool without a value formats as empty; otherwise it is True or False.
            var isEulaAcceptanceRequiredSetting = new AgentSettingModel()
            {
                Key = "IsEulaAcceptanceRequired",
                Value = hmacResponse.IsEulaAcceptanceRequired.ToString(),
            };

            var hmacResponseDescSetting = new AgentSettingModel()
            {
                Key = "HMACResponseDescription",
                Value = hmacResponse.Description,
            };

            var hmacAgentSettingModels = new List<AgentSettingModel>
            {
                authCertificateAgentSetting,
                isEulaAcceptanceRequiredSetting,
                hmacResponseDescSetting,
            };

            await this.agentSettingBusiness.SaveAgentSettingAsync(hmacAgentSettingModels).ConfigureAwait(false);

            this.logger.LogInformation("HMAC transfer complete.");

            EventLogger.LogInformation("HMAC successfully retrieved.", string.Empty);
        }

        /// <summary>
        /// Checks only the fields the method uses: OTA methods need a non-blank OTA, credential
        /// methods need both username and password, and any other method value is rejected.
        /// </summary>
        private bool IsValidInput(string username, string password, string ota, HmacRetrievalMethod method)
        {
            switch (method)
            {
                case HmacRetrievalMethod.OtaFromInstallerArgument:
                case HmacRetrievalMethod.OtaFromEnrollmentCert:
                case HmacRetrievalMethod.OtaFromHmacAutoRecovery:
                    if (string.IsNullOrWhiteSpace(ota))
                    {
                        this.logger.LogError("Ota is missing");
                        return false;
                    }

                    return true;
                case HmacRetrievalMethod.SilentEnrollmentCredentials:
                case HmacRetrievalMethod.CredentialPromptToUser:
                    if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
                    {
                        this.logger.LogError("username or password is missing");
                        return false;
                    }

                    return true;
                default:
                    this.logger.LogError("Unsupported Hmac retrieval method {method}", method);
                    return false;
            }
        }
    }
}
