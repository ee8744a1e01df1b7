/*
 * Runs the enrollment step that sends two XML messages in turn to the server's enroll URL and
 * stores the agent settings that the second reply returns. Execute picks a product label, records
 * the host type when the ServerManagement feature is on, and posts the challenge message; only if
 * that succeeds does it post the non-challenge message with device capabilities and processor
 * architecture. SaveAgentSettingsAsync validates the parsed reply, hands the authentication token
 * to the HMAC helper and saves everything else as agent settings, after which the device UDID is
 * updated and ValidateServerConnectivityStep is queued. Failed HTTP replies pass through
 * GetFailureResponseAsync, and any exception becomes the result of LogErrorInformation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EnrollmentResponse = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentResponse;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    /// Requires ServerStepData.ServerResponse to be set before Execute runs, because its EnrollUrl
    /// is the target of both requests.
    /// </summary>
    public class ChallengeNonChallengeStep : EnrollmentStepHandler
    {
        /// <summary>
        /// Compared as exact strings with the first "ReasonCode" header value of a failed reply in
        /// GetFailureResponseAsync.
        /// </summary>
        private const string Reason_Code_Server_Enrollment_Not_Licensed = "9007";
        private const string Reason_Code_Server_Enrollment_Not_Enabled = "9008";
        private readonly IRestClient restClient;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly AgentSettingsXmlParser agentSettingsXmlParser;
        private readonly IFetchAndSaveHmac hmacHelper;
        private readonly IDeviceCapabilityHelper deviceCapabilityHelper;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IFeatureHelper featureHelper;

        private readonly ILogger<ChallengeNonChallengeStep> logger;
        private readonly IHelper helper;

        public ChallengeNonChallengeStep(IRestClient restClient,
            ISerializer serializer,
            IAgentSettingBusiness agentSettingBusiness,
            AgentSettingsXmlParser agentSettingsXmlParser,
            IFetchAndSaveHmac hmacHelper,
            ILogger<ChallengeNonChallengeStep> logger,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager,
            IDeviceCapabilityHelper deviceCapabilityHelper,
            IDeviceManagementProvider deviceManagementProvider,
            IFeatureHelper featureHelper,
            IHelper helper) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            // Only these four dependencies are checked here; the remaining ones are stored as
            // given.
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(serializer, nameof(serializer));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(agentSettingsXmlParser, nameof(agentSettingsXmlParser));

            this.restClient = restClient;
            this.agentSettingBusiness = agentSettingBusiness;
            this.agentSettingsXmlParser = agentSettingsXmlParser;
            this.hmacHelper = hmacHelper;
            this.deviceCapabilityHelper = deviceCapabilityHelper;
            this.logger = logger;
            this.deviceManagementProvider = deviceManagementProvider;
            this.featureHelper = featureHelper;
            this.helper = helper;
        }

        /// <summary>
        /// Every return path, success or failure, goes through the finally block, so STARTED and
        /// ENDED log lines always come in pairs.
        /// </summary>
        public override async Task<Result> Execute()
        {
            var stepName = EnrollmentStep.ChallengeNonChallengeStep.GetName();
            this.logger.LogInformation("{stepName}: STARTED Executing", stepName);

            try
            {
                // A null ServerResponse throws here and ends up in the catch block, not in an HTTP
                // failure branch.
                Enforce.NotNull(this.ServerStepData.ServerResponse, nameof(this.ServerStepData.ServerResponse));
                // Execute Challenge logic
                EnrollmentResponse serverResponse = this.ServerStepData.ServerResponse;
                var device = this.EnrollmentContext.DeviceData;

                // The case-insensitive match means a family name of "HoloLens" also gives
                // "HOLOLENS"; any other name gives "DESKTOP".
                var product = this.helper.GetDeviceFamilyName().EqualsIgnoreCase("HOLOLENS")
                    ? "HOLOLENS"
                    : "DESKTOP";
                // The feature flag defaults to false, so without the key the product is never
                // "SERVER" and no host type is saved.
                if (this.featureHelper.GetFeatureKeyValue("ServerManagement",
                    defaultValue: false))
                {
                    var isServerOs = this.helper.IsWindowsServer();
                    if (isServerOs)
                    {
                        product = "SERVER";
                    }

                    // Host type is saved whenever the flag is on, not only on servers: a desktop
                    // OS with the flag on keeps product "DESKTOP" and stores
                    // AgentHostType.Desktop.
                    await this.SaveAgentHostTypeAsync(isServerOs)
                        .ConfigureAwait(false);
                }

                // The same session id and product label go into both the challenge and the
                // non-challenge messages.
                var challengeRequestMessage = FinalRequest.GetXmlForChallengePhase(device.Identifier,
                    this.ServerStepData.SessionId, product);
                // No extra headers or content type are passed; the request relies on the OAuth
                // authentication level.
                var challengeResponse = await this.restClient.PostAsXmlAsync(serverResponse.EnrollUrl,
                    challengeRequestMessage,
                    null, null, AuthenticationLevel.OAuth);

                if (challengeResponse.IsSuccessStatusCode)
                {
                    // Execute non-challenge logic
                    var capabilities = await this.deviceCapabilityHelper.GetCapabilitiesAsync()
                        .ConfigureAwait(false);
                    // The processor architecture may be null when it could not be read, and the
                    // message is built with it anyway.
                    var nonChallengeRequestMessage = FinalRequest.GetXmlForNonChallengePhase(
                        device.Identifier, this.ServerStepData.SessionId, capabilities,
                        this.GetProcessorArchitecture(), product);

                    var nonChallengeResponse = await this.restClient.PostAsXmlAsync(
                        serverResponse.EnrollUrl,
                        nonChallengeRequestMessage,
                        null, null, AuthenticationLevel.OAuth);

                    // A failed non-challenge reply stops the step before any settings are stored.
                    if (nonChallengeResponse.IsSuccessStatusCode)
                    {
                        // Store the agent settings
                        var content = await nonChallengeResponse.Content.ReadAsStringAsync()
                            .ConfigureAwait(false);
                        // Settings come from the non-challenge response body, not from the
                        // challenge reply.
                        var agentSettingsDictionary = this.agentSettingsXmlParser.GetSettingsDictionary(content);

                        // Validation failures (empty settings or missing token) are returned as
                        // they are, skipping the UDID update and the next step.
                        var saveAgentSettingsResult = await this.SaveAgentSettingsAsync(stepName,
                            agentSettingsDictionary).ConfigureAwait(false);
                        if (saveAgentSettingsResult.IsFailure)
                        {
                            return saveAgentSettingsResult;
                        }

                        // Runs only after the settings, including any UDID from the server, have
                        // been saved.
                        await this.EnrollmentStatusManager.UpdateAgentDeviceUdidAsync()
                            .ConfigureAwait(false);

                        // Prepare the next step
                        var nextStepResponse = new EnrollmentResponse
                        {
                            Header = new EnrollmentHeader(),
                            Status = { Code = EnrollmentStepStatus.Success },
                            NextStep = new EnrollmentNextStep
                            {
                                Type = EnrollmentStep.ValidateServerConnectivityStep
                            }
                        };

                        // The base class receives the serialized response naming
                        // ValidateServerConnectivityStep as the next step.
                        return await this.PrepareNextStepAsync(this.Serializer.Serialize(nextStepResponse))
                            .ConfigureAwait(false);
                    }
                    else
                    {
                        // Not wrapped in try/catch: an error while reading the failure reply falls
                        // to the outer catch.
                        var nonChallengeErrorResponse =
                            await this.GetFailureResponseAsync(stepName, nonChallengeResponse);
                        this.logger.LogError("Non Challenge Error Response:{Response}", nonChallengeErrorResponse.ToString());

                        return Result.Fail(nonChallengeErrorResponse);
                    }
                }
                else
                {
                    // Failure of the first request means the non-challenge request is never sent.
                    var challengeErrorResponse =
                        await this.GetFailureResponseAsync(stepName, challengeResponse);
                    this.logger.LogError("Challenge Error Response:{Response}", challengeErrorResponse.ToString());

                    return Result.Fail(challengeErrorResponse);
                }
            }
            catch (Exception e)
            {
                // Any exception, from the network, parsing or saving, becomes whatever result
                // LogErrorInformation builds for this step.
                return this.LogErrorInformation(stepName, e);
            }
            finally
            {
                this.logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }

        /// <summary>
        /// Returns a failure without saving anything when the dictionary is empty or has no usable
        /// token; otherwise saves every setting in one batch and returns Ok.
        /// </summary>
        private async Task<Result> SaveAgentSettingsAsync(string challengeNonChallengeStep,
            Dictionary<string, string> agentSettingsDictionary)
        {
            if (agentSettingsDictionary.Count == 0)
            {
                var emptyAgentSettingsError = HubErrorResponse.Create(ErrorCode.Agent_Settings_Empty.GetVal(),
                    ErrorCode.Agent_Settings_Empty.GetFriendlyErrMsg(), challengeNonChallengeStep);

                this.logger.LogError("Challenge NonChallenge Step: {Error}", emptyAgentSettingsError.ToString());
                return Result.Fail(emptyAgentSettingsError);
            }

            // A token that is present but whitespace counts as missing, so a value of "  " fails
            // the step.
            if (!agentSettingsDictionary.TryGetValue(AgentSettingsConstants.AuthenticationToken,
                out var authenticationToken) || string.IsNullOrWhiteSpace(authenticationToken))
            {
                var missingAuthTokenResponse = HubErrorResponse.Create(ErrorCode.Missing_Auth_Token.GetVal(),
                    ErrorCode.Missing_Auth_Token.GetFriendlyErrMsg(),
                    challengeNonChallengeStep);

                this.logger.LogError("{Error}", missingAuthTokenResponse.ToString());
                return Result.Fail(missingAuthTokenResponse);
            }

            var agentSettingsList = new List<AgentSettingModel>();
            // The token has already been checked above, so the loop always reaches the HMAC save
            // for it before the batch save.
            foreach (var agentSetting in agentSettingsDictionary)
            {
                var key = string.Empty;
                // The token goes only to the HMAC helper and is left out of agentSettingsList, so
                // it is not saved as a plain setting.
                if (agentSetting.Key.Equals(AgentSettingsConstants.AuthenticationToken, StringComparison.OrdinalIgnoreCase))
                {
                    // For authentication token, call Fetch and save hmac method
                    await this.hmacHelper.SaveHmacAsync(agentSetting.Value)
                        .ConfigureAwait(false);
                    continue;
                }

                // The server's UDID key is stored under DataKeys.Udid; every other key keeps its
                // server name.
                if (agentSetting.Key.Equals(AgentSettingsConstants.UDID, StringComparison.OrdinalIgnoreCase))
                {
                    key = DataKeys.Udid;
                    this.logger.LogDebug("Device Udid from server is: {Udid}", agentSetting.Value);
                }

                // An empty key means no renaming, so the server key is used unchanged.
                agentSettingsList.Add(new AgentSettingModel
                {
                    Key = string.IsNullOrEmpty(key) ? agentSetting.Key : key, Value = agentSetting.Value
                });
            }

            // When a user is logged on, the AgentBehaviour setting is not read and no hub-only
            // flag is added.
            var hubOnlyNoUserSession = !this.helper.IsLoggedOn();
            if (hubOnlyNoUserSession)
            {
                var agentBehaviourSetting = await this.agentSettingBusiness
                .GetSettingAsync(AgentSettingsConstants.AgentBehaviour, null)
                .ConfigureAwait(false);

                // Read before the new list is saved at the end, so it reflects what was stored
                // before this batch.
                hubOnlyNoUserSession = agentBehaviourSetting.ToEnum<AgentBehaviourType>() == AgentBehaviourType.HubOnly;
            }

            if (hubOnlyNoUserSession)
            {
                this.logger.LogDebug("Device enrolled with hub only without user session" +
                    ", setting the flag to true.");
                // With no logged-on user and AgentBehaviour HubOnly, the batch gains one extra
                // entry whose value is "true", the lowercase of bool.TrueString.
                agentSettingsList.Add(new AgentSettingModel
                {
                    Key = AgentSettingsConstants.HubOnlyEnrollmentWithoutUserSession,
                    Value = bool.TrueString.ToLower(),
                });
            }

            // All settings from this reply, plus the optional hub-only flag, are written in a
            // single call.
            await this.agentSettingBusiness.SaveAgentSettingAsync(agentSettingsList)
                .ConfigureAwait(false);
            return Result.Ok();
        }

        /// <summary>
        /// Returns null when the provider returns no processor or throws; errors are logged and
        /// never thrown.
        /// </summary>
        private string GetProcessorArchitecture()
        {
            string processorArch = null;
            try
            {
                var processor = this.deviceManagementProvider.GetProcessor();
                // The null-conditional operator turns a null processor into a null architecture
                // instead of an exception.
                processorArch = processor?.Architecture.ToString();
            }
            catch (Exception ex)
            {
                // proceed with empty architecture
                this.logger.LogError(ex, "Failed to get processor arch");
            }

            return processorArch;
        }

        /// <summary>
        /// Stores the enum's integer value as an invariant-culture string, so the stored text does
        /// not depend on the machine's locale.
        /// </summary>
        private async Task SaveAgentHostTypeAsync(bool isServerOs)
        {
            var hostType = isServerOs ? AgentHostType.Server : AgentHostType.Desktop;
            await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = AgentSettingsConstants.AgentHostType,
                Value = Convert.ToInt32(hostType).ToString(CultureInfo.InvariantCulture)
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a generic friendly error for the step and replaces it with a specific
        /// server-enrollment error when the reply's ReasonCode header holds one of the two known
        /// codes.
        /// </summary>
        private async Task<HubErrorResponse> GetFailureResponseAsync(string stepName, HttpResponseMessage httpResponse)
        {
            var hubErrorResponse = await httpResponse.GetFriendlyError()
                .SetLocation(stepName)
                .ConfigureAwait(false);

            // A missing header leaves the generic error unchanged.
            if (httpResponse.Headers != null
                && httpResponse.Headers.TryGetValues("ReasonCode", out var failureValues))
            {
                // Only the first header value is considered; for example, a reply with ReasonCode
                // "9007" maps to Server_Enrollment_Not_Licensed.
                var failureReasonCodeValue = failureValues?.FirstOrDefault();
                // string.Equals is ordinal and case-sensitive here, so only an exact match on the
                // code selects the specific error.
                if (string.Equals(failureReasonCodeValue,
                        Reason_Code_Server_Enrollment_Not_Enabled))
                {
                    // The enum name becomes the message instead of the friendly text, while the
                    // details of the generic error are kept.
                    return HubErrorResponse.Create(ErrorCode.Server_Enrollment_Not_Enabled.GetVal(),
                        ErrorCode.Server_Enrollment_Not_Enabled.ToString(),
                        stepName,
                        hubErrorResponse.Details);
                }

                if (string.Equals(failureReasonCodeValue,
                        Reason_Code_Server_Enrollment_Not_Licensed))
                {
                    return HubErrorResponse.Create(ErrorCode.Server_Enrollment_Not_Licensed.GetVal(),
                        ErrorCode.Server_Enrollment_Not_Licensed.ToString(),
                        stepName,
                        hubErrorResponse.Details);
                }
            }

            // Reached when there is no header or when the code is unknown.
            return hubErrorResponse;
        }
    }
}
