/*
 * Builds the HubConfiguration reply: the device UDID, plus, for an enrolled agent, at most one of
 * a vIDM configuration or a HubServicesConfiguration, chosen from stored agent settings. The
 * hub-services branch needs an OTA token from the server's DeviceOta endpoint.
 * FetchOtaFromServerAsync tries up to three times to get it and returns null when every try fails,
 * and HandlerAsync turns that null into a Failure reply. Devices that are not enrolled, or are in
 * UEM-only mode, get a Success reply carrying only the UDID.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity.Hub.GreenBox;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using Core.Business;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers.HubConfiguration
{
    public class HubConfigurationDataHandler : RequestHandler<Hub.HubApi.Enrollment.HubConfiguration>, IWin32Agent
    {
        private readonly ILogger<HubConfigurationDataHandler> logger;
        private readonly IHandleRegistrationStatus registrationStatusHandler;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;

        public HubConfigurationDataHandler(
            IHelper helper,
            IUemSecureRestClient restClient,
            IUnifiedHandler unifiedHandler,
            IHandleRegistrationStatus registrationStatusHandler,
            IAgentSettingBusiness agentSettingBusiness,
            ILogger<HubConfigurationDataHandler> logger)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(registrationStatusHandler, nameof(registrationStatusHandler));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(logger, nameof(logger));
            this.helper = helper;
            this.restClient = restClient;
            this.unifiedHandler = unifiedHandler;
            this.registrationStatusHandler = registrationStatusHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        public override async Task<(MessageStatus, Hub.HubApi.Enrollment.HubConfiguration)> HandlerAsync(string messageId)
        {
            logger.LogInformation("Received Hub Configuration Data Request, Id: {messageId}", messageId);
            var response = new Hub.HubApi.Enrollment.HubConfiguration();
            try
            {
                // The UDID is fetched and passed to Enforce.NotNull before the enrollment test, so
                // every later reply, including the Failure from a failed OTA fetch, carries it.
                response.Udid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                Enforce.NotNull(response.Udid, nameof(response.Udid));
                if (await registrationStatusHandler.IsAgentInitializedAsync().ConfigureAwait(false))
                {
                    var isVidmConfigured = await agentSettingBusiness.GetSettingAsync("IsVidmConfigured", false).ConfigureAwait(false);
                    var vidmServerUrl = await agentSettingBusiness.GetSettingAsync("vIDMServerUrl", string.Empty).ConfigureAwait(false);
                    var gbServerUrl = await agentSettingBusiness.GetSettingAsync("GBServerUrl", string.Empty).ConfigureAwait(false);
                    // Branch choice works as follows. IsVidmConfigured false with a GB URL takes
                    // the OTA path. IsVidmConfigured true takes the vIDM path even when a GB URL
                    // is also stored. False with an empty GB URL is the UEM-only case. Unset
                    // settings fall back to false and empty.
                    if (!isVidmConfigured && !string.IsNullOrEmpty(gbServerUrl))
                    {
                        var gbConfiguration = await FetchOtaFromServerAsync().ConfigureAwait(false);
                        if (gbConfiguration != null)
                        {
                            response.GbConfig = new HubServicesConfiguration
                            {
                                Ota = gbConfiguration,
                                ServerUrl = gbServerUrl
                            };
                        }
                        else
                        {
                            // An OTA fetch that used up its attempts fails the whole request, and
                            // GbConfig stays unset.
                            return (MessageStatus.Failure, response);
                        }
                    }
                    else if (isVidmConfigured)
                    {
                        // The vIDM path passes the server URL to Enforce.NotNullOrWhitespace;
                        // anything that raises lands in the catch below as a Failure reply.
                        Enforce.NotNullOrWhitespace(vidmServerUrl, nameof(vidmServerUrl));
                        response.VidmConfig = new VidmConfiguration
                        {
                            ServerUrl = vidmServerUrl
                        };
                    }
                    else
                    {
                        logger.LogWarning("UEM only Enrollment Mode, Populating only Udid for Hub Configuration Data Response, Id: {messageId}", messageId);
                    }
                }
                else
                {
                    logger.LogWarning("Device is not enrolled, Populating only Udid for Hub Configuration Data Response, Id: {messageId}", messageId);
                }
                logger.LogInformation("Populated Hub Configuration Data Response, Id: {messageId}", messageId);
                return (MessageStatus.Success, response);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Populate Hub Configuration Data, Id: {messageId}", messageId);
                return (MessageStatus.Failure, response);
            }
        }

        /// <summary>
        /// Requests server for OTA
        /// </summary>
        private async Task<string> FetchOtaFromServerAsync()
        {
            // The URL is built once before the loop, so all three attempts hit the same address,
            // one after another with no delay between them.
            var url = $"https://{helper.GetServerName()}/deviceservices/AuthorizationTokens/DeviceOta";
            const int maxAttemptsToGetOta = 3;

            for (var attempt = 1; attempt <= maxAttemptsToGetOta; attempt++)
            {
                try
                {
                    var response = await restClient.GetAsync(url, null, null, AuthenticationLevel.Device).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        // The response is of type DeviceOtaResponse containing OTA token
                        var token = (await response.ReadAsJsonAsync<DeviceOtaResponse>().ConfigureAwait(false)).Token;

                        if (!string.IsNullOrWhiteSpace(token))
                        {
                            logger.LogInformation("OTA Received from server");
                            return token;
                        }

                        // A 2xx reply with a blank token counts as a failed attempt, not a final
                        // answer.
                        logger.LogError("Attempt {attempt} : OTA missing in server response", attempt);
                    }
                    else
                    {
                        // A non-2xx reply is turned into a readable error through
                        // GetFriendlyError, tagged through SetLocation, and logged with the
                        // attempt number. The loop then continues.
                        var serverError = await response.GetFriendlyError("").SetLocation(MethodBase.GetCurrentMethod().Name);
                        logger.LogError("Attempt {attempt} : {serverError}", attempt, serverError);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are caught per attempt, so an exception on attempt 1 still leaves
                    // attempts 2 and 3.
                    logger.LogError(ex, "Error While Fetching OTA from Server");
                }
            }
            // This point is reached only when all three attempts failed, and the caller treats the
            // null as Failure.
            return null;
        }
    }
}
