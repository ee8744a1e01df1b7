/*
 * Downloads the agent settings and then the shared-device settings from the server's settings
 * endpoint, stores them, and hands the flow on to UpdateEnrollmentStatusStep. Both requests use
 * the device identifier and differ only in their configtypeid value. Agent settings are parsed
 * from XML into key/value rows and saved, a SkipMigrationCommand row is derived from a server
 * feature flag, and the shared-device payload is passed whole to the settings handler. After that
 * the JWKS config is fetched and the offline domain join status is updated. A non-success HTTP
 * status on either request marks IsAgentSettingsPending and still moves on, while an exception
 * fails the step.
 */
using System;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EvviNo.Hub.Win32Agent.Business.RootOfTrust;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.OfflineDomainJoin;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    ///  This step fetches the Agent and Shared Device Settings
    /// </summary>
    /// <seealso cref="EnrollmentStepHandler" />
    public class FetchAgentAndSharedDeviceSettingsStep : EnrollmentStepHandler
    {
        private readonly ILogger<FetchAgentAndSharedDeviceSettingsStep> logger;
        private readonly IRestClient restClient;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly AgentSettingsXmlParser agentSettingsXmlParser;
        private readonly IOfflineDomainJoinHelper offlineDomainJoinHelper;
        private readonly IAgentSettingsHandler agentSettingsHandler;
        private readonly IJwksConfigHandler jwksConfigHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="FetchAgentAndSharedDeviceSettingsStep"/> class.
        /// </summary>
        /// <param name="restClient">The rest Client</param>
        /// <param name="agentSettingsBusiness">Agent Setting Provider</param>
        /// <param name="agentSettingsXmlParser">AgentSettingsXmlParser</param>
        /// <param name="logger">The logger.</param>
        /// <param name="serializer">The serializer.</param>
        public FetchAgentAndSharedDeviceSettingsStep(IRestClient restClient, IAgentSettingBusiness agentSettingsBusiness, AgentSettingsXmlParser agentSettingsXmlParser, ILogger<FetchAgentAndSharedDeviceSettingsStep> logger, ISerializer serializer,
             IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager, IOfflineDomainJoinHelper offlineDomainJoinHelper, IAgentSettingsHandler agentSettingsHandler, IJwksConfigHandler jwksConfigHandler)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            this.restClient = restClient;
            this.logger = logger;
            this.agentSettingBusiness = agentSettingsBusiness;
            this.agentSettingsXmlParser = agentSettingsXmlParser;
            this.offlineDomainJoinHelper = offlineDomainJoinHelper;
            this.agentSettingsHandler = agentSettingsHandler;
            this.jwksConfigHandler = jwksConfigHandler;
        }

        /// <summary>
        /// Executes the Fetch Agent and Shared Device Settings Step
        /// </summary>
        /// <returns>
        /// return the Enrollment status
        /// </returns>
        public override async Task<Result> Execute()
        {
            var step = EnumExtensions.GetName(EnrollmentStep.FetchAgentAndSharedDeviceSettingsStep);
            logger.LogInformation("{stepName}: STARTED Executing", step);

            try
            {
                // The path is appended directly to ServerUrl, so a ServerUrl ending in '/' would
                // give a double slash.
                string agentSettingsUrl = ServerStepData.ServerUrl + string.Format("/deviceservices/SettingsEndpoint.aspx?uid={0}&configtypeid={1}&bundleid={2}&deviceType={3}", EnrollmentContext.DeviceData.Identifier, 5, "com.lanvaren.windowsprotectionagent", 12);
                var serverResult = await restClient.GetAsync(agentSettingsUrl).ConfigureAwait(false);
                // A server error does not fail enrollment. The friendly error is logged,
                // IsAgentSettingsPending is saved, and the flow continues to the next step without
                // saving any settings.
                if (!serverResult.IsSuccessStatusCode)
                {
                    var error = await serverResult.GetFriendlyError().SetLocation(EnrollmentStep.FetchAgentAndSharedDeviceSettingsStep.GetName());
                    logger.LogError("FetchAgentAndSharedDeviceSettingsStep : {error}", error.ToString());
                    return await MoveToNextStepAsync(true).ConfigureAwait(false);
                }

                string serverResponse = await serverResult.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Each parsed key/value pair becomes one AgentSettingModel, and the whole list is
                // saved in a single call.
                var agentSettings = agentSettingsXmlParser.GetSettingsDictionary(serverResponse);

                var agentSettingsModelsList = new System.Collections.Generic.List<AgentSettingModel>();

                foreach (var keyValuePair in agentSettings)
                {
                    agentSettingsModelsList.Add(new AgentSettingModel { Key = keyValuePair.Key, Value = keyValuePair.Value });
                }

                await agentSettingBusiness.SaveAgentSettingAsync(agentSettingsModelsList).ConfigureAwait(false);
                // The feature flag is read only after the first batch is saved. Its ToString text
                // is logged and then stored under SkipMigrationCommand.
                var reassignmentFeatureEnabled = await agentSettingBusiness.IsServerFeatureEnabledAsync("WindowsDeviceReassignmentFeatureFlag").ConfigureAwait(false);
                logger.LogInformation("Setting SkipMigrationCommand to {value}", reassignmentFeatureEnabled.ToString());
                await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel() { Key = "SkipMigrationCommand", Value = reassignmentFeatureEnabled.ToString() }).ConfigureAwait(false);

                string sharedDeviceSettingsUrl = ServerStepData.ServerUrl + string.Format("/deviceservices/SettingsEndpoint.aspx?uid={0}&configtypeid={1}&bundleid={2}&deviceType={3}", EnrollmentContext.DeviceData.Identifier, 13, "com.lanvaren.windowsprotectionagent", 12);

                var sharedDevicesettingsServerResult = await restClient.GetAsync(sharedDeviceSettingsUrl).ConfigureAwait(false);

                // If this second request fails, the agent settings saved above stay in place. Only
                // the shared-device settings, the JWKS fetch and the domain join update are
                // skipped, and the step moves on with IsAgentSettingsPending set.
                if (!sharedDevicesettingsServerResult.IsSuccessStatusCode)
                {
                    var error = await sharedDevicesettingsServerResult.GetFriendlyError().SetLocation(EnrollmentStep.FetchAgentAndSharedDeviceSettingsStep.GetName());
                    logger.LogError("FetchAgentAndSharedDeviceSettingsStep : {error}", error.ToString());
                    return await MoveToNextStepAsync(true).ConfigureAwait(false);
                }

                var serializedSharedDeviceSettings = await sharedDevicesettingsServerResult.Content.ReadAsStringAsync().ConfigureAwait(false);

                // The raw response body is handed over unparsed, and extracting and saving the
                // shared-device values is left to the handler.
                await agentSettingsHandler.ExtractAndSaveSharedDeviceSettingsAsync(serializedSharedDeviceSettings).ConfigureAwait(false);

                // The JWKS fetch and the offline domain join update run only when both requests
                // succeeded and every earlier call completed without throwing.
                await jwksConfigHandler.FetchAndSaveJwksConfigAsync().ConfigureAwait(false);

                logger.LogDebug("Updating Offline Domain Join Status");
                await offlineDomainJoinHelper.SetOfflineDomainJoinStatusAsync().ConfigureAwait(false);

                return await MoveToNextStepAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a save or a helper call, is logged through the
                // base class. The step then fails with the FetchAgentAndSharedDeviceSettingsFailed
                // code, its friendly message and the exception text, and no next step is prepared
                // here.
                LogErrorInformation(EnrollmentStep.FetchAgentAndSharedDeviceSettingsStep.GetName(), ex);
                return Result.Fail(HubErrorResponse.Create(ErrorCode.FetchAgentAndSharedDeviceSettingsFailed.GetVal(), ErrorCode.FetchAgentAndSharedDeviceSettingsFailed.GetFriendlyErrMsg(), EnrollmentStep.FetchAgentAndSharedDeviceSettingsStep.GetName(), ex.ToString()));
            }
            finally
            {
                logger.LogInformation("{stepName}: ENDED Executing", step);
            }
        }

        /// <summary>
        /// To Move the flow to the next step
        /// </summary>
        /// <param name="isAgentSettingsPending">flag to tell if Agent settings is pending</param>
        /// <returns>Result</returns>
        private async Task<Result> MoveToNextStepAsync(bool isAgentSettingsPending = false)
        {
            // The pending marker is saved as bool.TrueString before the next step is prepared, and
            // nothing in this method sets it back.
            if (isAgentSettingsPending)
            {
                await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel() { Key = "IsAgentSettingsPending", Value = bool.TrueString }).ConfigureAwait(false);
            }

            // Builds a success response locally, carrying the current session id and
            // UpdateEnrollmentStatusStep as the next step. Its serialized text goes to the base
            // class's PrepareNextStepAsync, whose Result is returned.
            var enrollmentResponse = new EnrollmentResponse
            {
                Header = new EnrollmentHeader
                {
                    SessionId = ServerStepData.SessionId
                },
                Status = new EnrollmentStatus()
                {
                    Code = EnrollmentStepStatus.Success
                },
                NextStep = new EnrollmentNextStep
                {
                    Type = EnrollmentStep.UpdateEnrollmentStatusStep
                }
            };
            return await PrepareNextStepAsync(Serializer.Serialize(enrollmentResponse)).ConfigureAwait(false);
        }
    }
}
